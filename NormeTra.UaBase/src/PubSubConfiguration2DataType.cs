/*
 * Extends a PubSub configuration with standalone subscribed data sets, data set classes, default
 * security key service endpoints, security groups, key push targets, a configuration version and
 * key/value properties. The collection fields start empty: the constructor and the deserialization
 * hook both run Initialize, and each collection setter turns null into an empty collection, so
 * Encode can call ToArray without null checks. Encode, Decode, IsEqual and Clone each handle the
 * base class fields first and then these seven members in one fixed order. GetReferences walks the
 * base and derived collections lazily and yields one positional reference per element, tagged with
 * the caller's mask plus a flag naming the element kind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Describes the overall configuration of a PubSub system.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class PubSubConfiguration2DataType : PubSubConfigurationDataType
    {
        #region Private Fields
        /// <summary>
        /// Backing fields for the serialized properties below; the collection fields are not left
        /// null by Initialize or by the property setters.
        /// </summary>
        private StandaloneSubscribedDataSetDataTypeCollection m_subscribedDataSets;
        private DataSetMetaDataTypeCollection m_dataSetClasses;
        private EndpointDescriptionCollection m_defaultSecurityKeyServices;
        private SecurityGroupDataTypeCollection m_securityGroups;
        private PubSubKeyPushTargetDataTypeCollection m_pubSubKeyPushTargets;
        private uint m_configurationVersion;
        private KeyValuePairCollection m_configurationProperties;
        #endregion

        #region Public Methods
        /// <summary>
        /// Yields references in this order: published data sets, then for each connection its own
        /// entry, its reader groups with their readers, and its writer groups with their writers;
        /// then subscribed data sets, security groups and push targets. Entries are identified by
        /// position, not by name.
        /// </summary>
        public System.Collections.Generic.IEnumerable<PubSubConfigurationRefDataType> GetReferences(PubSubConfigurationRefMask mask)
        {
            // Accepts exactly one of the four element operations, or Add combined with Match; any
            // other combination, including extra reference-kind bits, is rejected. Because this is
            // an iterator, the check runs on the first MoveNext, not when GetReferences is called.
            if (mask != PubSubConfigurationRefMask.ElementAdd && 
                mask != PubSubConfigurationRefMask.ElementRemove &&
                mask != PubSubConfigurationRefMask.ElementModify && 
                mask != PubSubConfigurationRefMask.ElementMatch &&
                mask != (PubSubConfigurationRefMask.ElementAdd | PubSubConfigurationRefMask.ElementMatch))
            {
                throw new ArgumentException(nameof(mask));
            }

            // Element index shared by several loops; it is reset before each later list so every
            // list numbers its elements from 0.
            ushort eIndex = 0;

            foreach (var dataSet in PublishedDataSets)
            {
                // Published data sets are top-level items, so connection and group indexes stay 0
                // and only ElementIndex varies.
                yield return new PubSubConfigurationRefDataType()
                {
                    ConnectionIndex = 0,
                    GroupIndex = 0,
                    ElementIndex = eIndex++,
                    ConfigurationMask = mask | PubSubConfigurationRefMask.ReferencePubDataset
                };
            }

            // Connection position; it is incremented only after all of a connection's groups, so
            // every group and element entry below carries its parent's index.
            ushort cIndex = 0;

            foreach (var connection in Connections)
            {
                // Entry for the connection itself, with group and element indexes fixed at 0.
                yield return new PubSubConfigurationRefDataType()
                {
                    ConnectionIndex = cIndex,
                    GroupIndex = 0,
                    ElementIndex = 0,
                    ConfigurationMask = mask | PubSubConfigurationRefMask.ReferenceConnection
                };

                // Group position within this connection, counted separately for reader groups and
                // writer groups.
                ushort gIndex = 0;

                foreach (var group in connection.ReaderGroups)
                {
                    yield return new PubSubConfigurationRefDataType()
                    {
                        ConnectionIndex = cIndex,
                        GroupIndex = gIndex,
                        ElementIndex = 0,
                        ConfigurationMask = mask | PubSubConfigurationRefMask.ReferenceReaderGroup
                    };

                    // Readers are numbered per group. Example: one connection whose first reader
                    // group holds two readers yields (0,0,0) for the connection, (0,0,0) for the
                    // group, then readers (0,0,0) and (0,0,1).
                    eIndex = 0;

                    foreach (var reader in group.DataSetReaders)
                    {
                        yield return new PubSubConfigurationRefDataType()
                        {
                            ConnectionIndex = cIndex,
                            GroupIndex = gIndex,
                            ElementIndex = eIndex++,
                            ConfigurationMask = mask | PubSubConfigurationRefMask.ReferenceReader
                        };
                    }

                    gIndex++;
                }

                // Restarting at 0 means reader group 0 and writer group 0 share GroupIndex 0; only
                // the ReferenceReaderGroup or ReferenceWriterGroup flag tells them apart.
                gIndex = 0;

                foreach (var group in connection.WriterGroups)
                {
                    yield return new PubSubConfigurationRefDataType()
                    {
                        ConnectionIndex = cIndex,
                        GroupIndex = gIndex,
                        ElementIndex = 0,
                        ConfigurationMask = mask | PubSubConfigurationRefMask.ReferenceWriterGroup
                    };

                    // Writers are numbered per writer group, just as readers are numbered per
                    // reader group.
                    eIndex = 0;

                    foreach (var writer in group.DataSetWriters)
                    {
                        yield return new PubSubConfigurationRefDataType()
                        {
                            ConnectionIndex = cIndex,
                            GroupIndex = gIndex,
                            ElementIndex = eIndex++,
                            ConfigurationMask = mask | PubSubConfigurationRefMask.ReferenceWriter
                        };
                    }

                    gIndex++;
                }

                cIndex++;
            }   

            // Subscribed data sets belong to no connection, so ConnectionIndex and GroupIndex are
            // 0 and they are counted from 0.
            eIndex = 0;

            foreach (var dataSet in SubscribedDataSets)
            {
                yield return new PubSubConfigurationRefDataType()
                {
                    ConnectionIndex = 0,
                    GroupIndex = 0,
                    ElementIndex = eIndex++,
                    ConfigurationMask = mask | PubSubConfigurationRefMask.ReferenceSubDataset
                };
            }

            // Security groups are numbered from 0 in list order.
            eIndex = 0;

            foreach (var securityGroup in SecurityGroups)
            {
                yield return new PubSubConfigurationRefDataType()
                {
                    ConnectionIndex = 0,
                    GroupIndex = 0,
                    ElementIndex = eIndex++,
                    ConfigurationMask = mask | PubSubConfigurationRefMask.ReferenceSecurityGroup
                };
            }

            // Push targets are numbered from 0 in list order.
            eIndex = 0;

            foreach (var pushTarget in PubSubKeyPushTargets)
            {
                yield return new PubSubConfigurationRefDataType()
                {
                    ConnectionIndex = 0,
                    GroupIndex = 0,
                    ElementIndex = eIndex++,
                    ConfigurationMask = mask | PubSubConfigurationRefMask.ReferencePushTarget
                };
            }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary> 
        public PubSubConfiguration2DataType()
        {
            // Ensures a freshly built instance has empty collections and version 0.
            Initialize();
        }

        /// <summary>
        /// Initializes the object during deserialization.
        /// </summary>
        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            // DataContractSerializer does not call constructors, so this OnDeserializing hook sets
            // defaults before members are read; members absent from the input (all are IsRequired
            // = false) stay empty instead of null.
            Initialize();
        }
        
        /// <summary>
        /// Sets private members to default values.
        /// </summary>
        private void Initialize()
        {
            // Resets every derived member to empty or zero; it does not touch base class members.
            m_subscribedDataSets = new StandaloneSubscribedDataSetDataTypeCollection();
            m_dataSetClasses = new DataSetMetaDataTypeCollection();
            m_defaultSecurityKeyServices = new EndpointDescriptionCollection();
            m_securityGroups = new SecurityGroupDataTypeCollection();
            m_pubSubKeyPushTargets = new PubSubKeyPushTargetDataTypeCollection();
            m_configurationVersion = 0;
            m_configurationProperties = new KeyValuePairCollection();
        }
        #endregion
        
        #region Public Properties

        /// <summary>
        /// Order 1 through 7 fixes the element order among this type's members; the data contract
        /// serializer writes base class members before these.
        /// </summary>
        [DataMember(Name = "SubscribedDataSets", IsRequired = false, Order = 1)]
        public StandaloneSubscribedDataSetDataTypeCollection SubscribedDataSets
        {
            get
            {
                return m_subscribedDataSets;
            }

            set 
            {
                // Assigning null stores an empty collection instead, which keeps Encode, IsEqual
                // and Clone working without null checks.
                m_subscribedDataSets = value;
                
                if (value == null)
                {
                    m_subscribedDataSets = new StandaloneSubscribedDataSetDataTypeCollection();
                }
            }
        }

        [DataMember(Name = "DataSetClasses", IsRequired = false, Order = 2)]
        public DataSetMetaDataTypeCollection DataSetClasses
        {
            get
            {
                return m_dataSetClasses;
            }

            set 
            {
                // Same null-to-empty rule as the other collection setters.
                m_dataSetClasses = value;
                
                if (value == null)
                {
                    m_dataSetClasses = new DataSetMetaDataTypeCollection();
                }
            }
        }

        [DataMember(Name = "DefaultSecurityKeyServices", IsRequired = false, Order = 3)]
        public EndpointDescriptionCollection DefaultSecurityKeyServices
        {
            get
            {
                return m_defaultSecurityKeyServices;
            }

            set 
            {
                // Null becomes an empty endpoint collection.
                m_defaultSecurityKeyServices = value;
                
                if (value == null)
                {
                    m_defaultSecurityKeyServices = new EndpointDescriptionCollection();
                }
            }
        }

        [DataMember(Name = "SecurityGroups", IsRequired = false, Order = 4)]
        public SecurityGroupDataTypeCollection SecurityGroups
        {
            get
            {
                return m_securityGroups;
            }

            set 
            {
                // Null becomes an empty security group collection.
                m_securityGroups = value;
                
                if (value == null)
                {
                    m_securityGroups = new SecurityGroupDataTypeCollection();
                }
            }
        }

        [DataMember(Name = "PubSubKeyPushTargets", IsRequired = false, Order = 5)]
        public PubSubKeyPushTargetDataTypeCollection PubSubKeyPushTargets
        {
            get
            {
                return m_pubSubKeyPushTargets;
            }

            set 
            {
                // Null becomes an empty push target collection.
                m_pubSubKeyPushTargets = value;
                
                if (value == null)
                {
                    m_pubSubKeyPushTargets = new PubSubKeyPushTargetDataTypeCollection();
                }
            }
        }

        [DataMember(Name = "ConfigurationVersion", IsRequired = false, Order = 6)]
        public uint ConfigurationVersion
        {
            get
            {
                return m_configurationVersion;
            }

            set 
            {
                // Value type, so there is no null case to guard.
                m_configurationVersion = value;
                
            }
        }

        [DataMember(Name = "ConfigurationProperties", IsRequired = false, Order = 7)]
        public KeyValuePairCollection ConfigurationProperties
        {
            get
            {
                return m_configurationProperties;
            }

            set 
            {
                // Null becomes an empty property collection.
                m_configurationProperties = value;
                
                if (value == null)
                {
                    m_configurationProperties = new KeyValuePairCollection();
                }
            }
        }
        #endregion
        
        #region Overridden Methods
        /// <summary>
        /// Gets the id of the data type encoding.
        /// </summary>
        public override ExpandedNodeId TypeId
        {
            // The data type id, together with the encoding ids below, identifies this subtype in
            // place of the base type's ids.
            get { return DataTypeIds.PubSubConfiguration2DataType; }
        }

        /// <summary>
        /// Gets the id of the default binary encoding for instances of the data type.
        /// </summary>
        public override ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.PubSubConfiguration2DataType_Encoding_DefaultBinary; }
        }

        /// <summary>
        /// Gets the id of the default XML encoding for instances of the data type.
        /// </summary>
        public override ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.PubSubConfiguration2DataType_Encoding_DefaultXml; }
        }

        /// <summary>
        /// Encodes the object using the specified encoder.
        /// </summary>
        /// <param name="encoder">The encoder.</param>
        public override void Encode(IEncoder encoder)
        {

            // Base fields go first; Decode reads in the same order, which a positional binary
            // stream depends on.
            base.Encode(encoder);

            // Names the fields below in the OPC UA XSD namespace; PopNamespace restores the
            // previous namespace once this type's fields are written.
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            // ToArray is safe to call here because the setters and Initialize keep these
            // collections non-null.
            encoder.WriteEncodeableArray("SubscribedDataSets", SubscribedDataSets.ToArray(), typeof(StandaloneSubscribedDataSetDataType));
            encoder.WriteEncodeableArray("DataSetClasses", DataSetClasses.ToArray(), typeof(DataSetMetaDataType));
            encoder.WriteEncodeableArray("DefaultSecurityKeyServices", DefaultSecurityKeyServices.ToArray(), typeof(EndpointDescription));
            encoder.WriteEncodeableArray("SecurityGroups", SecurityGroups.ToArray(), typeof(SecurityGroupDataType));
            encoder.WriteEncodeableArray("PubSubKeyPushTargets", PubSubKeyPushTargets.ToArray(), typeof(PubSubKeyPushTargetDataType));
            // The only scalar member, written between the arrays in the same position Decode
            // expects it.
            encoder.WriteUInt32("ConfigurationVersion", ConfigurationVersion);
            encoder.WriteEncodeableArray("ConfigurationProperties", ConfigurationProperties.ToArray(), typeof(KeyValuePair));
            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the object using the specified encoder.
        /// </summary>
        /// <param name="decoder">The decoder.</param>
        public override void Decode(IDecoder decoder)
        {

            // Reads base fields first, mirroring Encode; reordering any read below would misalign
            // every later field in binary streams.
            base.Decode(decoder);

            decoder.PushNamespace(Namespaces.OpcUaXsd);
            // The array read is cast to the element array type and then converted to the
            // collection type; assignment goes through the setter, so a null result still ends as
            // an empty collection.
            SubscribedDataSets = (StandaloneSubscribedDataSetDataTypeCollection)(StandaloneSubscribedDataSetDataType[])decoder.ReadEncodeableArray("SubscribedDataSets", typeof(StandaloneSubscribedDataSetDataType));
            DataSetClasses = (DataSetMetaDataTypeCollection)(DataSetMetaDataType[])decoder.ReadEncodeableArray("DataSetClasses", typeof(DataSetMetaDataType));
            DefaultSecurityKeyServices = (EndpointDescriptionCollection)(EndpointDescription[])decoder.ReadEncodeableArray("DefaultSecurityKeyServices", typeof(EndpointDescription));
            SecurityGroups = (SecurityGroupDataTypeCollection)(SecurityGroupDataType[])decoder.ReadEncodeableArray("SecurityGroups", typeof(SecurityGroupDataType));
            PubSubKeyPushTargets = (PubSubKeyPushTargetDataTypeCollection)(PubSubKeyPushTargetDataType[])decoder.ReadEncodeableArray("PubSubKeyPushTargets", typeof(PubSubKeyPushTargetDataType));
            // Read in the same slot Encode wrote it, between PubSubKeyPushTargets and
            // ConfigurationProperties.
            ConfigurationVersion = decoder.ReadUInt32("ConfigurationVersion");
            ConfigurationProperties = (KeyValuePairCollection)(KeyValuePair[])decoder.ReadEncodeableArray("ConfigurationProperties", typeof(KeyValuePair));
            decoder.PopNamespace();
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
        /// </summary>
        /// <param name="encodeable">The <see cref="System.Object"/> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsEqual(IEncodeable encodeable)
        {
            // Same instance needs no field comparison.
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            // A null argument or a different runtime type, including a plain base type instance,
            // yields null here and so compares unequal.
            PubSubConfiguration2DataType value = encodeable as PubSubConfiguration2DataType;

            if (value == null)
            {
                return false;
            }

            // Base members are compared first; the derived members below are checked only when the
            // base parts match.
            if (!base.IsEqual(encodeable)) return false;

            // Compares the seven derived members one by one and stops at the first difference.
            if (!TypeUtils.IsEqual(m_subscribedDataSets, value.m_subscribedDataSets)) return false;
            if (!TypeUtils.IsEqual(m_dataSetClasses, value.m_dataSetClasses)) return false;
            if (!TypeUtils.IsEqual(m_defaultSecurityKeyServices, value.m_defaultSecurityKeyServices)) return false;
            if (!TypeUtils.IsEqual(m_securityGroups, value.m_securityGroups)) return false;
            if (!TypeUtils.IsEqual(m_pubSubKeyPushTargets, value.m_pubSubKeyPushTargets)) return false;
            if (!TypeUtils.IsEqual(m_configurationVersion, value.m_configurationVersion)) return false;
            if (!TypeUtils.IsEqual(m_configurationProperties, value.m_configurationProperties)) return false;

            return true;
        }
        
        /// <summary>
        /// Deep clone
        /// </summary>
        public override object Clone()
        {
            // The cast assumes base.Clone returns an instance of this runtime type; the derived
            // fields are then replaced so the copy does not share collections with the source.
            PubSubConfiguration2DataType clone = (PubSubConfiguration2DataType)base.Clone();

            clone.m_subscribedDataSets = (StandaloneSubscribedDataSetDataTypeCollection)TypeUtils.Clone(m_subscribedDataSets);
            clone.m_dataSetClasses = (DataSetMetaDataTypeCollection)TypeUtils.Clone(m_dataSetClasses);
            clone.m_defaultSecurityKeyServices = (EndpointDescriptionCollection)TypeUtils.Clone(m_defaultSecurityKeyServices);
            clone.m_securityGroups = (SecurityGroupDataTypeCollection)TypeUtils.Clone(m_securityGroups);
            clone.m_pubSubKeyPushTargets = (PubSubKeyPushTargetDataTypeCollection)TypeUtils.Clone(m_pubSubKeyPushTargets);
            // The version is a value type, so this only boxes, copies and unboxes the number.
            clone.m_configurationVersion = (uint)TypeUtils.Clone(m_configurationVersion);
            clone.m_configurationProperties = (KeyValuePairCollection)TypeUtils.Clone(m_configurationProperties);

            return clone;
        }
        #endregion
    }
}
