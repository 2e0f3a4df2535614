/*
 * Adds a server URI to the audit event fields and publishes it into a GenericEvent. UpdateEvent
 * runs the base fill, then lazily gets a ServerUri handle from the manager and sets the string
 * only when the field is subscribed. The handle holder is shared with any template this instance
 * was copied from.
 */
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    [UaTypeDefinition(NodeId = 23606, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditClientEventModel : AuditEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public AuditClientEventModel() : this(null) {}
        
        /// <summary>
        /// Copy constructor.
        /// </summary>
        public AuditClientEventModel(AuditClientEventModel template) : base(template)
        {
            // Shared by reference; a null template leaves it null until the first UpdateEvent
            // allocates a fresh holder.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;

            if (template != null)
            {
                // A null ServerUri stays null; otherwise String.Clone hands back the same
                // immutable string.
                ServerUri = (template.ServerUri == null)?null:template.ServerUri.Clone() as string;
            }
        }
        #endregion
        #region Child Accessors

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string ServerUri
        {
            get {return m_ServerUri;}
            set {SetField(ref m_ServerUri, value, "ServerUri");}
        }
        #endregion
        #region Public Methods
        
        /// <summary>
        /// Updates the event context.
        /// </summary>
        public override void UpdateEvent(GenericEvent e)
        {
            base.UpdateEvent(e);

            if (m_FieldHandles == null)
            {
                m_FieldHandles = new FieldHandle();
            }
            
            if (m_FieldHandles.ServerUri == 0)
            {
                m_FieldHandles.ServerUri = e.Manager.CreateFieldHandle("ServerUri");
            }
            
            if (e.Manager.IsSubscribed(m_FieldHandles.ServerUri))
            {
                // The string is passed as it is, while the array fields in related models are
                // wrapped in a Variant first.
                e.Set(m_FieldHandles.ServerUri, ServerUri);
            }
        }
        #endregion

        #region Field Handle Class
        
        private class FieldHandle
        {
            public int ServerUri;
        }
        #endregion

        #region Private Members

        private string m_ServerUri;

        private FieldHandle m_FieldHandles;
        #endregion
    }
}
