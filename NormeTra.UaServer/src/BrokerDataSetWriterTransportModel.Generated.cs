// ReSharper disable All

using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <remarks/>
	[UaTypeDefinition(NodeId = 21138u, NamespaceUri = Namespaces.OpcUa)]
	public class BrokerDataSetWriterTransportModel : DataSetWriterTransportModel
	{
		#region #region Private State Variables
		/// <summary>
		/// After the default constructor these hold null strings, 0.0 for the update time and the
		/// enum's zero value, because no template is copied.
		/// </summary>
		private string m_AuthenticationProfileUri;
		private string m_MetaDataQueueName;
		private double m_MetaDataUpdateTime;
		private string m_QueueName;
		private BrokerTransportQualityOfService m_RequestedDeliveryGuarantee;
		private string m_ResourceUri;
		#endregion
		
		#region #region Protected Operations

		/// <summary>
		/// The configuration must be non-null, since each member is read without a check; all six
		/// values go through the property setters.
		/// </summary>
		internal BrokerDataSetWriterTransportModel(BrokerDataSetWriterTransportDataType configuration)
		{
			AuthenticationProfileUri = configuration.AuthenticationProfileUri;
			MetaDataQueueName = configuration.MetaDataQueueName;
			// The double is taken as is; no range check is made here, so zero or negative values
			// are stored unchanged.
			MetaDataUpdateTime = configuration.MetaDataUpdateTime;
			QueueName = configuration.QueueName;
			RequestedDeliveryGuarantee = configuration.RequestedDeliveryGuarantee;
			ResourceUri = configuration.ResourceUri;
		}

		/// <summary>
		/// Updates the object.
		/// </summary>
		internal override StatusCode Update(DataSetWriterTransportDataType transportSettings)
		{
			// The cast yields null both for a null argument and for settings of another writer
			// transport subtype.
			BrokerDataSetWriterTransportDataType configuration = transportSettings as BrokerDataSetWriterTransportDataType;

			// Only a matching broker configuration is applied; all six properties are overwritten,
			// so a null string in the configuration clears the current value.
			if (configuration != null)
			{
				AuthenticationProfileUri = configuration.AuthenticationProfileUri;
				MetaDataQueueName = configuration.MetaDataQueueName;
				MetaDataUpdateTime = configuration.MetaDataUpdateTime;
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
		internal override DataSetWriterTransportDataType ToDataType()
		{
			// A new object is built on each call; the strings are shared references while the
			// update time and delivery guarantee are copied by value, so changing the result does
			// not alter this model.
			BrokerDataSetWriterTransportDataType value = new BrokerDataSetWriterTransportDataType();
			value.AuthenticationProfileUri = this.AuthenticationProfileUri;
			value.MetaDataQueueName = this.MetaDataQueueName;
			value.MetaDataUpdateTime = this.MetaDataUpdateTime;
			value.QueueName = this.QueueName;
			value.RequestedDeliveryGuarantee = this.RequestedDeliveryGuarantee;
			value.ResourceUri = this.ResourceUri;
			return value;
		}
		#endregion
		#region Constructors
		/// <remarks />
		public BrokerDataSetWriterTransportModel() : this(null, null)
		{
		}
		
		/// <remarks />
		public BrokerDataSetWriterTransportModel(BrokerDataSetWriterTransportModel template, DummyArgument dummy = null) : base(template)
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
				// The update time here and the delivery guarantee below are value types, so plain
				// assignment copies them without a null check.
				MetaDataUpdateTime = template.MetaDataUpdateTime;
				QueueName = (string)((template.QueueName == null) ? null : (template.QueueName.Clone() as string));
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
		public double MetaDataUpdateTime
		{
			get { return m_MetaDataUpdateTime; }
			set { SetField(ref m_MetaDataUpdateTime, value, nameof(MetaDataUpdateTime)); }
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
