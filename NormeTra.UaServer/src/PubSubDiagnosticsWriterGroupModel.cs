#region Using Directives

using System;
using System.Collections.Generic;
using NormeTra.UaBase;
using KeyValuePair = NormeTra.UaBase.KeyValuePair;
using System.Collections.Concurrent;

#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// Diagnostics model class for PubSub WriterGroups.
    /// </summary>
    [UaTypeDefinition(NodeId = 19834, NamespaceUri = Namespaces.OpcUa)]
    public class PubSubDiagnosticsWriterGroupModel : PubSubDiagnosticsModel
    {
        /// <summary>
        /// Resets the diagnostic counters.
        /// </summary>
        public override StatusCode Reset(RequestContext context, PubSubDiagnosticsModel model)
        {
            // Only this group's own counters are cleared here; the base call then clears the
            // shared counters, so both halves are reset by one method call.
            Counters.SentNetworkMessages.Reset(false);
            // EncryptionErrors may be null when a counter model omits it, so it is skipped instead
            // of dereferenced.
            Counters.EncryptionErrors?.Reset(false);
            Counters.FailedTransmissions.Reset(false);

            return base.Reset(context, model);
        }

        /// <summary>
        /// Computes the sum of all failures
        /// </summary>
        internal override uint CollectTotalError()
        {
            // A null EncryptionErrors counts as zero. The sum is unsigned and unchecked by
            // default, so very large counts wrap around rather than throw.
            return base.CollectTotalError() + (Counters.EncryptionErrors?.Value ?? 0u) + Counters.FailedTransmissions.Value;
        }

        /// <summary>
        /// Computes the sum of all informational events.
        /// </summary>
        internal override uint CollectTotalInformation()
        {
            // Sent messages count as informational events on top of whatever the base class
            // already collects.
            return base.CollectTotalInformation() + Counters.SentNetworkMessages.Value;
        }

        /// <summary>
        /// Constructor for WriterGroup diagnostics
        /// </summary>
        public PubSubDiagnosticsWriterGroupModel()
        : this(null)
        {
        }
        /// <summary>
        /// Constructor for WriterGroup diagnostics, with an optional template to copy values from.
        /// </summary>
        public PubSubDiagnosticsWriterGroupModel(
            PubSubDiagnosticsWriterGroupModel template,
            DummyArgument dummy = default(DummyArgument))
        :
            base(template)
        {
            // With a template, fresh counter and live value objects are built from the template's,
            // so the new model does not share them with the template.
            if (template != null)
            {
                Counters = new Counters_BaseObjectModel(template.Counters);
                LiveValues = new LiveValues_BaseObjectModel(template.LiveValues);
                return;
            }
            // Without a template, empty counter and live value objects are created, so Counters
            // and LiveValues are never null after construction.
            Counters = new Counters_BaseObjectModel();
            LiveValues = new LiveValues_BaseObjectModel();
        }

        /// <summary>
        /// The values of the diagnostic counters for the WriterGroup.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public new Counters_BaseObjectModel Counters
        {
            get
            {
                // The cast relies on base.Counters always holding the WriterGroup variant.
                // Assigning any other counter type through the base property would make this
                // getter throw.
                return (Counters_BaseObjectModel)base.Counters;
            }
            set
            {
                base.Counters = value;
            }
        }

        /// <summary>
        /// The class containing properties and references related to the WriterGroup diagnostics object.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public new LiveValues_BaseObjectModel LiveValues
        {
            get
            {
                // The cast relies on base.LiveValues always holding the WriterGroup variant; any
                // other type stored through the base would throw here.
                return (LiveValues_BaseObjectModel)base.LiveValues;
            }
            set
            {
                base.LiveValues = value;
            }
        }

        /// <summary>
        /// A class declaring the variables of the WriterGroup diagnostics.
        /// </summary>
        public class Counters_BaseObjectModel : PubSubDiagnosticsModel.Counters_BaseObjectModel
        {
            /// <summary>
            /// Constructor for WriterGroup diagnostics' Counters, with an optional template to copy values from.
            /// </summary>
            public Counters_BaseObjectModel(
                Counters_BaseObjectModel template = default(Counters_BaseObjectModel),
                DummyArgument dummy = default(DummyArgument))
            :
                base(template)
            {
                // All three counters are copied from the template, even when a template counter is
                // null; what the copy constructor does with null decides the result.
                if (template != null)
                {
                    EncryptionErrors = new PubSubDiagnosticsCounterModel(template.EncryptionErrors);
                    FailedTransmissions = new PubSubDiagnosticsCounterModel(template.FailedTransmissions);
                    SentNetworkMessages = new PubSubDiagnosticsCounterModel(template.SentNetworkMessages);
                    return;
                }
                // Without a template, all three counters exist, including the optional
                // EncryptionErrors.
                EncryptionErrors = new PubSubDiagnosticsCounterModel();
                FailedTransmissions = new PubSubDiagnosticsCounterModel();
                SentNetworkMessages = new PubSubDiagnosticsCounterModel();
            }

            /// <summary>
            /// The encryption error counter is incremented every time an error is detected when encrypting a NetworkMessage (see 6.8.7).
            /// <para/>
            /// This should not happen as this would indicate a programming error.
            /// </summary>
            [UaInstanceDeclaration()]
            public PubSubDiagnosticsCounterModel EncryptionErrors { get; set; }

            /// <summary>
            /// The failed transmissions counter is increased if an error occurs during a publish operation.
            /// </summary>
            [UaInstanceDeclaration()]
            public PubSubDiagnosticsCounterModel FailedTransmissions { get; set; }

            /// <summary>
            /// The sent messages counter is increased when a NetworkMessage has been successfully sent to the transport layer (see 6.8.7).
            /// </summary>
            [UaInstanceDeclaration()]
            public PubSubDiagnosticsCounterModel SentNetworkMessages { get; set; }
        }

        /// <summary>
        /// A class declaring the variables of the WriterGroup diagnostics' LiveValues.
        /// </summary>
        public class LiveValues_BaseObjectModel : BaseObjectModel
        {
            /// <summary>
            /// Constructor for WriterGroup diagnostics' LiveValues, with an optional template to copy values from.
            /// </summary>
            public LiveValues_BaseObjectModel(
                LiveValues_BaseObjectModel template = default(LiveValues_BaseObjectModel),
                DummyArgument dummy = default(DummyArgument))
            :
                base(template)
            {
                if (template != null)
                {
                    ConfiguredDataSetWriters = new BaseDataVariableModel<ushort>(template.ConfiguredDataSetWriters);
                    OperationalDataSetWriters = new BaseDataVariableModel<ushort>(template.OperationalDataSetWriters);
                    // SecurityTokenID is optional and is copied only when the template has it;
                    // otherwise it stays null.
                    if (template.SecurityTokenID != null)
                    {
                        SecurityTokenID = new BaseDataVariableModel<uint>(template.SecurityTokenID);
                    }
                    // TimeToNextTokenID is optional in the same way and stays null when the
                    // template lacks it.
                    if (template.TimeToNextTokenID != null)
                    {
                        TimeToNextTokenID = new BaseDataVariableModel<double>(template.TimeToNextTokenID);
                    }
                    return;
                }
                // The optional token variables are left null when there is no template; only the
                // two writer counts are created.
                ConfiguredDataSetWriters = new BaseDataVariableModel<ushort>();
                OperationalDataSetWriters = new BaseDataVariableModel<ushort>();
            }

            /// <summary>
            /// The number of configured DataSetWriters
            /// </summary>
            [UaInstanceDeclaration()]
            public BaseDataVariableModel<ushort> ConfiguredDataSetWriters { get; set; }

            /// <summary>
            /// The live value shows the number of operational DataSetWriters that have published at least one message at the moment the value was last updated (see 6.7.4). 
            /// <para/>
            /// The live value is not a continuous estimation of the actual number of operational DataSetWriters.
            /// </summary>
            [UaInstanceDeclaration()]
            public BaseDataVariableModel<ushort> OperationalDataSetWriters { get; set; }

            /// <summary>
            /// The security token that should be used currently.
            /// <para/>
            /// Tokens are used consecutively and never re-used. 
            /// <para/>
            /// This is an optional attribute.
            /// </summary>
            [UaInstanceDeclaration()]
            public BaseDataVariableModel<uint> SecurityTokenID { get; set; }


            /// <summary>
            /// The time in seconds remaining until the next security token will be used.
            /// <para/>
            /// If this time is exceeded the next security token shall be used. 
            /// <para/>
            /// Depending on the SKS protocol, the new token might already be available with a previous Publisher message. 
            /// <para/>
            /// If the change over to the new token happens in the time between the last and the next Publisher messages, the SubscribedDataSets might not receive messages encoded with each security token and can therefore miss values. 
            /// <para/>
            /// For SecurityMode = Sign these lost values are not available for those Subscribers. 
            /// <para/>
            /// For SecurityMode = SignAndEncrypt, a Subscriber can obtain the missed values by requesting the new key from the SKS in the corresponding SecurityGroup.
            /// </summary>
            [UaInstanceDeclaration()]
            public BaseDataVariableModel<double> TimeToNextTokenID { get; set; }
        }
    }

    /// <summary>
    /// Part 14 - 9.2 PubSubGroupType
    /// </summary>
    [UaTypeDefinition(NodeId = 14232, NamespaceUri = Namespaces.OpcUa)]
    public class PubSubGroupModel : BaseObjectModel
    {
        /// <summary>
        /// Creation of a new instance of a PubSubGroup.
        /// </summary>
        /// <param name="connection">Connection to which the group belongs.</param>
        /// <param name="configuration">Configuration to be considered.</param>
        internal PubSubGroupModel(IPubSubConnection connection, PubSubGroupDataType configuration)
        {
            // Both arguments are required, because every field below is read from the
            // configuration and the group belongs to a connection.
            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            // Store all information from config.
            Name = configuration.Name;
            // ToArray copies the configuration's arrays, so later changes to the configuration do
            // not alter the group.
            GroupProperties = configuration.GroupProperties?.ToArray();
            MaxNetworkMessageSize = configuration.MaxNetworkMessageSize;
            SecurityGroupId = configuration.SecurityGroupId;
            SecurityKeyServices = configuration.SecurityKeyServices?.ToArray();
            SecurityMode = configuration.SecurityMode;

            // Status starts in its default state: disabled and configuring, with the element
            // paused.
            Status = new PubSubStatusModel();
        }

        /// <summary>
        /// Name is not changed here because it is read-only and set only at construction. Every
        /// other configured setting is replaced, and the result is always Good.
        /// </summary>
        internal NormeTra.UaBase.StatusCode Update(PubSubGroupDataType configuration)
        {
            // The array copies keep the group independent of the passed configuration.
            GroupProperties = configuration.GroupProperties?.ToArray();
            MaxNetworkMessageSize = configuration.MaxNetworkMessageSize;
            SecurityGroupId = configuration.SecurityGroupId;
            SecurityKeyServices = configuration.SecurityKeyServices?.ToArray();
            SecurityMode = configuration.SecurityMode;

            return StatusCodes.Good;
        }
        internal void EnterConfiguringState()
        {
            // Entering the configuring state forces ReducedState to Disabled, which pauses the
            // element.
            Status.IsConfiguring = true;
        }

        internal void LeaveConfiguringState()
        {
            // Leaving the configuring state throws if Status has no PubSubElement yet, so the
            // element must be assigned before this call.
            Status.IsConfiguring = false;
        }

        /// <summary>
        /// For the Connection to which this group belongs.
        /// </summary>
        public IPubSubConnection Connection
        {
            get
            {
                return this.m_connection;
            }
            set
            {
                this.SetField(ref this.m_connection, value);
            }
        }
        /// <summary>
        /// Equals the NodeId attribute.
        /// </summary>
        [UaInstanceDeclaration(AttributeId = Attributes.NodeId, IsAttribute = true)]
        public NodeId NodeId { get; set; }

        /// <summary>
        /// The name of the group.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Constructor for creating a new uninitilized instance.
        /// </summary>
        public PubSubGroupModel()
        : this(null)
        {
        }

        /// <summary>
        /// Constructor for creating a new instance with an optinal template for initialization.
        /// </summary>
        public PubSubGroupModel(
            PubSubGroupModel template,
            DummyArgument dummy = default(DummyArgument))
        :
            base(template)
        {
            // Without a template, only Status is created; the other settings keep their defaults.
            if (template == null)
            {
                Status = new PubSubStatusModel();
                return;
            }

            // The arrays are shallow-cloned, so the template and the copy do not share the array
            // itself, although they may share its elements.
            GroupProperties = (template.GroupProperties == null) ? null : ((KeyValuePair[])((ICloneable)template.GroupProperties).Clone());
            MaxNetworkMessageSize = template.MaxNetworkMessageSize;
            if (template.SecurityGroupId != null)
            {
                SecurityGroupId = (String)((ICloneable)template.SecurityGroupId).Clone();
            }
            if (template.SecurityKeyServices != null)
            {
                SecurityKeyServices = (EndpointDescription[])((ICloneable)template.SecurityKeyServices).Clone();
            }
            SecurityMode = template.SecurityMode;
            // Status is copied rather than shared, so each group has its own state machine.
            Status = new PubSubStatusModel(template.Status);
        }

        /// <summary>
        /// Properties of the group. This variable
        /// is required if there are group-level or field-level metadata. Since security properties can change
        /// without incrementing the configuration version, these properties may not be available from the PubSub
        /// Configuration. For those situations, this variable may also be used as a source for those properties.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public KeyValuePair[] GroupProperties
        {
            get
            {
                return this.m_GroupProperties;
            }
            set
            {
                this.SetField(ref this.m_GroupProperties, value);
            }
        }
        /// <summary>
        /// Contains the property MaxNetworkMessageSize.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint MaxNetworkMessageSize
        {
            get
            {
                return this.m_MaxNetworkMessageSize;
            }
            set
            {
                this.SetField(ref this.m_MaxNetworkMessageSize, value);
            }
        }
        /// <summary>
        /// IffSecurityMode != NONE, then SecurityGroupId shall contain a string id of the SecurityGroup. Otherwise it shall be Null or empty.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public string SecurityGroupId
        {
            get
            {
                return this.m_SecurityGroupId;
            }
            set
            {
                this.SetField(ref this.m_SecurityGroupId, value);
            }
        }
        /// <summary>
        /// Iff SecurityMode != NONE, the SecurityKeyServices array shall specify at least one Endpoint of a Security Key Server from which the Subscriber can get keys for the SecurityGroup. Otherwise it may contain Endpoints where keys for this and other SecurityGroups can be acquired.Technically, this specifies Endpoints which implement a SecurityGroups folder containing configuration of each of those Security groups.This configuration is available from Objects implementing the SecurityGroupFolderType.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public EndpointDescription[] SecurityKeyServices
        {
            get
            {
                return this.m_SecurityKeyServices;
            }
            set
            {
                this.SetField(ref this.m_SecurityKeyServices, value);
            }
        }
        /// <summary>
        /// Contains the property SecurityMode.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public MessageSecurityMode SecurityMode
        {
            get
            {
                return this.m_SecurityMode;
            }
            set
            {
                this.SetField(ref this.m_SecurityMode, value);
            }
        }
        /// <summary>
        /// Contains the object Status.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public PubSubStatusModel Status { get; set; }
        private IPubSubConnection m_connection;
        private KeyValuePair[] m_GroupProperties;
        private uint m_MaxNetworkMessageSize;
        private string m_SecurityGroupId;
        private EndpointDescription[] m_SecurityKeyServices;
        private MessageSecurityMode m_SecurityMode;
    }
}
