/*
 * Stores the node-delete items of an audit event and publishes them into a GenericEvent. The copy
 * constructor shares the template's handle holder and clones the array. UpdateEvent fills the base
 * fields first, then obtains the NodesToDelete handle once and sets the wrapped array only when it
 * is subscribed.
 */
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    [UaTypeDefinition(NodeId = 2093, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditDeleteNodesEventModel : AuditNodeManagementEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public AuditDeleteNodesEventModel() : this(null) {}
        
        /// <summary>
        /// Copy constructor.
        /// </summary>
        public AuditDeleteNodesEventModel(AuditDeleteNodesEventModel template) : base(template)
        {
            // Shared, not duplicated, so a handle obtained through either instance is reused by
            // the other. A template with no holder gives a null that UpdateEvent replaces.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;

            if (template != null)
            {
                // A null array stays null. Otherwise the shallow Array.Clone gives a new array
                // that still holds the template's element references.
                NodesToDelete = (template.NodesToDelete == null)?null:template.NodesToDelete.Clone() as DeleteNodesItem[];
            }
        }
        #endregion
        #region Child Accessors

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public DeleteNodesItem[] NodesToDelete
        {
            get {return m_NodesToDelete;}
            set {SetField(ref m_NodesToDelete, value, "NodesToDelete");}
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
            
            // The zero test means CreateFieldHandle is asked once per holder, assuming it returns
            // a non-zero handle.
            if (m_FieldHandles.NodesToDelete == 0)
            {
                m_FieldHandles.NodesToDelete = e.Manager.CreateFieldHandle("NodesToDelete");
            }
            
            if (e.Manager.IsSubscribed(m_FieldHandles.NodesToDelete))
            {
                e.Set(m_FieldHandles.NodesToDelete, new Variant(NodesToDelete));
            }
        }
        #endregion

        #region Field Handle Class
        
        private class FieldHandle
        {
            public int NodesToDelete;
        }
        #endregion

        #region Private Members

        private DeleteNodesItem[] m_NodesToDelete;

        private FieldHandle m_FieldHandles;
        #endregion
    }
}
