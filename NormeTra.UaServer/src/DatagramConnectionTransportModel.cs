/*
 * Holds a PubSub connection's datagram transport settings and maps them to and from two record
 * types. DatagramConnectionTransportDataType carries only a discovery address.
 * DatagramConnectionTransport2DataType adds QoS entries, an announce rate, a maximum discovery
 * message size and a QoS category. IsDataType2 infers which record a model stands for from whether
 * any of those four extra properties is set. Update accepts only a record matching that result,
 * updates the discovery address through the nested NetworkAddressModel first, then replaces the
 * extra properties. ToDataType emits the matching record type.
 */
using System;
using NormeTra.UaBase;


namespace NormeTra.UaServer
{
    /// <summary>
    /// The model for a DatagramConnectionTransportModelType instance
    /// </summary>
    [UaTypeDefinition(NodeId = 15064, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class DatagramConnectionTransportModel : ConnectionTransportModel
    {
        /// <summary>
        /// True when at least one of the four extra properties is non-null. Example: a model built
        /// from a plain record leaves all four null, so this is false. ToDataType then emits the
        /// plain record, and an Update with a 2 record is refused.
        /// </summary>
        internal bool IsDataType2
        {
            get
            {
                return DatagramQos != null || DiscoveryAnnounceRate != null || DiscoveryMaxMessageSize != null || QosCategory != null;
            }
        }

        /// <summary>
        /// The configuration must not be null. Only the discovery address is taken from it, so the
        /// four extra properties stay null.
        /// </summary>
        internal DatagramConnectionTransportModel(DatagramConnectionTransportDataType configuration)
        {
            DiscoveryAddress = NetworkAddressModel.Create(configuration.DiscoveryAddress);
        }

        /// <summary>
        /// The as cast makes the call pick the plain-record constructor, which sets the discovery
        /// address, rather than recursing into this one. The extra properties are copied
        /// afterwards.
        /// </summary>
        internal DatagramConnectionTransportModel(DatagramConnectionTransport2DataType configuration)
        : this(configuration as DatagramConnectionTransportDataType)
        {
            // The ?. keeps a missing QoS list null rather than producing an empty array, and a
            // null list does not count toward IsDataType2.
            DatagramQos = configuration.DatagramQos?.ToArray();
            DiscoveryAnnounceRate = configuration.DiscoveryAnnounceRate;
            DiscoveryMaxMessageSize = configuration.DiscoveryMaxMessageSize;
            QosCategory = configuration.QosCategory;
        }

        #region Public Methods
        internal override StatusCode Update(ConnectionTransportDataType transportSettings)
        {
            // The 2 record is tested first. Because it converts to the plain record type, the
            // second pattern would match it as well.
            if (transportSettings is DatagramConnectionTransport2DataType configuration)
            {
                // A model whose extra properties are all null refuses a 2 record and stays
                // unchanged.
                if (!IsDataType2)
                {
                    return StatusCodes.BadRequestNotAllowed;
                }

                // The address goes first, so a rejected address returns before any extra property
                // changes.
                var response = UpdateDiscoveryAddress(configuration.DiscoveryAddress);
                if (response.IsBad())
                {
                    return response;
                }

                DatagramQos = configuration.DatagramQos?.ToArray();
                DiscoveryAnnounceRate = configuration.DiscoveryAnnounceRate;
                DiscoveryMaxMessageSize = configuration.DiscoveryMaxMessageSize;
                QosCategory = configuration.QosCategory;

                return StatusCodes.Good;
            }
            else if (transportSettings is DatagramConnectionTransportDataType parameters)
            {
                // A model with any extra property set refuses a plain record. An accepted plain
                // record clears all four below, so IsDataType2 stays false.
                if (IsDataType2)
                {
                    return StatusCodes.BadRequestNotAllowed;
                }

                var response = UpdateDiscoveryAddress(parameters.DiscoveryAddress);
                if (response.IsBad())
                {
                    return response;
                }

                DatagramQos = null;
                DiscoveryAnnounceRate = null;
                DiscoveryMaxMessageSize = null;
                QosCategory = null;

                return StatusCodes.Good;
            }

            // Null input and any other transport record type end here.
            return StatusCodes.BadRequestNotAllowed;
        }

        /// <summary>
        /// Returns Good when the current and the new address are both null. A model with an address
        /// passes the new value, which may be null, to that address's own Update and reports its
        /// status. A model without an address cannot gain one this way.
        /// </summary>
        private StatusCode UpdateDiscoveryAddress(NetworkAddressDataType discoveryAddress)
        {
            if (DiscoveryAddress != null)
            {
                var response = DiscoveryAddress.Update(discoveryAddress);
                if (response.IsBad())
                {
                    return response;
                }
            }
            else if (discoveryAddress != null)
            {
                return StatusCodes.BadRequestNotAllowed;
            }

            return StatusCodes.Good;
        }

        /// <inheritdoc/>
        internal override ConnectionTransportDataType ToDataType()
        {
            // Null numbers become 0 in the 2 record. For example, a null announce rate is emitted
            // as 0, which the property summary describes as disabling discovery messages.
            if (IsDataType2)
            {
                return new DatagramConnectionTransport2DataType()
                {
                    DiscoveryAddress = DiscoveryAddress?.ToDataType(),
                    DatagramQos = DatagramQos,
                    DiscoveryAnnounceRate = DiscoveryAnnounceRate ?? 0,
                    DiscoveryMaxMessageSize = DiscoveryMaxMessageSize ?? 0,
                    QosCategory = QosCategory,
                };
            }
            return new DatagramConnectionTransportDataType()
            {
                DiscoveryAddress = DiscoveryAddress?.ToDataType(),
            };
        }
        #endregion

        #region Copy Constructors
        /// <summary>
        /// Initializes the object with default values.
        /// </summary>
        public DatagramConnectionTransportModel()
        :
            this(null, null)
        {
        }

        /// <summary>
        /// Initializes the object as a copy of the specified source.
        /// </summary>
        public DatagramConnectionTransportModel(DatagramConnectionTransportModel template, DummyArgument dummy = null)
        :
            base(template)
        {
            // A null template, used by the default constructor, yields a model with a fresh
            // default address and all four extra properties null.
            if (template == null)
            {
                DiscoveryAddress = new NetworkAddressModel();
                return;
            }

            // Array Clone is shallow: the copy owns its own array, but the QosDataType elements
            // are shared with the template.
            if (template.DatagramQos != null)
            {
                DatagramQos = template.DatagramQos.Clone() as QosDataType[];
            }

            // This runs for any non-null template, even one whose address is null. A copied model
            // therefore always has an address object.
            DiscoveryAddress = new NetworkAddressModel(template.DiscoveryAddress);

            if (template.DiscoveryAnnounceRate != null)
            {
                DiscoveryAnnounceRate = template.DiscoveryAnnounceRate;
            }

            if (template.DiscoveryMaxMessageSize != null)
            {
                DiscoveryMaxMessageSize = template.DiscoveryMaxMessageSize;
            }

            // String Clone returns the same instance, so the copy shares the template's immutable
            // string.
            if (template.QosCategory != null)
            {
                QosCategory = template.QosCategory.Clone() as System.String;
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// A set of QosDataTypes corresponding to the datagrams sent on the datagram connection
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public QosDataType[] DatagramQos
        {
            get { return m_DatagramQos; }

            set
            {
                SetField<QosDataType[]>(ref m_DatagramQos, value, nameof(DatagramQos));
            }
        }

        /// <summary>
        /// The address where Discovery messages are to be published for the specified transport protocol, or the address where PubSub messages are received in the absence of discovery
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NetworkAddressModel DiscoveryAddress { get; set; }

        /// <summary>
        /// The rate at which Discovery messages are to be published. A value of 0 disables Discovery messages
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public System.UInt32? DiscoveryAnnounceRate
        {
            get { return m_DiscoveryAnnounceRate; }

            set
            {
                SetField<System.UInt32?>(ref m_DiscoveryAnnounceRate, value, nameof(DiscoveryAnnounceRate));
            }
        }

        /// <summary>
        /// The maximum UADP NetworkMessage size to be used for UADP NetworkMessage Discovery messages
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public System.UInt32? DiscoveryMaxMessageSize
        {
            get { return m_DiscoveryMaxMessageSize; }

            set
            {
                SetField<System.UInt32?>(ref m_DiscoveryMaxMessageSize, value, nameof(DiscoveryMaxMessageSize));
            }
        }

        /// <summary>
        /// Identifies the quality of service category to which the datagram connection belongs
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
        #endregion

        #region Private Fields
        /// <summary>
        /// Backing fields for the four extra properties. IsDataType2 reads all four through their
        /// getters, and a null in each one means the value is unset.
        /// </summary>
        private QosDataType[] m_DatagramQos;
        private System.UInt32? m_DiscoveryAnnounceRate;
        private System.UInt32? m_DiscoveryMaxMessageSize;
        private System.String m_QosCategory;
        #endregion
    }
}
