using System;
using System.Collections.Generic;
using System.Collections;
using NormeTra.UaBase;
using NormeTra.UaServer;

#region OrderedListModel Class
#pragma warning disable 1591

namespace NormeTra.UaServer
{
    #region OrderedListModel Class

    /// <summary>
    /// A collection of linked items with support for enumeration.
    /// </summary>
    [UaTypeDefinition(NamespaceUri=Namespaces.OpcUa, NodeId=23518)]
    public class OrderedListModel : BaseObjectModel
    {
        #region Constructors

        /// <summary>
        /// The default constructor.
        /// </summary>
        public OrderedListModel() : this(null, null)
        {
        }

        /// <summary>
        /// Initializes the node from a template.
        /// </summary>
        public OrderedListModel(OrderedListModel template, DummyArgument dummy = null) : base(template)
        {
            if (template != null)
            {
                if (template.NodeVersion != null)
                {
                    // A null NodeVersion on the template is not copied over. This leaves the new
                    // node's own value, which is null after the default constructor.
                    NodeVersion = template.NodeVersion.Clone() as System.String;
                }
            }
        }

        #endregion

        #region Public Properties
        
        /// <summary>
        /// A string identifier for the current instance of the entire list.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public System.String NodeVersion
        {
            get => m_NodeVersion;
            set => this.SetField(ref m_NodeVersion, value, nameof(NodeVersion));
        }

        #endregion
        
        #region Private Members
        private System.String m_NodeVersion;
        #endregion
    }
    #endregion

    #region PriorityMappingTableModel Class

    /// <summary>
    /// A type that represents a mapping from PubSub OPC UA PriorityLabel to Transport protocol Priority.
    /// </summary>
    [UaTypeDefinition(NamespaceUri=Namespaces.OpcUa, NodeId=25227)]
    public class PriorityMappingTableModel : BaseObjectModel, IMethodDispatcher
    {
        #region Constructors

        /// <summary>
        /// The default constructor.
        /// </summary>
        public PriorityMappingTableModel() : this(null, null)
        {
        }

        /// <summary>
        /// Initializes the node from a template.
        /// </summary>
        public PriorityMappingTableModel(PriorityMappingTableModel template, DummyArgument dummy = null) : base(template)
        {
            if (template != null)
            {
                // The array is copied shallowly. The copy gets its own array, so adding or
                // removing entries does not affect the template, but the entry objects are still
                // shared with the template. A null array stays null.
                PriorityMapppingEntries = template.PriorityMapppingEntries == null ? null : template.PriorityMapppingEntries.Clone() as NormeTra.UaBase.PriorityMappingEntryType[];
            }
        }

        #endregion

        #region Public Properties
        
        /// <summary>
        /// The mapping entries of PriorityLabels to transport protocol priorities.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public NormeTra.UaBase.PriorityMappingEntryType[] PriorityMapppingEntries
        {
            get => m_PriorityMapppingEntries;
            set => this.SetField(ref m_PriorityMapppingEntries, value, nameof(PriorityMapppingEntries));
        }

        #endregion

        #region IMethodDispatcher Members

        /// <summary>
        /// Returns the dispatcher for the specified method.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="methodId">The method id.</param>
        /// <returns>The method dispatcher.</returns>
        public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
        {
            return DispatchMethod;
        }

        /// <summary>
        /// Invokes the method represented by the method handle.
        /// </summary>
        /// <param name="context">The context to use.</param>
        /// <param name="methodHandle">The method handle.</param>
        /// <param name="inputArguments">The input arguments.</param>
        /// <param name="inputArgumentResults">The results for the input arguments.</param>
        /// <param name="outputArguments">The output arguments.</param>
        /// <returns>The result.</returns>
        public virtual StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<Variant> outputArguments)
        {
            // The handler set on PriorityMappingTableMethods takes precedence; only when it is
            // null does the node itself serve as the handler, which a subclass can do by
            // implementing IPriorityMappingTableMethods.
            IPriorityMappingTableMethods methods = PriorityMappingTableMethods ?? this as IPriorityMappingTableMethods;

            // With neither a handler object nor a subclass implementation, every method call on
            // this node is refused with BadUserAccessDenied, before the method id is even
            // examined.
            if (methods == null)
            {
                return StatusCodes.BadUserAccessDenied;
            }

            // The comparison uses the MethodDeclarationId, the method declared on the type, so the
            // same dispatch applies to every instance of the type regardless of each instance's
            // own method node id.
            if (methodHandle.MethodDeclarationId == MethodIds.PriorityMappingTableType_AddPriorityMappingEntry)
            {
                // The arguments are read by position and follow the method signature order. A null
                // Variant in either of the first two positions reaches the handler as a null
                // string rather than as the text form of an empty value. The third and fourth
                // arguments are converted without a null check.
                var result = methods.AddPriorityMappingEntry(
                    context,
                    this,
                    inputArguments[0].IsNull ? null : inputArguments[0].ToString(),
                    inputArguments[1].IsNull ? null : inputArguments[1].ToString(),
                    inputArguments[2].ToByte(),
                    inputArguments[3].ToUInt32());
                return result;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.PriorityMappingTableType_DeletePriorityMappingEntry)
            {
                var result = methods.DeletePriorityMappingEntry(
                    context,
                    this,
                    inputArguments[0].IsNull ? null : inputArguments[0].ToString(),
                    inputArguments[1].IsNull ? null : inputArguments[1].ToString());
                return result;
            }

            // Any method id not matched above, including methods added by a subtype that does not
            // override this dispatcher, ends here with BadMethodInvalid.
            return StatusCodes.BadMethodInvalid;
        }
        #endregion

        #region IPriorityMappingTableMethods Properties
        
        /// <summary>
        /// An object that provides implementations for the IPriorityMappingTableMethods methods.
        /// </summary>
        public IPriorityMappingTableMethods PriorityMappingTableMethods { get; set; }
        #endregion

        #region Private Members
        private NormeTra.UaBase.PriorityMappingEntryType[] m_PriorityMapppingEntries;
        #endregion
    }
    #endregion

    #region ProvisionableDeviceModel Class

    /// <summary>
    /// A type that represents a single device that can be provisioned. 
    /// </summary>
    [UaTypeDefinition(NamespaceUri=Namespaces.OpcUa, NodeId=26871)]
    public class ProvisionableDeviceModel : BaseObjectModel, IMethodDispatcher
    {
        #region Constructors

        /// <summary>
        /// The default constructor.
        /// </summary>
        public ProvisionableDeviceModel() : this(null, null)
        {
        }

        /// <summary>
        /// Initializes the node from a template.
        /// </summary>
        public ProvisionableDeviceModel(ProvisionableDeviceModel template, DummyArgument dummy = null) : base(template)
        {
            // Only IsSingleton is copied from the template. The method handler property is not, so
            // instances made from a template start with no handler and refuse calls until one is
            // assigned or a subclass implements the interface.
            if (template != null)
            {
                IsSingleton = template.IsSingleton;
            }
        }

        #endregion

        #region Public Properties
        
        /// <summary>
        /// Indicates whether the device is a singleton.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public bool IsSingleton
        {
            get => m_IsSingleton;
            set => this.SetField(ref m_IsSingleton, value, nameof(IsSingleton));
        }

        #endregion

        #region IMethodDispatcher Members

        /// <summary>
        /// Returns the dispatcher for the specified method.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="methodId">The method id.</param>
        /// <returns>The method dispatcher.</returns>
        public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
        {
            return DispatchMethod;
        }

        /// <summary>
        /// Invokes the method represented by the method handle.
        /// </summary>
        /// <param name="context">The context to use.</param>
        /// <param name="methodHandle">The method handle.</param>
        /// <param name="inputArguments">The input arguments.</param>
        /// <param name="inputArgumentResults">The results for the input arguments.</param>
        /// <param name="outputArguments">The output arguments.</param>
        /// <returns>The result.</returns>
        public virtual StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<Variant> outputArguments)
        {
            // The handler set on ProvisionableDeviceMethods takes precedence; only when it is null
            // does the node itself serve as the handler, which a subclass can do by implementing
            // IProvisionableDeviceMethods.
            IProvisionableDeviceMethods methods = ProvisionableDeviceMethods ?? this as IProvisionableDeviceMethods;

            // With no handler available, each call is refused with BadUserAccessDenied before the
            // method id is examined.
            if (methods == null)
            {
                return StatusCodes.BadUserAccessDenied;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.ProvisionableDeviceType_RequestTickets)
            {
                var result = methods.RequestTickets(
                    context,
                    this,
                    out System.String[] outputTicket);
                // The output ticket array is written only on a Good result. On any other status
                // the output slot keeps whatever the caller placed there, so the handler's out
                // value is discarded on failure.
                if (result.IsGood())
                {
                    // The array is wrapped as is. A null array from a Good result yields a Variant
                    // holding null.
                    outputArguments[0] = new Variant(outputTicket);
                }
                return result;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.ProvisionableDeviceType_SetRegistrarEndpoints)
            {
                var result = methods.SetRegistrarEndpoints(
                    context,
                    this,
                    inputArguments[0].GetValue<NormeTra.UaBase.ApplicationDescription[]>(null));
                return result;
            }

            // Method ids not listed above are rejected with BadMethodInvalid.
            return StatusCodes.BadMethodInvalid;
        }
        #endregion

        #region IProvisionableDeviceMethods Properties
        
        /// <summary>
        /// An object that provides implementations for the IProvisionableDeviceMethods methods.
        /// </summary>
        public IProvisionableDeviceMethods ProvisionableDeviceMethods { get; set; }
        #endregion

        #region Private Members
        private bool m_IsSingleton;
        #endregion
    }
    #endregion

    #region PubSubCapabilitiesModel Class

    /// <summary>
    /// The capabilities of the PubSub layer supported by the device.
    /// </summary>
    [UaTypeDefinition(NamespaceUri=Namespaces.OpcUa, NodeId=23832)]
    public class PubSubCapabilitiesModel : BaseObjectModel
    {
        #region Constructors

        /// <summary>
        /// The default constructor.
        /// </summary>
        public PubSubCapabilitiesModel() : this(null, null)
        {
        }

        /// <summary>
        /// Initializes the node from a template.
        /// </summary>
        public PubSubCapabilitiesModel(PubSubCapabilitiesModel template, DummyArgument dummy = null) : base(template)
        {
            if (template != null)
            {
                MaxDataSetReaders = template.MaxDataSetReaders;
                MaxDataSetWriters = template.MaxDataSetWriters;
                // Nullable capabilities are copied only when the template has a value, so a null
                // on the template never overwrites a value already on the new node. Non-nullable
                // counts are always copied, including zero.
                if (template.MaxDataSetWritersPerGroup != null)
                {
                    MaxDataSetWritersPerGroup = template.MaxDataSetWritersPerGroup;
                }
                MaxFieldsPerDataSet = template.MaxFieldsPerDataSet;
                if (template.MaxNetworkMessageSizeBroker != null)
                {
                    MaxNetworkMessageSizeBroker = template.MaxNetworkMessageSizeBroker;
                }
                if (template.MaxNetworkMessageSizeDatagram != null)
                {
                    MaxNetworkMessageSizeDatagram = template.MaxNetworkMessageSizeDatagram;
                }
                if (template.MaxPublishedDataSets != null)
                {
                    MaxPublishedDataSets = template.MaxPublishedDataSets;
                }
                MaxPubSubConnections = template.MaxPubSubConnections;
                if (template.MaxPushTargets != null)
                {
                    MaxPushTargets = template.MaxPushTargets;
                }
                MaxReaderGroups = template.MaxReaderGroups;
                if (template.MaxSecurityGroups != null)
                {
                    MaxSecurityGroups = template.MaxSecurityGroups;
                }
                if (template.MaxStandaloneSubscribedDataSets != null)
                {
                    MaxStandaloneSubscribedDataSets = template.MaxStandaloneSubscribedDataSets;
                }
                MaxWriterGroups = template.MaxWriterGroups;
                if (template.SupportSecurityKeyPull != null)
                {
                    SupportSecurityKeyPull = template.SupportSecurityKeyPull;
                }
                if (template.SupportSecurityKeyPush != null)
                {
                    SupportSecurityKeyPush = template.SupportSecurityKeyPush;
                }
                if (template.SupportSecurityKeyServer != null)
                {
                    SupportSecurityKeyServer = template.SupportSecurityKeyServer;
                }
            }
        }

        #endregion

        #region Public Properties
        
        /// <summary>
        /// Specifies the maximum number of DataSetReaders supported in total.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public System.UInt32 MaxDataSetReaders
        {
            get => m_MaxDataSetReaders;
            set => this.SetField(ref m_MaxDataSetReaders, value, nameof(MaxDataSetReaders));
        }

        /// <summary>
        /// Specifies the maximum number of DataSetWriters supported in total
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public System.UInt32 MaxDataSetWriters
        {
            get => m_MaxDataSetWriters;
            set => this.SetField(ref m_MaxDataSetWriters, value, nameof(MaxDataSetWriters));
        }

        /// <summary>
        /// Specifies the maximum number of DataSetWriters supported per WriterGroup.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public System.Nullable<System.UInt32> MaxDataSetWritersPerGroup
        {
            get => m_MaxDataSetWritersPerGroup;
            set => this.SetField(ref m_MaxDataSetWritersPerGroup, value, nameof(MaxDataSetWritersPerGroup));
        }

        /// <summary>
        /// Specifies the maximum number of fields per DataSet.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public System.UInt32 MaxFieldsPerDataSet
        {
            get => m_MaxFieldsPerDataSet;
            set => this.SetField(ref m_MaxFieldsPerDataSet, value, nameof(MaxFieldsPerDataSet));
        }

        /// <summary>
        /// Specifies the maximum size of a NetworkMessage in bytes on a broker connection.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public System.Nullable<System.UInt32> MaxNetworkMessageSizeBroker
        {
            get => m_MaxNetworkMessageSizeBroker;
            set => this.SetField(ref m_MaxNetworkMessageSizeBroker, value, nameof(MaxNetworkMessageSizeBroker));
        }

        /// <summary>
        /// Specifies the maximum size of a NetworkMessage in bytes on a datagram connection.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public System.Nullable<System.UInt32> MaxNetworkMessageSizeDatagram
        {
            get => m_MaxNetworkMessageSizeDatagram;
            set => this.SetField(ref m_MaxNetworkMessageSizeDatagram, value, nameof(MaxNetworkMessageSizeDatagram));
        }

        /// <summary>
        /// Specifies the maximum number of PublishedDataSets supported in total.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public System.Nullable<System.UInt32> MaxPublishedDataSets
        {
            get => m_MaxPublishedDataSets;
            set => this.SetField(ref m_MaxPublishedDataSets, value, nameof(MaxPublishedDataSets));
        }

        /// <summary>
        /// Specifies the maximum number of PubSubConnections the device supports.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public System.UInt32 MaxPubSubConnections
        {
            get => m_MaxPubSubConnections;
            set => this.SetField(ref m_MaxPubSubConnections, value, nameof(MaxPubSubConnections));
        }

        /// <summary>
        /// Specifies the maximum number of PushTargets the device supports.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public System.Nullable<System.UInt32> MaxPushTargets
        {
            get => m_MaxPushTargets;
            set => this.SetField(ref m_MaxPushTargets, value, nameof(MaxPushTargets));
        }

        /// <summary>
        /// Specifies the maximum number of ReaderGroups supported in total.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public System.UInt32 MaxReaderGroups
        {
            get => m_MaxReaderGroups;
            set => this.SetField(ref m_MaxReaderGroups, value, nameof(MaxReaderGroups));
        }

        /// <summary>
        /// Specifies the maximum number of SecurityGroups supported in total.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public System.Nullable<System.UInt32> MaxSecurityGroups
        {
            get => m_MaxSecurityGroups;
            set => this.SetField(ref m_MaxSecurityGroups, value, nameof(MaxSecurityGroups));
        }

        /// <summary>
        /// Specifies the maximum number of SubscribedDataSets supported in total.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public System.Nullable<System.UInt32> MaxStandaloneSubscribedDataSets
        {
            get => m_MaxStandaloneSubscribedDataSets;
            set => this.SetField(ref m_MaxStandaloneSubscribedDataSets, value, nameof(MaxStandaloneSubscribedDataSets));
        }

        /// <summary>
        /// Specifies the maximum number of WriterGroups supported in total.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public System.UInt32 MaxWriterGroups
        {
            get => m_MaxWriterGroups;
            set => this.SetField(ref m_MaxWriterGroups, value, nameof(MaxWriterGroups));
        }

        /// <summary>
        /// Specifies whether the device supports the pull model for security keys.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public System.Nullable<System.Boolean> SupportSecurityKeyPull
        {
            get => m_SupportSecurityKeyPull;
            set => this.SetField(ref m_SupportSecurityKeyPull, value, nameof(SupportSecurityKeyPull));
        }

        /// <summary>
        /// Specifies whether the device supports the push model for security keys.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public System.Nullable<System.Boolean> SupportSecurityKeyPush
        {
            get => m_SupportSecurityKeyPush;
            set => this.SetField(ref m_SupportSecurityKeyPush, value, nameof(SupportSecurityKeyPush));
        }

        /// <summary>
        /// Specifies whether the device supports the security key server role.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public System.Nullable<System.Boolean> SupportSecurityKeyServer
        {
            get => m_SupportSecurityKeyServer;
            set => this.SetField(ref m_SupportSecurityKeyServer, value, nameof(SupportSecurityKeyServer));
        }

        #endregion

        #region Private Members
        private System.UInt32 m_MaxDataSetReaders;
        private System.UInt32 m_MaxDataSetWriters;
        private System.Nullable<System.UInt32> m_MaxDataSetWritersPerGroup;
        private System.UInt32 m_MaxFieldsPerDataSet;
        private System.Nullable<System.UInt32> m_MaxNetworkMessageSizeBroker;
        private System.Nullable<System.UInt32> m_MaxNetworkMessageSizeDatagram;
        private System.Nullable<System.UInt32> m_MaxPublishedDataSets;
        private System.UInt32 m_MaxPubSubConnections;
        private System.Nullable<System.UInt32> m_MaxPushTargets;
        private System.UInt32 m_MaxReaderGroups;
        private System.Nullable<System.UInt32> m_MaxSecurityGroups;
        private System.Nullable<System.UInt32> m_MaxStandaloneSubscribedDataSets;
        private System.UInt32 m_MaxWriterGroups;
        private System.Nullable<System.Boolean> m_SupportSecurityKeyPull;
        private System.Nullable<System.Boolean> m_SupportSecurityKeyPush;
        private System.Nullable<System.Boolean> m_SupportSecurityKeyServer;
        #endregion
    }
    #endregion

    #region PubSubDiagnosticsConnectionModel Class

    /// <summary>
    /// Diagnostic information for a PubSub connection.
    /// </summary>
    [UaTypeDefinition(NamespaceUri=Namespaces.OpcUa, NodeId=19786)]
    public class PubSubDiagnosticsConnectionModel : PubSubDiagnosticsModel
    {
        #region Constructors

        /// <summary>
        /// The default constructor.
        /// </summary>
        public PubSubDiagnosticsConnectionModel() : this(null, null)
        {
        }

        /// <summary>
        /// Initializes the node from a template.
        /// </summary>
        public PubSubDiagnosticsConnectionModel(PubSubDiagnosticsConnectionModel template, DummyArgument dummy = null) : base(template)
        {
            if (template != null)
            {
                // Every instance gets its own LiveValues object, built from the template's when
                // there is one, so live diagnostics are never shared between the template and its
                // instances.
                LiveValues = new LiveValues_BaseObjectModel(template.LiveValues);
            }
            else
            {
                LiveValues = new LiveValues_BaseObjectModel();
            }
        }

        #endregion

        #region Public Properties
        
        /// <summary>
        /// Instance of a <see cref="NormeTra.UaServer.PubSubDiagnosticsConnectionModel.LiveValues_BaseObjectModel"/>.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public new LiveValues_BaseObjectModel LiveValues
        {
            // The property hides the base LiveValues with the connection-specific type. The cast
            // throws if something assigns a different LiveValues type through the base property.
            get => (LiveValues_BaseObjectModel)base.LiveValues;
            set => base.LiveValues = value;
        }
        #endregion

        #region LiveValues_BaseObjectModel Class

        /// <summary>
        /// Live values of the PubSub connection diagnostics.
        /// </summary>
        public class LiveValues_BaseObjectModel : BaseObjectModel
        {
            #region Constructors

            /// <summary>
            /// Initializes the node from a template.
            /// </summary>
            public LiveValues_BaseObjectModel(PubSubDiagnosticsConnectionModel.LiveValues_BaseObjectModel template = null, DummyArgument dummy = null) : base(template)
            {
                if (template != null)
                {
                    // A new variable is created per instance, so ResolvedAddress values are not
                    // shared with the template.
                    ResolvedAddress = new BaseDataVariableModel<System.String>(template.ResolvedAddress);
                }
                else
                {
                    ResolvedAddress = new BaseDataVariableModel<System.String>();
                }
            }

            #endregion

            #region Public Properties
            
            /// <summary>
            /// Instance of a <see cref="NormeTra.UaServer.BaseDataVariableModel{T}"/>.
            /// </summary>
            [UaInstanceDeclaration]
            public BaseDataVariableModel<System.String> ResolvedAddress { get; set; }
            #endregion
        }
        #endregion
    }
    #endregion

    #region PubSubDiagnosticsRootModel Class

    /// <summary>
    /// Diagnostic information for PubSub.
    /// </summary>
    [UaTypeDefinition(NamespaceUri=Namespaces.OpcUa, NodeId=19732)]
    public class PubSubDiagnosticsRootModel : PubSubDiagnosticsModel
    {
        #region Constructors

        /// <summary>
        /// The default constructor.
        /// </summary>
        public PubSubDiagnosticsRootModel() : this(null, null)
        {
        }

        /// <summary>
        /// Initializes the node from a template.
        /// </summary>
        public PubSubDiagnosticsRootModel(PubSubDiagnosticsRootModel template, DummyArgument dummy = null) : base(template)
        {
            if (template != null)
            {
                // Each root diagnostics instance gets its own LiveValues, either copied from the
                // template or created fresh.
                LiveValues = new LiveValues_BaseObjectModel(template.LiveValues);
            }
            else
            {
                LiveValues = new LiveValues_BaseObjectModel();
            }
        }

        #endregion

        #region Public Properties
        
        /// <summary>
        /// Instance of a <see cref="NormeTra.UaServer.PubSubDiagnosticsRootModel.LiveValues_BaseObjectModel"/>.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public new LiveValues_BaseObjectModel LiveValues
        {
            // The property hides the base LiveValues with the root-specific type. The cast throws
            // if a different type is stored through the base property.
            get => (LiveValues_BaseObjectModel)base.LiveValues;
            set => base.LiveValues = value;
        }
        #endregion

        #region LiveValues_BaseObjectModel Class

        /// <summary>
        /// Live values of the PubSub diagnostics.
        /// </summary>
        public class LiveValues_BaseObjectModel : BaseObjectModel
        {
            #region Constructors

            /// <summary>
            /// Initializes the node from a template.
            /// </summary>
            public LiveValues_BaseObjectModel(PubSubDiagnosticsRootModel.LiveValues_BaseObjectModel template = null, DummyArgument dummy = null) : base(template)
            {
                if (template != null)
                {
                    // All four counters are created as separate variables, so instances never
                    // share counter state with the template.
                    ConfiguredDataSetReaders = new BaseDataVariableModel<System.UInt16>(template.ConfiguredDataSetReaders);
                    ConfiguredDataSetWriters = new BaseDataVariableModel<System.UInt16>(template.ConfiguredDataSetWriters);
                    OperationalDataSetReaders = new BaseDataVariableModel<System.UInt16>(template.OperationalDataSetReaders);
                    OperationalDataSetWriters = new BaseDataVariableModel<System.UInt16>(template.OperationalDataSetWriters);
                }
                else
                {
                    ConfiguredDataSetReaders = new BaseDataVariableModel<System.UInt16>();
                    ConfiguredDataSetWriters = new BaseDataVariableModel<System.UInt16>();
                    OperationalDataSetReaders = new BaseDataVariableModel<System.UInt16>();
                    OperationalDataSetWriters = new BaseDataVariableModel<System.UInt16>();
                }
            }

            #endregion

            #region Public Properties
            
            /// <summary>
            /// Instance of a <see cref="NormeTra.UaServer.BaseDataVariableModel{T}"/>.
            /// </summary>
            [UaInstanceDeclaration]
            public BaseDataVariableModel<System.UInt16> ConfiguredDataSetReaders { get; set; }

            /// <summary>
            /// Instance of a <see cref="NormeTra.UaServer.BaseDataVariableModel{T}"/>.
            /// </summary>
            [UaInstanceDeclaration]
            public BaseDataVariableModel<System.UInt16> ConfiguredDataSetWriters { get; set; }

            /// <summary>
            /// Instance of a <see cref="NormeTra.UaServer.BaseDataVariableModel{T}"/>.
            /// </summary>
            [UaInstanceDeclaration]
            public BaseDataVariableModel<System.UInt16> OperationalDataSetReaders { get; set; }

            /// <summary>
            /// Instance of a <see cref="NormeTra.UaServer.BaseDataVariableModel{T}"/>.
            /// </summary>
            [UaInstanceDeclaration]
            public BaseDataVariableModel<System.UInt16> OperationalDataSetWriters { get; set; }
            #endregion
        }
        #endregion
    }
    #endregion

    #region PubSubKeyPushTargetModel Class

    /// <summary>
    /// The information on a push target for security keys.
    /// </summary>
    [UaTypeDefinition(NamespaceUri=Namespaces.OpcUa, NodeId=25337)]
    public class PubSubKeyPushTargetModel : BaseObjectModel, IMethodDispatcher
    {
        #region Constructors

        /// <summary>
        /// The default constructor.
        /// </summary>
        public PubSubKeyPushTargetModel() : this(null, null)
        {
        }

        /// <summary>
        /// Initializes the node from a template.
        /// </summary>
        public PubSubKeyPushTargetModel(PubSubKeyPushTargetModel template, DummyArgument dummy = null) : base(template)
        {
            if (template != null)
            {
                if (template.ApplicationUri != null)
                {
                    // The strings are copied only when they are not null. A null on the template
                    // leaves the new node's field at its default null.
                    ApplicationUri = template.ApplicationUri.Clone() as System.String;
                }
                if (template.EndpointUrl != null)
                {
                    EndpointUrl = template.EndpointUrl.Clone() as System.String;
                }
                // The DateTime, UInt16 and Double values are plain value copies, so a default
                // template carries DateTime.MinValue, zero keys and a zero retry interval into the
                // new node.
                LastPushErrorTime = template.LastPushErrorTime;
                LastPushExecutionTime = template.LastPushExecutionTime;
                RequestedKeyCount = template.RequestedKeyCount;
                RetryInterval = template.RetryInterval;
                if (template.SecurityPolicyUri != null)
                {
                    SecurityPolicyUri = template.SecurityPolicyUri.Clone() as System.String;
                }
                if (template.UserTokenType is not null)
                {
                    // The user token policy is cloned so that instances do not share a mutable
                    // policy object with the template.
                    UserTokenType = template.UserTokenType.Clone() as NormeTra.UaBase.UserTokenPolicy;
                }
            }
        }

        #endregion

        #region Public Properties
        
        /// <summary>
        /// Specifies the ApplicationUri of the SKS.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public System.String ApplicationUri
        {
            get => m_ApplicationUri;
            set => this.SetField(ref m_ApplicationUri, value, nameof(ApplicationUri));
        }

        /// <summary>
        /// Specifies the EndpointUrl of the SKS.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public System.String EndpointUrl
        {
            get => m_EndpointUrl;
            set => this.SetField(ref m_EndpointUrl, value, nameof(EndpointUrl));
        }

        /// <summary>
        /// Specifies the time of the last failed push operation.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public System.DateTime LastPushErrorTime
        {
            get => m_LastPushErrorTime;
            set => this.SetField(ref m_LastPushErrorTime, value, nameof(LastPushErrorTime));
        }

        /// <summary>
        /// Specifies the time of the last push operation.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public System.DateTime LastPushExecutionTime
        {
            get => m_LastPushExecutionTime;
            set => this.SetField(ref m_LastPushExecutionTime, value, nameof(LastPushExecutionTime));
        }

        /// <summary>
        /// Specifies the number of keys that shall be returned in one call.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public System.UInt16 RequestedKeyCount
        {
            get => m_RequestedKeyCount;
            set => this.SetField(ref m_RequestedKeyCount, value, nameof(RequestedKeyCount));
        }

        /// <summary>
        /// Specifies the retry interval for push operations that fail.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public System.Double RetryInterval
        {
            get => m_RetryInterval;
            set => this.SetField(ref m_RetryInterval, value, nameof(RetryInterval));
        }

        /// <summary>
        /// Specifies the SecurityPolicyUri of the SKS.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public System.String SecurityPolicyUri
        {
            get => m_SecurityPolicyUri;
            set => this.SetField(ref m_SecurityPolicyUri, value, nameof(SecurityPolicyUri));
        }

        /// <summary>
        /// Specifies the user token type of the SKS.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
        public NormeTra.UaBase.UserTokenPolicy UserTokenType
        {
            get => m_UserTokenType;
            set => this.SetField(ref m_UserTokenType, value, nameof(UserTokenType));
        }

        #endregion

        #region IMethodDispatcher Members

        /// <summary>
        /// Returns the dispatcher for the specified method.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="methodId">The method id.</param>
        /// <returns>The method dispatcher.</returns>
        public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
        {
            return DispatchMethod;
        }

        /// <summary>
        /// Invokes the method represented by the method handle.
        /// </summary>
        /// <param name="context">The context to use.</param>
        /// <param name="methodHandle">The method handle.</param>
        /// <param name="inputArguments">The input arguments.</param>
        /// <param name="inputArgumentResults">The results for the input arguments.</param>
        /// <param name="outputArguments">The output arguments.</param>
        /// <returns>The result.</returns>
        public virtual StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<Variant> outputArguments)
        {
            // The handler set on PubSubKeyPushTargetMethods takes precedence; only when it is null
            // does the node itself serve as the handler, which a subclass can do by implementing
            // IPubSubKeyPushTargetMethods.
            IPubSubKeyPushTargetMethods methods = PubSubKeyPushTargetMethods ?? this as IPubSubKeyPushTargetMethods;

            // With no handler available, all three methods are refused with BadUserAccessDenied.
            if (methods == null)
            {
                return StatusCodes.BadUserAccessDenied;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.PubSubKeyPushTargetType_ConnectSecurityGroups)
            {
                var result = methods.ConnectSecurityGroups(
                    context,
                    this,
                    inputArguments[0].ToNodeIdArray(),
                    out NormeTra.UaBase.StatusCode[] outputResults);
                // A non-Good overall result leaves outputArguments[0] untouched, so per-group
                // results are reported only when the call as a whole succeeds.
                if (result.IsGood())
                {
                    outputArguments[0] = new Variant(outputResults);
                }
                return result;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.PubSubKeyPushTargetType_DisconnectSecurityGroups)
            {
                var result = methods.DisconnectSecurityGroups(
                    context,
                    this,
                    inputArguments[0].ToNodeIdArray(),
                    out NormeTra.UaBase.StatusCode[] outputResults);
                // This follows the same rule as ConnectSecurityGroups: the per-group results are
                // published only on a Good overall status.
                if (result.IsGood())
                {
                    outputArguments[0] = new Variant(outputResults);
                }
                return result;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.PubSubKeyPushTargetType_TriggerKeyUpdate)
            {
                // TriggerKeyUpdate takes no arguments and produces no outputs, so its status is
                // the whole result.
                var result = methods.TriggerKeyUpdate(
                    context,
                    this);
                return result;
            }

            // Method ids not listed above are rejected with BadMethodInvalid.
            return StatusCodes.BadMethodInvalid;
        }
        #endregion

        #region IPubSubKeyPushTargetMethods Properties
        
        /// <summary>
        /// An object that provides implementations for the IPubSubKeyPushTargetMethods methods.
        /// </summary>
        public IPubSubKeyPushTargetMethods PubSubKeyPushTargetMethods { get; set; }
        #endregion

        #region Private Members
        private System.String m_ApplicationUri;
        private System.String m_EndpointUrl;
        private System.DateTime m_LastPushErrorTime;
        private System.DateTime m_LastPushExecutionTime;
        private System.UInt16 m_RequestedKeyCount;
        private System.Double m_RetryInterval;
        private System.String m_SecurityPolicyUri;
        private NormeTra.UaBase.UserTokenPolicy m_UserTokenType;
        #endregion
    }
    #endregion
}

#pragma warning restore 1591
#endregion
