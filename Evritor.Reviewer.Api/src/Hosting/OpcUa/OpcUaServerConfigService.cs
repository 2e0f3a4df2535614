/*
 * Publishes reviewer data as an OPC UA address space and answers login, scope and licensing
 * queries. BuildOpcTree imports the nodeset and builds the status, event, revision, data access,
 * report and optional CTT subtrees. UpdateOpcTree later prunes stale wrappers and rebuilds them,
 * or rebuilds the live Modbus subtree. Each object is paired with an IOpcUaNode wrapper registered
 * through AddNode, and AssignNodeToVariable binds that wrapper's child variables through an
 * OpcUaOffset. View_, Role_ and Permission_ strings from GetAllScopes and GetUserScopes are
 * resolved to scope ids for node permissions. Root and live nodes sit in static fields, so
 * BuildOpcTree must run before any update.
 */
using AspNetCore.Identity.ElasticSearch;
using AspNetCore.Identity.ElasticSearch.Models;
using Evritor.Data.Uhh.FileRecord;
using Evritor.Reviewer.Api.Extensions;
using Evritor.Reviewer.Api.Hosting.Authentication;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.OpcUa.Interfaces;
using Evritor.Reviewer.OpcUa.Models;
using Evritor.Reviewer.Services;
using Evritor.Reviewer.Services.Interfaces;
using Evritor.Reviewer.Services.OpcUaModel.Nodes;
using Evritor.Reviewer.Services.Scheduler;
using Evritor.Reviewer.Services.Scheduler.Data;
using NormeTra.UaBase;
using NormeTra.UaServer;
using Variant = NormeTra.UaBase.Variant;
using OpcUaOffset = Evritor.Reviewer.OpcUa.Interfaces.OpcUaOffset;
using ChannelHeader = Evritor.Reviewer.Data.ElasticSearch.DataModels.ChannelHeader;
using NextGen.LicenseManager.Api.Services;
using Brick = NextGen.LicenseManager.Api.Services.Brick;
using Microsoft.AspNetCore.Identity;
using Reviewer.Modbus.Templates;
using ReviewerServices.Data.Models.ViewModels;
using Evritor.Reviewer.OpcUa;
using NextGen.LicenseManager.Api.Models;
using Newtonsoft.Json;

namespace Evritor.Reviewer.Api.Hosting.OpcUa
{
    /// <summary>
    /// Several members used throughout come from OpcUaServerConfigBase: _nodeManager,
    /// _serverManager, TypeNamespaceIndex, InstanceNamespaceIndex, GetNodes, AddNode and
    /// RemoveNode. BuildOpcTree assigns the managers and the namespace indexes. Every tree-building
    /// or update method on an instance therefore depends on BuildOpcTree having run on that
    /// instance first.
    /// </summary>
    public class OpcUaServerConfigService : OpcUaServerConfigBase, IOpcUaServerConfigService
    {
        /// <summary>
        /// Holds the stored OPC UA server configuration, which GetConfig reads and returns.
        /// </summary>
        readonly IOpcUaConfigData _opcUaConfigData;
        /// <summary>
        /// Serves the reporting side. RemoveTreeWithoutReports gives the tree for the Reports
        /// subtree, ExistInTree decides which wrappers UpdateOpcUaNodes keeps, and the service is
        /// handed to each ReportNode.
        /// </summary>
        readonly ISchedulerService _schedulerService;
        readonly IRevisionService _revisionService;
        /// <summary>
        /// Handed to the single EventLogNode that CreateEventLogs shares between the "All" object
        /// and the per-type event objects.
        /// </summary>
        readonly ElasticUserHistoryStore<ReviewerUser, ReviewerRole> _elasticUserHistoryStore;
        readonly Nest.IElasticClient _elasticClient;
        /// <summary>
        /// Its Groups list supplies the Role_ scopes in GetAllScopes and the group named "Admin"
        /// behind AdminId.
        /// </summary>
        readonly ElasticRoleGroupStore<ReviewerUser, ReviewerRole> _roleManager;
        /// <summary>
        /// Its Sites list supplies the View_ scopes in GetAllScopes. They are sorted by site name
        /// but keyed by site id.
        /// </summary>
        readonly ElasticSiteStore<ReviewerUser, ReviewerRole> _siteManager;
        /// <summary>
        /// Login uses it to authenticate, and SessionClose uses it to log a user out.
        /// </summary>
        readonly ILoginService _loginService;
        readonly UserManager<ReviewerUser> _userManager;
        /// <summary>
        /// GetTree on this service yields the CleanUpItem job tree that both the Data Access and
        /// the Reports subtrees are built from.
        /// </summary>
        readonly IScheduledReportsService _scheduledReportsService;
        readonly IElasticGroupSampleData _elasticGroupSampleData;
        readonly IElasticImportData _elasticImportData;
        readonly IElasticGroupData _elasticGroupData;
        readonly IElasticMessageData _elasticMessageData;
        readonly IDataConfiguration _dataConfiguration;
        readonly IInstrumentConfigService _instrumentConfigService;
        /// <summary>
        /// Used only by the parameterless BuildLiveTree, to find the local service user whose live
        /// view tree is built.
        /// </summary>
        IServiceUser _serviceUser;
        readonly IGroups _groups;
        /// <summary>
        /// Set by GetAllScopes from the group whose Name equals "Admin" and read back through Name.
        /// Whenever it is set, it therefore holds exactly the text "Admin", and BuildCttTree turns
        /// it into "Role_Admin".
        /// </summary>
        string AdminId;

        /// <summary>
        /// Only stores the injected services, and nothing touches the address space until
        /// BuildOpcTree. Some of them, such as _elasticGroupSampleData and _elasticImportData, are
        /// only handed on to wrapper nodes like ChannelNode.
        /// </summary>
        public OpcUaServerConfigService(
            IOpcUaConfigData opcUaConfigData
            , ISchedulerService schedulerService
            , IRevisionService revisionService
            , ElasticUserHistoryStore<ReviewerUser, ReviewerRole> elasticUserHistoryStore
            , ElasticRoleGroupStore<ReviewerUser, ReviewerRole> roleManager
            , ElasticSiteStore<ReviewerUser, ReviewerRole> siteManager
            , Nest.IElasticClient elasticClient
            , ILoginService loginService
            , UserManager<ReviewerUser> userManager
            , IScheduledReportsService scheduledReportsService
            , IElasticGroupSampleData elasticGroupSampleData
            , IElasticGroupData elasticGroupData
            , IElasticImportData elasticImportData
            , IElasticMessageData elasticMessageData
            , IDataConfiguration dataConfiguration
            , IInstrumentConfigService instrumentConfigService
            , IServiceUser serviceUser
            , IGroups groups
        )
        {

            this._opcUaConfigData = opcUaConfigData;
            this._schedulerService = schedulerService;
            this._revisionService = revisionService;
            this._elasticUserHistoryStore = elasticUserHistoryStore;
            this._elasticClient = elasticClient;
            this._roleManager = roleManager;
            this._loginService = loginService;
            this._siteManager = siteManager;
            this._userManager = userManager;
            this._scheduledReportsService = scheduledReportsService;
            this._elasticGroupSampleData = elasticGroupSampleData;
            this._elasticImportData = elasticImportData;
            this._elasticGroupData = elasticGroupData;
            this._elasticMessageData = elasticMessageData;
            this._dataConfiguration = dataConfiguration;
            this._instrumentConfigService = instrumentConfigService;
            this._serviceUser = serviceUser;
            this._groups = groups;

        }

        /// <summary>
        /// Reads the static Brick license state on every call, so a change of mode or features
        /// shows up on the next check. Mode Advanced without the OPCUAAddOn feature gives false. A
        /// mode that is neither BASE nor Advanced also gives false, even with the add-on.
        /// </summary>
        public bool ServerCanStart()
        {
            // BASE mode always starts the server. Any other mode needs Advanced together with the
            // OPC UA add-on feature.
            if (Brick.Mode == Brick.ReviewerMode.BASE)
            {
                return true;
            }

            return Brick.Features.Any(x => x.Code == ReviewerFeatures.OPCUAAddOn) && Brick.Mode == Brick.ReviewerMode.Advanced;
        }

        /// <summary>
        /// A null return covers both a thrown or faulted read and a null from GetOpcUaConfig
        /// itself, so callers cannot tell these cases apart.
        /// </summary>
        public Evritor.Reviewer.OpcUa.Models.OpcUaConfig GetConfig()
        {
            try
            {
                // Task.Run avoids blocking on the caller's synchronization context. Any failure,
                // including a faulted task, returns null.
                return Task.Run(async () => await _opcUaConfigData.GetOpcUaConfig()).Result;
            }
            catch { }

            return null;
        }

        /// <summary>
        /// The service program name is compared exactly and case-sensitively, so any other
        /// spelling, or a null name, is passed on to Logout.
        /// </summary>
        public void SessionClose(string userName)
        {
            // Exception : user uses our service program login on local computer
            if (userName != "Reviewer Client Service")
            {
#pragma warning disable 4014
                // Logout is started without waiting, so the session close returns at once and any
                // logout failure goes unseen.
                Task.Run(async () => await _loginService.Logout(userName));
#pragma warning restore 4014
            }

        }
        /// <summary>
        /// Returns true and sets user to the account name stored for the logged-in user, which can
        /// differ from the typed text. For "DOMAIN\name", the login sent is "name", and user comes
        /// from loginResult.User.UserName. uId is passed through as the Uuid, and
        /// DontAddUserSession is set on every attempt. On false, user stays null.
        /// </summary>
        public bool Login(string userName, string password, string uId, out string user, bool x509 = false)
        {
            user = null;
            var loginInfo = new LoginInfo
            {
                Login = userName,
                Password = password,
                ProviderKey = "",
                Uuid = uId,
                DontAddUserSession = true

            };
            if (x509)
            {
                // An LDAP-style name below replaces this X509 provider key, so a name with a
                // backslash is sent as LDAP even when x509 is true.
                loginInfo.ProviderKey = "X509";
            }
            // This check runs after the X509 key has been set, and an empty name still fails.
            if (string.IsNullOrEmpty(userName))
            {
                return false;
            }

            // Split cuts at every backslash, but only the first two parts are read. "A\B\C" sends
            // domain A and login B and drops C, and "\name" sends an empty domain.
            if (userName.Contains('\\'))
            {
                // prepare for LDAP
                var split = userName.Split('\\');
                loginInfo.ProviderKey = "LDAP";
                loginInfo.DisplayName = split[0]; // Domain
                loginInfo.Login = split[1];
            }

            // Blocks the calling thread until LoginAsync completes. If the task faults, Wait
            // throws an AggregateException out of Login instead of returning false.
            var task = _loginService.LoginAsync(loginInfo);
            task.Wait();
            var loginResult = task.Result;
            // A result with no AuthenticationError counts as success, and User is then read
            // without a null check.
            if (loginResult.AuthenticationError != null && loginResult.AuthenticationError.Error != AuthenticationErrorType.NoError)
            {
                return false;
            }

            user = loginResult.User.UserName;
            return true;
        }

        /// <summary>
        /// Returns true only when FindByNameAsync yields a user, and a null result gives false. The
        /// lookup blocks the calling thread until it finishes.
        /// </summary>
        public bool UserExists(string userName)
        {
            var taskUser = _userManager.FindByNameAsync(userName);
            taskUser.Wait();
            if (!taskUser.IsFaulted)
            {
                var user = taskUser.Result;
                if (user != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds one user's scopes in a fixed order: Role_ per group name, then View_ per site id,
        /// then Permission_ per role in lowercase. Only the Permission_ entries are de-duplicated.
        /// Example: group "Operators", site id "s1" and roles "CanExport" and "canexport" give
        /// Role_Operators, View_s1 and Permission_canexport. An unknown user yields an empty list.
        /// </summary>
        public List<string> GetUserScopes(string userName, string uId)
        {
            var result = new List<string>();

            var taskUser = _userManager.FindByNameAsync(userName);
            taskUser.Wait();
            if (!taskUser.IsFaulted)
            {
                var user = taskUser.Result;
                if (user != null)
                {
                    // add groups & sites

                    if (user.Groups != null)
                    {
                        foreach (var group in user.Groups)
                        {
                            result.Add($"Role_{group.Name}");
                        }
                    }
                    if (user.Sites != null)
                    {
                        foreach (var site in user.Sites)
                        {
                            result.Add($"View_{site.Id}");
                        }
                    }

                    // add special
                    var taskRoles = _userManager.GetRolesAsync(user);
                    taskRoles.Wait();
                    if (!taskRoles.IsFaulted)
                    {
                        var roles = taskRoles.Result;
                        // Role names are lowercased to match the Permission_ entries in
                        // GetAllScopes.
                        result.AddRange(roles.Select(x => $"Permission_{x.ToLowerInvariant()}").Distinct());
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns all scopes the server offers, in this order: View_ per site sorted by name,
        /// Role_ per group sorted by name, then the built-in permissions in
        /// DefaultBuiltInPermissions order. As a side effect it sets AdminId, which BuildCttTree
        /// reads later.
        /// </summary>
        public List<string> GetAllScopes()
        {
            // Scope names follow fixed formats: View_ with a site id, Role_ with a group name, and
            // Permission_ with the permission in lowercase. GetUserScopes builds the same strings,
            // so the two must match.
            var result = _siteManager.Sites.OrderBy(x => x.Name).Select(x => $"View_{x.Id}").ToList();

            // The ordered query is deferred, so it is enumerated twice: once for the Role_ entries
            // and once for the Admin lookup below.
            var groups = _roleManager.Groups.OrderBy(x => x.Name);
            result.AddRange(groups.Select(x => $"Role_{x.Name}").ToList());

            // First() throws when no group is named "Admin", so GetAllScopes depends on that role
            // group existing.
            AdminId = groups.Where(x => x.Name == "Admin").First().Name;

            foreach (var permission in DefaultSecurityPolicy.DefaultBuiltInPermissions)
            {
                result.Add($"Permission_{permission.ToLowerInvariant()}");
            }

            return result;
        }

        /// <summary>
        /// Entry point for the whole address space. It stores the two managers that every other
        /// tree method uses, registers the Modbus encodeable types, imports the nodeset and builds
        /// the trees. The type registrations sit outside the try, so an exception there reaches the
        /// caller, while failures after them are only logged.
        /// </summary>
        public void BuildOpcTree(BaseNodeManager nodeManager, IOpcUaServerManager serverManager, bool buildCttTree)
        {
            _nodeManager = nodeManager;
            _serverManager = serverManager;
            // The Modbus response types are registered before the nodeset import, so their encoded
            // values can be read and written.
            _serverManager.MessageContext.Factory.AddEncodeableType(typeof(ReviewerModbusInstrumentResponse));
            _serverManager.MessageContext.Factory.AddEncodeableType(typeof(ReviewerModbusGroupResponse));
            _serverManager.MessageContext.Factory.AddEncodeableType(typeof(ReviewerModbusChannelResponse));
            _serverManager.MessageContext.Factory.AddEncodeableType(typeof(ReviewerModbusAlarmResponse));
            _serverManager.MessageContext.Factory.AddEncodeableType(typeof(ReviewerModbusAlarmConfig));

            try
            {

                // Types and instances use the same namespace URI, so both indexes point to one
                // namespace.
                TypeNamespaceIndex = _nodeManager.AddNamespaceUri("http://evritor.com/reviewer/");
                InstanceNamespaceIndex = _nodeManager.AddNamespaceUri("http://evritor.com/reviewer/");
                Serilog.Log.Logger.Information("Building Evritor Data Reviewer tree.");
                var itemClassAssembly = PlatformUtils.GetAssembly(typeof(SchedulerService));
                // The nodeset is loaded as an embedded resource from the assembly that contains
                // SchedulerService. It defines the numeric type ids used below, such as 1004 and
                // 1011.
                _nodeManager.ImportUaNodeset(itemClassAssembly, "reviewer_opc_ua_server.xml");

                // BuildReviewerTree catches and logs its own exceptions, so a failure inside it
                // does not stop the CTT tree from being built next.
                BuildReviewerTree();

                // The CTT tree uses AdminId, which GetAllScopes sets. If that has not run, the
                // permission is applied to "Role_" with an empty name.
                if (buildCttTree)
                {
                    BuildCttTree();
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, without the stack trace. The method then returns
                // normally and leaves whatever part of the tree was already built.
                Serilog.Log.Logger.Error("Failed to start NodeManager. " + ex.Message);
            }
        }

        /// <summary>
        /// The JSON must match LiveViewTree. Malformed text throws from DeserializeObject before
        /// any node is changed, and that exception reaches the caller.
        /// </summary>
        public void UpdateLiveTree(string tree)
        {

            var obj = JsonConvert.DeserializeObject<LiveViewTree>(tree);

            BuildLiveTree(obj);
        }

        /// <summary>
        /// These references are static, so all instances of this service share them, and they
        /// outlive a single build. BuildReviewerTree sets the root and status nodes and, while
        /// building those subtrees, the data access and report nodes. BuildLiveTree sets the Modbus
        /// folder.
        /// </summary>
        static ObjectNode _reviewerRootNode = null;
        static ObjectNode _reviewerDataAccessNode = null;
        static ObjectNode _reviewerReportNode = null;
        static ObjectNode _reviewerStatusNode = null;
        /// <summary>
        /// Collects each live object and folder created by a pass, so the next pass can delete them
        /// by id before creating them again under the same ids.
        /// </summary>
        static List<ObjectNode> _reviewerLiveNodes = null;
        static ObjectNode _reviewerLiveNode = null;
        /// <summary>
        /// Rebuilds the live subtree in stages. It replaces the Modbus folder and deletes the
        /// objects tracked from the last pass. It then builds each Modbus instrument with its
        /// groups, batch fields, channels and alarms, adds the OPC UA only values, and finally
        /// builds the data source folders and raises the model change. Wrappers are found by UId
        /// and updated in place, while the address-space objects are created anew each time.
        /// </summary>
        private void BuildLiveTree(LiveViewTree tree)
        {
            if (!AppConstants.LiveViewEnabled)
            {
                return;
            }

            // One request variable is reused for the batch field, OPC UA only and data source
            // variables created below.
            CreateVariableSettings request = null;
            // The Modbus folder is rebuilt only when there is something to show. With an empty
            // tree the old folder stays, although its child objects are still deleted below.
            if ((tree.DataSources != null && tree.DataSources.Any()) || (tree.Instruments != null && tree.Instruments.Any()))
            {
                try
                {
                    // Deleting the old folder and then creating a new one reuses the same "Modbus"
                    // id, so the delete has to come first.
                    if (_reviewerLiveNode != null)
                    {
                        _nodeManager.DeleteNode(
                            _nodeManager.Server.DefaultRequestContext,
                                    _reviewerLiveNode.NodeId,
                                    true);
                    }

                }
                catch { }

                // Needs _reviewerRootNode from BuildReviewerTree, because the folder is created
                // under the reviewer root with the fixed name "Modbus".
                _reviewerLiveNode = this.CreateFolder("Modbus", _reviewerRootNode.NodeId);
                // The tracking list is created on the first non-empty tree and then kept across
                // later passes.
                if (_reviewerLiveNodes == null) { _reviewerLiveNodes = new List<ObjectNode>(); }

            }

            // Every object created on the previous pass is tracked and deleted here, so they can
            // be rebuilt under their same ids. The list itself is never cleared.
            if (_reviewerLiveNodes != null)
            {
                foreach (ObjectNode _prLiveNode in _reviewerLiveNodes)
                {
                    try
                    {
                        _nodeManager.DeleteNode(
                            _nodeManager.Server.DefaultRequestContext,
                                    _prLiveNode.NodeId,
                                    true);
                    }
                    catch { }
                }
            }

            if (tree.Instruments != null)
            {

                // Instruments without ModbusInfo get no node at all in this pass.
                foreach (var instrument in tree.Instruments.Where(x => x.ModbusInfo != null))
                {
                    // create the instrument node
                    var iNode = GetNodes().FirstOrDefault(x => x is LiveInstrumentNode && x.UId == $"LiveInstrument_s{instrument.ModbusInfo.ServiceId}_d{instrument.ModbusInfo.Id}") as LiveInstrumentNode;
                    if (iNode == null)
                    {
                        iNode = new LiveInstrumentNode(_reviewerLiveNode, instrument, _reviewerLiveNode.NodeId);
                        AddNode(iNode);
                    }
                    else
                    {
                        // A reused instrument wrapper only takes the new sample rate and recording
                        // timespan here. The data it was first built with stay in place.
                        iNode.LiveInstrumentNodeUpdate(instrument.ModbusInfo.SampleRate, instrument.ModbusInfo.RecordingTimespan);
                    }

                    // The display name shows the instrument name and the decimal form of the first
                    // entry's MAC. Name "Oven" with a MAC ending in "0A0B0C" gives "Oven(
                    // 658188)". First throws when InstrumentsInfo is empty.
                    var settings = new CreateObjectSettings
                    {
                        ParentNodeId = _reviewerLiveNode.NodeId,
                        ReferenceTypeId = ReferenceTypeIds.HasComponent,
                        RequestedNodeId = new NodeId($"LiveInstrument_s{instrument.ModbusInfo.ServiceId}_d{instrument.ModbusInfo.Id}", InstanceNamespaceIndex),
                        BrowseName = new QualifiedName($"LiveInstrument_s{instrument.ModbusInfo.ServiceId}_d{instrument.ModbusInfo.Id}", InstanceNamespaceIndex),
                        DisplayName = new LocalizedText($"{instrument.InstrumentName}( {MacToDecimal(instrument.InstrumentsInfo.First().MacAddr)})"),
                        TypeDefinitionId = new NodeId(1011, TypeNamespaceIndex),
                        ParentAsOwner = true,
                    };
                    // An object of type 1011 brings the child components that the lookups and
                    // bindings below rely on, such as the "Groups" folder and the Config and
                    // InstrumentResponse variables.
                    var iObject = _nodeManager.CreateObject(_nodeManager.Server.DefaultRequestContext, settings);
                    // Tracked so that the next pass deletes it before re-creating it.
                    _reviewerLiveNodes.Add(iObject);



                    // Config is bound read-only with no history. AdjustedTicks, InstrumentDateTime
                    // and InstrumentResponse are bound writable without history.
                    AssignNodeToVariable(iNode, iObject.NodeId, "Config", false, false);
                    AssignNodeToVariable(iNode, iObject.NodeId, "AdjustedTicks", false, true);
                    AssignNodeToVariable(iNode, iObject.NodeId, "InstrumentDateTime", false, true);
                    AssignNodeToVariable(iNode, iObject.NodeId, "InstrumentResponse", false, true);

                    QualifiedName[] browsePath = { new QualifiedName("Groups", InstanceNamespaceIndex) };
                    // The "Groups" child is found by browse name under the new object. If it is
                    // absent, groupsFolder is null and the first group's settings throw a
                    // NullReferenceException at groupsFolder.NodeId.
                    var groupsFolder = _nodeManager.FindInMemoryNode(iObject.NodeId, ReferenceTypeIds.HasComponent, false, browsePath);
                    // Config is set after the bindings, so the bound variable serves the current
                    // ModbusInfo wrapped in a ReviewerModbusInstrumentConfig.
                    iNode.SetRealTimeValue("Config", new DataValue(new NormeTra.UaBase.Variant(new ReviewerModbusInstrumentConfig(instrument.ModbusInfo))));

                    foreach (var grp in instrument.ModbusInfo.ModbusGroupsInfo)
                    {
                        // Instrument "LiveInstrument_s3_d7" with GroupNo 2 gives
                        // "LiveInstrument_s3_d7_g2". That text is used as the wrapper UId, the
                        // NodeId and the browse name.
                        var groupDataValueId = $"LiveInstrument_s{instrument.ModbusInfo.ServiceId}_d{instrument.ModbusInfo.Id}_g{grp.GroupNo}";
                        var grpNode = GetNodes().FirstOrDefault(x => x is LiveInstrumentGroupNode && x.UId == groupDataValueId) as LiveInstrumentGroupNode;
                        if (grpNode == null)
                        {
                            // A new group wrapper gets the instrument, the group, instrument name,
                            // MAC and group number, plus the config service and group data store.
                            grpNode = new LiveInstrumentGroupNode(_reviewerLiveNode, groupDataValueId, _reviewerLiveNode.NodeId, instrument, grp.GroupName, instrument.ModbusInfo.InstrumentName, instrument.ModbusInfo.MacAddr, grp.GroupNo, _instrumentConfigService, _elasticGroupData);
                            AddNode(grpNode);
                        }
                        else
                        {
                            // A reused group wrapper takes only the new sample rate and timespan
                            // here. The per-variable registrations follow below.
                            grpNode.LiveInstrumentGroupNodeUpdate(instrument.ModbusInfo.SampleRate, instrument.ModbusInfo.RecordingTimespan);
                        }

                        settings = new CreateObjectSettings
                        {
                            ParentNodeId = groupsFolder.NodeId,
                            ReferenceTypeId = ReferenceTypeIds.HasComponent,
                            RequestedNodeId = new NodeId(groupDataValueId, InstanceNamespaceIndex),
                            BrowseName = new QualifiedName(groupDataValueId, InstanceNamespaceIndex),
                            DisplayName = new LocalizedText(grp.GroupName),
                            TypeDefinitionId = new NodeId(1012, TypeNamespaceIndex),
                            ParentAsOwner = true,
                        };

                        // Each group object is created under the instrument's Groups folder with
                        // type 1012. Its BatchFields and Channels children are looked up next.
                        var lrpObject = _nodeManager.CreateObject(_nodeManager.Server.DefaultRequestContext, settings);
                        // Batch fields -------
                        browsePath[0] = new QualifiedName("BatchFields", InstanceNamespaceIndex);
                        var batchesFolder = _nodeManager.FindInMemoryNode(lrpObject.NodeId, ReferenceTypeIds.HasComponent, false, browsePath);

                        var inputs = new List<Argument>();
                        var batchChannels = new UInt32Collection();
                        // batchChannels is filled but never read in this method.
                        batchChannels.Add(40);


                        foreach (var batchField in grp.ModbusBatchFields)
                        {

                            // Group "LiveInstrument_s3_d7_g2" with FieldNo 1 gives
                            // "LiveInstrument_s3_d7_g2_Field_1".
                            var grpDataValueId = $"{groupDataValueId}_Field_{batchField.FieldNo}";
                            request = new CreateVariableSettings
                            {
                                ParentNodeId = batchesFolder.NodeId,
                                ReferenceTypeId = ReferenceTypeIds.Organizes,
                                RequestedNodeId = new NodeId(grpDataValueId, InstanceNamespaceIndex),
                                BrowseName = new QualifiedName(grpDataValueId, InstanceNamespaceIndex),
                                DisplayName = new LocalizedText($"Batch {batchField.FieldNo}: {batchField.Description}"),
                                AccessLevel = AccessLevels.CurrentReadOrWrite,
                                DataType = NormeTra.UaBase.DataTypeIds.String,
                                TypeDefinitionId = VariableTypeIds.BaseDataVariableType,
                                ParentAsOwner = true,
                            };
                            // A batch field that fails to create is skipped, along with its Start
                            // input.
                            try
                            {
                                // Creates a read/write String variable under BatchFields through
                                // an Organizes reference, using the requested id built above.
                                _nodeManager.CreateVariable(_nodeManager.Server.DefaultRequestContext, request);
                                // is this a web batch? if so, don't add channel to inpu list (all web batch field 1 values are the same)
                                AssignNodeToVariable(grpNode, batchesFolder.NodeId, grpDataValueId, true, true);
                                // The field id is then registered with the group wrapper, using
                                // the same true flag given as withHistory in the binding.
                                grpNode.LiveInstrumentGroupNodeUpdate(grpDataValueId, true);
                                
                                // When BatchField1Type is 1, field 1 is left out of the Start
                                // inputs. The comment above says web batch field 1 values are all
                                // the same.
                                if(grp.BatchField1Type != 1 || batchField.FieldNo != 1) 
                                {
                                    inputs.Add(new Argument()
                                    {
                                        DataType = NormeTra.UaBase.DataTypeIds.String,
                                        Description = $"Batch input for {batchField.Description}",
                                        Name = batchField.Description,
                                        Value = new Variant(string.Empty),
                                        ValueRank = ValueRanks.Scalar
                                    });
                                }
                            }
                            catch { }
                        }

                        // The fixed group variables differ in access. BatchRunning is writable
                        // with history, GroupId is writable without, Name and GroupNo are
                        // read-only, and Message is read-only with history.
                        AssignNodeToVariable(grpNode, batchesFolder.NodeId, "BatchRunning", true, true);
                        AssignNodeToVariable(grpNode, batchesFolder.NodeId, "GroupId", false, true);
                        AssignNodeToVariable(grpNode, batchesFolder.NodeId, "Name", false, false);
                        AssignNodeToVariable(grpNode, batchesFolder.NodeId, "GroupNo", false, false);
                        AssignNodeToVariable(grpNode, batchesFolder.NodeId, "Message", true, false);
                        // Name and GroupNo are the only group variables given values at build
                        // time.
                        grpNode.SetRealTimeValue("Name", new DataValue(new NormeTra.UaBase.Variant(grp.GroupName)));
                        grpNode.SetRealTimeValue("GroupNo", new DataValue(new NormeTra.UaBase.Variant(grp.GroupNo)));
                        // BatchRunning and Message are registered with the group wrapper in the
                        // same way as the batch fields.
                        grpNode.LiveInstrumentGroupNodeUpdate("BatchRunning", true);
                        grpNode.LiveInstrumentGroupNodeUpdate("Message", true);


                        // The Start and Stop method settings are built but never passed to
                        // CreateMethod in this method.
                        var startSettings = new CreateMethodSettings
                        {
                            ParentNodeId = lrpObject.NodeId,
                            ReferenceTypeId = ReferenceTypeIds.HasComponent,
                            RequestedNodeId = new NodeId($"{groupDataValueId}_Start", InstanceNamespaceIndex),
                            BrowseName = new QualifiedName($"{groupDataValueId}_Start", InstanceNamespaceIndex),
                            DisplayName = new LocalizedText("Batch Start"),
                            ParentAsOwner = true,
                            InputArguments = new ArgumentCollection(inputs),
                            Executable = true

                        };


                        var stopSettings = new CreateMethodSettings
                        {
                            ParentNodeId = lrpObject.NodeId,
                            ReferenceTypeId = ReferenceTypeIds.HasComponent,
                            RequestedNodeId = new NodeId($"{groupDataValueId}_Stop", InstanceNamespaceIndex),
                            BrowseName = new QualifiedName($"{groupDataValueId}_Stop", InstanceNamespaceIndex),
                            DisplayName = new LocalizedText("Batch Stop"),
                            ParentAsOwner = true,
                            Executable = true

                        };

                        // channels....
                        browsePath[0] = new QualifiedName("Channels", InstanceNamespaceIndex);
                        // The Channels folder is looked up under the group object in the same way
                        // as BatchFields.
                        var channelsFolder = _nodeManager.FindInMemoryNode(new NodeId(lrpObject.NodeId), ReferenceTypeIds.HasComponent, false, browsePath);

                        // add enabled channels
                        foreach (var channel in grp.ModbusChannels)
                        {
                            // The channel config combines the Modbus channel with the instrument
                            // family and is built fresh each pass, so a reused wrapper receives
                            // the new config through its update.
                            var channelConfig = new ReviewerModbusChannelConfig(channel, instrument.ModbusInfo.InstrumentFamily);
                            // Group "LiveInstrument_s3_d7_g2" and channel Id 15 give
                            // "LiveInstrument_s3_d7_g2_dv15". The id uses channel.Id, not
                            // ChannelNo.
                            var dataValueId = $"{groupDataValueId}_dv{channel.Id}";
                            var chnlNode = GetNodes().FirstOrDefault(x => x is LiveInstrumentChannelNode && x.UId == dataValueId) as LiveInstrumentChannelNode;
                            if (chnlNode == null)
                            {
                                chnlNode = new LiveInstrumentChannelNode(
                                        _reviewerLiveNode
                                      , dataValueId
                                      , _reviewerLiveNode.NodeId
                                      , instrument.ModbusInfo.SampleRate
                                      , instrument.ModbusInfo.RecordingTimespan
                                      , grpNode
                                      , channel.ChannelNo
                                      , channel.ChannelType
                                      , channelConfig
                                    );
                                AddNode(chnlNode);
                            }
                            else
                            {
                                chnlNode.LiveInstrumentChannelNodeUpdate(instrument.ModbusInfo.SampleRate, instrument.ModbusInfo.RecordingTimespan, channelConfig);
                            }

                            // Channel objects name the Modbus folder as NotifierParent, which the
                            // instrument, group and alarm objects here do not.
                            settings = new CreateObjectSettings
                            {
                                ParentNodeId = channelsFolder.NodeId,
                                ReferenceTypeId = ReferenceTypeIds.HasComponent,
                                RequestedNodeId = new NodeId(dataValueId, InstanceNamespaceIndex),
                                BrowseName = new QualifiedName(dataValueId, InstanceNamespaceIndex),
                                DisplayName = new LocalizedText(channel.ChannelName),
                                TypeDefinitionId = new NodeId(1017, TypeNamespaceIndex),
                                ParentAsOwner = true,
                                NotifierParent = _reviewerLiveNode.NodeId
                            };

                            var chlObject = _nodeManager.CreateObject(_nodeManager.Server.DefaultRequestContext, settings);
                            // Config and ChannelUniqueId are read-only without history, while
                            // Samples and Values are writable with history.
                            AssignNodeToVariable(chnlNode, chlObject.NodeId, "Config", false, false);
                            AssignNodeToVariable(chnlNode, chlObject.NodeId, "Samples", true, true); // currently not used by frontend
                            AssignNodeToVariable(chnlNode, chlObject.NodeId, "Values", true, true);
                            AssignNodeToVariable(chnlNode, chlObject.NodeId, "ChannelUniqueId", false, false);

                            chnlNode.SetRealTimeValue("Config", new DataValue(new NormeTra.UaBase.Variant(channelConfig)));

                            browsePath = new QualifiedName[] { new QualifiedName("Alarms", InstanceNamespaceIndex) };
                            // ignore groups folder..
                            var alarmFolder = _nodeManager.FindInMemoryNode(chlObject.NodeId, ReferenceTypeIds.HasComponent, false, browsePath);

                            foreach (var alarm in channel.Alarms)
                            {
                                // Alarm ids extend the channel id with the alarm number, so
                                // AlarmNo 1 on "LiveInstrument_s3_d7_g2_dv15" gives
                                // "LiveInstrument_s3_d7_g2_dv15_a1".
                                var alarmNode = GetNodes().FirstOrDefault(x => x is LiveInstrumentAlarmNode && x.UId == $"{dataValueId}_a{alarm.AlarmNo}") as LiveInstrumentAlarmNode;
                                if (alarmNode == null)
                                {
                                    // A new alarm wrapper receives the whole ModbusInfo, its alarm
                                    // number and the config service.
                                    alarmNode = new LiveInstrumentAlarmNode(_reviewerLiveNode, $"{dataValueId}_a{alarm.AlarmNo}", _reviewerLiveNode.NodeId, instrument.ModbusInfo, alarm.AlarmNo, _instrumentConfigService);
                                    AddNode(alarmNode);
                                }
                                else
                                {
                                    alarmNode.LiveInstrumentAlarmNodeUpdate(instrument.ModbusInfo.SampleRate, instrument.ModbusInfo.RecordingTimespan);
                                }

                                // Alarms and channels are added again on every rebuild, and the
                                // lists are not cleared, so reused nodes collect duplicate
                                // entries.
                                chnlNode.Alarms.Add(alarmNode);

                                settings = new CreateObjectSettings
                                {
                                    ParentNodeId = alarmFolder.NodeId,
                                    ReferenceTypeId = ReferenceTypeIds.HasComponent,
                                    RequestedNodeId = new NodeId($"{dataValueId}_a{alarm.AlarmNo}", InstanceNamespaceIndex),
                                    BrowseName = new QualifiedName($"{dataValueId}_a{alarm.AlarmNo}", InstanceNamespaceIndex),
                                    DisplayName = new LocalizedText($"Alarm {alarm.AlarmNo}"),
                                    TypeDefinitionId = new NodeId(1016, TypeNamespaceIndex),
                                    ParentAsOwner = true,
                                };
                                // Alarm objects are created under the channel's Alarms folder with
                                // type 1016.
                                var aObject = _nodeManager.CreateObject(_nodeManager.Server.DefaultRequestContext, settings);

                                // Config and Status are read-only, while Active and Unacknoledged
                                // carry history. Each offset text must match the component browse
                                // name in type 1016 exactly as spelled.
                                AssignNodeToVariable(alarmNode, aObject.NodeId, "Config", false, false);
                                AssignNodeToVariable(alarmNode, aObject.NodeId, "Status", false, false);
                                AssignNodeToVariable(alarmNode, aObject.NodeId, "Active", true, false);
                                AssignNodeToVariable(alarmNode, aObject.NodeId, "Unacknoledged", true, false);

                                // The alarm config is built from the alarm and the instrument
                                // family.
                                alarmNode.SetRealTimeValue("Config", new DataValue(new NormeTra.UaBase.Variant(new ReviewerModbusAlarmConfig(alarm, instrument.ModbusInfo.InstrumentFamily))));

                            }

                            // A channel is added to its group wrapper after all of its alarms are
                            // in place, and the group is added to the instrument wrapper after all
                            // of its channels.
                            grpNode.Channels.Add(chnlNode);
                        }

                        iNode.Groups.Add(grpNode);
                    }

                    // add opc only
                    if (instrument.ModbusInfo.DataSourceValues != null && instrument.ModbusInfo.DataSourceValues.Any())
                    {
                        // For the example instrument, the folder id is
                        // "LiveInstrument_s3_d7_opcua", and the folder sits under the instrument
                        // object. It is tracked like the other live objects.
                        var opcDv = CreateFolder("OPC UA only", $"LiveInstrument_s{instrument.ModbusInfo.ServiceId}_d{instrument.ModbusInfo.Id}_opcua", iObject.NodeId);
                        _reviewerLiveNodes.Add(opcDv);
                        foreach (var dataSourceValue in instrument.ModbusInfo.DataSourceValues)
                        {
                            // The OPC UA data type comes from the value type and its precision, as
                            // mapped by GetTypeDefinition.
                            var dsvnodeDataType = GetTypeDefinition(dataSourceValue.DataSourceValueType, dataSourceValue.DigitalPrecision);

                            // Value Id 4 under "LiveInstrument_s3_d7" gives
                            // "LiveInstrument_s3_d7_opcua_dv4".
                            var dsvDataValueId = $"LiveInstrument_s{instrument.ModbusInfo.ServiceId}_d{instrument.ModbusInfo.Id}_opcua_dv{dataSourceValue.Id}";
                            request = new CreateVariableSettings
                            {
                                ParentNodeId = opcDv.NodeId,
                                ReferenceTypeId = ReferenceTypeIds.Organizes,
                                RequestedNodeId = new NodeId(dsvDataValueId, InstanceNamespaceIndex),
                                BrowseName = new QualifiedName(dsvDataValueId.ToString(), InstanceNamespaceIndex),
                                DisplayName = new LocalizedText(dataSourceValue.Name),
                                AccessLevel = AccessLevels.CurrentReadOrWrite,
                                DataType = dsvnodeDataType,
                                TypeDefinitionId = VariableTypeIds.BaseDataVariableType,
                                ParentAsOwner = true,
                            };

                            // This call is outside any try. An exception here ends the pass and
                            // reaches the caller, with later instruments and all data sources left
                            // unbuilt.
                            _nodeManager.CreateVariable(_nodeManager.Server.DefaultRequestContext, request);
                            // Bound writable, with history only when WithHistory is set, and the
                            // wrapper is then told the same id and flag.
                            AssignNodeToVariable(iNode, opcDv.NodeId, dsvDataValueId, dataSourceValue.WithHistory, true);
                            iNode.LiveInstrumentNodeUpdate(dsvDataValueId, dataSourceValue.WithHistory);
                        }
                    }
                }
            }

            // With no data sources the method returns before the model-change notification, which
            // is only sent from inside the data source loop.
            if (tree.DataSources == null)
            {
                return;
            }

            foreach (var dataSource in tree.DataSources)
            {
                // Each data source gets a folder under the Modbus folder whose id joins service
                // and data source ids, so service 3 and data source 9 give "live_s3_d9".
                var gDS = CreateFolder(dataSource.Name, $"live_s{dataSource.Service.Id}_d{dataSource.Id}", _reviewerLiveNode.NodeId);
                _reviewerLiveNodes.Add(gDS);
                // The wrapper UId uses only the data source id, "LiveDatasource_9" for the
                // example, while the folder id also includes the service.
                var liveNode = GetNodes().FirstOrDefault(x => x is LiveNode && x.UId == $"LiveDatasource_{dataSource.Id.ToString()}") as LiveNode;
                if (liveNode == null)
                {
                    // A new wrapper is attached to the folder just created. A reused one gets
                    // LiveNodeUpdate with the new data source instead.
                    liveNode = new LiveNode(gDS, dataSource, _reviewerLiveNode.NodeId);
                }
                else
                {
                    liveNode.LiveNodeUpdate(dataSource);
                }
                // AddNode runs for both new and reused data source wrappers. The instrument,
                // group, channel and alarm branches call it only for new ones.
                AddNode(liveNode);

                foreach (var dataSourceValue in dataSource.DataSourceValues)
                {
                    var nodeDataType = GetTypeDefinition(dataSourceValue.DataSourceValueType, dataSourceValue.DigitalPrecision);
                    // Value Id 4 in data source "live_s3_d9" gives "live_s3_d9_dv4".
                    var dataValueId = $"live_s{dataSource.Service.Id}_d{dataSource.Id}_dv{dataSourceValue.Id}";
                    request = new CreateVariableSettings
                    {
                        ParentNodeId = gDS.NodeId,
                        ReferenceTypeId = ReferenceTypeIds.Organizes,
                        RequestedNodeId = new NodeId(dataValueId, InstanceNamespaceIndex),
                        BrowseName = new QualifiedName(dataValueId.ToString(), InstanceNamespaceIndex),
                        DisplayName = new LocalizedText(dataSourceValue.Name),
                        AccessLevel = AccessLevels.CurrentReadOrWrite,
                        DataType = nodeDataType,
                        TypeDefinitionId = VariableTypeIds.BaseDataVariableType,
                        ParentAsOwner = true,
                    };

                    _nodeManager.CreateVariable(_nodeManager.Server.DefaultRequestContext, request);

                    // Binding and wrapper update follow the same pattern as the OPC UA only values
                    // above.
                    AssignNodeToVariable(liveNode, gDS.NodeId, dataValueId, dataSourceValue.WithHistory, true);
                    liveNode.LiveNodeUpdate(dataValueId, dataSourceValue.WithHistory);
                }


                // The model change is raised once per data source, inside the loop.
                _serverManager.UpdateNodeTree(_reviewerLiveNode.NodeId, ModelChangeStructureVerbMask.ReferenceAdded);
            }
        }


        /// <summary>
        /// Maps a Modbus value type to the OPC UA data type of its variable. ReadHoldingRegisters
        /// with precision 0 gives Int16 and with precision 2 gives Float, and input registers
        /// behave the same. Long and ULong map to Int32 and UInt32, the float types to Float or
        /// Double, the four time sources to DateTime, and discrete inputs to Boolean.
        /// </summary>
        private NodeId GetTypeDefinition(ModbusDataSourceValueType dataSourceValueType, int digitalPrecision)
        {
            NodeId nodeDataType = null;
            switch (dataSourceValueType)
            {
                case ModbusDataSourceValueType.ReadInputRegisters:
                    {
                        // A register with zero precision is a raw Int16. Any other precision is
                        // exposed as a scaled Float.
                        if (digitalPrecision == 0)
                        {
                            nodeDataType = NormeTra.UaBase.DataTypeIds.Int16;
                        }
                        else
                        {
                            nodeDataType = NormeTra.UaBase.DataTypeIds.Float;
                        }
                        break;
                    }
                case ModbusDataSourceValueType.Long:
                    {
                        nodeDataType = NormeTra.UaBase.DataTypeIds.Int32;
                        break;
                    }
                case ModbusDataSourceValueType.ULong:
                    {
                        nodeDataType = NormeTra.UaBase.DataTypeIds.UInt32;
                        break;
                    }
                case ModbusDataSourceValueType.ReadDiscreteInputs:
                    {
                        nodeDataType = NormeTra.UaBase.DataTypeIds.Boolean;
                        break;
                    }

                case ModbusDataSourceValueType.ReadHoldingRegisters:
                    {
                        if (digitalPrecision == 0)
                        {
                            nodeDataType = NormeTra.UaBase.DataTypeIds.Int16;
                        }
                        else
                        {
                            nodeDataType = NormeTra.UaBase.DataTypeIds.Float;
                        }
                        break;
                    }

                case ModbusDataSourceValueType.SIngleFloat:
                case ModbusDataSourceValueType.Real4:
                    {
                        nodeDataType = NormeTra.UaBase.DataTypeIds.Float;
                        break;
                    }
                case ModbusDataSourceValueType.Real8:
                    {
                        nodeDataType = NormeTra.UaBase.DataTypeIds.Double;
                        break;
                    }
                case ModbusDataSourceValueType.PTBTime:
                case ModbusDataSourceValueType.IRIGTime:
                case ModbusDataSourceValueType.NTPTime:
                case ModbusDataSourceValueType.Time:
                    {
                        nodeDataType = NormeTra.UaBase.DataTypeIds.DateTime;
                        break;
                    }
                // Unknown value types fall back to String.
                case ModbusDataSourceValueType.String:
                default:
                    {
                        nodeDataType = NormeTra.UaBase.DataTypeIds.String;
                        break;
                    }
            }

            return nodeDataType;
        }

        /// <summary>
        /// Parameterless overload, used by UpdateOpcTree for the LiveView type. It looks up the
        /// live tree of the first local service user and passes it to BuildLiveTree(tree).
        /// GetServiceUsers runs outside the try and blocks the caller, so its exceptions reach
        /// UpdateOpcTree's caller.
        /// </summary>
        private void BuildLiveTree()
        {
            if (!AppConstants.LiveViewEnabled)
            {
                return;
            }

            var serviceUsers = _serviceUser.GetServiceUsers().GetAwaiter().GetResult();
            // htPassedId is computed but not used.
            var htPassedId = CryptoExtensions.Sha256(SharedSecretAuthExtensions.UniqueId);

            // Only users flagged IsLocal are kept. With none left, nothing is rebuilt, and the old
            // live tree stays.
            serviceUsers = serviceUsers.Where(x => x.IsLocal).ToList();


            if (serviceUsers.Any())
            {
                try
                {
                    // Only the first local service user's live tree is built. Errors are
                    // swallowed, and the previous live tree stays in place.
                    var tree = this._instrumentConfigService.GetLiveViewTree(serviceUsers.First().UId).GetAwaiter().GetResult();
                    BuildLiveTree(tree);

                }
                catch { }

            }
        }

        /// <summary>
        /// Builds the CTT tree: a folder under Objects holding the Variables object, with
        /// CurrentReadAdmin and CurrentWriteAdmin then limited to the Role_ scope formed from
        /// AdminId. Any exception is swallowed, and nothing is logged.
        /// </summary>
        private void BuildCttTree()
        {
            try
            {

                // test code
                var ctt = CreateFolder("Evritor Data Reviewer CTT", NormeTra.UaBase.ObjectIds.ObjectsFolder);
                // isAdmin false gives the requested node id "CTTVariables".
                var cttVarRoot = CreateCttVariables(ctt.NodeId, false);
                QualifiedName[] browsePath = { new QualifiedName("CurrentReadAdmin", InstanceNamespaceIndex) };
                var v1 = _nodeManager.FindInMemoryNode(cttVarRoot, ReferenceTypeIds.HasComponent, false, browsePath);
                // CurrentReadAdmin can only be read by the Admin role, while CurrentWriteAdmin can
                // also be written by it.
                SetPermission(v1.NodeId, $"Role_{AdminId}", true, false);

                browsePath = new QualifiedName[] { new QualifiedName("CurrentWriteAdmin", InstanceNamespaceIndex) };
                var v2 = _nodeManager.FindInMemoryNode(cttVarRoot, ReferenceTypeIds.HasComponent, false, browsePath);

                SetPermission(v2.NodeId, $"Role_{AdminId}", true, true);

            }
            catch
            {
            }
        }

        /// <summary>
        /// isAdmin only picks the requested node id, "CTTAdminVariables" or "CTTVariables". The
        /// browse and display names are "Variables" either way, so two calls under one parent would
        /// create siblings with the same browse name.
        /// </summary>
        private NodeId CreateCttVariables(NodeId parentId, bool isAdmin)
        {

            string name = string.Empty;
            if (isAdmin)
            {
                name = "CTTAdminVariables";
            }
            else
            {
                name = "CTTVariables";
            }

            var settings = new CreateObjectSettings
            {
                ParentNodeId = parentId,
                ReferenceTypeId = ReferenceTypeIds.HasComponent,
                RequestedNodeId = new NodeId(name, InstanceNamespaceIndex),
                BrowseName = new QualifiedName("Variables", InstanceNamespaceIndex),
                DisplayName = new LocalizedText("Variables"),
                TypeDefinitionId = new NodeId(1009, TypeNamespaceIndex),
                ParentAsOwner = true
            };

            var vObject = _nodeManager.CreateObject(_nodeManager.Server.DefaultRequestContext, settings);

            // The CTTNode wrapper serves every variable bound below and is registered like the
            // other wrappers.
            var cttNode = new CTTNode(vObject, name, parentId, _serverManager);
            AddNode(cttNode);


            // The variable bindings run under the in-memory node lock. AssignNodeToVariable takes
            // the same lock again inside, so the lock must be re-entrant.
            lock (_nodeManager.InMemoryNodeLock)
            {
                AssignNodeToVariable(cttNode, vObject.NodeId, "String", false, true);
                AssignNodeToVariable(cttNode, vObject.NodeId, "Bool", false, true);
                AssignNodeToVariable(cttNode, vObject.NodeId, "DateTime", false, true);
                AssignNodeToVariable(cttNode, vObject.NodeId, "Double", false, true);
                AssignNodeToVariable(cttNode, vObject.NodeId, "Float", false, true);
                AssignNodeToVariable(cttNode, vObject.NodeId, "Int", false, true);
                AssignNodeToVariable(cttNode, vObject.NodeId, "StringArray", false, true);
                // FloatWithHA is read-only with history, as is DontSupportSourceTimestamp below.
                // Because they belong to a CTTNode, they also get an HA configuration object
                // through AddHistorySettings.
                AssignNodeToVariable(cttNode, vObject.NodeId, "FloatWithHA", true, false);
                AssignNodeToVariable(cttNode, vObject.NodeId, "IntArray", false, true);
                // CurrentRead and CurrentReadAdmin are read-only, while CurrentWrite and
                // CurrentWriteAdmin are writable. BuildCttTree later narrows the admin pair.
                AssignNodeToVariable(cttNode, vObject.NodeId, "CurrentRead", false, false);
                AssignNodeToVariable(cttNode, vObject.NodeId, "CurrentReadAdmin", false, false);
                AssignNodeToVariable(cttNode, vObject.NodeId, "CurrentWrite", false, true);
                AssignNodeToVariable(cttNode, vObject.NodeId, "CurrentWriteAdmin", false, true);
                AssignNodeToVariable(cttNode, vObject.NodeId, "TriggerNode01", false, true);
                AssignNodeToVariable(cttNode, vObject.NodeId, "TriggerNode02", false, true);
                AssignNodeToVariable(cttNode, vObject.NodeId, "DontSupportSourceTimestamp", true, false);

                var triggerList = new List<string>();
                triggerList.Add("TriggerNode01");
                triggerList.Add("TriggerNode02");

            }

            // The initial values are stamped with DateTime.Now, the time of the build.
            cttNode.SetRealTimeValue("String", new DataValue("DemoString", DateTime.Now));
            cttNode.SetRealTimeValue("Bool", new DataValue(false, DateTime.Now));
            cttNode.SetRealTimeValue("DateTime", new DataValue(DateTime.Now, DateTime.Now));
            cttNode.SetRealTimeValue("Int", new DataValue(0, DateTime.Now));
            cttNode.SetRealTimeValue("Double", new DataValue(5.0, DateTime.Now));
            cttNode.SetRealTimeValue("Float", new DataValue((float)5.0, DateTime.Now));
            var realTimeVarStringArray = new[]
                {
                    "00000",
                    "00001",
                    "00002",
                    "00003",
                    "00004",
                    "00005",
                    "00006",
                    "00007",
                    "00008",
                    "00009",
                   };
            cttNode.SetRealTimeValue("StringArray", new DataValue(realTimeVarStringArray, DateTime.Now));

            int[] realTimeVarIntArray =
            {
                    1,
                    2,
                    3,
                    4,
                    5,
                    6,
                    7,
                    8,
                    9,
                    10,
                   };
            cttNode.SetRealTimeValue("IntArray", new DataValue(realTimeVarIntArray, DateTime.Now));

            // The method children are looked up by browse name in the type namespace, which comes
            // from the type 1009 declaration.
            _nodeManager.SetChildUserData(vObject.NodeId, new QualifiedName("MethodNoInput", TypeNamespaceIndex), new OpcUaSystemFunction(cttNode, "MethodNoInput"));
            _nodeManager.SetChildUserData(vObject.NodeId, new QualifiedName("MethodWithInput", TypeNamespaceIndex), new OpcUaSystemFunction(cttNode, "MethodWithInput"));

            return vObject.NodeId;
        }

        /// <summary>
        /// Builds the fixed tree under a root folder in Objects: a NodeVersion property, a Status
        /// folder with version properties and the Revision object, the Events folder, and the Data
        /// Access subtree with its service scopes. With the reporting add-on it also builds the
        /// Reports subtree with its scopes. Any exception is logged and stops the remaining steps.
        /// </summary>
        private void BuildReviewerTree()
        {
            try
            {

                // The static root nodes survive between instances. BuildLiveTree and UpdateOpcTree
                // use _reviewerRootNode, so this method must run first.
                _reviewerRootNode = this.CreateFolder("Evritor Data Reviewer", NormeTra.UaBase.ObjectIds.ObjectsFolder);
                // NodeVersion is set to "0" at build time.
                CreateStringProperty(_reviewerRootNode.NodeId, "NodeVersion", "0");

                _reviewerStatusNode = this.CreateFolder("Status", _reviewerRootNode.NodeId);
                CreateStringProperty(_reviewerStatusNode.NodeId, "Reviewer Version", AppConstants.versionText);
                // The Elasticsearch call is synchronous. If it fails, the rest of the tree build
                // stops and the error is only logged.
                var response = _elasticClient.RootNodeInfo();
                CreateStringProperty(_reviewerStatusNode.NodeId, "Elasticsearch Version", response.Version.Number);
                var osVer = Evritor.Reviewer.Common.Utils.GetOsVer();
                CreateStringProperty(_reviewerStatusNode.NodeId, "Windows Version", osVer);
                var osBuild = Evritor.Reviewer.Common.Utils.GetOsBuild();
                // The OS build is exposed as an integer property, unlike the text properties above
                // it.
                CreateIntProperty(_reviewerStatusNode.NodeId, "Windows build", osBuild);
                CreateRevisions(_reviewerStatusNode.NodeId);

                var events = this.CreateFolder("Events", _reviewerRootNode.NodeId);
                CreateEventLogs(events.NodeId);

                // The job tree is read once and used for both Data Access and Reports, so both
                // reflect the same snapshot.
                var jobTree = _scheduledReportsService.GetTree().GetAwaiter().GetResult();

                CreateDataAccess(jobTree, _reviewerRootNode);
                // CreateScopes runs after CreateDataAccess because it looks up the DataAccessNode
                // wrappers that CreateDataAccess registered.
                CreateScopes<DataAccessNode>(jobTree);

                // never throw away job tree if someone has the reporting license
                if (Brick.Features.Any(y => y.Code == ReviewerFeatures.ReportingAddOn))
                {
                    // The Reports subtree is built from the tree that RemoveTreeWithoutReports
                    // returns. With a null result, no Reports folder is created in this build.
                    var jobTreeUnChanged = this._schedulerService.RemoveTreeWithoutReports(jobTree).GetAwaiter().GetResult();
                    {
                        if (jobTreeUnChanged != null)
                        {
                            CreateReports(jobTreeUnChanged, _reviewerRootNode);
                            CreateScopes<ReportNode>(jobTreeUnChanged);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Logger.Error($"Unable to build Reviewer tree : {ex.Message}");
            }
        }

        /// <summary>
        /// Compares type with the enum member names. "DataAccess" rebuilds data access and reports,
        /// "LiveView" rebuilds the live subtree, and any other text does nothing. The method needs
        /// BuildOpcTree to have run, since it uses _serverManager and _reviewerRootNode.
        /// </summary>
        public void UpdateOpcTree(string type)
        {
            // Stale nodes are removed first, and then the tree is rebuilt in place.
            // CreateDataAccess reuses surviving nodes and adds only the new ones.
            if (type == OpcNodeType.DataAccess.ToString())
            {
                // opc security has been affected... 
                _serverManager.UpdateScopes();

                var jobTree = _scheduledReportsService.GetTree().GetAwaiter().GetResult();
                // Stale wrappers are pruned by type against the new job tree: first data access
                // folders, then instruments, then groups.
                this.UpdateOpcUaNodes<DataAccessNode>(jobTree);
                this.UpdateOpcUaNodes<InstrumentNode>(jobTree);
                this.UpdateOpcUaNodes<GroupNode>(jobTree);

                CreateDataAccess(jobTree, _reviewerRootNode);
                CreateScopes<DataAccessNode>(jobTree);

                if (Brick.Features.Any(y => y.Code == ReviewerFeatures.ReportingAddOn))
                {

                    // The report subtree keeps only branches that have reports. A null result
                    // means no reports, and then the report tree is not touched.
                    var jobTreeUnChanged = this._schedulerService.RemoveTreeWithoutReports(jobTree).GetAwaiter().GetResult();
                    if (jobTreeUnChanged != null)
                    {
                        this.UpdateOpcUaNodes<ReportNode>(jobTreeUnChanged);
                        CreateReports(jobTreeUnChanged, _reviewerRootNode);
                        CreateScopes<ReportNode>(jobTreeUnChanged);
                    }

                    // In both branches, user scopes are refreshed and a ReferenceAdded model
                    // change is raised on the root after all nodes exist.
                    _serverManager.UpdateUsersScopes();
                    _serverManager.UpdateNodeTree(_reviewerRootNode.NodeId, ModelChangeStructureVerbMask.ReferenceAdded);
                }
                else
                {
                    _serverManager.UpdateUsersScopes();
                    _serverManager.UpdateNodeTree(_reviewerRootNode.NodeId, ModelChangeStructureVerbMask.ReferenceAdded);

                }
            }

            if (type == OpcNodeType.LiveView.ToString())
            {
                BuildLiveTree();
            }
        }

        /// <summary>
        /// Removes every node of type T whose UId is no longer in the tree. Nodes whose UId starts
        /// with "root" are kept. The SDK node and the wrapper list are both cleared.
        /// </summary>
        void UpdateOpcUaNodes<T>(CleanUpItem tree) where T : IOpcUaNode
        {
            List<string> toRemove = new List<string>();
            // Only wrappers of type T are checked. UIds beginning with "root", such as
            // "rootDataAccess" and "rootReports", are kept whatever the tree holds.
            foreach (var node in GetNodes().Where(y => y is T))
            {
                if (!node.UId.StartsWith("root"))
                {
                    // Blocks on the async ExistInTree check once for each node.
                    bool exists = _schedulerService.ExistInTree(node.UId, tree).Result;
                    if (!exists)
                    {
                        toRemove.Add(node.UId);
                        // The address-space node can already be gone, and then only the wrapper
                        // entry is dropped.
                        var existingNode = _nodeManager.FindInMemoryNode(node.Node.NodeId);
                        if (existingNode != null)
                        {
                            lock (_nodeManager.InMemoryNodeLock)
                            {
                                _nodeManager.DeleteNode(_nodeManager.Server.DefaultRequestContext, existingNode.NodeId, true);
                            }
                        }
                    }
                }
            }
            // Wrapper nodes are removed after the loop, because GetNodes() is being enumerated
            // during it.
            RemoveNode<T>(toRemove);
        }

        /// <summary>
        /// Creates the "All" event object and then one object per ElasticUserHistoryType name, all
        /// under parentId with type 1002. Each object's Events child is bound to the shared
        /// EventLogNode with read and history access. Only the "All" object names parentId as
        /// NotifierParent.
        /// </summary>
        void CreateEventLogs(NodeId parentId)
        {
            var settings = new CreateObjectSettings
            {
                ParentNodeId = parentId,
                ReferenceTypeId = ReferenceTypeIds.HasComponent,
                RequestedNodeId = new NodeId("All", InstanceNamespaceIndex),
                BrowseName = new QualifiedName("All", InstanceNamespaceIndex),
                TypeDefinitionId = new NodeId(1002, TypeNamespaceIndex),
                NotifierParent = parentId,
                ParentAsOwner = true
            };

            var sObject = _nodeManager.CreateObject(_nodeManager.Server.DefaultRequestContext, settings);


            var eventNode = new EventLogNode(_elasticUserHistoryStore, sObject);
            AddNode(eventNode);
            // The aggregate "All" object serves every event type from the same EventLogNode, with
            // "All" as the offset.
            var sysFunction = _nodeManager.SetVariableConfiguration(new NodeId("All", InstanceNamespaceIndex), new QualifiedName("Events", TypeNamespaceIndex), AttributeIds.InstanceInitializationRecord, new OpcUaOffset(eventNode, "All"));

            lock (_nodeManager.InMemoryNodeLock)
            {
                // The Events variable gets the read and history bits and the Historical flag set
                // directly, not through AssignNodeToVariable, so no HA configuration object is
                // made for it.
                sysFunction.AccessLevel = AccessLevels.CurrentRead | AccessLevels.HistoryRead;
                sysFunction.AccessLevelEx = AccessLevelsEx.ServerTimestampRequired | AccessLevelsEx.Historical;
                _nodeManager.SetNodeUserData(sysFunction.NodeId, new OpcUaOffset(eventNode, "All"));
            }

            // The "Log" event of type 1003 is created once, on the "All" object.
            CreateEvent(eventNode, "Log", sObject, 1003, TypeNamespaceIndex, "EventLog");

            // One object is created per ElasticUserHistoryType name, each with the enum name as
            // both its NodeId and its offset. Renaming an enum member changes the node ids clients
            // see.
            foreach (string eventTypeName in Enum.GetNames(typeof(ElasticUserHistoryType)))
            {
                settings = new CreateObjectSettings
                {
                    ParentNodeId = parentId,
                    ReferenceTypeId = ReferenceTypeIds.HasComponent,
                    RequestedNodeId = new NodeId(eventTypeName, InstanceNamespaceIndex),
                    BrowseName = new QualifiedName(eventTypeName, InstanceNamespaceIndex),
                    TypeDefinitionId = new NodeId(1002, TypeNamespaceIndex),
                    ParentAsOwner = true,
                };

                var tObject = _nodeManager.CreateObject(_nodeManager.Server.DefaultRequestContext, settings);

                var offset = new OpcUaOffset(eventNode, eventTypeName);

                var tSysFunction = _nodeManager.SetVariableConfiguration(new NodeId(eventTypeName, InstanceNamespaceIndex), new QualifiedName("Events", TypeNamespaceIndex), AttributeIds.InstanceInitializationRecord, offset);
                lock (_nodeManager.InMemoryNodeLock)
                {
                    tSysFunction.AccessLevel = AccessLevels.CurrentRead | AccessLevels.HistoryRead;
                    tSysFunction.AccessLevelEx = AccessLevelsEx.ServerTimestampRequired | AccessLevelsEx.Historical;
                    _nodeManager.SetNodeUserData(tSysFunction.NodeId, offset);
                }

            }
        }

        /// <summary>
        /// Creates the "Revision" object of type 1007 under the given folder. Its
        /// ConfigurationRevision and SecurityRevision children are bound to one RevisionNode with
        /// read and history access.
        /// </summary>
        void CreateRevisions(NodeId parentId)
        {
            var revisions = new List<string>
            {
                "ConfigurationRevision",
                "SecurityRevision"
            };

            // NotifierParent is the parent folder, as for the "All" event object.
            var settings = new CreateObjectSettings
            {
                ParentNodeId = parentId,
                ReferenceTypeId = ReferenceTypeIds.HasComponent,
                RequestedNodeId = new NodeId("Revision", InstanceNamespaceIndex),
                BrowseName = new QualifiedName("Revision", InstanceNamespaceIndex),
                TypeDefinitionId = new NodeId(1007, TypeNamespaceIndex),
                NotifierParent = parentId,
                ParentAsOwner = true
            };

            var sObject = _nodeManager.CreateObject(_nodeManager.Server.DefaultRequestContext, settings);

            var eventNode = new RevisionNode(_revisionService, sObject);
            AddNode(eventNode);
            foreach (var revision in revisions)
            {
                var offset = new OpcUaOffset(eventNode, revision);
                // Both revision variables share one RevisionNode, and the revision name acts as
                // the offset that tells them apart.
                var sysFunction = _nodeManager.SetVariableConfiguration(sObject.NodeId, new QualifiedName(revision, TypeNamespaceIndex), AttributeIds.InstanceInitializationRecord, offset);

                lock (_nodeManager.InMemoryNodeLock)
                {
                    sysFunction.AccessLevel = AccessLevels.CurrentRead | AccessLevels.HistoryRead;
                    sysFunction.AccessLevelEx = AccessLevelsEx.ServerTimestampRequired | AccessLevelsEx.Historical;
                    _nodeManager.SetNodeUserData(sysFunction.NodeId, offset);
                }
                // CreateEvent runs inside the loop, so it is called once for each entry in
                // revisions.
                CreateEvent(eventNode, "RevisionUpdate", sObject, 1006, TypeNamespaceIndex, "WasIs");

            }
        }

        /// <summary>
        /// Walks the CleanUpItem tree recursively, creating one object and one wrapper for each
        /// Root, Service, Instrument or Group level. Root becomes the "Data_access" folder, Service
        /// a folder keyed by tree.Id, Instrument an object of type 1004 and Group one of type 1005.
        /// Any other level builds nothing, returns null and skips its children. Existing objects
        /// are found by requested NodeId and only renamed, so repeated calls add new branches
        /// without re-creating old ones.
        /// </summary>
        ObjectNode CreateDataAccess(CleanUpItem tree, ObjectNode parent)
        {
            ObjectNode dataAccessNode = null;
            CreateObjectSettings request = null;

            if (tree.CleanUpType == CleanUpTypeEnum.Root)
            {
                // Root and Service levels link by Organizes, Instrument and Group levels by
                // HasComponent. Only Root sets ParentAsOwner.
                request = new CreateObjectSettings
                {
                    ParentNodeId = parent.NodeId,
                    ReferenceTypeId = ReferenceTypeIds.Organizes,
                    RequestedNodeId = new NodeId("Data_access", InstanceNamespaceIndex),
                    BrowseName = new QualifiedName("Data_access", InstanceNamespaceIndex),
                    DisplayName = new LocalizedText($"Data Access"),
                    TypeDefinitionId = NormeTra.UaBase.ObjectTypeIds.FolderType,
                    ParentAsOwner = true
                };
            }
            else if (tree.CleanUpType == CleanUpTypeEnum.Service)
            {
                request = new CreateObjectSettings
                {
                    ParentNodeId = parent.NodeId,
                    ReferenceTypeId = ReferenceTypeIds.Organizes,
                    RequestedNodeId = new NodeId(tree.Id, InstanceNamespaceIndex),
                    BrowseName = new QualifiedName(tree.Title, InstanceNamespaceIndex),
                    DisplayName = new LocalizedText(tree.Title),
                    TypeDefinitionId = NormeTra.UaBase.ObjectTypeIds.FolderType,
                    ParentAsOwner = false
                };
            }
            else if (tree.CleanUpType == CleanUpTypeEnum.Instrument)
            {
                request = new CreateObjectSettings
                {
                    ParentNodeId = parent.NodeId,
                    ReferenceTypeId = ReferenceTypeIds.HasComponent,
                    RequestedNodeId = new NodeId(tree.Id, InstanceNamespaceIndex),
                    BrowseName = new QualifiedName(tree.Title, InstanceNamespaceIndex),
                    DisplayName = new LocalizedText(tree.Title),
                    TypeDefinitionId = new NodeId(1004, TypeNamespaceIndex),
                    ParentAsOwner = false
                };
            }
            else if (tree.CleanUpType == CleanUpTypeEnum.Group)
            {
                request = new CreateObjectSettings
                {
                    ParentNodeId = parent.NodeId,
                    ReferenceTypeId = ReferenceTypeIds.HasComponent,
                    RequestedNodeId = new NodeId(tree.Id, InstanceNamespaceIndex),
                    BrowseName = new QualifiedName(tree.Title, InstanceNamespaceIndex),
                    DisplayName = new LocalizedText(tree.Title),
                    TypeDefinitionId = new NodeId(1005, TypeNamespaceIndex),
                    ParentAsOwner = false
                };
            }

            if (request != null)
            {
                if (tree.CleanUpType == CleanUpTypeEnum.Root)
                {
                    // Root is renamed here, after the request was built with the fixed
                    // "Data_access" id. UpdateOpcUaNodes skips nodes whose UId starts with "root",
                    // so this id keeps the root folder from being deleted.
                    tree.Id = "rootDataAccess";
                }
                // An existing in-memory node is only renamed. Its variables and segment children
                // are left as they are, so changed segments under an existing group are not
                // rebuilt here.
                dataAccessNode = _nodeManager.FindInMemoryNode(request.RequestedNodeId) as ObjectNode;
                if (dataAccessNode != null)
                {
                    dataAccessNode.DisplayName = request.DisplayName;
                }
                else
                {
                    dataAccessNode = _nodeManager.CreateObject(_nodeManager.Server.DefaultRequestContext, request);

                    // The wrapper is looked up separately from the address-space node, so a
                    // surviving wrapper gets the newly created object assigned to its Node.
                    var opcUaNode = GetDataAccessNode(tree);
                    if (opcUaNode == null)
                    {
                        opcUaNode = CreateDataAccessNode(opcUaNode, tree, request, dataAccessNode);

                    }
                    else
                    {
                        opcUaNode.Node = dataAccessNode;
                    }

                    if (tree.CleanUpType == CleanUpTypeEnum.Root)
                    {
                        // Only a newly created root is stored in the static field. A root that was
                        // found keeps the earlier reference.
                        _reviewerDataAccessNode = dataAccessNode;
                    }

                    if (tree.CleanUpType == CleanUpTypeEnum.Instrument)
                    {
                        // Instrument summary variables are read-only without history. Among the
                        // group variables below, only Batches and Messages add history.
                        AssignNodeToVariable(opcUaNode, dataAccessNode.NodeId, "Start", false, false);
                        AssignNodeToVariable(opcUaNode, dataAccessNode.NodeId, "End", false, false);
                        AssignNodeToVariable(opcUaNode, dataAccessNode.NodeId, "InstrName", false, false);
                        AssignNodeToVariable(opcUaNode, dataAccessNode.NodeId, "InstrType", false, false);
                        AssignNodeToVariable(opcUaNode, dataAccessNode.NodeId, "MacAddr", false, false);
                    }

                    if (tree.CleanUpType == CleanUpTypeEnum.Group)
                    {
                        AssignNodeToVariable(opcUaNode, dataAccessNode.NodeId, "Start", false, false);
                        AssignNodeToVariable(opcUaNode, dataAccessNode.NodeId, "End", false, false);
                        AssignNodeToVariable(opcUaNode, dataAccessNode.NodeId, "GroupName", false, false);
                        AssignNodeToVariable(opcUaNode, dataAccessNode.NodeId, "GroupNo", false, false);
                        AssignNodeToVariable(opcUaNode, dataAccessNode.NodeId, "Batches", true, false);
                        AssignNodeToVariable(opcUaNode, dataAccessNode.NodeId, "Messages", true, false);

                        if (tree.Segments != null)
                        {
                            // The newest segment by StartTime supplies the group level "Channels"
                            // folder, so that folder shows the current channel layout.
                            SegmentRecord firstSegment = tree.Segments.OrderByDescending(x => x.StartTime).FirstOrDefault();
                            if (firstSegment != null)
                            {
                                QualifiedName[] browsePath = { new QualifiedName("Channels", InstanceNamespaceIndex) };
                                var segmentChannelsFolder = _nodeManager.FindInMemoryNode(dataAccessNode.NodeId, ReferenceTypeIds.HasComponent, false, browsePath) as ObjectNode;

                                // Group id "g5" gives the wrapper UId "Channels-g5", with a dash.
                                // AddChannels names the group-level channels "Channels_g5_" plus
                                // the key, with underscores.
                                var opcUaNodeSegment = GetNodes().FirstOrDefault(x => x is SegmentNode && x.UId == "Channels-" + tree.Id);
                                if (opcUaNodeSegment == null)
                                {
                                    opcUaNodeSegment = CreateSegmentNode("Channels-" + tree.Id, firstSegment, dataAccessNode.NodeId, segmentChannelsFolder);

                                    // Config is bound on the group object itself, not on the
                                    // Channels folder.
                                    AssignNodeToVariable(opcUaNodeSegment, dataAccessNode.NodeId, "Config", false, false);
                                }
                                else
                                {
                                    opcUaNodeSegment.Node = segmentChannelsFolder;
                                }
                                // AddChannels with inSegment false builds the group-level copies
                                // of the newest segment's channels.
                                AddChannels(firstSegment, tree, segmentChannelsFolder, false);
                            }
                        }

                        // The "Segments" child is looked up under the group object and receives
                        // one object per segment below.
                        QualifiedName[] browsePath2 = { new QualifiedName("Segments", InstanceNamespaceIndex) };
                        var SegmentsFolder = _nodeManager.FindInMemoryNode(dataAccessNode.NodeId, ReferenceTypeIds.HasComponent, false, browsePath2);

                        if (tree.Segments != null)
                        {
                            foreach (var segment in tree.Segments)
                            {
                                // The segment node id is the group id, an underscore and StartTime
                                // as text. Two segments with the same StartTime share one node,
                                // and the second one only updates the display name.
                                var aSegment = _nodeManager.FindInMemoryNode(new NodeId(tree.Id + "_" + segment.StartTime.ToString(), InstanceNamespaceIndex)) as ObjectNode;
                                if (aSegment == null)
                                {
                                    var settings = new CreateObjectSettings
                                    {
                                        ParentNodeId = SegmentsFolder.NodeId,
                                        ReferenceTypeId = ReferenceTypeIds.HasComponent,
                                        RequestedNodeId = new NodeId(tree.Id + "_" + segment.StartTime.ToString(), InstanceNamespaceIndex),
                                        BrowseName = new QualifiedName(tree.Id + "_" + segment.StartTime.ToString(), InstanceNamespaceIndex),
                                        DisplayName = new LocalizedText(segment.StartTime.ToString() + " -> " + segment.EndTime.ToString()),
                                        TypeDefinitionId = new NodeId(1008, TypeNamespaceIndex),
                                        ParentAsOwner = true,
                                    };

                                    aSegment = _nodeManager.CreateObject(_nodeManager.Server.DefaultRequestContext, settings);

                                    // The segment wrapper is keyed by segment.Id, while its object
                                    // id is built from the group id and StartTime.
                                    var opcUaNodeSegment = GetNodes().FirstOrDefault(x => x is SegmentNode && x.UId == segment.Id);
                                    if (opcUaNodeSegment == null)
                                    {
                                        opcUaNodeSegment = CreateSegmentNode(segment.Id, segment, settings.ParentNodeId, aSegment);
                                    }
                                    else
                                    {
                                        opcUaNodeSegment.Node = aSegment;
                                    }

                                    AssignNodeToVariable(opcUaNodeSegment, aSegment.NodeId, "Start", false, false);
                                    AssignNodeToVariable(opcUaNodeSegment, aSegment.NodeId, "End", false, false);
                                    AssignNodeToVariable(opcUaNodeSegment, aSegment.NodeId, "Config", false, false);
                                    QualifiedName[] browsePath = { new QualifiedName("Channels", InstanceNamespaceIndex) };
                                    var segmentChannelsFolder = _nodeManager.FindInMemoryNode(aSegment.NodeId, ReferenceTypeIds.HasComponent, false, browsePath);
                                    // Segment channels get ids that include the segment start, as
                                    // built in AddChannels.
                                    AddChannels(segment, tree, segmentChannelsFolder, true);
                                }
                                else
                                {
                                    aSegment.DisplayName = new LocalizedText(segment.StartTime.ToString() + " -> " + segment.EndTime.ToString());
                                }

                            }
                        }
                    }
                }

                // Children are visited whether this node was new or found, so new groups under an
                // existing instrument are still built.
                if (tree.Children != null && tree.Children.Count > 0)
                {
                    foreach (var child in tree.Children)
                    {
                        // An instrument's children are placed inside its "Groups" component, which
                        // comes from type 1004. Every other level nests directly under its own
                        // node.
                        if (tree.CleanUpType == CleanUpTypeEnum.Instrument)
                        {
                            QualifiedName[] browsePath2 = { new QualifiedName("Groups", InstanceNamespaceIndex) };

                            var objGroups = _nodeManager.FindInMemoryNode(dataAccessNode.NodeId, ReferenceTypeIds.HasComponent, false, browsePath2);
                            CreateDataAccess(child, (ObjectNode)objGroups);
                        }
                        else
                        {
                            CreateDataAccess(child, dataAccessNode);
                        }
                    }
                }

                return dataAccessNode;
            }

            return null;
        }

        /// <summary>
        /// Creates one object per channel header under parent, choosing type 1015 for discrete
        /// values and 1014 otherwise. Samples and Values are bound with history and Config
        /// read-only. A channel already present is only renamed to the current descriptor. Channel
        /// key 12 under group "g5" gives "Channels_g5_12" at group level, while the segment form
        /// puts the StartTime text between the group id and the key.
        /// </summary>
        void AddChannels(SegmentRecord segment, CleanUpItem tree, Node parent, bool inSegment)
        {
            if (segment.ChannelHeaders != null)
            {
                // add channels
                foreach (var channelHeader in segment.ChannelHeaders)
                {
                    string uId = string.Empty;

                    if (inSegment)
                    {
                        // Channel ids include the segment start inside a segment, and the
                        // "Channels_" prefix at group level, so the same channel key shows up once
                        // per segment and once for the group.
                        uId = tree.Id + "_" + segment.StartTime.ToString() + "_" + channelHeader.GetChannelKey().ToString();
                    }
                    else
                    {
                        uId = "Channels_" + tree.Id + "_" + channelHeader.GetChannelKey().ToString();
                    }

                    var aChannel = _nodeManager.FindInMemoryNode(new NodeId(uId, InstanceNamespaceIndex)) as ObjectNode;
                    if (aChannel == null)
                    {
                        var settings = new CreateObjectSettings
                        {
                            ParentNodeId = parent.NodeId,
                            ReferenceTypeId = ReferenceTypeIds.HasComponent,
                            RequestedNodeId = new NodeId(uId, InstanceNamespaceIndex),
                            BrowseName = new QualifiedName(channelHeader.Descriptor, InstanceNamespaceIndex),
                            DisplayName = new LocalizedText(channelHeader.Descriptor),
                            TypeDefinitionId = (channelHeader.PvRepresentation != null && channelHeader.PvRepresentation.ChannelDataValue == ChannelValueConfiguration.Discrete) ? new NodeId(1015, TypeNamespaceIndex) : new NodeId(1014, TypeNamespaceIndex),
                            ParentAsOwner = true
                        };

                        aChannel = _nodeManager.CreateObject(_nodeManager.Server.DefaultRequestContext, settings);

                        // The wrapper is matched by the same uId that serves as the object id.
                        var opcUaNodeChannel = GetNodes().FirstOrDefault(x => x is ChannelNode && x.UId == uId);

                        if (opcUaNodeChannel == null)
                        {
                            // A new wrapper gets the instrument MAC and the CleanUpElementId from
                            // the tree.
                            opcUaNodeChannel = CreateChannelNode(uId, tree.InstrumentMacAddr, segment, channelHeader, settings, aChannel, tree.CleanUpElementId);
                        }
                        else
                        {
                            opcUaNodeChannel.Node = aChannel;
                        }

                        // Samples and Values are read-only with history, so a ChannelNode receives
                        // an HA configuration object for each of them.
                        AssignNodeToVariable(opcUaNodeChannel, aChannel.NodeId, "Samples", true, false);
                        AssignNodeToVariable(opcUaNodeChannel, aChannel.NodeId, "Config", false, false);
                        AssignNodeToVariable(opcUaNodeChannel, aChannel.NodeId, "Values", true, false);

                    }
                    else
                    {
                        aChannel.DisplayName = new LocalizedText(channelHeader.Descriptor);
                    }
                }
            }
        }

        /// <summary>
        /// Instrument levels are looked up among InstrumentNode wrappers, and all other levels
        /// among DataAccessNode wrappers, both by tree.Id.
        /// </summary>
        IOpcUaNode GetDataAccessNode(CleanUpItem tree)
        {
            if (tree.CleanUpType == CleanUpTypeEnum.Instrument)
            {
                return GetNodes().FirstOrDefault(x => x is InstrumentNode && x.UId == tree.Id);
            }
            else
            {
                return GetNodes().FirstOrDefault(x => x is DataAccessNode && x.UId == tree.Id);
            }
        }

        /// <summary>
        /// Picks the wrapper class by level. Instruments get an InstrumentNode with Start, End,
        /// name, type and MAC values, and groups a GroupNode with Start, End, name and number. Root
        /// and Service levels get a plain DataAccessNode.
        /// </summary>
        IOpcUaNode CreateDataAccessNode(IOpcUaNode opcUaNode, CleanUpItem tree, CreateObjectSettings settings, ObjectNode node)
        {
            // Only builds a node when none was found. A non-null argument is returned unchanged
            // and is not registered again.
            if (opcUaNode == null)
            {
                if (tree.CleanUpType == CleanUpTypeEnum.Instrument)
                {
                    // Example: groups with DataStart 5 and 3 and DataEnd 8 and 12 give the
                    // instrument Start 3 and End 12.
                    var start = tree.DataStart;
                    var end = tree.DataEnd;
                    if (tree.Children != null && tree.Children.Any())
                    {
                        // An instrument with groups reports the earliest group start and the
                        // latest group end, instead of its own DataStart and DataEnd.
                        start = tree.Children.Min(x => x.DataStart);
                        end = tree.Children.Max(x => x.DataEnd);
                    }

                    opcUaNode = new InstrumentNode(node, tree.Id, settings.ParentNodeId, tree.InstrumentMacAddr);
                    opcUaNode.SetRealTimeValue("Start", new DataValue(start));
                    opcUaNode.SetRealTimeValue("End", new DataValue(end));
                    opcUaNode.SetRealTimeValue("InstrName", new DataValue(tree.InstrumentName));
                    opcUaNode.SetRealTimeValue("InstrType", new DataValue(tree.InstrumentType));
                    opcUaNode.SetRealTimeValue("MacAddr", new DataValue(tree.InstrumentMacAddr));
                }
                else if (tree.CleanUpType == CleanUpTypeEnum.Group)
                {
                    opcUaNode = new GroupNode(node, tree.Id, settings.ParentNodeId, tree.CleanUpElementId, tree.InstrumentMacAddr, _elasticGroupData, _elasticMessageData, _dataConfiguration, _instrumentConfigService);
                    opcUaNode.SetRealTimeValue("Start", new DataValue(tree.DataStart));
                    opcUaNode.SetRealTimeValue("End", new DataValue(tree.DataEnd));
                    opcUaNode.SetRealTimeValue("GroupName", new DataValue(tree.GroupName));
                    opcUaNode.SetRealTimeValue("GroupNo", new DataValue(tree.GroupNo));
                }
                else
                {
                    opcUaNode = new DataAccessNode(node, tree.Id, settings.ParentNodeId);
                }

                this.AddNode(opcUaNode);
            }

            return opcUaNode;
        }

        /// <summary>
        /// Creates and registers a SegmentNode holding Start, End and a ReviewerSegmentConfig built
        /// from the segment. The caller binds the variables afterwards.
        /// </summary>
        IOpcUaNode CreateSegmentNode(string segmentId, SegmentRecord segment, NodeId parent, ObjectNode node)
        {
            var segmentConfig = new ReviewerSegmentConfig(segment);

            var opcUaNodeChannel = new SegmentNode(node, segmentId, parent);

            opcUaNodeChannel.SetRealTimeValue("Start", new DataValue(segment.StartTime));
            opcUaNodeChannel.SetRealTimeValue("End", new DataValue(segment.EndTime));
            opcUaNodeChannel.SetRealTimeValue("Config", new DataValue(new NormeTra.UaBase.Variant(segmentConfig)));

            AddNode(opcUaNodeChannel);

            return opcUaNodeChannel;
        }


        /// <summary>
        /// Creates and registers a ChannelNode for one channel header, passing the segment start
        /// time and the sample, import and configuration stores. From settings only ParentNodeId is
        /// used.
        /// </summary>
        IOpcUaNode CreateChannelNode(string uId, string macAddr, SegmentRecord segment, ChannelHeader channel, CreateObjectSettings settings, ObjectNode node, string groupId)
        {


            var channelConfig = new ReviewerChannelConfig(channel);

            var opcUaNodeChannel = new ChannelNode(node, uId, settings.ParentNodeId, macAddr, groupId, channel, segment.StartTime, _elasticGroupSampleData, _elasticImportData, _dataConfiguration, _instrumentConfigService);
            opcUaNodeChannel.SetRealTimeValue("Config", new DataValue(new NormeTra.UaBase.Variant(channelConfig)));

            AddNode(opcUaNodeChannel);

            return opcUaNodeChannel;
        }

        /// <summary>
        /// Binds a typed child variable to an IOpcUaNode handler and sets its access level.
        /// withWrite and withHistory pick the read, write and history bits.
        /// </summary>
        void AssignNodeToVariable(IOpcUaNode opcUaNode, NodeId nodeId, string offset, bool withHistory, bool withWrite = false)
        {
            // The two flags set access as follows. No history and no write gives read only.
            // History alone gives read plus history read with the Historical flag. Write alone
            // gives read/write with TypedWriteable. Both give read, write and history read. A live
            // channel's Values, bound with both flags, is therefore writable and history readable.
            var nodeOffset = new OpcUaOffset(opcUaNode, offset);

            // The variable is looked up by browse name in the type namespace under nodeId, so the
            // offset string must match a component name declared in the imported nodeset type.
            var sysFunction = _nodeManager.SetVariableConfiguration(nodeId, new QualifiedName(offset, TypeNamespaceIndex), AttributeIds.InstanceInitializationRecord, nodeOffset);
            lock (_nodeManager.InMemoryNodeLock)
            {
                if (withWrite)
                {
                    // The writable branch replaces AccessLevelEx with TypedWriteable and so never
                    // sets Historical, even when withHistory adds HistoryRead. No HA configuration
                    // is created on this path either.
                    sysFunction.AccessLevel = AccessLevels.CurrentWrite | AccessLevels.CurrentRead;
                    sysFunction.AccessLevelEx = AccessLevelsEx.ServerTimestampRequired | AccessLevelsEx.TypedWriteable;
                    if (withHistory)
                    {
                        sysFunction.AccessLevel |= AccessLevels.HistoryRead;
                    }

                }
                else
                {
                    if (withHistory)
                    {
                        sysFunction.AccessLevel = AccessLevels.CurrentRead | AccessLevels.HistoryRead;
                        sysFunction.AccessLevelEx = AccessLevelsEx.ServerTimestampRequired | AccessLevelsEx.Historical;

                        // Only ChannelNode and CTTNode variables get an HA configuration object.
                        // Other historical variables expose HistoryRead without one.
                        if (opcUaNode is ChannelNode || opcUaNode is CTTNode)
                        {
                            AddHistorySettings(nodeOffset, sysFunction);
                        }

                    }
                    else
                    {
                        sysFunction.AccessLevel = AccessLevels.CurrentRead;
                        sysFunction.AccessLevelEx = AccessLevelsEx.ServerTimestampRequired;
                    }
                }
                // The offset is stored as user data so that reads and writes on this variable
                // reach opcUaNode with the same offset name.
                _nodeManager.SetNodeUserData(sysFunction.NodeId, nodeOffset);
            }
        }

        /// <summary>
        /// Called only from AssignNodeToVariable while the in-memory node lock is held.
        /// </summary>
        CreateObjectSettings AddHistorySettings(OpcUaOffset offset, VariableNode variable)
        {

            // Historical access needs both the HistoryRead bit and the Historical flag, and the
            // HasHistoricalConfiguration child below is what history clients browse for.
            variable.AccessLevel |= AccessLevels.HistoryRead;
            variable.AccessLevelEx = AccessLevelsEx.ServerTimestampRequired | AccessLevelsEx.Historical;

            // The HA configuration node id joins the offset name and the node UId, so each
            // historical variable gets its own id. Two variables whose offset and UId join to the
            // same text would collide.
            var haSetId = new NodeId(offset.Offset + offset.Node.UId + ".HA Configuration", InstanceNamespaceIndex);

            // Offset "Samples" on a wrapper with UId "g5_k" requests "Samplesg5_k.HA
            // Configuration". The optional paths ask for the StartOfArchive and
            // StartOfOnlineArchive children.
            var haSettings = new CreateObjectSettings
            {
                ParentNodeId = variable.NodeId,
                ReferenceTypeId = ReferenceTypeIds.HasHistoricalConfiguration,
                RequestedNodeId = haSetId,
                BrowseName = "HA Configuration",
                TypeDefinitionId = NormeTra.UaBase.ObjectTypeIds.HistoricalDataConfigurationType,
                ParentAsOwner = true,
                OptionalBrowsePaths = new List<string> { "StartOfArchive", "StartOfOnlineArchive" },
            };

            _nodeManager.CreateObject(_nodeManager.Server.DefaultRequestContext, haSettings);

            return haSettings;
        }

        /// <summary>
        /// Grants Browse, plus Read and Write as requested, to the single scope id resolved from
        /// permission. canRead true and canWrite false give Browse | Read. A failure is logged and
        /// not rethrown.
        /// </summary>
        void SetPermission(NodeId nodeId, string permission, bool canRead, bool canWrite)
        {
            var permissionSet = PermissionType.Browse;

            if (canRead)
            {
                permissionSet |= PermissionType.Read;
            }
            if (canWrite)
            {
                permissionSet |= PermissionType.Write;
            }

            var idsList = new List<uint>();

            // The last constructor argument, 5, is passed through as given. Only the scope
            // resolved from permission carries the read and write bits.
            var accessInfo = new NodeAccessInfo(permissionSet, PermissionType.None, PermissionType.None, _serverManager.GetScopeId(permission), 5);
            try
            {
                _nodeManager.SetNodePermissions(nodeId, accessInfo, true);
            }
            catch (Exception ex)
            {
                Serilog.Log.Logger.Error($"Unable to set permission for nodeId {nodeId} : {ex.Message}");
            }
        }

        void CreateScopes<T>(CleanUpItem tree) where T : IOpcUaNode
        {
            // The report root id is assigned in CreateReports, so this branch only applies to the
            // tree after CreateReports has run. Only holders of the cancreateeditscheduledreport
            // permission can browse and read the Reports folder.
            if (tree.Id == "rootReports")
            {
                // The Reports folder is addressed by its fixed id "Reports", not through a
                // wrapper, and gets Browse, ReadRolePermissions and Read.
                var accessInfo = new NodeAccessInfo(PermissionType.Browse | PermissionType.ReadRolePermissions | PermissionType.Read, PermissionType.None, PermissionType.None, _serverManager.GetScopeId("Permission_cancreateeditscheduledreport"), 5);
                try
                {
                    _nodeManager.SetNodePermissions(new NodeId("Reports", InstanceNamespaceIndex), accessInfo, true);
                }
                catch (Exception ex)
                {
                    Serilog.Log.Logger.Error($"Unable to set permission for Reports : {ex.Message}");
                }
            }
            // Permissions are set only at Service level, from the View_ scope of that service.
            // Recursion stops there, so deeper nodes get no entries of their own here.
            if (tree.CleanUpType == CleanUpTypeEnum.Service)
            {
                // With T set to DataAccessNode or ReportNode, the service wrapper is found by
                // tree.Id. Permissions go on the wrapper's own node, which for reports is the
                // "Report_" folder.
                var opcUaNode = GetNodes().FirstOrDefault(x => x is T && x.UId == tree.Id);
                if (opcUaNode != null)
                {
                    // The second permission set is granted to the canmanageuserviews scope, so
                    // managers of user views see every service folder.
                    var accessInfo = new NodeAccessInfo(PermissionType.Browse | PermissionType.Read | PermissionType.ReadRolePermissions, PermissionType.Browse | PermissionType.Read | PermissionType.ReadRolePermissions, PermissionType.None, _serverManager.GetScopeId($"View_{tree.Id}"), _serverManager.GetScopeId("Permission_canmanageuserviews"));
                    try
                    {
                        _nodeManager.SetNodePermissions(opcUaNode.Node.NodeId, accessInfo, true);
                    }
                    catch (Exception ex)
                    {
                        Serilog.Log.Logger.Error($"Unable to set permission for {opcUaNode.Node.DisplayName} : {ex.Message}");
                    }
                }
            }
            else if (tree.Children != null && tree.Children.Count > 0)
            {
                foreach (var child in tree.Children)
                {
                    CreateScopes<T>(child);
                }
            }
        }

        /// <summary>
        /// Mirrors CreateDataAccess for the report subtree. Root becomes the "Reports" folder, and
        /// Service, Instrument and Group levels get objects whose ids join "Report_", tree.Id and
        /// the title, so id "s1" with title "Plant" gives "Report_s1_Plant". Instrument and Group
        /// levels use BaseObjectType, and individual reports are added only below Group levels.
        /// Wrappers are matched by tree.Id, not by node id.
        /// </summary>
        ObjectNode CreateReports(CleanUpItem tree, ObjectNode parent)
        {
            ObjectNode dataAccessNode = null;
            CreateObjectSettings request = null;

            if (tree.CleanUpType == CleanUpTypeEnum.Root)
            {
                request = new CreateObjectSettings
                {
                    ParentNodeId = parent.NodeId,
                    ReferenceTypeId = ReferenceTypeIds.Organizes,
                    RequestedNodeId = new NodeId("Reports", InstanceNamespaceIndex),
                    BrowseName = new QualifiedName("Reports", InstanceNamespaceIndex),
                    DisplayName = new LocalizedText($"Reports"),
                    TypeDefinitionId = NormeTra.UaBase.ObjectTypeIds.FolderType,
                    ParentAsOwner = true
                };
            }
            else if (tree.CleanUpType == CleanUpTypeEnum.Service)
            {
                request = new CreateObjectSettings
                {
                    ParentNodeId = parent.NodeId,
                    ReferenceTypeId = ReferenceTypeIds.Organizes,
                    RequestedNodeId = new NodeId("Report_" + tree.Id + "_" + tree.Title, InstanceNamespaceIndex),
                    BrowseName = new QualifiedName(tree.Title, InstanceNamespaceIndex),
                    DisplayName = new LocalizedText(tree.Title),
                    TypeDefinitionId = NormeTra.UaBase.ObjectTypeIds.FolderType,
                    ParentAsOwner = false
                };
            }
            else if (tree.CleanUpType == CleanUpTypeEnum.Instrument)
            {
                request = new CreateObjectSettings
                {
                    ParentNodeId = parent.NodeId,
                    ReferenceTypeId = ReferenceTypeIds.HasComponent,
                    RequestedNodeId = new NodeId("Report_" + tree.Id + "_" + tree.Title, InstanceNamespaceIndex),
                    BrowseName = new QualifiedName(tree.Title, InstanceNamespaceIndex),
                    DisplayName = new LocalizedText(tree.Title),
                    TypeDefinitionId = NormeTra.UaBase.ObjectTypeIds.BaseObjectType,
                    ParentAsOwner = false
                };
            }
            else if (tree.CleanUpType == CleanUpTypeEnum.Group)
            {
                request = new CreateObjectSettings
                {
                    ParentNodeId = parent.NodeId,
                    ReferenceTypeId = ReferenceTypeIds.HasComponent,
                    RequestedNodeId = new NodeId("Report_" + tree.Id + "_" + tree.Title, InstanceNamespaceIndex),
                    BrowseName = new QualifiedName(tree.Title, InstanceNamespaceIndex),
                    DisplayName = new LocalizedText(tree.Title),
                    TypeDefinitionId = NormeTra.UaBase.ObjectTypeIds.BaseObjectType,
                    ParentAsOwner = false
                };
            }

            if (request != null)
            {
                if (tree.CleanUpType == CleanUpTypeEnum.Root)
                {
                    tree.Id = "rootReports";
                }
                // Report folders are matched by tree.Id, but their NodeIds also contain the title.
                // A renamed title finds the old node by UId and reuses it.
                var opcUaNode = GetNodes().FirstOrDefault(x => x is ReportNode && x.UId == tree.Id);
                if (opcUaNode == null)
                {
                    dataAccessNode = _nodeManager.CreateObject(_nodeManager.Server.DefaultRequestContext, request);
                    var reportNode = new ReportNode(dataAccessNode, tree.Id, request.ParentNodeId, _scheduledReportsService, this._schedulerService, this._userManager);
                    this.AddNode(reportNode);
                }
                else
                {
                    // The found wrapper's node is looked up again in memory. If it is gone, a new
                    // object is created from the request.
                    dataAccessNode = _nodeManager.FindInMemoryNode(opcUaNode.Node.NodeId) as ObjectNode;
                    if (dataAccessNode != null)
                    {
                        // A found node has its ParentNodeId set to the current parent and its
                        // display name refreshed.
                        dataAccessNode.ParentNodeId = request.ParentNodeId;
                        dataAccessNode.DisplayName = request.DisplayName;
                    }
                    else
                    {
                        dataAccessNode = _nodeManager.CreateObject(_nodeManager.Server.DefaultRequestContext, request);
                    }

                }

                if (tree.CleanUpType == CleanUpTypeEnum.Root)
                {
                    // The static report root reference is refreshed on every Root-level call,
                    // whether the node was found or new.
                    _reviewerReportNode = dataAccessNode;
                }

                if (tree.CleanUpType == CleanUpTypeEnum.Group)
                {
                    if (tree.Reports != null && tree.Reports.Any())
                    {
                        // Each response can hold several reports, and each report becomes its own
                        // object of type 1013 under the group folder.
                        foreach (ScheduledReportsResponse response in tree.Reports)
                        {
                            foreach (var report in response.Reports)
                            {
                                var rNode = GetNodes().FirstOrDefault(x => x is ReportNode && x.UId == report.Id);
                                // A report node that already exists is deleted and created again,
                                // so its Run methods always point at the current ReportNode.
                                if (rNode != null)
                                {
                                    // someone has been quicker than me
                                    _nodeManager.DeleteNode(_nodeManager.Server.DefaultRequestContext, rNode.Node.NodeId, true);
                                    RemoveNode<ReportNode>(report.Id);

                                }

                                // Report Id "r42" gets the object id "Report_r42". Its browse name
                                // is the job detail description, and its display name is the
                                // report name.
                                var request2 = new CreateObjectSettings
                                {
                                    ParentNodeId = dataAccessNode.NodeId,
                                    ReferenceTypeId = ReferenceTypeIds.HasComponent,
                                    RequestedNodeId = new NodeId("Report_" + report.Id, InstanceNamespaceIndex),
                                    BrowseName = new QualifiedName(report.JobDetailDescription, InstanceNamespaceIndex),
                                    DisplayName = new LocalizedText(report.Job.ReportName),
                                    TypeDefinitionId = new NodeId(1013, TypeNamespaceIndex),
                                    ParentAsOwner = false
                                };

                                var rNodeNew = new ReportNode(_nodeManager.CreateObject(_nodeManager.Server.DefaultRequestContext, request2), report.Id, dataAccessNode.NodeId, _scheduledReportsService, this._schedulerService, this._userManager);
                                this.AddNode(rNodeNew);
                                // The Run, RunWithDates and RunWithEndDate method children from
                                // type 1013 are sent to the new ReportNode through
                                // OpcUaSystemFunction.
                                _nodeManager.SetChildUserData(new NodeId("Report_" + report.Id, InstanceNamespaceIndex), new QualifiedName("Run", TypeNamespaceIndex), new OpcUaSystemFunction(rNodeNew, "Run"));
                                _nodeManager.SetChildUserData(new NodeId("Report_" + report.Id, InstanceNamespaceIndex), new QualifiedName("RunWithDates", TypeNamespaceIndex), new OpcUaSystemFunction(rNodeNew, "RunWithDates"));
                                _nodeManager.SetChildUserData(new NodeId("Report_" + report.Id, InstanceNamespaceIndex), new QualifiedName("RunWithEndDate", TypeNamespaceIndex), new OpcUaSystemFunction(rNodeNew, "RunWithEndDate"));
                            }
                        }
                    }
                }


                if (tree.Children != null && tree.Children.Count > 0)
                {
                    foreach (var child in tree.Children)
                    {
                        // Null children are skipped here. CreateDataAccess and CreateScopes do not
                        // skip them.
                        if (child != null)
                        {
                            CreateReports(child, dataAccessNode);
                        }
                    }
                }

                return dataAccessNode;
            }

            return null;
        }

        /// <summary>
        /// Reads _nodeManager.Server, so BuildOpcTree must have set _nodeManager before this is
        /// called.
        /// </summary>
        public void OnRootNodeManagerStarted()
        {
            var discoveryUrl = _nodeManager.Server.Settings.DiscoveryServerUrl.AbsoluteUri;
        }

        /// <summary>
        /// The result has no leading zeros, so a MAC ending in "00000F" gives "15". The largest
        /// case, ending in "FFFFFF", gives 16777215, well inside long.
        /// </summary>
        string MacToDecimal(string macAddress)
        {
            // Takes the last six characters of the MAC string as hex and prints them in decimal,
            // e.g. "00:1A:2B:0A:0B:0C" ends in "0A0B0C", which gives 658188. The string must be at
            // least six characters long and end in six hex digits, or Substring or Parse throws.
            return long.Parse(macAddress.Substring(macAddress.Length - 6), System.Globalization.NumberStyles.HexNumber).ToString();
        }
    }
}
