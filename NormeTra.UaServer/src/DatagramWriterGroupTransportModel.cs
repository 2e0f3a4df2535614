/*
 * Holds a writer group's datagram transport settings and maps them to and from two record types.
 * DatagramWriterGroupTransportDataType carries only a message repeat count and delay.
 * DatagramWriterGroupTransport2DataType adds an address, transmit QoS entries, a discovery
 * announce rate, a QoS category and a topic. IsDataType2 infers the record type from whether any
 * of those five extra properties is set; the repeat settings do not count. Update accepts only a
 * record matching that result, overwrites the properties, then passes the record to the base class
 * and returns its status. ToDataType emits the matching record type, with null numbers replaced by
 * 0.
 */
using System;
using NormeTra.UaBase;


namespace NormeTra.UaServer
{
    /// <summary>
    /// The model for a DatagramWriterGroupTransportModelType instance
    /// </summary>
    [UaTypeDefinition(NodeId = 21133, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class DatagramWriterGroupTransportModel : WriterGroupTransportModel
    {
        /// <summary>
        /// The repeat settings are left out of this check. Example: a model built from a plain
        /// record with a repeat count of 3 still reports false, because only the five extra
        /// properties are tested.
        /// </summary>
        internal bool IsDataType2
        {
            get
            {
                return Address != null || DatagramQos != null || DiscoveryAnnounceRate != null || QosCategory != null || Topic != null;
            }
        }

        /// <summary>
        /// The configuration must not be null. Every extra property stays null, so IsDataType2 is
        /// false for a model built this way.
        /// </summary>
        internal DatagramWriterGroupTransportModel(DatagramWriterGroupTransportDataType configuration)
        {
            MessageRepeatCount = configuration.MessageRepeatCount;
            MessageRepeatDelay = configuration.MessageRepeatDelay;
        }

        /// <summary>
        /// The as cast selects the plain-record constructor for the repeat settings rather than
        /// recursing into this one.
        /// </summary>
        internal DatagramWriterGroupTransportModel(DatagramWriterGroupTransport2DataType configuration)
        : this(configuration as DatagramWriterGroupTransportDataType)
        {
            // The address is built through NetworkAddressModel.Create. The ?. on the QoS list
            // below keeps a missing list null.
            Address = NetworkAddressModel.Create(configuration.Address);
            DatagramQos = configuration.DatagramQos?.ToArray();
            DiscoveryAnnounceRate = configuration.DiscoveryAnnounceRate;
            QosCategory = configuration.QosCategory;
            Topic = configuration.Topic;
        }

        #region Public Methods
        internal override StatusCode Update(WriterGroupTransportDataType transportSettings)
        {
            // The 2 record is tested first, since it would also match the plain record pattern.
            if (transportSettings is DatagramWriterGroupTransport2DataType configuration)
            {
                // A model with all five extra properties null refuses a 2 record and stays
                // unchanged.
                if (!IsDataType2)
                {
                    return StatusCodes.BadRequestNotAllowed;
                }

                // The repeat settings are assigned before the address check, so they remain
                // changed when the address update below returns a bad code.
                MessageRepeatCount = configuration.MessageRepeatCount;
                MessageRepeatDelay = configuration.MessageRepeatDelay;

                // A model with an address passes the new one, possibly null, to that address's
                // Update. A model without one refuses any non-null address, and two null addresses
                // pass.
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

                DatagramQos = configuration.DatagramQos?.ToArray();
                DiscoveryAnnounceRate = configuration.DiscoveryAnnounceRate;
                QosCategory = configuration.QosCategory;
                Topic = configuration.Topic;

                // The base class receives the record only after every property here is set, and
                // its status is the method's result.
                return base.Update(transportSettings);
            }
            else if (transportSettings is DatagramWriterGroupTransportDataType parameters)
            {
                // A model with any extra property set refuses a plain record.
                if (IsDataType2)
                {
                    return StatusCodes.BadRequestNotAllowed;
                }

                MessageRepeatCount = parameters.MessageRepeatCount;
                MessageRepeatDelay = parameters.MessageRepeatDelay;

                // All five are already null at this point, because IsDataType2 was false.
                Address = null;
                DatagramQos = null;
                DiscoveryAnnounceRate = null;
                QosCategory = null;
                Topic = null;

                return base.Update(transportSettings);
            }
            // Null input and any other transport record type end here, and the base update is not
            // called.
            return StatusCodes.BadRequestNotAllowed;
        }

        /// <inheritdoc/>
        internal override WriterGroupTransportDataType ToDataType()
        {
            // Null numbers become 0 in either record; for example, a null MessageRepeatDelay is
            // sent as 0. The QoS array is wrapped in a new TransmitQosDataTypeCollection, or left
            // null.
            if (IsDataType2)
            {
                return new DatagramWriterGroupTransport2DataType()
                {
                    MessageRepeatCount = MessageRepeatCount ?? 0,
                    MessageRepeatDelay = MessageRepeatDelay ?? 0,
                    Address = Address?.ToDataType(),
                    DatagramQos = DatagramQos != null ? new TransmitQosDataTypeCollection(DatagramQos) : null,
                    DiscoveryAnnounceRate = DiscoveryAnnounceRate ?? 0,
                    QosCategory = QosCategory,
                    Topic = Topic,
                };
            }
            // The plain record carries only the two repeat settings.
            return new DatagramWriterGroupTransportDataType()
            {
                MessageRepeatCount = MessageRepeatCount ?? 0,
                MessageRepeatDelay = MessageRepeatDelay ?? 0,
            };
        }
        #endregion

        #region Copy Constructors
        /// <summary>
        /// Initializes the object with default values.
        /// </summary>
        public DatagramWriterGroupTransportModel()
        :
            this(null, null)
        {
        }

        /// <summary>
        /// Initializes the object as a copy of the specified source.
        /// </summary>
        public DatagramWriterGroupTransportModel(DatagramWriterGroupTransportModel template, DummyArgument dummy = null)
        :
            base(template)
        {
            // A null template, used by the default constructor, leaves every property null. A
            // default model therefore has no address and reports IsDataType2 as false.
            if (template != null)
            {
                if (template.Address != null)
                {
                    // The address is copied into a new NetworkAddressModel rather than shared with
                    // the template.
                    Address = new NetworkAddressModel(template.Address);
                }

                if (template.DatagramQos != null)
                {
                    // Array Clone is shallow: the copy owns its own array, but the
                    // TransmitQosDataType elements are shared with the template.
                    DatagramQos = template.DatagramQos.Clone() as TransmitQosDataType[];
                }

                // Nullable value types are copied by value. These null checks only skip assigning
                // null, which is already the field default.
                if (template.DiscoveryAnnounceRate != null)
                {
                    DiscoveryAnnounceRate = template.DiscoveryAnnounceRate;
                }

                if (template.MessageRepeatCount != null)
                {
                    MessageRepeatCount = template.MessageRepeatCount;
                }

                if (template.MessageRepeatDelay != null)
                {
                    MessageRepeatDelay = template.MessageRepeatDelay;
                }

                if (template.QosCategory != null)
                {
                    QosCategory = template.QosCategory.Clone() as System.String;
                }

                // String Clone returns the same instance, so the copy shares the template's
                // immutable strings.
                if (template.Topic != null)
                {
                    Topic = template.Topic.Clone() as System.String;
                }
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The address where Discovery messages are to be published for the specified transport protocol, or the address where PubSub messages are received in the absence of discovery.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NetworkAddressModel Address { get; set; }

        /// <summary>
        /// A set of QosDataTypes corresponding to the datagrams sent on the datagram connection
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public TransmitQosDataType[] DatagramQos
        {
            get { return m_DatagramQos; }

            set
            {
                SetField<TransmitQosDataType[]>(ref m_DatagramQos, value, nameof(DatagramQos));
            }
        }

        /// <summary>
        /// The rate at which Discovery messages are to be published. A value of 0 disables Discovery messages.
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
        /// The repeat count for messages to be sent.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public System.Byte? MessageRepeatCount
        {
            get { return m_MessageRepeatCount; }

            set
            {
                SetField<System.Byte?>(ref m_MessageRepeatCount, value, nameof(MessageRepeatCount));
            }
        }

        /// <summary>
        /// The repeat delay for sending the network messages in milliseconds
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public System.Double? MessageRepeatDelay
        {
            get { return m_MessageRepeatDelay; }

            set
            {
                SetField<System.Double?>(ref m_MessageRepeatDelay, value, nameof(MessageRepeatDelay));
            }
        }

        /// <summary>
        /// Identifier of the quality of service category to which the DataGram connection belongs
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
        /// This transportSettings may carry the topic for a MQTT connection for this Datagram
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
        private TransmitQosDataType[] m_DatagramQos;
        private System.UInt32? m_DiscoveryAnnounceRate;
        private System.Byte? m_MessageRepeatCount;
        private System.Double? m_MessageRepeatDelay;
        private System.String m_QosCategory;
        private System.String m_Topic;
        #endregion
    }
}
