/*
 * Models the history capabilities object of an OPC UA server: flags for which history access,
 * insert, replace, update and delete operations are supported, two uint limits on returned values,
 * an optional server timestamp flag and an AggregateFunctions folder. The copy constructor creates
 * an empty folder when there is no template. Otherwise it copies every flag and limit from the
 * template and builds a new folder from the template's folder. All scalar setters go through
 * SetField with the property name.
 */
#region Using Directives
using NormeTra.UaBase;
#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// A description for the <see cref="HistoryServerCapabilitiesModel"/> ObjectType.
    /// </summary>
    [UaTypeDefinition(NodeId = 2330u, NamespaceUri = Namespaces.OpcUa)]
    public class HistoryServerCapabilitiesModel : BaseObjectModel
    {
        /// <summary>
        /// Most fields are plain bool or uint and default to false or zero;
        /// m_ServerTimestampSupported alone is nullable and can be left unset.
        /// </summary>
        private bool m_AccessHistoryDataCapability;
        private bool m_AccessHistoryEventsCapability;
        private bool m_DeleteAtTimeCapability;
        private bool m_DeleteEventCapability;
        private bool m_DeleteRawCapability;
        private bool m_InsertAnnotationCapability;
        private bool m_InsertDataCapability;
        private bool m_InsertEventCapability;
        private uint m_MaxReturnDataValues;
        private uint m_MaxReturnEventValues;
        private bool m_ReplaceDataCapability;
        private bool m_ReplaceEventCapability;
        private bool? m_ServerTimestampSupported;
        private bool m_UpdateDataCapability;
        private bool m_UpdateEventCapability;

        /// <summary>
        /// Delegates to the copy constructor with a null template, so a new instance has every
        /// capability false, both limits zero and an empty AggregateFunctions folder.
        /// </summary>
        public HistoryServerCapabilitiesModel() : this(null, null)
        {
        }

        /// <summary>
        /// The template goes to the base constructor first; the body copies only this type's own
        /// members.
        /// </summary>
        public HistoryServerCapabilitiesModel(HistoryServerCapabilitiesModel template, DummyArgument dummy = null) : base(template, null)
        {
            // Creating the folder here means AggregateFunctions is non-null after both branches of
            // this constructor.
            if (template == null)
            {
                AggregateFunctions = new FolderModel();
                return;
            }
            // Non-nullable values always carry a value, so they are copied without checks; a
            // template whose flags were never set therefore yields a copy with the same false and
            // zero defaults.
            this.AccessHistoryDataCapability = template.AccessHistoryDataCapability;
            this.AccessHistoryEventsCapability = template.AccessHistoryEventsCapability;
            // The folder is built anew from the template's folder rather than assigned, so the
            // copy does not hold the template's folder object.
            this.AggregateFunctions = new FolderModel(template.AggregateFunctions);
            this.DeleteAtTimeCapability = template.DeleteAtTimeCapability;
            this.DeleteEventCapability = template.DeleteEventCapability;
            this.DeleteRawCapability = template.DeleteRawCapability;
            this.InsertAnnotationCapability = template.InsertAnnotationCapability;
            this.InsertDataCapability = template.InsertDataCapability;
            this.InsertEventCapability = template.InsertEventCapability;
            // Both limits are uint, ranging from 0 to 4294967295; this class copies and stores
            // them with no range check of its own.
            this.MaxReturnDataValues = template.MaxReturnDataValues;
            this.MaxReturnEventValues = template.MaxReturnEventValues;
            this.ReplaceDataCapability = template.ReplaceDataCapability;
            this.ReplaceEventCapability = template.ReplaceEventCapability;
            // ServerTimestampSupported is the one nullable member, so it is copied only when set
            // and otherwise stays null in the copy.
            if (template.ServerTimestampSupported.HasValue)
            {
                this.ServerTimestampSupported = template.ServerTimestampSupported.Value;
            }
            this.UpdateDataCapability = template.UpdateDataCapability;
            this.UpdateEventCapability = template.UpdateEventCapability;
        }

        /// <summary>
        /// Each capability property returns its backing field and assigns through SetField, passing
        /// the property name as a string literal that has to be edited by hand if the property is
        /// renamed.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public bool AccessHistoryDataCapability
        {
            get
            {
                return m_AccessHistoryDataCapability;
            }

            set
            {
                SetField(ref m_AccessHistoryDataCapability, value, "AccessHistoryDataCapability");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public bool AccessHistoryEventsCapability
        {
            get
            {
                return m_AccessHistoryEventsCapability;
            }

            set
            {
                SetField(ref m_AccessHistoryEventsCapability, value, "AccessHistoryEventsCapability");
            }
        }

        /// <summary>
        /// AggregateFunctions is an auto-property and does not pass through SetField, unlike the
        /// scalar capabilities around it.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public FolderModel AggregateFunctions { get; set; }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public bool DeleteAtTimeCapability
        {
            get
            {
                return m_DeleteAtTimeCapability;
            }

            set
            {
                SetField(ref m_DeleteAtTimeCapability, value, "DeleteAtTimeCapability");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public bool DeleteEventCapability
        {
            get
            {
                return m_DeleteEventCapability;
            }

            set
            {
                SetField(ref m_DeleteEventCapability, value, "DeleteEventCapability");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public bool DeleteRawCapability
        {
            get
            {
                return m_DeleteRawCapability;
            }

            set
            {
                SetField(ref m_DeleteRawCapability, value, "DeleteRawCapability");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public bool InsertAnnotationCapability
        {
            get
            {
                return m_InsertAnnotationCapability;
            }

            set
            {
                SetField(ref m_InsertAnnotationCapability, value, "InsertAnnotationCapability");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public bool InsertDataCapability
        {
            get
            {
                return m_InsertDataCapability;
            }

            set
            {
                SetField(ref m_InsertDataCapability, value, "InsertDataCapability");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public bool InsertEventCapability
        {
            get
            {
                return m_InsertEventCapability;
            }

            set
            {
                SetField(ref m_InsertEventCapability, value, "InsertEventCapability");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint MaxReturnDataValues
        {
            get
            {
                return m_MaxReturnDataValues;
            }

            set
            {
                SetField(ref m_MaxReturnDataValues, value, "MaxReturnDataValues");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint MaxReturnEventValues
        {
            get
            {
                return m_MaxReturnEventValues;
            }

            set
            {
                SetField(ref m_MaxReturnEventValues, value, "MaxReturnEventValues");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public bool ReplaceDataCapability
        {
            get
            {
                return m_ReplaceDataCapability;
            }

            set
            {
                SetField(ref m_ReplaceDataCapability, value, "ReplaceDataCapability");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public bool ReplaceEventCapability
        {
            get
            {
                return m_ReplaceEventCapability;
            }

            set
            {
                SetField(ref m_ReplaceEventCapability, value, "ReplaceEventCapability");
            }
        }

        /// <summary>
        /// A nullable bool, so it has three states: true, false and unset;
        /// HistoricalDataConfigurationModel declares a member of the same name and type.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public bool? ServerTimestampSupported
        {
            get
            {
                return m_ServerTimestampSupported;
            }

            set
            {
                SetField(ref m_ServerTimestampSupported, value, "ServerTimestampSupported");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public bool UpdateDataCapability
        {
            get
            {
                return m_UpdateDataCapability;
            }

            set
            {
                SetField(ref m_UpdateDataCapability, value, "UpdateDataCapability");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public bool UpdateEventCapability
        {
            get
            {
                return m_UpdateEventCapability;
            }

            set
            {
                SetField(ref m_UpdateEventCapability, value, "UpdateEventCapability");
            }
        }

    }
}
