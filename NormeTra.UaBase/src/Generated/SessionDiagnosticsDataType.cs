using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region SessionDiagnosticsDataType Class
	/// <summary>
	/// The SessionDiagnosticsDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class SessionDiagnosticsDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SessionDiagnosticsDataType()
		{
			// This runs the same defaults as the OnDeserializing hook, so new and deserialized
			// instances start alike.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer does not run constructors, so this hook applies the defaults
			// below before member values are read. Without it, ClientDescription, LocaleIds and
			// every counter would start null on deserialized instances.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// SessionId, SessionName, ServerUri and EndpointUrl start null. The structure-typed
			// members and LocaleIds start as fresh instances.
			m_sessionId = null;
			m_sessionName = null;
			// Only LocaleIds has a setter that keeps its value non-null. ClientDescription and the
			// counters can be set to null later, so this default holds only until a caller or
			// Decode replaces it.
			m_clientDescription = new ApplicationDescription();
			m_serverUri = null;
			m_endpointUrl = null;
			// This is an empty collection rather than null, matching what the LocaleIds setter
			// enforces.
			m_localeIds = new StringCollection();
			m_actualSessionTimeout = (double)0;
			m_maxResponseMessageSize = (uint)0;
			// Both times default to DateTime.MinValue, as the times in ServerStatusDataType do.
			m_clientConnectionTime = DateTime.MinValue;
			m_clientLastContactTime = DateTime.MinValue;
			m_currentSubscriptionsCount = (uint)0;
			m_currentMonitoredItemsCount = (uint)0;
			m_currentPublishRequestsInQueue = (uint)0;
			// Each counter gets its own instance. Sharing one object between fields would make an
			// update to one counter show up in all of them.
			m_totalRequestCount = new ServiceCounterDataType();
			// Unlike its neighbours this member is a uint, not a ServiceCounterDataType. The
			// property, Encode, Decode and Clone all use the uint form.
			m_unauthorizedRequestCount = (uint)0;
			m_readCount = new ServiceCounterDataType();
			m_historyReadCount = new ServiceCounterDataType();
			m_writeCount = new ServiceCounterDataType();
			m_historyUpdateCount = new ServiceCounterDataType();
			m_callCount = new ServiceCounterDataType();
			m_createMonitoredItemsCount = new ServiceCounterDataType();
			m_modifyMonitoredItemsCount = new ServiceCounterDataType();
			m_setMonitoringModeCount = new ServiceCounterDataType();
			m_setTriggeringCount = new ServiceCounterDataType();
			m_deleteMonitoredItemsCount = new ServiceCounterDataType();
			m_createSubscriptionCount = new ServiceCounterDataType();
			m_modifySubscriptionCount = new ServiceCounterDataType();
			m_setPublishingModeCount = new ServiceCounterDataType();
			m_publishCount = new ServiceCounterDataType();
			m_republishCount = new ServiceCounterDataType();
			m_transferSubscriptionsCount = new ServiceCounterDataType();
			m_deleteSubscriptionsCount = new ServiceCounterDataType();
			m_addNodesCount = new ServiceCounterDataType();
			m_addReferencesCount = new ServiceCounterDataType();
			m_deleteNodesCount = new ServiceCounterDataType();
			m_deleteReferencesCount = new ServiceCounterDataType();
			m_browseCount = new ServiceCounterDataType();
			m_browseNextCount = new ServiceCounterDataType();
			m_translateBrowsePathsToNodeIdsCount = new ServiceCounterDataType();
			m_queryFirstCount = new ServiceCounterDataType();
			m_queryNextCount = new ServiceCounterDataType();
			m_registerNodesCount = new ServiceCounterDataType();
			// Initialize covers all 43 fields. A field added without a line here starts at the CLR
			// default, which is null for reference types.
			m_unregisterNodesCount = new ServiceCounterDataType();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The SessionId.
		/// </summary>
		[DataMember(Name = "SessionId", IsRequired = false, Order = 1)]
		public NodeId SessionId
		{
			// SessionId starts null and is passed as it is to WriteNodeId and TypeUtils.Clone.
			get { return m_sessionId; }
			set { m_sessionId = value; }
		}

		/// <summary>
		/// The SessionName.
		/// </summary>
		[DataMember(Name = "SessionName", IsRequired = false, Order = 2)]
		public string SessionName
		{
			get { return m_sessionName; }
			set { m_sessionName = value; }
		}

		/// <summary>
		/// The ClientDescription.
		/// </summary>
		[DataMember(Name = "ClientDescription", IsRequired = false, Order = 3)]
		public ApplicationDescription ClientDescription
		{
			get { return m_clientDescription; }
			set { m_clientDescription = value; }
		}

		/// <summary>
		/// The ServerUri.
		/// </summary>
		[DataMember(Name = "ServerUri", IsRequired = false, Order = 4)]
		public string ServerUri
		{
			get { return m_serverUri; }
			set { m_serverUri = value; }
		}

		/// <summary>
		/// The EndpointUrl.
		/// </summary>
		[DataMember(Name = "EndpointUrl", IsRequired = false, Order = 5)]
		public string EndpointUrl
		{
			get { return m_endpointUrl; }
			set { m_endpointUrl = value; }
		}

		/// <summary>
		/// The LocaleIds.
		/// </summary>
		[DataMember(Name = "LocaleIds", IsRequired = false, Order = 6)]
		public StringCollection LocaleIds
		{
			get { return m_localeIds; }

			set
			{
				// The caller's collection is stored by reference, not copied. Later changes the
				// caller makes to it show up here and in Encode.
				m_localeIds = value;

				// A null assignment is replaced by an empty collection, so the getter never
				// returns null once the object is constructed. Decode assigns through this setter,
				// so a null array from the decoder also ends up as an empty collection.
				if (value == null)
				{
					m_localeIds = new StringCollection();
				}
			}
		}

		/// <summary>
		/// The ActualSessionTimeout.
		/// </summary>
		[DataMember(Name = "ActualSessionTimeout", IsRequired = false, Order = 7)]
		public double ActualSessionTimeout
		{
			// There is no range check, so any double, including zero, negative values or NaN, is
			// stored as given.
			get { return m_actualSessionTimeout; }
			set { m_actualSessionTimeout = value; }
		}

		/// <summary>
		/// The MaxResponseMessageSize.
		/// </summary>
		[DataMember(Name = "MaxResponseMessageSize", IsRequired = false, Order = 8)]
		public uint MaxResponseMessageSize
		{
			// Zero is the initial value, and any uint is accepted.
			get { return m_maxResponseMessageSize; }
			set { m_maxResponseMessageSize = value; }
		}

		/// <summary>
		/// The ClientConnectionTime.
		/// </summary>
		[DataMember(Name = "ClientConnectionTime", IsRequired = false, Order = 9)]
		public DateTime ClientConnectionTime
		{
			// The DateTime is stored as given; its Kind is not adjusted here or in Encode.
			get { return m_clientConnectionTime; }
			set { m_clientConnectionTime = value; }
		}

		/// <summary>
		/// The ClientLastContactTime.
		/// </summary>
		[DataMember(Name = "ClientLastContactTime", IsRequired = false, Order = 10)]
		public DateTime ClientLastContactTime
		{
			get { return m_clientLastContactTime; }
			set { m_clientLastContactTime = value; }
		}

		/// <summary>
		/// The CurrentSubscriptionsCount.
		/// </summary>
		[DataMember(Name = "CurrentSubscriptionsCount", IsRequired = false, Order = 11)]
		public uint CurrentSubscriptionsCount
		{
			get { return m_currentSubscriptionsCount; }
			set { m_currentSubscriptionsCount = value; }
		}

		/// <summary>
		/// The CurrentMonitoredItemsCount.
		/// </summary>
		[DataMember(Name = "CurrentMonitoredItemsCount", IsRequired = false, Order = 12)]
		public uint CurrentMonitoredItemsCount
		{
			get { return m_currentMonitoredItemsCount; }
			set { m_currentMonitoredItemsCount = value; }
		}

		/// <summary>
		/// The CurrentPublishRequestsInQueue.
		/// </summary>
		[DataMember(Name = "CurrentPublishRequestsInQueue", IsRequired = false, Order = 13)]
		public uint CurrentPublishRequestsInQueue
		{
			get { return m_currentPublishRequestsInQueue; }
			set { m_currentPublishRequestsInQueue = value; }
		}

		/// <summary>
		/// The TotalRequestCount.
		/// </summary>
		[DataMember(Name = "TotalRequestCount", IsRequired = false, Order = 14)]
		public ServiceCounterDataType TotalRequestCount
		{
			// This setter accepts null, unlike the LocaleIds setter, and Encode then passes that
			// null to WriteEncodeable.
			get { return m_totalRequestCount; }
			set { m_totalRequestCount = value; }
		}

		/// <summary>
		/// The UnauthorizedRequestCount.
		/// </summary>
		[DataMember(Name = "UnauthorizedRequestCount", IsRequired = false, Order = 15)]
		public uint UnauthorizedRequestCount
		{
			get { return m_unauthorizedRequestCount; }
			set { m_unauthorizedRequestCount = value; }
		}

		/// <summary>
		/// The ReadCount.
		/// </summary>
		[DataMember(Name = "ReadCount", IsRequired = false, Order = 16)]
		public ServiceCounterDataType ReadCount
		{
			get { return m_readCount; }
			set { m_readCount = value; }
		}

		/// <summary>
		/// The HistoryReadCount.
		/// </summary>
		[DataMember(Name = "HistoryReadCount", IsRequired = false, Order = 17)]
		public ServiceCounterDataType HistoryReadCount
		{
			get { return m_historyReadCount; }
			set { m_historyReadCount = value; }
		}

		/// <summary>
		/// The WriteCount.
		/// </summary>
		[DataMember(Name = "WriteCount", IsRequired = false, Order = 18)]
		public ServiceCounterDataType WriteCount
		{
			get { return m_writeCount; }
			set { m_writeCount = value; }
		}

		/// <summary>
		/// The HistoryUpdateCount.
		/// </summary>
		[DataMember(Name = "HistoryUpdateCount", IsRequired = false, Order = 19)]
		public ServiceCounterDataType HistoryUpdateCount
		{
			get { return m_historyUpdateCount; }
			set { m_historyUpdateCount = value; }
		}

		/// <summary>
		/// The CallCount.
		/// </summary>
		[DataMember(Name = "CallCount", IsRequired = false, Order = 20)]
		public ServiceCounterDataType CallCount
		{
			get { return m_callCount; }
			set { m_callCount = value; }
		}

		/// <summary>
		/// The CreateMonitoredItemsCount.
		/// </summary>
		[DataMember(Name = "CreateMonitoredItemsCount", IsRequired = false, Order = 21)]
		public ServiceCounterDataType CreateMonitoredItemsCount
		{
			get { return m_createMonitoredItemsCount; }
			set { m_createMonitoredItemsCount = value; }
		}

		/// <summary>
		/// The ModifyMonitoredItemsCount.
		/// </summary>
		[DataMember(Name = "ModifyMonitoredItemsCount", IsRequired = false, Order = 22)]
		public ServiceCounterDataType ModifyMonitoredItemsCount
		{
			get { return m_modifyMonitoredItemsCount; }
			set { m_modifyMonitoredItemsCount = value; }
		}

		/// <summary>
		/// The SetMonitoringModeCount.
		/// </summary>
		[DataMember(Name = "SetMonitoringModeCount", IsRequired = false, Order = 23)]
		public ServiceCounterDataType SetMonitoringModeCount
		{
			get { return m_setMonitoringModeCount; }
			set { m_setMonitoringModeCount = value; }
		}

		/// <summary>
		/// The SetTriggeringCount.
		/// </summary>
		[DataMember(Name = "SetTriggeringCount", IsRequired = false, Order = 24)]
		public ServiceCounterDataType SetTriggeringCount
		{
			get { return m_setTriggeringCount; }
			set { m_setTriggeringCount = value; }
		}

		/// <summary>
		/// The DeleteMonitoredItemsCount.
		/// </summary>
		[DataMember(Name = "DeleteMonitoredItemsCount", IsRequired = false, Order = 25)]
		public ServiceCounterDataType DeleteMonitoredItemsCount
		{
			get { return m_deleteMonitoredItemsCount; }
			set { m_deleteMonitoredItemsCount = value; }
		}

		/// <summary>
		/// The CreateSubscriptionCount.
		/// </summary>
		[DataMember(Name = "CreateSubscriptionCount", IsRequired = false, Order = 26)]
		public ServiceCounterDataType CreateSubscriptionCount
		{
			get { return m_createSubscriptionCount; }
			set { m_createSubscriptionCount = value; }
		}

		/// <summary>
		/// The ModifySubscriptionCount.
		/// </summary>
		[DataMember(Name = "ModifySubscriptionCount", IsRequired = false, Order = 27)]
		public ServiceCounterDataType ModifySubscriptionCount
		{
			get { return m_modifySubscriptionCount; }
			set { m_modifySubscriptionCount = value; }
		}

		/// <summary>
		/// The SetPublishingModeCount.
		/// </summary>
		[DataMember(Name = "SetPublishingModeCount", IsRequired = false, Order = 28)]
		public ServiceCounterDataType SetPublishingModeCount
		{
			get { return m_setPublishingModeCount; }
			set { m_setPublishingModeCount = value; }
		}

		/// <summary>
		/// The PublishCount.
		/// </summary>
		[DataMember(Name = "PublishCount", IsRequired = false, Order = 29)]
		public ServiceCounterDataType PublishCount
		{
			get { return m_publishCount; }
			set { m_publishCount = value; }
		}

		/// <summary>
		/// The RepublishCount.
		/// </summary>
		[DataMember(Name = "RepublishCount", IsRequired = false, Order = 30)]
		public ServiceCounterDataType RepublishCount
		{
			get { return m_republishCount; }
			set { m_republishCount = value; }
		}

		/// <summary>
		/// The TransferSubscriptionsCount.
		/// </summary>
		[DataMember(Name = "TransferSubscriptionsCount", IsRequired = false, Order = 31)]
		public ServiceCounterDataType TransferSubscriptionsCount
		{
			get { return m_transferSubscriptionsCount; }
			set { m_transferSubscriptionsCount = value; }
		}

		/// <summary>
		/// The DeleteSubscriptionsCount.
		/// </summary>
		[DataMember(Name = "DeleteSubscriptionsCount", IsRequired = false, Order = 32)]
		public ServiceCounterDataType DeleteSubscriptionsCount
		{
			get { return m_deleteSubscriptionsCount; }
			set { m_deleteSubscriptionsCount = value; }
		}

		/// <summary>
		/// The AddNodesCount.
		/// </summary>
		[DataMember(Name = "AddNodesCount", IsRequired = false, Order = 33)]
		public ServiceCounterDataType AddNodesCount
		{
			get { return m_addNodesCount; }
			set { m_addNodesCount = value; }
		}

		/// <summary>
		/// The AddReferencesCount.
		/// </summary>
		[DataMember(Name = "AddReferencesCount", IsRequired = false, Order = 34)]
		public ServiceCounterDataType AddReferencesCount
		{
			get { return m_addReferencesCount; }
			set { m_addReferencesCount = value; }
		}

		/// <summary>
		/// The DeleteNodesCount.
		/// </summary>
		[DataMember(Name = "DeleteNodesCount", IsRequired = false, Order = 35)]
		public ServiceCounterDataType DeleteNodesCount
		{
			get { return m_deleteNodesCount; }
			set { m_deleteNodesCount = value; }
		}

		/// <summary>
		/// The DeleteReferencesCount.
		/// </summary>
		[DataMember(Name = "DeleteReferencesCount", IsRequired = false, Order = 36)]
		public ServiceCounterDataType DeleteReferencesCount
		{
			get { return m_deleteReferencesCount; }
			set { m_deleteReferencesCount = value; }
		}

		/// <summary>
		/// The BrowseCount.
		/// </summary>
		[DataMember(Name = "BrowseCount", IsRequired = false, Order = 37)]
		public ServiceCounterDataType BrowseCount
		{
			get { return m_browseCount; }
			set { m_browseCount = value; }
		}

		/// <summary>
		/// The BrowseNextCount.
		/// </summary>
		[DataMember(Name = "BrowseNextCount", IsRequired = false, Order = 38)]
		public ServiceCounterDataType BrowseNextCount
		{
			get { return m_browseNextCount; }
			set { m_browseNextCount = value; }
		}

		/// <summary>
		/// The TranslateBrowsePathsToNodeIdsCount.
		/// </summary>
		[DataMember(Name = "TranslateBrowsePathsToNodeIdsCount", IsRequired = false, Order = 39)]
		public ServiceCounterDataType TranslateBrowsePathsToNodeIdsCount
		{
			get { return m_translateBrowsePathsToNodeIdsCount; }
			set { m_translateBrowsePathsToNodeIdsCount = value; }
		}

		/// <summary>
		/// The QueryFirstCount.
		/// </summary>
		[DataMember(Name = "QueryFirstCount", IsRequired = false, Order = 40)]
		public ServiceCounterDataType QueryFirstCount
		{
			get { return m_queryFirstCount; }
			set { m_queryFirstCount = value; }
		}

		/// <summary>
		/// The QueryNextCount.
		/// </summary>
		[DataMember(Name = "QueryNextCount", IsRequired = false, Order = 41)]
		public ServiceCounterDataType QueryNextCount
		{
			get { return m_queryNextCount; }
			set { m_queryNextCount = value; }
		}

		/// <summary>
		/// The RegisterNodesCount.
		/// </summary>
		[DataMember(Name = "RegisterNodesCount", IsRequired = false, Order = 42)]
		public ServiceCounterDataType RegisterNodesCount
		{
			get { return m_registerNodesCount; }
			set { m_registerNodesCount = value; }
		}

		/// <summary>
		/// The UnregisterNodesCount.
		/// </summary>
		[DataMember(Name = "UnregisterNodesCount", IsRequired = false, Order = 43)]
		public ServiceCounterDataType UnregisterNodesCount
		{
			get { return m_unregisterNodesCount; }
			set { m_unregisterNodesCount = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for SessionDiagnosticsDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.SessionDiagnosticsDataType; } }

		/// <summary>
		/// The BinaryEncodingId for SessionDiagnosticsDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.SessionDiagnosticsDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for SessionDiagnosticsDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.SessionDiagnosticsDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// The 43 writes follow DataMember Order 1 to 43 and must stay in step with Decode,
			// which reads binary streams by position. Adding or moving a field means updating
			// Initialize, the property, Encode, Decode, IsEqual, Clone and the field list
			// together.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("SessionId", SessionId);
			encoder.WriteString("SessionName", SessionName);
			encoder.WriteEncodeable("ClientDescription", ClientDescription, typeof(ApplicationDescription));
			encoder.WriteString("ServerUri", ServerUri);
			encoder.WriteString("EndpointUrl", EndpointUrl);
			// LocaleIds is read through the getter, and the setter keeps it non-null.
			encoder.WriteStringArray("LocaleIds", LocaleIds);
			encoder.WriteDouble("ActualSessionTimeout", ActualSessionTimeout);
			encoder.WriteUInt32("MaxResponseMessageSize", MaxResponseMessageSize);
			encoder.WriteDateTime("ClientConnectionTime", ClientConnectionTime);
			encoder.WriteDateTime("ClientLastContactTime", ClientLastContactTime);
			encoder.WriteUInt32("CurrentSubscriptionsCount", CurrentSubscriptionsCount);
			encoder.WriteUInt32("CurrentMonitoredItemsCount", CurrentMonitoredItemsCount);
			encoder.WriteUInt32("CurrentPublishRequestsInQueue", CurrentPublishRequestsInQueue);
			// TotalRequestCount precedes UnauthorizedRequestCount, matching their Order values 14
			// and 15.
			encoder.WriteEncodeable("TotalRequestCount", TotalRequestCount, typeof(ServiceCounterDataType));
			// UnauthorizedRequestCount is a plain uint sitting between structure-typed counters.
			// Its position and its WriteUInt32 call must match the ReadUInt32 in Decode.
			encoder.WriteUInt32("UnauthorizedRequestCount", UnauthorizedRequestCount);
			encoder.WriteEncodeable("ReadCount", ReadCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("HistoryReadCount", HistoryReadCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("WriteCount", WriteCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("HistoryUpdateCount", HistoryUpdateCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("CallCount", CallCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("CreateMonitoredItemsCount", CreateMonitoredItemsCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("ModifyMonitoredItemsCount", ModifyMonitoredItemsCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("SetMonitoringModeCount", SetMonitoringModeCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("SetTriggeringCount", SetTriggeringCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("DeleteMonitoredItemsCount", DeleteMonitoredItemsCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("CreateSubscriptionCount", CreateSubscriptionCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("ModifySubscriptionCount", ModifySubscriptionCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("SetPublishingModeCount", SetPublishingModeCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("PublishCount", PublishCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("RepublishCount", RepublishCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("TransferSubscriptionsCount", TransferSubscriptionsCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("DeleteSubscriptionsCount", DeleteSubscriptionsCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("AddNodesCount", AddNodesCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("AddReferencesCount", AddReferencesCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("DeleteNodesCount", DeleteNodesCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("DeleteReferencesCount", DeleteReferencesCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("BrowseCount", BrowseCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("BrowseNextCount", BrowseNextCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("TranslateBrowsePathsToNodeIdsCount", TranslateBrowsePathsToNodeIdsCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("QueryFirstCount", QueryFirstCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("QueryNextCount", QueryNextCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("RegisterNodesCount", RegisterNodesCount, typeof(ServiceCounterDataType));
			encoder.WriteEncodeable("UnregisterNodesCount", UnregisterNodesCount, typeof(ServiceCounterDataType));

			// This must pair with the PushNamespace at the top so the encoder's namespace stack is
			// balanced for the enclosing structure.
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			// Values are assigned through the properties, so the LocaleIds null guard applies.
			// Every other property keeps whatever the decoder returns, null included.
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			SessionId = decoder.ReadNodeId("SessionId");
			SessionName = decoder.ReadString("SessionName");
			// The cast throws InvalidCastException if the decoder returns an object of another
			// type. A null result passes the cast.
			ClientDescription = (ApplicationDescription)decoder.ReadEncodeable("ClientDescription", typeof(ApplicationDescription));
			ServerUri = decoder.ReadString("ServerUri");
			EndpointUrl = decoder.ReadString("EndpointUrl");
			// The array read here goes through the LocaleIds setter, which turns null into an
			// empty collection.
			LocaleIds = decoder.ReadStringArray("LocaleIds");
			ActualSessionTimeout = decoder.ReadDouble("ActualSessionTimeout");
			MaxResponseMessageSize = decoder.ReadUInt32("MaxResponseMessageSize");
			ClientConnectionTime = decoder.ReadDateTime("ClientConnectionTime");
			ClientLastContactTime = decoder.ReadDateTime("ClientLastContactTime");
			CurrentSubscriptionsCount = decoder.ReadUInt32("CurrentSubscriptionsCount");
			CurrentMonitoredItemsCount = decoder.ReadUInt32("CurrentMonitoredItemsCount");
			CurrentPublishRequestsInQueue = decoder.ReadUInt32("CurrentPublishRequestsInQueue");
			TotalRequestCount = (ServiceCounterDataType)decoder.ReadEncodeable("TotalRequestCount", typeof(ServiceCounterDataType));
			UnauthorizedRequestCount = decoder.ReadUInt32("UnauthorizedRequestCount");
			ReadCount = (ServiceCounterDataType)decoder.ReadEncodeable("ReadCount", typeof(ServiceCounterDataType));
			HistoryReadCount = (ServiceCounterDataType)decoder.ReadEncodeable("HistoryReadCount", typeof(ServiceCounterDataType));
			WriteCount = (ServiceCounterDataType)decoder.ReadEncodeable("WriteCount", typeof(ServiceCounterDataType));
			HistoryUpdateCount = (ServiceCounterDataType)decoder.ReadEncodeable("HistoryUpdateCount", typeof(ServiceCounterDataType));
			CallCount = (ServiceCounterDataType)decoder.ReadEncodeable("CallCount", typeof(ServiceCounterDataType));
			CreateMonitoredItemsCount = (ServiceCounterDataType)decoder.ReadEncodeable("CreateMonitoredItemsCount", typeof(ServiceCounterDataType));
			ModifyMonitoredItemsCount = (ServiceCounterDataType)decoder.ReadEncodeable("ModifyMonitoredItemsCount", typeof(ServiceCounterDataType));
			SetMonitoringModeCount = (ServiceCounterDataType)decoder.ReadEncodeable("SetMonitoringModeCount", typeof(ServiceCounterDataType));
			SetTriggeringCount = (ServiceCounterDataType)decoder.ReadEncodeable("SetTriggeringCount", typeof(ServiceCounterDataType));
			DeleteMonitoredItemsCount = (ServiceCounterDataType)decoder.ReadEncodeable("DeleteMonitoredItemsCount", typeof(ServiceCounterDataType));
			CreateSubscriptionCount = (ServiceCounterDataType)decoder.ReadEncodeable("CreateSubscriptionCount", typeof(ServiceCounterDataType));
			ModifySubscriptionCount = (ServiceCounterDataType)decoder.ReadEncodeable("ModifySubscriptionCount", typeof(ServiceCounterDataType));
			SetPublishingModeCount = (ServiceCounterDataType)decoder.ReadEncodeable("SetPublishingModeCount", typeof(ServiceCounterDataType));
			PublishCount = (ServiceCounterDataType)decoder.ReadEncodeable("PublishCount", typeof(ServiceCounterDataType));
			RepublishCount = (ServiceCounterDataType)decoder.ReadEncodeable("RepublishCount", typeof(ServiceCounterDataType));
			TransferSubscriptionsCount = (ServiceCounterDataType)decoder.ReadEncodeable("TransferSubscriptionsCount", typeof(ServiceCounterDataType));
			DeleteSubscriptionsCount = (ServiceCounterDataType)decoder.ReadEncodeable("DeleteSubscriptionsCount", typeof(ServiceCounterDataType));
			AddNodesCount = (ServiceCounterDataType)decoder.ReadEncodeable("AddNodesCount", typeof(ServiceCounterDataType));
			AddReferencesCount = (ServiceCounterDataType)decoder.ReadEncodeable("AddReferencesCount", typeof(ServiceCounterDataType));
			DeleteNodesCount = (ServiceCounterDataType)decoder.ReadEncodeable("DeleteNodesCount", typeof(ServiceCounterDataType));
			DeleteReferencesCount = (ServiceCounterDataType)decoder.ReadEncodeable("DeleteReferencesCount", typeof(ServiceCounterDataType));
			BrowseCount = (ServiceCounterDataType)decoder.ReadEncodeable("BrowseCount", typeof(ServiceCounterDataType));
			BrowseNextCount = (ServiceCounterDataType)decoder.ReadEncodeable("BrowseNextCount", typeof(ServiceCounterDataType));
			TranslateBrowsePathsToNodeIdsCount = (ServiceCounterDataType)decoder.ReadEncodeable("TranslateBrowsePathsToNodeIdsCount", typeof(ServiceCounterDataType));
			QueryFirstCount = (ServiceCounterDataType)decoder.ReadEncodeable("QueryFirstCount", typeof(ServiceCounterDataType));
			QueryNextCount = (ServiceCounterDataType)decoder.ReadEncodeable("QueryNextCount", typeof(ServiceCounterDataType));
			RegisterNodesCount = (ServiceCounterDataType)decoder.ReadEncodeable("RegisterNodesCount", typeof(ServiceCounterDataType));
			UnregisterNodesCount = (ServiceCounterDataType)decoder.ReadEncodeable("UnregisterNodesCount", typeof(ServiceCounterDataType));

			// This must pair with the PushNamespace at the top so the decoder's namespace stack is
			// balanced for the enclosing structure.
			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// Reference identity skips all 43 field comparisons.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			// Derived types pass this cast and are compared on these fields only. A null argument
			// fails the cast and the method returns false.
			SessionDiagnosticsDataType value = encodeable as SessionDiagnosticsDataType;

			if (value == null)
			{
				return false;
			}

			// Fields are compared in declaration order and the first mismatch returns false. The
			// result for each member depends on TypeUtils.IsEqual for that member's type.
			if (!TypeUtils.IsEqual(m_sessionId, value.m_sessionId)) return false;
			if (!TypeUtils.IsEqual(m_sessionName, value.m_sessionName)) return false;
			if (!TypeUtils.IsEqual(m_clientDescription, value.m_clientDescription)) return false;
			if (!TypeUtils.IsEqual(m_serverUri, value.m_serverUri)) return false;
			if (!TypeUtils.IsEqual(m_endpointUrl, value.m_endpointUrl)) return false;
			// Because the setter turns null into an empty collection, an instance given null and
			// one given an empty collection hold the same state here.
			if (!TypeUtils.IsEqual(m_localeIds, value.m_localeIds)) return false;
			if (!TypeUtils.IsEqual(m_actualSessionTimeout, value.m_actualSessionTimeout)) return false;
			if (!TypeUtils.IsEqual(m_maxResponseMessageSize, value.m_maxResponseMessageSize)) return false;
			if (!TypeUtils.IsEqual(m_clientConnectionTime, value.m_clientConnectionTime)) return false;
			if (!TypeUtils.IsEqual(m_clientLastContactTime, value.m_clientLastContactTime)) return false;
			if (!TypeUtils.IsEqual(m_currentSubscriptionsCount, value.m_currentSubscriptionsCount)) return false;
			if (!TypeUtils.IsEqual(m_currentMonitoredItemsCount, value.m_currentMonitoredItemsCount)) return false;
			if (!TypeUtils.IsEqual(m_currentPublishRequestsInQueue, value.m_currentPublishRequestsInQueue)) return false;
			if (!TypeUtils.IsEqual(m_totalRequestCount, value.m_totalRequestCount)) return false;
			if (!TypeUtils.IsEqual(m_unauthorizedRequestCount, value.m_unauthorizedRequestCount)) return false;
			if (!TypeUtils.IsEqual(m_readCount, value.m_readCount)) return false;
			if (!TypeUtils.IsEqual(m_historyReadCount, value.m_historyReadCount)) return false;
			if (!TypeUtils.IsEqual(m_writeCount, value.m_writeCount)) return false;
			if (!TypeUtils.IsEqual(m_historyUpdateCount, value.m_historyUpdateCount)) return false;
			if (!TypeUtils.IsEqual(m_callCount, value.m_callCount)) return false;
			if (!TypeUtils.IsEqual(m_createMonitoredItemsCount, value.m_createMonitoredItemsCount)) return false;
			if (!TypeUtils.IsEqual(m_modifyMonitoredItemsCount, value.m_modifyMonitoredItemsCount)) return false;
			if (!TypeUtils.IsEqual(m_setMonitoringModeCount, value.m_setMonitoringModeCount)) return false;
			if (!TypeUtils.IsEqual(m_setTriggeringCount, value.m_setTriggeringCount)) return false;
			if (!TypeUtils.IsEqual(m_deleteMonitoredItemsCount, value.m_deleteMonitoredItemsCount)) return false;
			if (!TypeUtils.IsEqual(m_createSubscriptionCount, value.m_createSubscriptionCount)) return false;
			if (!TypeUtils.IsEqual(m_modifySubscriptionCount, value.m_modifySubscriptionCount)) return false;
			if (!TypeUtils.IsEqual(m_setPublishingModeCount, value.m_setPublishingModeCount)) return false;
			if (!TypeUtils.IsEqual(m_publishCount, value.m_publishCount)) return false;
			if (!TypeUtils.IsEqual(m_republishCount, value.m_republishCount)) return false;
			if (!TypeUtils.IsEqual(m_transferSubscriptionsCount, value.m_transferSubscriptionsCount)) return false;
			if (!TypeUtils.IsEqual(m_deleteSubscriptionsCount, value.m_deleteSubscriptionsCount)) return false;
			if (!TypeUtils.IsEqual(m_addNodesCount, value.m_addNodesCount)) return false;
			if (!TypeUtils.IsEqual(m_addReferencesCount, value.m_addReferencesCount)) return false;
			if (!TypeUtils.IsEqual(m_deleteNodesCount, value.m_deleteNodesCount)) return false;
			if (!TypeUtils.IsEqual(m_deleteReferencesCount, value.m_deleteReferencesCount)) return false;
			if (!TypeUtils.IsEqual(m_browseCount, value.m_browseCount)) return false;
			if (!TypeUtils.IsEqual(m_browseNextCount, value.m_browseNextCount)) return false;
			if (!TypeUtils.IsEqual(m_translateBrowsePathsToNodeIdsCount, value.m_translateBrowsePathsToNodeIdsCount)) return false;
			if (!TypeUtils.IsEqual(m_queryFirstCount, value.m_queryFirstCount)) return false;
			if (!TypeUtils.IsEqual(m_queryNextCount, value.m_queryNextCount)) return false;
			if (!TypeUtils.IsEqual(m_registerNodesCount, value.m_registerNodesCount)) return false;
			// A field added to the class needs its own comparison line here, or equality ignores
			// it.
			if (!TypeUtils.IsEqual(m_unregisterNodesCount, value.m_unregisterNodesCount)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone keeps the runtime type and copies every field. Each field is then
			// replaced by what TypeUtils.Clone returns, so the clone holds its own references
			// wherever TypeUtils.Clone returns a new object.
			SessionDiagnosticsDataType clone = (SessionDiagnosticsDataType)this.MemberwiseClone();

			clone.m_sessionId = (NodeId)TypeUtils.Clone(m_sessionId);
			// Strings are immutable, so sharing or copying them gives the same observable result.
			clone.m_sessionName = (string)TypeUtils.Clone(m_sessionName);
			clone.m_clientDescription = (ApplicationDescription)TypeUtils.Clone(m_clientDescription);
			clone.m_serverUri = (string)TypeUtils.Clone(m_serverUri);
			clone.m_endpointUrl = (string)TypeUtils.Clone(m_endpointUrl);
			// This writes the field directly, bypassing the LocaleIds setter and its null guard.
			clone.m_localeIds = (StringCollection)TypeUtils.Clone(m_localeIds);
			// For double, uint and DateTime the value was already copied by MemberwiseClone. The
			// boxed round trip through TypeUtils.Clone yields the same value.
			clone.m_actualSessionTimeout = (double)TypeUtils.Clone(m_actualSessionTimeout);
			clone.m_maxResponseMessageSize = (uint)TypeUtils.Clone(m_maxResponseMessageSize);
			clone.m_clientConnectionTime = (DateTime)TypeUtils.Clone(m_clientConnectionTime);
			clone.m_clientLastContactTime = (DateTime)TypeUtils.Clone(m_clientLastContactTime);
			clone.m_currentSubscriptionsCount = (uint)TypeUtils.Clone(m_currentSubscriptionsCount);
			clone.m_currentMonitoredItemsCount = (uint)TypeUtils.Clone(m_currentMonitoredItemsCount);
			clone.m_currentPublishRequestsInQueue = (uint)TypeUtils.Clone(m_currentPublishRequestsInQueue);
			clone.m_totalRequestCount = (ServiceCounterDataType)TypeUtils.Clone(m_totalRequestCount);
			clone.m_unauthorizedRequestCount = (uint)TypeUtils.Clone(m_unauthorizedRequestCount);
			clone.m_readCount = (ServiceCounterDataType)TypeUtils.Clone(m_readCount);
			clone.m_historyReadCount = (ServiceCounterDataType)TypeUtils.Clone(m_historyReadCount);
			clone.m_writeCount = (ServiceCounterDataType)TypeUtils.Clone(m_writeCount);
			clone.m_historyUpdateCount = (ServiceCounterDataType)TypeUtils.Clone(m_historyUpdateCount);
			clone.m_callCount = (ServiceCounterDataType)TypeUtils.Clone(m_callCount);
			clone.m_createMonitoredItemsCount = (ServiceCounterDataType)TypeUtils.Clone(m_createMonitoredItemsCount);
			clone.m_modifyMonitoredItemsCount = (ServiceCounterDataType)TypeUtils.Clone(m_modifyMonitoredItemsCount);
			clone.m_setMonitoringModeCount = (ServiceCounterDataType)TypeUtils.Clone(m_setMonitoringModeCount);
			clone.m_setTriggeringCount = (ServiceCounterDataType)TypeUtils.Clone(m_setTriggeringCount);
			clone.m_deleteMonitoredItemsCount = (ServiceCounterDataType)TypeUtils.Clone(m_deleteMonitoredItemsCount);
			clone.m_createSubscriptionCount = (ServiceCounterDataType)TypeUtils.Clone(m_createSubscriptionCount);
			clone.m_modifySubscriptionCount = (ServiceCounterDataType)TypeUtils.Clone(m_modifySubscriptionCount);
			clone.m_setPublishingModeCount = (ServiceCounterDataType)TypeUtils.Clone(m_setPublishingModeCount);
			clone.m_publishCount = (ServiceCounterDataType)TypeUtils.Clone(m_publishCount);
			clone.m_republishCount = (ServiceCounterDataType)TypeUtils.Clone(m_republishCount);
			clone.m_transferSubscriptionsCount = (ServiceCounterDataType)TypeUtils.Clone(m_transferSubscriptionsCount);
			clone.m_deleteSubscriptionsCount = (ServiceCounterDataType)TypeUtils.Clone(m_deleteSubscriptionsCount);
			clone.m_addNodesCount = (ServiceCounterDataType)TypeUtils.Clone(m_addNodesCount);
			clone.m_addReferencesCount = (ServiceCounterDataType)TypeUtils.Clone(m_addReferencesCount);
			clone.m_deleteNodesCount = (ServiceCounterDataType)TypeUtils.Clone(m_deleteNodesCount);
			clone.m_deleteReferencesCount = (ServiceCounterDataType)TypeUtils.Clone(m_deleteReferencesCount);
			clone.m_browseCount = (ServiceCounterDataType)TypeUtils.Clone(m_browseCount);
			clone.m_browseNextCount = (ServiceCounterDataType)TypeUtils.Clone(m_browseNextCount);
			clone.m_translateBrowsePathsToNodeIdsCount = (ServiceCounterDataType)TypeUtils.Clone(m_translateBrowsePathsToNodeIdsCount);
			clone.m_queryFirstCount = (ServiceCounterDataType)TypeUtils.Clone(m_queryFirstCount);
			clone.m_queryNextCount = (ServiceCounterDataType)TypeUtils.Clone(m_queryNextCount);
			clone.m_registerNodesCount = (ServiceCounterDataType)TypeUtils.Clone(m_registerNodesCount);
			// A reference field added to the class but left out of this list would be shared
			// between source and clone by MemberwiseClone.
			clone.m_unregisterNodesCount = (ServiceCounterDataType)TypeUtils.Clone(m_unregisterNodesCount);

			return clone;
		}
		#endregion

		#region Private Fields
		/// <summary>
		/// The declaration order of these fields does not affect the wire format; the DataMember
		/// Order values and the Encode sequence do.
		/// </summary>
		private NodeId m_sessionId;
		private string m_sessionName;
		private ApplicationDescription m_clientDescription;
		private string m_serverUri;
		private string m_endpointUrl;
		private StringCollection m_localeIds;
		private double m_actualSessionTimeout;
		private uint m_maxResponseMessageSize;
		private DateTime m_clientConnectionTime;
		private DateTime m_clientLastContactTime;
		private uint m_currentSubscriptionsCount;
		private uint m_currentMonitoredItemsCount;
		private uint m_currentPublishRequestsInQueue;
		private ServiceCounterDataType m_totalRequestCount;
		private uint m_unauthorizedRequestCount;
		private ServiceCounterDataType m_readCount;
		private ServiceCounterDataType m_historyReadCount;
		private ServiceCounterDataType m_writeCount;
		private ServiceCounterDataType m_historyUpdateCount;
		private ServiceCounterDataType m_callCount;
		private ServiceCounterDataType m_createMonitoredItemsCount;
		private ServiceCounterDataType m_modifyMonitoredItemsCount;
		private ServiceCounterDataType m_setMonitoringModeCount;
		private ServiceCounterDataType m_setTriggeringCount;
		private ServiceCounterDataType m_deleteMonitoredItemsCount;
		private ServiceCounterDataType m_createSubscriptionCount;
		private ServiceCounterDataType m_modifySubscriptionCount;
		private ServiceCounterDataType m_setPublishingModeCount;
		private ServiceCounterDataType m_publishCount;
		private ServiceCounterDataType m_republishCount;
		private ServiceCounterDataType m_transferSubscriptionsCount;
		private ServiceCounterDataType m_deleteSubscriptionsCount;
		private ServiceCounterDataType m_addNodesCount;
		private ServiceCounterDataType m_addReferencesCount;
		private ServiceCounterDataType m_deleteNodesCount;
		private ServiceCounterDataType m_deleteReferencesCount;
		private ServiceCounterDataType m_browseCount;
		private ServiceCounterDataType m_browseNextCount;
		private ServiceCounterDataType m_translateBrowsePathsToNodeIdsCount;
		private ServiceCounterDataType m_queryFirstCount;
		private ServiceCounterDataType m_queryNextCount;
		private ServiceCounterDataType m_registerNodesCount;
		private ServiceCounterDataType m_unregisterNodesCount;
		#endregion
	}
	#endregion
}
