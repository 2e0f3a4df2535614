using System;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region AuditHistoryRawModifyDeleteEventModel Class
    #if (!OPCUA_EXCLUDE_AuditHistoryRawModifyDeleteEventModel)
    /// <summary>
    /// The type model for the AuditHistoryRawModifyDeleteEventType ObjectType.
    /// </summary>
    /// <exclude />
    [UaTypeDefinition(NamespaceUri = "http://opcfoundation.org/UA/", NodeId = 3014)]
    public class AuditHistoryRawModifyDeleteEventModel : AuditHistoryDeleteEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AuditHistoryRawModifyDeleteEventModel"/> class.
        /// </summary>
        public AuditHistoryRawModifyDeleteEventModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditHistoryRawModifyDeleteEventModel"/> class.
        /// </summary>
        /// <param name="template">The template.</param>
        public AuditHistoryRawModifyDeleteEventModel(AuditHistoryRawModifyDeleteEventModel template) : base(template)
        {
            m_FieldHandles = (template != null) ? template.m_FieldHandles : null;
            
            if (template != null)
            {
                EndTime = template.EndTime;
                IsDeleteModified = template.IsDeleteModified;
                OldValues = (DataValue[])((template.OldValues != null) ? template.OldValues.Clone() : null);
                StartTime = template.StartTime;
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
            public int EndTime;
            public int IsDeleteModified;
            public int OldValues;
            public int StartTime;
            #endregion
        }
        #endregion
        #endregion

        #region Public Properties

        /// <summary>
        /// A field containing the DateTime value.
        /// </summary>
        /// <exclude />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public DateTime EndTime
        {
            get { return m_EndTime; }

            set
            {
                SetField<DateTime>(ref m_EndTime, value, "EndTime");
            }
        }

        /// <summary>
        /// A field containing the bool value.
        /// </summary>
        /// <exclude />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public bool IsDeleteModified
        {
            get { return m_IsDeleteModified; }

            set
            {
                SetField<bool>(ref m_IsDeleteModified, value, "IsDeleteModified");
            }
        }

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
        /// A field containing the DateTime value.
        /// </summary>
        /// <exclude />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public DateTime StartTime
        {
            get { return m_StartTime; }

            set
            {
                SetField<DateTime>(ref m_StartTime, value, "StartTime");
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

            if (m_FieldHandles.EndTime == 0)
            {
                m_FieldHandles.EndTime = e.Manager.CreateFieldHandle("EndTime");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.EndTime))
            {
                e.Set(m_FieldHandles.EndTime, EndTime);
            }

            if (m_FieldHandles.IsDeleteModified == 0)
            {
                m_FieldHandles.IsDeleteModified = e.Manager.CreateFieldHandle("IsDeleteModified");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.IsDeleteModified))
            {
                e.Set(m_FieldHandles.IsDeleteModified, IsDeleteModified);
            }

            if (m_FieldHandles.OldValues == 0)
            {
                m_FieldHandles.OldValues = e.Manager.CreateFieldHandle("OldValues");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.OldValues))
            {
                e.Set(m_FieldHandles.OldValues, new Variant(OldValues));
            }

            if (m_FieldHandles.StartTime == 0)
            {
                m_FieldHandles.StartTime = e.Manager.CreateFieldHandle("StartTime");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.StartTime))
            {
                e.Set(m_FieldHandles.StartTime, StartTime);
            }
        }
        #endregion

        #region Private Fields
        private DateTime m_EndTime;
        private bool m_IsDeleteModified;
        private DataValue[] m_OldValues;
        private DateTime m_StartTime;
        private FieldHandle m_FieldHandles;
        #endregion
    }
    #endif
    #endregion
}
