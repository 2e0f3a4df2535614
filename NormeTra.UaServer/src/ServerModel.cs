/*
 * Backs the top-level server object of the address space. GetModelHandle records the mapped
 * instance in m_model and attaches live getters to five variables. The namespace and server URI
 * arrays come from the ServerManager, ServerStatus and BuildInfo are rebuilt on each read from
 * m_model's ServerStatus child, and CurrentTime comes from the clock, so GetModelHandle must run
 * before the status getters are used. Method calls go through GetMethodDispatcher to
 * DispatchMethod, which forwards four method ids to an IServerMethods handler taken from
 * ServerMethods or, failing that, from the object itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    [UaTypeDefinition(NodeId = 2004u, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class ServerModel : BaseObjectModel, IMethodDispatcher
    {
        #region Constructors
        /// <summary>
        /// Supplies NamespaceUris and MessageContext to the URI array getters; only the constructor
        /// taking a ServerManager sets it.
        /// </summary>
        private readonly ServerManager m_server;
        /// <summary>
        /// Holds the instance last passed to GetModelHandle, which can be a different object from
        /// this one. The ServerStatus and BuildInfo getters read through it, so it must be set
        /// before they run.
        /// </summary>
        private ServerModel m_model;
        public ServerModel(ServerManager server) : this()
        {
            m_server = server;
        }

        public override ModelHandle GetModelHandle(StringTable namespaceUris, object instance)
        {
            // Any ServerModel instance is accepted, not just this one. The cast result is stored
            // before the null check, so a call with a non-ServerModel object clears m_model as
            // well as returning null.
            m_model = instance as ServerModel;

            if (m_model == null)
            {
                return null;
            }

            // Mappings are computed for m_model, the instance passed in, while the getters
            // attached below are bound to this object.
            var model = ModelMapper.GetModelHandle(namespaceUris, m_model);

            if (model != null && model.Mappings.Count > 0)
            {
                // NamespaceArray, ServerArray and ServerStatus are matched on a one-element path.
                // BuildInfo and CurrentTime are matched on a two-element path by its last element
                // only, so any parent name is accepted.
                foreach (var mapping in model.Mappings)
                {
                    if (mapping.BrowsePath.Length == 1 &&
                        mapping.BrowsePath[0] == "NamespaceArray")
                    {
                        // Reads of NamespaceArray are answered from the server's namespace table;
                        // the getter never consults the NamespaceArray property.
                        mapping.MappingData = new Delegate[]
                        {
                        new ModelMappingGetValueHandler(GetNamespaceArray),
                        };
                    }

                    // <Variable SymbolicName="ServerArray" v1:DataType="String" ValueRank="OneDimension" ArrayDimensions="0" AccessLevel="CurrentRead" />
                    if (mapping.BrowsePath.Length == 1 &&
                        mapping.BrowsePath[0] == "ServerArray")
                    {
                        mapping.MappingData = new Delegate[]
                        {
                        new ModelMappingGetValueHandler(GetServerArray),
                        };
                    }

                    // <Variable SymbolicName="ServerStatus" v1:DataType="ServerStatusDataType" TypeDeclarationId="T=6,I=2138" ValueRank="Scalar" AccessLevel="CurrentRead" />
                    if (mapping.BrowsePath.Length == 1 &&
                        mapping.BrowsePath[0] == "ServerStatus")
                    {
                        mapping.MappingData = new Delegate[]
                        {
                        new ModelMappingGetValueHandler(GetServerStatus),
                        };
                    }

                    // <Variable SymbolicName="BuildInfo" v1:DataType="BuildInfo" ValueRank="Scalar" AccessLevel="CurrentRead" />
                    if (mapping.BrowsePath.Length == 2 &&
                        mapping.BrowsePath[1] == "BuildInfo")
                    {
                        mapping.MappingData = new Delegate[]
                        {
                        new ModelMappingGetValueHandler(GetBuildInfo),
                        };
                    }

                    // <Variable SymbolicName="CurrentTime" v1:DataType="DateTime" ValueRank="Scalar" AccessLevel="CurrentRead" />
                    if (mapping.BrowsePath.Length == 2 &&
                        mapping.BrowsePath[1] == "CurrentTime")
                    {
                        mapping.MappingData = new Delegate[]
                        {
                        new ModelMappingGetValueHandler(GetCurrentTime),
                        };
                    }
                }
            }

            return model;
        }

        private DataValue GetNamespaceArray(IMapperContext context)
        {
            return new DataValue()
            {
                WrappedValue = new Variant(m_server.NamespaceUris.ToArray(), TypeInfo.Arrays.String),
                SourceTimestamp = DateTime.UtcNow,
                ServerTimestamp = DateTime.UtcNow
            };
        }

        /// <summary>
        /// Server URIs come from the server's message context rather than from the ServerArray
        /// property.
        /// </summary>
        private DataValue GetServerArray(IMapperContext context)
        {
            return new DataValue()
            {
                WrappedValue = new Variant(m_server.MessageContext.ServerUris.ToArray(), TypeInfo.Arrays.String),
                SourceTimestamp = DateTime.UtcNow,
                ServerTimestamp = DateTime.UtcNow
            };
        }

        /// <summary>
        /// The value and the two timestamps each call DateTime.UtcNow separately, so they can
        /// differ by a few ticks.
        /// </summary>
        private DataValue GetCurrentTime(IMapperContext context)
        {
            return new DataValue
            {
                WrappedValue = new Variant(DateTime.UtcNow, TypeInfo.Scalars.DateTime),
                SourceTimestamp = DateTime.UtcNow,
                ServerTimestamp = DateTime.UtcNow
            };
        }

        /// <summary>
        /// Builds a new ServerStatusDataType on each read, with CurrentTime set to the moment of
        /// the read and the other fields copied from m_model.ServerStatus. It also builds a new
        /// BuildInfo object, so the returned value does not share that object with the model.
        /// </summary>
        private DataValue GetServerStatus(IMapperContext context)
        {
            var buildInfo = new BuildInfo()
            {
                ProductUri = m_model.ServerStatus.BuildInfo.ProductUri,
                ManufacturerName = m_model.ServerStatus.BuildInfo.ManufacturerName,
                ProductName = m_model.ServerStatus.BuildInfo.ProductName,
                SoftwareVersion = m_model.ServerStatus.BuildInfo.SoftwareVersion,
                BuildNumber = m_model.ServerStatus.BuildInfo.BuildNumber,
                BuildDate = m_model.ServerStatus.BuildInfo.BuildDate,
            };

            var statusInfo = new ServerStatusDataType()
            {
                StartTime = m_model.ServerStatus.StartTime,
                CurrentTime = DateTime.UtcNow,
                State = m_model.ServerStatus.State,
                BuildInfo = buildInfo,
                SecondsTillShutdown = m_model.ServerStatus.SecondsTillShutdown,
                ShutdownReason = m_model.ServerStatus.ShutdownReason,
            };

            return new DataValue()
            {
                WrappedValue = new Variant(statusInfo, TypeInfo.Scalars.ExtensionObject),
                SourceTimestamp = DateTime.UtcNow,
                ServerTimestamp = DateTime.UtcNow
            };
        }

        /// <summary>
        /// Returns the same BuildInfo copy that GetServerStatus builds, on its own. Like that
        /// getter, it requires m_model to have been set by GetModelHandle.
        /// </summary>
        private DataValue GetBuildInfo(IMapperContext context)
        {
            var buildInfo = new BuildInfo()
            {
                ProductUri = m_model.ServerStatus.BuildInfo.ProductUri,
                ManufacturerName = m_model.ServerStatus.BuildInfo.ManufacturerName,
                ProductName = m_model.ServerStatus.BuildInfo.ProductName,
                SoftwareVersion = m_model.ServerStatus.BuildInfo.SoftwareVersion,
                BuildNumber = m_model.ServerStatus.BuildInfo.BuildNumber,
                BuildDate = m_model.ServerStatus.BuildInfo.BuildDate,
            };

            return new DataValue()
            {
                WrappedValue = new Variant(buildInfo, TypeInfo.Scalars.ExtensionObject),
                SourceTimestamp = DateTime.UtcNow,
                ServerTimestamp = DateTime.UtcNow
            };
        }

        public ServerModel() : this(null, null)
        {
        }

        /// <summary>
        /// With no template, creates five child models but leaves Namespaces, the arrays, LocalTime
        /// and the scalar values at their defaults. With a template, copies the scalars, clones
        /// LocalTime and the string arrays, and builds each child model through its copy
        /// constructor. The ServerDiagnostics copy receives no ServerManager.
        /// </summary>
        public ServerModel(ServerModel template, DummyArgument dummy = null) : base(template)
        {
            if (template == null)
            {
                ServerCapabilities = new ServerCapabilitiesModel();
                ServerDiagnostics = new ServerDiagnosticsModel();
                ServerRedundancy = new ServerRedundancyModel();
                ServerStatus = new ServerStatusModel();
                VendorServerInfo = new VendorServerInfoModel();
            }
            else
            {
                Auditing = template.Auditing;

                // For the nullable EstimatedReturnTime and UrisVersion, the null checks only skip
                // assigning null to a field that is already null.
                if (template.EstimatedReturnTime != null)
                {
                    EstimatedReturnTime = template.EstimatedReturnTime;
                }

                if (template.LocalTime != null)
                {
                    LocalTime = template.LocalTime.Clone() as TimeZoneDataType;
                }

                NamespaceArray = template.NamespaceArray == null ? null : template.NamespaceArray.Clone() as string[];

                // Namespaces is copied only when present, so it stays null when the template has
                // none. The other child models are always built from the template's child, even
                // when that child is null.
                if (template.Namespaces != null)
                {
                    Namespaces = new NamespacesModel(template.Namespaces);
                }

                ServerArray = template.ServerArray == null ? null : template.ServerArray.Clone() as string[];

                ServerCapabilities = new ServerCapabilitiesModel(template.ServerCapabilities);
                ServerDiagnostics = new ServerDiagnosticsModel(template.ServerDiagnostics);
                ServerRedundancy = new ServerRedundancyModel(template.ServerRedundancy);
                ServerStatus = new ServerStatusModel(template.ServerStatus);
                ServiceLevel = template.ServiceLevel;

                if (template.UrisVersion != null)
                {
                    UrisVersion = template.UrisVersion;
                }

                VendorServerInfo = new VendorServerInfoModel(template.VendorServerInfo);
            }
        }
        #endregion

        #region Public Properties
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public bool Auditing
        {
            get
            {
                return m_Auditing;
            }

            set
            {
                SetField(ref m_Auditing, value, nameof(Auditing));
            }
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public DateTime? EstimatedReturnTime
        {
            get
            {
                return m_EstimatedReturnTime;
            }

            set
            {
                SetField(ref m_EstimatedReturnTime, value, nameof(EstimatedReturnTime));
            }
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public TimeZoneDataType LocalTime
        {
            get
            {
                return m_LocalTime;
            }

            set
            {
                SetField(ref m_LocalTime, value, nameof(LocalTime));
            }
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string[] NamespaceArray
        {
            get
            {
                return m_NamespaceArray;
            }

            set
            {
                SetField(ref m_NamespaceArray, value, nameof(NamespaceArray));
            }
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NamespacesModel Namespaces { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string[] ServerArray
        {
            get
            {
                return m_ServerArray;
            }

            set
            {
                SetField(ref m_ServerArray, value, nameof(ServerArray));
            }
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public ServerCapabilitiesModel ServerCapabilities { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public ServerDiagnosticsModel ServerDiagnostics { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public ServerRedundancyModel ServerRedundancy { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public ServerStatusModel ServerStatus { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public byte ServiceLevel
        {
            get
            {
                return m_ServiceLevel;
            }

            set
            {
                SetField(ref m_ServiceLevel, value, nameof(ServiceLevel));
            }
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint? UrisVersion
        {
            get
            {
                return m_UrisVersion;
            }

            set
            {
                SetField(ref m_UrisVersion, value, nameof(UrisVersion));
            }
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public VendorServerInfoModel VendorServerInfo { get; set; }
        #endregion

        #region Public Methods

        #region IMethodDispatcher Methods
        /// <summary>
        /// Gets a dispatcher (callback function) to invoke for a method call.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objectId">Id of the object on which the method is called.</param>
        /// <param name="methodId">The method identifier.</param>
        /// <returns>The dispatcher function.</returns>
        public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
        {
            // The object and method ids are not examined here; every call goes to DispatchMethod,
            // which does the selection.
            return DispatchMethod;
        }

        /// <summary>
        /// Calls the specified method.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="methodHandle">Handle to the method with user data.</param>
        /// <param name="inputArguments">The method input arguments.</param>
        /// <param name="inputArgumentResults">The StatusCode of each input argument.</param>
        /// <param name="outputArguments">The method output arguments.</param>
        /// <returns>Status code of the method result.</returns>
        public virtual StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<Variant> outputArguments)
        {
            // The handler is chosen on each call: ServerMethods if it is set, otherwise this
            // object if it implements IServerMethods. When neither applies, every call is refused
            // with BadUserAccessDenied before the method id is checked.
            var serverMethodsHandler = ServerMethods;

            // This enables derived classes to implement IServerMethod without the need for overriding this method, 
            // i.e. you can use -ServerMethodBehavior and -VariableMapping parameter from modelcompiler for a derived model
            if (serverMethodsHandler == null)
            {
                serverMethodsHandler = this as IServerMethods;
            }

            if (serverMethodsHandler == null)
            {
                return StatusCodes.BadUserAccessDenied;
            }

            // Input arguments are read by position and outputArguments is assigned by index. The
            // caller must therefore supply at least as many inputs as the branch reads, and an
            // output list that already holds the needed entries, because List indexing does not
            // grow the list.
            if (methodHandle.MethodDeclarationId == MethodIds.ServerType_GetMonitoredItems)
            {
                StatusCode result = serverMethodsHandler.GetMonitoredItems(
                    context,
                    this,
                    inputArguments[0].ToUInt32(),
                    out uint[] serverHandles, 
                    out uint[] clientHandles);

                if (result.IsGood())
                {
                    // Outputs are written only on a good result, so after a failure the output
                    // list keeps whatever entries the caller put there.
                    outputArguments[0] = new Variant(serverHandles);
                    outputArguments[1] = new Variant(clientHandles);
                }

                return result;
            }

            else if (methodHandle.MethodDeclarationId == MethodIds.ServerType_RequestServerStateChange)
            {
                // ServerState.Running is passed to GetValue as the fallback value for the first
                // argument; the other four inputs are converted by their To methods.
                StatusCode result = serverMethodsHandler.RequestServerStateChange(
                    context,
                    this,
                    inputArguments[0].GetValue<ServerState>(ServerState.Running),
                    inputArguments[1].ToDateTime(),
                    inputArguments[2].ToUInt32(),
                    inputArguments[3].ToLocalizedText(),
                    inputArguments[4].ToBoolean());

                return result;
            }

            else if (methodHandle.MethodDeclarationId == MethodIds.ServerType_ResendData)
            {
                StatusCode result = serverMethodsHandler.ResendData(
                    context,
                    this,
                    inputArguments[0].ToUInt32());

                return result;
            }

            else if (methodHandle.MethodDeclarationId == MethodIds.ServerType_SetSubscriptionDurable)
            {
                // Reads two UInt32 inputs, and only on a good result places the revised lifetime
                // in output slot 0.
                StatusCode result = serverMethodsHandler.SetSubscriptionDurable(
                    context,
                    this,
                    inputArguments[0].ToUInt32(),
                    inputArguments[1].ToUInt32(),
                    out uint revisedLifetimeInHours);

                if (result.IsGood())
                {
                    outputArguments[0] = new Variant(revisedLifetimeInHours);
                }

                return result;
            }

            // Any method declaration id other than the four above ends here with BadMethodInvalid.
            return StatusCodes.BadMethodInvalid;
        }
        #endregion

        /// <summary>
        /// Sets the <see cref="IServerMethods"/> methods
        /// </summary>
        public IServerMethods ServerMethods { get; set; }

        #endregion

        #region Private Fields
        /// <summary>
        /// Backing fields for the properties that go through SetField; the child-model properties
        /// are auto-properties and have no field here.
        /// </summary>
        private bool m_Auditing;
        private DateTime? m_EstimatedReturnTime;
        private TimeZoneDataType m_LocalTime;
        private string[] m_NamespaceArray;
        private string[] m_ServerArray;
        private byte m_ServiceLevel;
        private uint? m_UrisVersion;
        #endregion
    }
}
