using System;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region AuditHistoryAtTimeDeleteEventModel Class
    #if (!OPCUA_EXCLUDE_AuditHistoryAtTimeDeleteEventModel)
    /// <summary>
    /// The type model for the AuditHistoryAtTimeDeleteEventType ObjectType.
    /// </summary>
    /// <exclude />
    [UaTypeDefinition(NamespaceUri = "http://opcfoundation.org/UA/", NodeId = 3019)]
    public class AuditHistoryAtTimeDeleteEventModel : AuditHistoryDeleteEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AuditHistoryAtTimeDeleteEventModel"/> class.
        /// </summary>
        public AuditHistoryAtTimeDeleteEventModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditHistoryAtTimeDeleteEventModel"/> class.
        /// </summary>
        /// <param name="template">The template.</param>
        public AuditHistoryAtTimeDeleteEventModel(AuditHistoryAtTimeDeleteEventModel template) : base(template)
        {
            m_FieldHandles = (template != null) ? template.m_FieldHandles : null;
            
            if (template != null)
            {
                OldValues = (DataValue[])((template.OldValues != null) ? template.OldValues.Clone() : null);
                ReqTimes = (DateTime[])((template.ReqTimes != null) ? template.ReqTimes.Clone() : null);
            }
        }
        #endregion

        #region Nested Types

        #region FieldHandle Class
        /// <exclude />
        private class FieldHandle
        {
            #region Constructors
            public FieldHandle()
            {
            }
            #endregion

            #region Public Fields
            public int OldValues;
            public int ReqTimes;
            #endregion
        }
        #endregion
        #endregion

        #region Public Properties

        /// <summary>
        /// A field containing the DataValue[] value.
        /// </summary>
        /// <exclude />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public DataValue[] OldValues
        {
            get { return m_OldValues; }

            set
            {
                SetField<DataValue[]>(ref m_OldValues, value, "OldValues");
            }
        }

        /// <summary>
        /// A field containing the DateTime[] value.
        /// </summary>
        /// <exclude />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public DateTime[] ReqTimes
        {
            get { return m_ReqTimes; }

            set
            {
                SetField<DateTime[]>(ref m_ReqTimes, value, "ReqTimes");
            }
        }
        #endregion

        #region Public Methods
        /// <exclude />
        public override void UpdateEvent(GenericEvent e)
        {
            base.UpdateEvent(e);

            if (m_FieldHandles == null)
            {
                m_FieldHandles = new FieldHandle();
            }

            if (m_FieldHandles.OldValues == 0)
            {
                m_FieldHandles.OldValues = e.Manager.CreateFieldHandle("OldValues");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.OldValues))
            {
                e.Set(m_FieldHandles.OldValues, new Variant(OldValues));
            }

            if (m_FieldHandles.ReqTimes == 0)
            {
                m_FieldHandles.ReqTimes = e.Manager.CreateFieldHandle("ReqTimes");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.ReqTimes))
            {
                e.Set(m_FieldHandles.ReqTimes, new Variant(ReqTimes));
            }
        }
        #endregion

        #region Private Fields
        private DataValue[] m_OldValues;
        private DateTime[] m_ReqTimes;
        private FieldHandle m_FieldHandles;
        #endregion
    }
    #endif
    #endregion
}
