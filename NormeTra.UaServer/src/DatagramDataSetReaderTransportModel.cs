using System.Collections.Generic;
using NormeTra.UaBase;


namespace NormeTra.UaServer
{
	/// <summary>
	/// The model for a DatagramDataSetReaderTransportModelType instance
	/// </summary>
	[UaTypeDefinition(NodeId = 24016, NamespaceUri = "http://opcfoundation.org/UA/")]
	public class DatagramDataSetReaderTransportModel : DataSetReaderTransportModel
	{
		internal DatagramDataSetReaderTransportModel(DatagramDataSetReaderTransportDataType configuration)
		{
			// The record must not be null; Create receives the record's address, which may be
			// null.
			Address = NetworkAddressModel.Create(configuration.Address);
			DatagramQos = configuration.DatagramQos?.ToArray();
			QosCategory = configuration.QosCategory;
			Topic = configuration.Topic;
		}

		#region Public Methods
		/// <summary>
		/// Only a datagram reader record is accepted; the address is checked first, so a failure
		/// returns before any other field changes.
		/// </summary>
		internal override StatusCode Update(DataSetReaderTransportDataType transportSettings)
		{
			var configuration = transportSettings as DatagramDataSetReaderTransportDataType;
			if (configuration != null)
			{
				// The existing address is updated in place; if the model has none, an incoming
				// address is refused, and a null incoming address is accepted.
				if (Address != null)
				{
					var response = Address.Update(configuration.Address);
					if (response.IsBad())
					{
						return response;
					}
				}
				else if (configuration.Address != null)
				{
					return StatusCodes.BadRequestNotAllowed;
				}

				// These fields are overwritten even when the record holds null for them.
				DatagramQos = configuration.DatagramQos?.ToArray();
				QosCategory = configuration.QosCategory;
				Topic = configuration.Topic;

				return StatusCodes.Good;
			}
			return StatusCodes.BadRequestNotAllowed;
		}

		/// <inheritdoc/>
		internal override DataSetReaderTransportDataType ToDataType()
		{
			// A model without an address is converted to a record with a null address.
			return new DatagramDataSetReaderTransportDataType()
			{
				Address = Address?.ToDataType(),
				DatagramQos = DatagramQos,
				QosCategory = QosCategory,
				Topic = Topic,
			};
		}
		#endregion

		#region Copy Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public DatagramDataSetReaderTransportModel()
		:
			this(null, null)
		{
		}

		/// <summary>
		/// Initializes the object as a copy of the specified source.
		/// </summary>
		public DatagramDataSetReaderTransportModel(DatagramDataSetReaderTransportModel template, DummyArgument dummy = null)
		:
			base(template)
		{
			// A null template leaves every property null, Address included.
			if (template != null)
			{
				if (template.Address != null)
				{
					Address = new NetworkAddressModel(template.Address);
				}

				if (template.DatagramQos != null)
				{
					// Clone copies only the array, so the template and the copy share the same QoS
					// elements.
					DatagramQos = template.DatagramQos.Clone() as ReceiveQosDataType[];
				}

				if (template.QosCategory != null)
				{
					QosCategory = template.QosCategory.Clone() as System.String;
				}

				if (template.Topic != null)
				{
					Topic = template.Topic.Clone() as System.String;
				}
			}
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// This property specifies where the DataSetReader will listen for incoming messages
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public NetworkAddressModel Address { get; set; }

		/// <summary>
		/// List of QoS parameters for the unicast or multicast datagrams sent by the DataSetReader
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public ReceiveQosDataType[] DatagramQos
		{
			get { return m_DatagramQos; }

			set
			{
				SetField<ReceiveQosDataType[]>(ref m_DatagramQos, value, nameof(DatagramQos));
			}
		}

		/// <summary>
		/// Identifier of the quality of service category to which the DataSetReader connection belongs
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public System.String QosCategory
		{
			get { return m_QosCategory; }

			set
			{
				SetField<System.String>(ref m_QosCategory, value, nameof(QosCategory));
			}
		}

		/// <summary>
		/// This transportSettings may carry the topic for a MQTT connection for this DataSetReader
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public System.String Topic
		{
			get { return m_Topic; }

			set
			{
				SetField<System.String>(ref m_Topic, value, nameof(Topic));
			}
		}
		#endregion

		#region Private Fields
		private ReceiveQosDataType[] m_DatagramQos;
		private System.String m_QosCategory;
		private System.String m_Topic;
		#endregion
	}
}
