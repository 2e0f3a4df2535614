// ReSharper disable All

using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <remarks/>
	[UaTypeDefinition(NodeId = 21142u, NamespaceUri = Namespaces.OpcUa)]
	public class BrokerDataSetReaderTransportModel : DataSetReaderTransportModel
	{
		#region #region Private State Variables
		/// <summary>
		/// After the default constructor, which passes a null template, the strings stay null and
		/// the delivery guarantee holds the enum's zero value.
		/// </summary>
		private string m_AuthenticationProfileUri;
		private string m_MetaDataQueueName;
		private string m_QueueName;
		private BrokerTransportQualityOfService m_RequestedDeliveryGuarantee;
		private string m_ResourceUri;
		#endregion
		
		#region #region Protected Operations

		/// <summary>
		/// The configuration must be non-null, since each member is read without a check; all five
		/// values go through the property setters.
		/// </summary>
		internal BrokerDataSetReaderTransportModel(BrokerDataSetReaderTransportDataType configuration)
		{
			AuthenticationProfileUri = configuration.AuthenticationProfileUri;
			MetaDataQueueName = configuration.MetaDataQueueName;
			QueueName = configuration.QueueName;
			RequestedDeliveryGuarantee = configuration.RequestedDeliveryGuarantee;
			ResourceUri = configuration.ResourceUri;
		}

		/// <summary>
		/// Updates the object.
		/// </summary>
		internal override StatusCode Update(DataSetReaderTransportDataType transportSettings)
		{
			// The cast yields null both for a null argument and for settings of another reader
			// transport subtype.
			BrokerDataSetReaderTransportDataType configuration = transportSettings as BrokerDataSetReaderTransportDataType;

			// Only a matching broker configuration is applied; all five properties are
			// overwritten, so a null string in the configuration clears the current value.
			if (configuration != null)
			{
				AuthenticationProfileUri = configuration.AuthenticationProfileUri;
				MetaDataQueueName = configuration.MetaDataQueueName;
				QueueName = configuration.QueueName;
				RequestedDeliveryGuarantee = configuration.RequestedDeliveryGuarantee;
				ResourceUri = configuration.ResourceUri;
				// Good is returned only after every property has been assigned.
				return StatusCodes.Good;
			}

			// Rejected input leaves every property as it was.
			return StatusCodes.BadRequestNotAllowed;
		}

		/// <summary>
		/// Converts the object to a data type.
		/// </summary>
		internal override DataSetReaderTransportDataType ToDataType()
		{
			// A new object is built on each call and filled from the properties; the strings are
			// shared references and the delivery guarantee is copied by value, so changing the
			// result does not alter this model.
			BrokerDataSetReaderTransportDataType value = new BrokerDataSetReaderTransportDataType();
			value.AuthenticationProfileUri = this.AuthenticationProfileUri;
			value.MetaDataQueueName = this.MetaDataQueueName;
			value.QueueName = this.QueueName;
			value.RequestedDeliveryGuarantee = this.RequestedDeliveryGuarantee;
			value.ResourceUri = this.ResourceUri;
			return value;
		}
		#endregion
		#region Constructors
		/// <remarks />
		public BrokerDataSetReaderTransportModel() : this(null, null)
		{
		}
		
		/// <remarks />
		public BrokerDataSetReaderTransportModel(BrokerDataSetReaderTransportModel template, DummyArgument dummy = null) : base(template)
		{
			// With a null template only the base constructor runs, so no field declared here is
			// set.
			if (template != null)
			{
				// String.Clone returns the same instance, so the string is shared rather than
				// duplicated; as strings are immutable this acts like a copy, and a null source
				// stays null.
				AuthenticationProfileUri = (string)((template.AuthenticationProfileUri == null) ? null : (template.AuthenticationProfileUri.Clone() as string));
				MetaDataQueueName = (string)((template.MetaDataQueueName == null) ? null : (template.MetaDataQueueName.Clone() as string));
				QueueName = (string)((template.QueueName == null) ? null : (template.QueueName.Clone() as string));
				// An enum is a value type, so plain assignment copies it and no null check is
				// needed.
				RequestedDeliveryGuarantee = template.RequestedDeliveryGuarantee;
				ResourceUri = (string)((template.ResourceUri == null) ? null : (template.ResourceUri.Clone() as string));
			}
		}
		#endregion
		
		#region Public Properties

		/// <remarks />
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string AuthenticationProfileUri
		{
			get { return m_AuthenticationProfileUri; }
			set { SetField(ref m_AuthenticationProfileUri, value, nameof(AuthenticationProfileUri)); }
		}

		/// <remarks />
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string MetaDataQueueName
		{
			get { return m_MetaDataQueueName; }
			set { SetField(ref m_MetaDataQueueName, value, nameof(MetaDataQueueName)); }
		}

		/// <remarks />
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string QueueName
		{
			get { return m_QueueName; }
			set { SetField(ref m_QueueName, value, nameof(QueueName)); }
		}

		/// <remarks />
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public BrokerTransportQualityOfService RequestedDeliveryGuarantee
		{
			get { return m_RequestedDeliveryGuarantee; }
			set { SetField(ref m_RequestedDeliveryGuarantee, value, nameof(RequestedDeliveryGuarantee)); }
		}

		/// <remarks />
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string ResourceUri
		{
			get { return m_ResourceUri; }
			set { SetField(ref m_ResourceUri, value, nameof(ResourceUri)); }
		}
		#endregion
	}
}
