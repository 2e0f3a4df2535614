/*
 * Stores the reference-add items of an audit event and copies them into a GenericEvent on request.
 * The copy constructor shares the template's field-handle holder and clones its array. UpdateEvent
 * calls the base first, then creates the ReferencesToAdd handle once and writes the wrapped array
 * only for a subscribed field.
 */
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    [UaTypeDefinition(NodeId = 2095, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditAddReferencesEventModel : AuditNodeManagementEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public AuditAddReferencesEventModel() : this(null) {}
        
        /// <summary>
        /// Copy constructor.
        /// </summary>
        public AuditAddReferencesEventModel(AuditAddReferencesEventModel template) : base(template)
        {
            // Copies share one handle holder with their template, so a handle is created at most
            // once across them when it starts at zero.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;

            if (template != null)
            {
                // Array.Clone is shallow: the copy gets its own array, but reference-type elements
                // stay shared with the template.
                ReferencesToAdd = (template.ReferencesToAdd == null)?null:template.ReferencesToAdd.Clone() as AddReferencesItem[];
            }
        }
        #endregion
        #region Child Accessors

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public AddReferencesItem[] ReferencesToAdd
        {
            get {return m_ReferencesToAdd;}
            set {SetField(ref m_ReferencesToAdd, value, "ReferencesToAdd");}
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
            
            if (m_FieldHandles.ReferencesToAdd == 0)
            {
                m_FieldHandles.ReferencesToAdd = e.Manager.CreateFieldHandle("ReferencesToAdd");
            }
            
            // When no one subscribes to this field, the event is left without it and the array is
            // never wrapped in a Variant.
            if (e.Manager.IsSubscribed(m_FieldHandles.ReferencesToAdd))
            {
                e.Set(m_FieldHandles.ReferencesToAdd, new Variant(ReferencesToAdd));
            }
        }
        #endregion

        #region Field Handle Class
        
        private class FieldHandle
        {
            public int ReferencesToAdd;
        }
        #endregion

        #region Private Members

        private AddReferencesItem[] m_ReferencesToAdd;

        private FieldHandle m_FieldHandles;
        #endregion
    }
}
