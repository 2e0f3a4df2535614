/*
 * Stores the node-add items of an audit event and writes them into a GenericEvent. UpdateEvent
 * lets the base class fill the inherited fields first. It then fetches a field handle for
 * NodesToAdd from the event's manager on first use, and sets the value only when that field is
 * subscribed.
 */
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    [UaTypeDefinition(NodeId = 2091, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditAddNodesEventModel : AuditNodeManagementEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public AuditAddNodesEventModel() : this(null) {}
        
        /// <summary>
        /// Copy constructor.
        /// </summary>
        public AuditAddNodesEventModel(AuditAddNodesEventModel template) : base(template)
        {
            // The handle holder is taken by reference, so a handle created later through the copy
            // or the template is seen by both. A template with no holder leaves this null until
            // the first UpdateEvent.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;

            if (template != null)
            {
                NodesToAdd = (template.NodesToAdd == null)?null:template.NodesToAdd.Clone() as AddNodesItem[];
            }
        }
        #endregion
        #region Child Accessors

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public AddNodesItem[] NodesToAdd
        {
            get {return m_NodesToAdd;}
            set {SetField(ref m_NodesToAdd, value, "NodesToAdd");}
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
            
            // Zero marks a handle not yet created, so CreateFieldHandle runs on the first update
            // and the cached number is reused after that.
            if (m_FieldHandles.NodesToAdd == 0)
            {
                m_FieldHandles.NodesToAdd = e.Manager.CreateFieldHandle("NodesToAdd");
            }
            
            if (e.Manager.IsSubscribed(m_FieldHandles.NodesToAdd))
            {
                e.Set(m_FieldHandles.NodesToAdd, new Variant(NodesToAdd));
            }
        }
        #endregion

        #region Field Handle Class
        
        private class FieldHandle
        {
            public int NodesToAdd;
        }
        #endregion

        #region Private Members

        private AddNodesItem[] m_NodesToAdd;

        private FieldHandle m_FieldHandles;
        #endregion
    }
}
