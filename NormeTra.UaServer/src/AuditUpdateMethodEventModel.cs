#pragma warning disable 1591

using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region AuditUpdateMethodEventModel Class

    /// <summary>
    /// The Event model for the AuditUpdateMethodEventType
    /// </summary>
	[UaTypeDefinition(NodeId = 2127, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditUpdateMethodEventModel : AuditEventModel
    {
        #region Properties

        /// <summary>
        /// The InputArguments field
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public Variant[] InputArguments
        {
            get { return m_InputArguments; }
            set { SetField<Variant[]>(ref m_InputArguments, value, "InputArguments"); }
        }

        /// <summary>
        /// The MethodId field
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NodeId MethodId
        {
            get { return m_MethodId; }
            set { SetField<NodeId>(ref m_MethodId, value, "MethodId"); }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the object with default values.
        /// </summary>
        public AuditUpdateMethodEventModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes the object with the specified values.
        /// </summary>
        public AuditUpdateMethodEventModel(AuditUpdateMethodEventModel template) : base(template)
        {
            // The handle cache is shared by reference with the template so field names are
            // resolved once across copies.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;
            if (template != null)
            {
                // Only the array is copied; the Variant elements are copied as values or shared,
                // depending on how Variant is defined.
                InputArguments = (template.InputArguments == null)?null:(Variant[])template.InputArguments.Clone();
                // A null MethodId stays null; the cast follows the conditional so Clone only runs
                // on a real node id.
                MethodId = (NodeId)((template.MethodId == null)?null:template.MethodId.Clone());
            }
        }
        #endregion

        #region Event Administration Methods
        /// <summary>
        /// Updates the specified event.
        /// </summary>
        /// <remarks>
        /// This method initializes the event (if needed) or refreshes it with the latest values.
        /// </remarks>
        public override void UpdateEvent(GenericEvent e)
        {
            // update fields defined by base class.
            base.UpdateEvent(e);

            // initialize field handles if first access.
            if (m_FieldHandles == null)
            {
                // Created on the first update when no template supplied one.
                m_FieldHandles = new FieldHandle();
            }

            // Update the value of the InputArguments field.
            if (m_FieldHandles.InputArguments == 0)
            {
                // A zero handle marks a field not yet registered with the manager.
                m_FieldHandles.InputArguments = e.Manager.CreateFieldHandle("InputArguments");
            }

            // Values are written only for subscribed fields, so unused ones are skipped on each
            // event.
            if (e.Manager.IsSubscribed(m_FieldHandles.InputArguments))
            {
                e.Set(m_FieldHandles.InputArguments, new Variant(InputArguments));
            }

            // Update the value of the MethodId field.
            if (m_FieldHandles.MethodId == 0)
            {
                m_FieldHandles.MethodId = e.Manager.CreateFieldHandle("MethodId");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.MethodId))
            {
                e.Set(m_FieldHandles.MethodId, (Variant)MethodId);
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Each handle starts at zero until the first update creates it.
        /// </summary>
        private class FieldHandle
        {
            public int InputArguments;
            public int MethodId;
        }
        private Variant[] m_InputArguments;
        private NodeId m_MethodId;
        private FieldHandle m_FieldHandles;
	#endregion
    }
	#endregion
}
#pragma warning restore 1591
