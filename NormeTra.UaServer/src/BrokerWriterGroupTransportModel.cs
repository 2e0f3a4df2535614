/*
 * Holds a writer group's broker transport settings as four properties and converts between them
 * and BrokerWriterGroupTransportDataType. The internal constructor fills the properties from a
 * record. Update overwrites them from a later record of the same type and then hands that record
 * to the base class. ToDataType builds a new record from the current values. The public
 * constructors make a default or copied model, and each property setter goes through SetField.
 */
using NormeTra.UaBase;


namespace NormeTra.UaServer
{
	/// <summary>
	/// The model for a BrokerWriterGroupTransportModelType instance
	/// </summary>
	[UaTypeDefinition(NodeId = 21136, NamespaceUri = "http://opcfoundation.org/UA/")]
	public class BrokerWriterGroupTransportModel : WriterGroupTransportModel
	{
		/// <summary>
		/// The configuration is read without a null check, so it must not be null. The base part
		/// comes from the base class's parameterless constructor, not from the record.
		/// </summary>
		internal BrokerWriterGroupTransportModel(BrokerWriterGroupTransportDataType configuration)
		{
			AuthenticationProfileUri = configuration.AuthenticationProfileUri;
			QueueName = configuration.QueueName;
			RequestedDeliveryGuarantee = configuration.RequestedDeliveryGuarantee;
			ResourceUri = configuration.ResourceUri;
		}

		#region Public Methods
		internal override StatusCode Update(WriterGroupTransportDataType transportSettings)
		{
			// The as cast yields null for null input and for any other transport record type.
			// Those cases are rejected below without touching any property.
			var configuration = transportSettings as BrokerWriterGroupTransportDataType;
			if (configuration != null)
			{
				AuthenticationProfileUri = configuration.AuthenticationProfileUri;
				QueueName = configuration.QueueName;
				RequestedDeliveryGuarantee = configuration.RequestedDeliveryGuarantee;
				ResourceUri = configuration.ResourceUri;

				// The base update runs only after all four properties are overwritten, and its
				// status becomes the result. A bad base status leaves the new property values in
				// place.
				return base.Update(transportSettings);
			}
			return StatusCodes.BadRequestNotAllowed;
		}

		/// <inheritdoc/>
		internal override WriterGroupTransportDataType ToDataType()
		{
			return new BrokerWriterGroupTransportDataType()
			{
				AuthenticationProfileUri = AuthenticationProfileUri,
				QueueName = QueueName,
				RequestedDeliveryGuarantee = RequestedDeliveryGuarantee,
				ResourceUri = ResourceUri,
			};
		}
		#endregion

		#region Copy Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public BrokerWriterGroupTransportModel()
		:
			this(null, null)
		{
		}

		/// <summary>
		/// Initializes the object as a copy of the specified source.
		/// </summary>
		public BrokerWriterGroupTransportModel(BrokerWriterGroupTransportModel template, DummyArgument dummy = null)
		:
			base(template)
		{
			// A null template, as passed by the default constructor, leaves the three strings null
			// and RequestedDeliveryGuarantee at its enum default.
			if (template != null)
			{
				// String Clone returns the same instance, so the copy shares the template's
				// immutable strings. The ?. keeps a null value null.
				AuthenticationProfileUri = template.AuthenticationProfileUri?.Clone() as System.String;
				QueueName = template.QueueName?.Clone() as System.String;
				RequestedDeliveryGuarantee = template.RequestedDeliveryGuarantee;
				ResourceUri = template.ResourceUri?.Clone() as System.String;
			}
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The AuthenticationProfileUri of the BrokerTransportSettings
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public System.String AuthenticationProfileUri
		{
			get { return m_AuthenticationProfileUri; }

			set
			{
				SetField<System.String>(ref m_AuthenticationProfileUri, value, nameof(AuthenticationProfileUri));
			}
		}

		/// <summary>
		/// The queue name of the Broker instance
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public System.String QueueName
		{
			get { return m_QueueName; }

			set
			{
				SetField<System.String>(ref m_QueueName, value, nameof(QueueName));
			}
		}

		/// <summary>
		/// The requested quality of service to Broker
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public BrokerTransportQualityOfService RequestedDeliveryGuarantee
		{
			get { return m_RequestedDeliveryGuarantee; }

			set
			{
				SetField<BrokerTransportQualityOfService>(ref m_RequestedDeliveryGuarantee, value, nameof(RequestedDeliveryGuarantee));
			}
		}

		/// <summary>
		/// A URI to resources the Brokers uses
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public System.String ResourceUri
		{
			get { return m_ResourceUri; }

			set
			{
				SetField<System.String>(ref m_ResourceUri, value, nameof(ResourceUri));
			}
		}
		#endregion

		#region Private Fields
		private System.String m_AuthenticationProfileUri;
		private System.String m_QueueName;
		private BrokerTransportQualityOfService m_RequestedDeliveryGuarantee;
		private System.String m_ResourceUri;
		#endregion
	}
}
