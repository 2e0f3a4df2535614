/*
 * Holds the diagnostic state of one session as a variable model: a typed Value plus forty-three
 * separately settable properties covering timeouts, connection times, client and endpoint data and
 * per-service counters. Every property setter routes through SetField with a reference to its
 * backing field and its own name, and the constructor's assignments go through those same setters.
 * A new instance starts either empty, with every field at its type default, or as a copy of a
 * template. In a copy, value-type members are assigned directly and reference members are obtained
 * through Clone after a null check. Value is a typed view over base.Value rather than a separate
 * field.
 */
#region Using Directives

using System;

using NormeTra.UaBase;
using NormeTra.UaServer;

#endregion

namespace NormeTra.UaServer
{
    //============================================================================
    // SessionDiagnosticsVariableModel

    [UaTypeDefinition(NodeId=2197, NamespaceUri="http://opcfoundation.org/UA/")]
    public class SessionDiagnosticsVariableModel : BaseDataVariableModel
    {
        #region Constructors
        /// <summary>
        /// Chains to the template constructor with a null template, so the copy block is skipped
        /// and every backing field keeps its default: 0 for the numeric fields, DateTime.MinValue
        /// for the two times, and null for the strings, the array, the NodeId, the description and
        /// every counter.
        /// </summary>
        public SessionDiagnosticsVariableModel() : this(null, null)
        {
        }

        /// <summary>
        /// Runs the base constructor with the template first, then copies the 43 properties
        /// declared here one by one in alphabetical order, but only when a template is given. The
        /// second parameter is not forwarded; the base always receives null in that position.
        /// </summary>
        public SessionDiagnosticsVariableModel(SessionDiagnosticsVariableModel template, DummyArgument dummy = null) : base(template, null)
        {
            // A null template leaves this instance exactly as the default constructor would, so
            // callers may pass null without a check of their own.
            if (template != null)
            {
                // Value-type members (double, DateTime, uint) are copied by plain assignment. Each
                // assignment goes through the property setter, so SetField runs for it during
                // construction just as it does for a later write.
                ActualSessionTimeout = template.ActualSessionTimeout;
                // Reference members follow one pattern. The null test comes first so that Clone is
                // never called on a null reference, and the result is then cast with as. If Clone
                // returned an object of another type, as yields null and the property is set to
                // null without an exception. Example: a template with AddNodesCount null gives a
                // copy with AddNodesCount null.
                AddNodesCount = (template.AddNodesCount == null)?null:template.AddNodesCount.Clone() as ServiceCounterDataType;
                AddReferencesCount = (template.AddReferencesCount == null)?null:template.AddReferencesCount.Clone() as ServiceCounterDataType;
                BrowseCount = (template.BrowseCount == null)?null:template.BrowseCount.Clone() as ServiceCounterDataType;
                BrowseNextCount = (template.BrowseNextCount == null)?null:template.BrowseNextCount.Clone() as ServiceCounterDataType;
                CallCount = (template.CallCount == null)?null:template.CallCount.Clone() as ServiceCounterDataType;
                // ClientConnectionTime is a DateTime struct, so assignment copies the value; a
                // default(DateTime) in the template is carried over unchanged.
                ClientConnectionTime = template.ClientConnectionTime;
                // ApplicationDescription uses the same null-check-then-Clone pattern as the
                // counters, with the result cast using as ApplicationDescription.
                ClientDescription = (template.ClientDescription == null)?null:template.ClientDescription.Clone() as ApplicationDescription;
                ClientLastContactTime = template.ClientLastContactTime;
                CreateMonitoredItemsCount = (template.CreateMonitoredItemsCount == null)?null:template.CreateMonitoredItemsCount.Clone() as ServiceCounterDataType;
                CreateSubscriptionCount = (template.CreateSubscriptionCount == null)?null:template.CreateSubscriptionCount.Clone() as ServiceCounterDataType;
                // The three Current... counts are uint values, not ServiceCounterDataType objects,
                // so they are copied by assignment rather than cloned.
                CurrentMonitoredItemsCount = template.CurrentMonitoredItemsCount;
                CurrentPublishRequestsInQueue = template.CurrentPublishRequestsInQueue;
                CurrentSubscriptionsCount = template.CurrentSubscriptionsCount;
                DeleteMonitoredItemsCount = (template.DeleteMonitoredItemsCount == null)?null:template.DeleteMonitoredItemsCount.Clone() as ServiceCounterDataType;
                DeleteNodesCount = (template.DeleteNodesCount == null)?null:template.DeleteNodesCount.Clone() as ServiceCounterDataType;
                DeleteReferencesCount = (template.DeleteReferencesCount == null)?null:template.DeleteReferencesCount.Clone() as ServiceCounterDataType;
                DeleteSubscriptionsCount = (template.DeleteSubscriptionsCount == null)?null:template.DeleteSubscriptionsCount.Clone() as ServiceCounterDataType;
                // For string, Clone returns the same instance, and strings are immutable, so the
                // copy and the template share the text. The as string cast therefore never turns a
                // non-null value into null here.
                EndpointUrl = (template.EndpointUrl == null)?null:template.EndpointUrl.Clone() as string;
                HistoryReadCount = (template.HistoryReadCount == null)?null:template.HistoryReadCount.Clone() as ServiceCounterDataType;
                HistoryUpdateCount = (template.HistoryUpdateCount == null)?null:template.HistoryUpdateCount.Clone() as ServiceCounterDataType;
                // Array Clone makes a new array of the same length that holds the same string
                // references. Replacing an element in one array does not affect the other, and a
                // null template array stays null.
                LocaleIds = (template.LocaleIds == null)?null:template.LocaleIds.Clone() as string[];
                // MaxResponseMessageSize is a uint and is copied by value.
                MaxResponseMessageSize = template.MaxResponseMessageSize;
                ModifyMonitoredItemsCount = (template.ModifyMonitoredItemsCount == null)?null:template.ModifyMonitoredItemsCount.Clone() as ServiceCounterDataType;
                ModifySubscriptionCount = (template.ModifySubscriptionCount == null)?null:template.ModifySubscriptionCount.Clone() as ServiceCounterDataType;
                PublishCount = (template.PublishCount == null)?null:template.PublishCount.Clone() as ServiceCounterDataType;
                QueryFirstCount = (template.QueryFirstCount == null)?null:template.QueryFirstCount.Clone() as ServiceCounterDataType;
                QueryNextCount = (template.QueryNextCount == null)?null:template.QueryNextCount.Clone() as ServiceCounterDataType;
                ReadCount = (template.ReadCount == null)?null:template.ReadCount.Clone() as ServiceCounterDataType;
                RegisterNodesCount = (template.RegisterNodesCount == null)?null:template.RegisterNodesCount.Clone() as ServiceCounterDataType;
                RepublishCount = (template.RepublishCount == null)?null:template.RepublishCount.Clone() as ServiceCounterDataType;
                ServerUri = (template.ServerUri == null)?null:template.ServerUri.Clone() as string;
                // SessionId is cloned through the same pattern, and whatever NodeId.Clone produces
                // is cast with as NodeId.
                SessionId = (template.SessionId == null)?null:template.SessionId.Clone() as NodeId;
                SessionName = (template.SessionName == null)?null:template.SessionName.Clone() as string;
                SetMonitoringModeCount = (template.SetMonitoringModeCount == null)?null:template.SetMonitoringModeCount.Clone() as ServiceCounterDataType;
                SetPublishingModeCount = (template.SetPublishingModeCount == null)?null:template.SetPublishingModeCount.Clone() as ServiceCounterDataType;
                SetTriggeringCount = (template.SetTriggeringCount == null)?null:template.SetTriggeringCount.Clone() as ServiceCounterDataType;
                TotalRequestCount = (template.TotalRequestCount == null)?null:template.TotalRequestCount.Clone() as ServiceCounterDataType;
                TransferSubscriptionsCount = (template.TransferSubscriptionsCount == null)?null:template.TransferSubscriptionsCount.Clone() as ServiceCounterDataType;
                TranslateBrowsePathsToNodeIdsCount = (template.TranslateBrowsePathsToNodeIdsCount == null)?null:template.TranslateBrowsePathsToNodeIdsCount.Clone() as ServiceCounterDataType;
                // UnauthorizedRequestCount is a plain uint, unlike TotalRequestCount above, which
                // is a ServiceCounterDataType object; that is why it is assigned rather than
                // cloned.
                UnauthorizedRequestCount = template.UnauthorizedRequestCount;
                UnregisterNodesCount = (template.UnregisterNodesCount == null)?null:template.UnregisterNodesCount.Clone() as ServiceCounterDataType;
                // WriteCount is the last of the 43 copies. When a property is added to this model,
                // a matching line belongs in this block, or copies built from a template leave the
                // new property at its default.
                WriteCount = (template.WriteCount == null)?null:template.WriteCount.Clone() as ServiceCounterDataType;
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the Value variable.
        /// </summary>
        [UaInstanceDeclaration(IsValue=true, NamespaceUri="http://opcfoundation.org/UA/")]
        public new SessionDiagnosticsDataType Value
        {
            // new hides the base Value with a typed one. The getter uses an explicit cast, so if
            // the base holds an object of another type, the read throws InvalidCastException
            // instead of returning null.
            get { return (SessionDiagnosticsDataType)base.Value; }
            // The setter writes straight to base.Value, so code reading Value through the base
            // type sees the same object; the typed property keeps no field of its own.
            set { base.Value = value; }
        }
        /// <summary>
        /// Gets or sets the ActualSessionTimeout variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public double ActualSessionTimeout
        {
            // Each getter returns its backing field directly, with no computation or lazy
            // creation, so a property that was never set returns its field's default; here that is
            // 0.0.
            get { return m_ActualSessionTimeout; }
            // Setters pass the backing field by ref so that SetField can write it, together with
            // the property name as a string literal. The compiler does not check that literal
            // against the property name, so a rename must update it too.
            set { this.SetField(ref m_ActualSessionTimeout, value, "ActualSessionTimeout"); }
        }

        /// <summary>
        /// Gets or sets the AddNodesCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType AddNodesCount
        {
            // For ServiceCounterDataType properties, the getter hands out the stored object
            // itself. Changes a caller makes to that object reach this model without passing
            // through the setter.
            get { return m_AddNodesCount; }
            // The same SetField pattern repeats for every property below; only the field, the type
            // and the name literal change.
            set { this.SetField(ref m_AddNodesCount, value, "AddNodesCount"); }
        }

        /// <summary>
        /// Gets or sets the AddReferencesCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType AddReferencesCount
        {
            get { return m_AddReferencesCount; }
            set { this.SetField(ref m_AddReferencesCount, value, "AddReferencesCount"); }
        }

        /// <summary>
        /// Gets or sets the BrowseCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType BrowseCount
        {
            get { return m_BrowseCount; }
            set { this.SetField(ref m_BrowseCount, value, "BrowseCount"); }
        }

        /// <summary>
        /// Gets or sets the BrowseNextCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType BrowseNextCount
        {
            get { return m_BrowseNextCount; }
            set { this.SetField(ref m_BrowseNextCount, value, "BrowseNextCount"); }
        }

        /// <summary>
        /// Gets or sets the CallCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType CallCount
        {
            get { return m_CallCount; }
            set { this.SetField(ref m_CallCount, value, "CallCount"); }
        }

        /// <summary>
        /// Gets or sets the ClientConnectionTime variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public DateTime ClientConnectionTime
        {
            // ClientConnectionTime and ClientLastContactTime are DateTime.MinValue until set,
            // since that is default(DateTime).
            get { return m_ClientConnectionTime; }
            set { this.SetField(ref m_ClientConnectionTime, value, "ClientConnectionTime"); }
        }

        /// <summary>
        /// Gets or sets the ClientDescription variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ApplicationDescription ClientDescription
        {
            // ClientDescription is the only ApplicationDescription member. Its getter returns the
            // stored reference, so edits a caller makes to that object are visible here.
            get { return m_ClientDescription; }
            set { this.SetField(ref m_ClientDescription, value, "ClientDescription"); }
        }

        /// <summary>
        /// Gets or sets the ClientLastContactTime variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public DateTime ClientLastContactTime
        {
            get { return m_ClientLastContactTime; }
            set { this.SetField(ref m_ClientLastContactTime, value, "ClientLastContactTime"); }
        }

        /// <summary>
        /// Gets or sets the CreateMonitoredItemsCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType CreateMonitoredItemsCount
        {
            get { return m_CreateMonitoredItemsCount; }
            set { this.SetField(ref m_CreateMonitoredItemsCount, value, "CreateMonitoredItemsCount"); }
        }

        /// <summary>
        /// Gets or sets the CreateSubscriptionCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType CreateSubscriptionCount
        {
            get { return m_CreateSubscriptionCount; }
            set { this.SetField(ref m_CreateSubscriptionCount, value, "CreateSubscriptionCount"); }
        }

        /// <summary>
        /// Gets or sets the CurrentMonitoredItemsCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public uint CurrentMonitoredItemsCount
        {
            // CurrentMonitoredItemsCount, CurrentPublishRequestsInQueue and
            // CurrentSubscriptionsCount are uint, so each holds 0 to 4294967295 and cannot go
            // negative.
            get { return m_CurrentMonitoredItemsCount; }
            set { this.SetField(ref m_CurrentMonitoredItemsCount, value, "CurrentMonitoredItemsCount"); }
        }

        /// <summary>
        /// Gets or sets the CurrentPublishRequestsInQueue variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public uint CurrentPublishRequestsInQueue
        {
            get { return m_CurrentPublishRequestsInQueue; }
            set { this.SetField(ref m_CurrentPublishRequestsInQueue, value, "CurrentPublishRequestsInQueue"); }
        }

        /// <summary>
        /// Gets or sets the CurrentSubscriptionsCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public uint CurrentSubscriptionsCount
        {
            get { return m_CurrentSubscriptionsCount; }
            set { this.SetField(ref m_CurrentSubscriptionsCount, value, "CurrentSubscriptionsCount"); }
        }

        /// <summary>
        /// Gets or sets the DeleteMonitoredItemsCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType DeleteMonitoredItemsCount
        {
            get { return m_DeleteMonitoredItemsCount; }
            set { this.SetField(ref m_DeleteMonitoredItemsCount, value, "DeleteMonitoredItemsCount"); }
        }

        /// <summary>
        /// Gets or sets the DeleteNodesCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType DeleteNodesCount
        {
            get { return m_DeleteNodesCount; }
            set { this.SetField(ref m_DeleteNodesCount, value, "DeleteNodesCount"); }
        }

        /// <summary>
        /// Gets or sets the DeleteReferencesCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType DeleteReferencesCount
        {
            get { return m_DeleteReferencesCount; }
            set { this.SetField(ref m_DeleteReferencesCount, value, "DeleteReferencesCount"); }
        }

        /// <summary>
        /// Gets or sets the DeleteSubscriptionsCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType DeleteSubscriptionsCount
        {
            get { return m_DeleteSubscriptionsCount; }
            set { this.SetField(ref m_DeleteSubscriptionsCount, value, "DeleteSubscriptionsCount"); }
        }

        /// <summary>
        /// Gets or sets the EndpointUrl variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public string EndpointUrl
        {
            // EndpointUrl may be null: the default constructor leaves it null, and the copy
            // constructor keeps a null template value as null.
            get { return m_EndpointUrl; }
            set { this.SetField(ref m_EndpointUrl, value, "EndpointUrl"); }
        }

        /// <summary>
        /// Gets or sets the HistoryReadCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType HistoryReadCount
        {
            get { return m_HistoryReadCount; }
            set { this.SetField(ref m_HistoryReadCount, value, "HistoryReadCount"); }
        }

        /// <summary>
        /// Gets or sets the HistoryUpdateCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType HistoryUpdateCount
        {
            get { return m_HistoryUpdateCount; }
            set { this.SetField(ref m_HistoryUpdateCount, value, "HistoryUpdateCount"); }
        }

        /// <summary>
        /// Gets or sets the LocaleIds variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public string[] LocaleIds
        {
            // The getter returns the stored array itself, so element changes made through it reach
            // this model without a call to the setter. Assigning a new array is what goes through
            // SetField.
            get { return m_LocaleIds; }
            set { this.SetField(ref m_LocaleIds, value, "LocaleIds"); }
        }

        /// <summary>
        /// Gets or sets the MaxResponseMessageSize variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public uint MaxResponseMessageSize
        {
            // MaxResponseMessageSize is a uint and starts at 0 on an instance built with the
            // default constructor.
            get { return m_MaxResponseMessageSize; }
            set { this.SetField(ref m_MaxResponseMessageSize, value, "MaxResponseMessageSize"); }
        }

        /// <summary>
        /// Gets or sets the ModifyMonitoredItemsCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType ModifyMonitoredItemsCount
        {
            get { return m_ModifyMonitoredItemsCount; }
            set { this.SetField(ref m_ModifyMonitoredItemsCount, value, "ModifyMonitoredItemsCount"); }
        }

        /// <summary>
        /// Gets or sets the ModifySubscriptionCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType ModifySubscriptionCount
        {
            get { return m_ModifySubscriptionCount; }
            set { this.SetField(ref m_ModifySubscriptionCount, value, "ModifySubscriptionCount"); }
        }

        /// <summary>
        /// Gets or sets the PublishCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType PublishCount
        {
            // PublishCount, like each counter property, is null on an instance built with the
            // default constructor, so code reading its contents must test for null first.
            get { return m_PublishCount; }
            set { this.SetField(ref m_PublishCount, value, "PublishCount"); }
        }

        /// <summary>
        /// Gets or sets the QueryFirstCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType QueryFirstCount
        {
            get { return m_QueryFirstCount; }
            set { this.SetField(ref m_QueryFirstCount, value, "QueryFirstCount"); }
        }

        /// <summary>
        /// Gets or sets the QueryNextCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType QueryNextCount
        {
            get { return m_QueryNextCount; }
            set { this.SetField(ref m_QueryNextCount, value, "QueryNextCount"); }
        }

        /// <summary>
        /// Gets or sets the ReadCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType ReadCount
        {
            get { return m_ReadCount; }
            set { this.SetField(ref m_ReadCount, value, "ReadCount"); }
        }

        /// <summary>
        /// Gets or sets the RegisterNodesCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType RegisterNodesCount
        {
            get { return m_RegisterNodesCount; }
            set { this.SetField(ref m_RegisterNodesCount, value, "RegisterNodesCount"); }
        }

        /// <summary>
        /// Gets or sets the RepublishCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType RepublishCount
        {
            get { return m_RepublishCount; }
            set { this.SetField(ref m_RepublishCount, value, "RepublishCount"); }
        }

        /// <summary>
        /// Gets or sets the ServerUri variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public string ServerUri
        {
            get { return m_ServerUri; }
            set { this.SetField(ref m_ServerUri, value, "ServerUri"); }
        }

        /// <summary>
        /// Gets or sets the SessionId variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public NodeId SessionId
        {
            // SessionId holds a NodeId reference, which stays null until it is set or copied from
            // a template.
            get { return m_SessionId; }
            set { this.SetField(ref m_SessionId, value, "SessionId"); }
        }

        /// <summary>
        /// Gets or sets the SessionName variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public string SessionName
        {
            // SessionName is a string and may be null; the copy constructor shares the template's
            // string instance.
            get { return m_SessionName; }
            set { this.SetField(ref m_SessionName, value, "SessionName"); }
        }

        /// <summary>
        /// Gets or sets the SetMonitoringModeCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType SetMonitoringModeCount
        {
            get { return m_SetMonitoringModeCount; }
            set { this.SetField(ref m_SetMonitoringModeCount, value, "SetMonitoringModeCount"); }
        }

        /// <summary>
        /// Gets or sets the SetPublishingModeCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType SetPublishingModeCount
        {
            get { return m_SetPublishingModeCount; }
            set { this.SetField(ref m_SetPublishingModeCount, value, "SetPublishingModeCount"); }
        }

        /// <summary>
        /// Gets or sets the SetTriggeringCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType SetTriggeringCount
        {
            get { return m_SetTriggeringCount; }
            set { this.SetField(ref m_SetTriggeringCount, value, "SetTriggeringCount"); }
        }

        /// <summary>
        /// Gets or sets the TotalRequestCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType TotalRequestCount
        {
            // TotalRequestCount is a ServiceCounterDataType object, while UnauthorizedRequestCount
            // below is a bare uint, which is why the constructor treats the two differently.
            get { return m_TotalRequestCount; }
            set { this.SetField(ref m_TotalRequestCount, value, "TotalRequestCount"); }
        }

        /// <summary>
        /// Gets or sets the TransferSubscriptionsCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType TransferSubscriptionsCount
        {
            get { return m_TransferSubscriptionsCount; }
            set { this.SetField(ref m_TransferSubscriptionsCount, value, "TransferSubscriptionsCount"); }
        }

        /// <summary>
        /// Gets or sets the TranslateBrowsePathsToNodeIdsCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType TranslateBrowsePathsToNodeIdsCount
        {
            get { return m_TranslateBrowsePathsToNodeIdsCount; }
            set { this.SetField(ref m_TranslateBrowsePathsToNodeIdsCount, value, "TranslateBrowsePathsToNodeIdsCount"); }
        }

        /// <summary>
        /// Gets or sets the UnauthorizedRequestCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public uint UnauthorizedRequestCount
        {
            // Being a uint value, UnauthorizedRequestCount is copied on every read. Changing the
            // returned number does not change the model; only the setter does.
            get { return m_UnauthorizedRequestCount; }
            set { this.SetField(ref m_UnauthorizedRequestCount, value, "UnauthorizedRequestCount"); }
        }

        /// <summary>
        /// Gets or sets the UnregisterNodesCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType UnregisterNodesCount
        {
            get { return m_UnregisterNodesCount; }
            set { this.SetField(ref m_UnregisterNodesCount, value, "UnregisterNodesCount"); }
        }

        /// <summary>
        /// Gets or sets the WriteCount variable.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ServiceCounterDataType WriteCount
        {
            // WriteCount closes the alphabetical list of properties, which matches the order of
            // both the copy block and the field list.
            get { return m_WriteCount; }
            set { this.SetField(ref m_WriteCount, value, "WriteCount"); }
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Backing fields, one per property above and in the same alphabetical order. Each is
        /// written through its property's setter and read by its getter.
        /// </summary>
        private double m_ActualSessionTimeout;
        private ServiceCounterDataType m_AddNodesCount;
        private ServiceCounterDataType m_AddReferencesCount;
        private ServiceCounterDataType m_BrowseCount;
        private ServiceCounterDataType m_BrowseNextCount;
        private ServiceCounterDataType m_CallCount;
        /// <summary>
        /// DateTime fields start at DateTime.MinValue, so an unset connection time cannot be told
        /// apart from a value explicitly set to that minimum.
        /// </summary>
        private DateTime m_ClientConnectionTime;
        private ApplicationDescription m_ClientDescription;
        private DateTime m_ClientLastContactTime;
        private ServiceCounterDataType m_CreateMonitoredItemsCount;
        private ServiceCounterDataType m_CreateSubscriptionCount;
        private uint m_CurrentMonitoredItemsCount;
        private uint m_CurrentPublishRequestsInQueue;
        private uint m_CurrentSubscriptionsCount;
        private ServiceCounterDataType m_DeleteMonitoredItemsCount;
        private ServiceCounterDataType m_DeleteNodesCount;
        private ServiceCounterDataType m_DeleteReferencesCount;
        private ServiceCounterDataType m_DeleteSubscriptionsCount;
        private string m_EndpointUrl;
        private ServiceCounterDataType m_HistoryReadCount;
        private ServiceCounterDataType m_HistoryUpdateCount;
        /// <summary>
        /// The array held here is the same one the getter hands out, so callers and the model share
        /// its elements.
        /// </summary>
        private string[] m_LocaleIds;
        private uint m_MaxResponseMessageSize;
        private ServiceCounterDataType m_ModifyMonitoredItemsCount;
        private ServiceCounterDataType m_ModifySubscriptionCount;
        private ServiceCounterDataType m_PublishCount;
        private ServiceCounterDataType m_QueryFirstCount;
        private ServiceCounterDataType m_QueryNextCount;
        private ServiceCounterDataType m_ReadCount;
        private ServiceCounterDataType m_RegisterNodesCount;
        private ServiceCounterDataType m_RepublishCount;
        private string m_ServerUri;
        private NodeId m_SessionId;
        private string m_SessionName;
        private ServiceCounterDataType m_SetMonitoringModeCount;
        private ServiceCounterDataType m_SetPublishingModeCount;
        private ServiceCounterDataType m_SetTriggeringCount;
        private ServiceCounterDataType m_TotalRequestCount;
        private ServiceCounterDataType m_TransferSubscriptionsCount;
        private ServiceCounterDataType m_TranslateBrowsePathsToNodeIdsCount;
        private uint m_UnauthorizedRequestCount;
        private ServiceCounterDataType m_UnregisterNodesCount;
        /// <summary>
        /// m_WriteCount is the last field. A new property needs a field here, a property with its
        /// own SetField name literal, and a line in the copy block.
        /// </summary>
        private ServiceCounterDataType m_WriteCount;
        #endregion
    }
}
