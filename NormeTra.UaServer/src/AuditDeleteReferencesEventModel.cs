/*
 * Stores the reference-delete items of an audit event for writing into a GenericEvent. The copy
 * constructor clones the array and reuses the template's field-handle holder. UpdateEvent lets the
 * base fill its fields, then creates the ReferencesToDelete handle when it is still zero. It sets
 * the Variant-wrapped array only if the manager reports a subscription.
 */
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    [UaTypeDefinition(NodeId = 2097, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditDeleteReferencesEventModel : AuditNodeManagementEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public AuditDeleteReferencesEventModel() : this(null) {}
        
        /// <summary>
        /// Copy constructor.
        /// </summary>
        public AuditDeleteReferencesEventModel(AuditDeleteReferencesEventModel template) : base(template)
        {
            // Reference copy of the holder: cached handles flow between template and copy in both
            // directions after this point.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;

            if (template != null)
            {
                // Array.Clone duplicates the array itself only. Items that are reference types are
                // shared with the template rather than cloned.
                ReferencesToDelete = (template.ReferencesToDelete == null)?null:template.ReferencesToDelete.Clone() as DeleteReferencesItem[];
            }
        }
        #endregion
        #region Child Accessors

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public DeleteReferencesItem[] ReferencesToDelete
        {
            get {return m_ReferencesToDelete;}
            set {SetField(ref m_ReferencesToDelete, value, "ReferencesToDelete");}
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
            
            if (m_FieldHandles.ReferencesToDelete == 0)
            {
                m_FieldHandles.ReferencesToDelete = e.Manager.CreateFieldHandle("ReferencesToDelete");
            }
            
            // The array is wrapped in a new Variant only when it is subscribed; otherwise the
            // event has no value for this field.
            if (e.Manager.IsSubscribed(m_FieldHandles.ReferencesToDelete))
            {
                e.Set(m_FieldHandles.ReferencesToDelete, new Variant(ReferencesToDelete));
            }
        }
        #endregion

        #region Field Handle Class
        
        private class FieldHandle
        {
            public int ReferencesToDelete;
        }
        #endregion

        #region Private Members

        private DeleteReferencesItem[] m_ReferencesToDelete;

        private FieldHandle m_FieldHandles;
        #endregion
    }
}
