/*
 * Declares method-handler contracts for user management, temporary file transfer, trust lists,
 * provisionable devices, shelving state machines, PubSub configuration, keys and datasets, roles
 * and server configuration. Every method takes the RequestContext of the call and the model
 * instance for the call, and returns a StatusCode as its outcome. Further results travel back
 * through out parameters, which C# requires to be assigned on every normal return, so a method
 * reporting a bad status must still set them. Two interfaces extend IFileMethods and one extends
 * IPubSubKeyServiceMethods, so their implementers also take on the inherited members.
 */
#region Using Directives

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// Groups four user administration calls on a UserManagementModel. Users are named by plain
    /// strings.
    /// </summary>
    public interface IUserManagementMethods
    {
        /// <summary>
        /// Adds a user from name, password, configuration mask and description. The only result is
        /// the returned StatusCode, since there are no out parameters.
        /// </summary>
        StatusCode AddUser(RequestContext context,
                           UserManagementModel model,
                           string UserName,
                           string Password,
                           UserConfigurationMask UserConfiguration,
                           string Description);

        /// <summary>
        /// Unlike the other three members, it names no user: only the old and new passwords are
        /// passed.
        /// </summary>
        StatusCode ChangePassword(RequestContext context,
                                  UserManagementModel model,
                                  string OldPassword,
                                  string NewPassword);

        /// <summary>
        /// Each bool flag is paired with the value after it: ModifyPassword with Password,
        /// ModifyUserConfiguration with UserConfiguration, and ModifyDescription with Description.
        /// </summary>
        StatusCode ModifyUser(RequestContext context,
                              UserManagementModel model,
                              string UserName,
                              bool ModifyPassword,
                              string Password,
                              bool ModifyUserConfiguration,
                              UserConfigurationMask UserConfiguration,
                              bool ModifyDescription,
                              string Description);

        /// <summary>
        /// Identifies the user to remove only by its name string.
        /// </summary>
        StatusCode RemoveUser(RequestContext context, UserManagementModel model, string UserName);
    }

    /// <summary>
    /// Declares three calls for generated temporary files. The two Generate calls return a file
    /// node id and a uint file handle, and CloseAndCommit takes a uint file handle.
    /// </summary>
    public interface ITemporaryFileTransferMethods
    {
        /// <summary>
        /// Besides the status, yields the NodeId of a completion state machine through an out
        /// parameter.
        /// </summary>
        StatusCode CloseAndCommit(RequestContext context,
                                  TemporaryFileTransferModel model,
                                  uint FileHandle,
                                  out NodeId CompletionStateMachine);

        /// <summary>
        /// Options arrive as a Variant, so their type is not fixed by the signature. The call
        /// returns the file node, its handle and a completion state machine id.
        /// </summary>
        StatusCode GenerateFileForRead(RequestContext context,
                                       TemporaryFileTransferModel model,
                                       Variant GenerateOptions,
                                       out NodeId FileNodeId,
                                       out uint FileHandle,
                                       out NodeId CompletionStateMachine);

        /// <summary>
        /// Takes the same inputs as GenerateFileForRead but returns no completion state machine id,
        /// only the file node and handle.
        /// </summary>
        StatusCode GenerateFileForWrite(RequestContext context,
                                        TemporaryFileTransferModel model,
                                        Variant GenerateOptions,
                                        out NodeId FileNodeId,
                                        out uint FileHandle);
    }

    /// <summary>
    /// Extends IFileMethods, so an implementer also provides that interface's members alongside
    /// these four trust list calls.
    /// </summary>
    public interface ITrustListMethods : IFileMethods
    {
        /// <summary>
        /// The certificate arrives as a byte array, with the IsTrustedCertificate flag beside it.
        /// </summary>
        StatusCode AddCertificate(RequestContext context,
                                  TrustListModel model,
                                  byte[] Certificate,
                                  bool IsTrustedCertificate);

        /// <summary>
        /// Reports a bool, ApplyChangesRequired, through an out parameter, the same out flag that
        /// UpdateCertificate in IServerConfigurationMethods returns.
        /// </summary>
        StatusCode CloseAndUpdate(RequestContext context,
                                  TrustListModel model,
                                  uint FileHandle,
                                  out bool ApplyChangesRequired);

        /// <summary>
        /// Opens with a uint Masks value and returns a uint file handle of the kind CloseAndUpdate
        /// takes.
        /// </summary>
        StatusCode OpenWithMasks(RequestContext context,
                                 TrustListModel model,
                                 uint Masks,
                                 out uint FileHandle);

        /// <summary>
        /// Takes the same IsTrustedCertificate flag as AddCertificate, but identifies the
        /// certificate by a Thumbprint string rather than by bytes.
        /// </summary>
        StatusCode RemoveCertificate(RequestContext context,
                                     TrustListModel model,
                                     string Thumbprint,
                                     bool IsTrustedCertificate);
    }

    /// <summary>
    /// Declares two calls on a ProvisionableDeviceModel: one returns a string array, and the other
    /// takes an array of application descriptions.
    /// </summary>
    public interface IProvisionableDeviceMethods
    {
        /// <summary>
        /// Tickets comes back as a string array through an out parameter; its length is not fixed
        /// by the signature.
        /// </summary>
        StatusCode RequestTickets(RequestContext context, ProvisionableDeviceModel model, out string[] Tickets);

        /// <summary>
        /// Registrars is an array of ApplicationDescription, and the call returns only a
        /// StatusCode.
        /// </summary>
        StatusCode SetRegistrarEndpoints(RequestContext context,
                                         ProvisionableDeviceModel model,
                                         ApplicationDescription[] Registrars);
    }

    /// <summary>
    /// Declares three shelving operations, each in a plain form and a form numbered 2 that adds a
    /// LocalizedText Comment parameter.
    /// </summary>
    public interface IShelvedStateMachineMethods
    {
        /// <summary>
        /// Takes only the context and model, with no duration and no comment.
        /// </summary>
        StatusCode OneShotShelve(RequestContext context, ShelvedStateMachineModel model);

        /// <summary>
        /// Takes the same arguments as OneShotShelve plus a LocalizedText comment.
        /// </summary>
        StatusCode OneShotShelve2(RequestContext context, ShelvedStateMachineModel model, LocalizedText Comment);

        /// <summary>
        /// ShelvingTime is a double, and the signature fixes no unit or range for it.
        /// </summary>
        StatusCode TimedShelve(RequestContext context, ShelvedStateMachineModel model, double ShelvingTime);

        /// <summary>
        /// Carries both the ShelvingTime and a Comment.
        /// </summary>
        StatusCode TimedShelve2(RequestContext context,
                                ShelvedStateMachineModel model,
                                double ShelvingTime,
                                LocalizedText Comment);

        /// <summary>
        /// The plain form, with no comment; Unshelve2 adds one.
        /// </summary>
        StatusCode Unshelve(RequestContext context, ShelvedStateMachineModel model);

        StatusCode Unshelve2(RequestContext context, ShelvedStateMachineModel model, LocalizedText Comment);
    }

    /// <summary>
    /// Extends IFileMethods like ITrustListMethods and declares its own CloseAndUpdate with
    /// different parameters. A class implementing both interfaces would therefore need two
    /// CloseAndUpdate overloads.
    /// </summary>
    public interface IPubSubConfigurationMethods : IFileMethods
    {
        /// <summary>
        /// Takes a bool RequireCompleteUpdate and an array of configuration references. It returns
        /// four out values: a ChangesApplied flag, a StatusCode array ReferencesResults,
        /// configuration values and configuration object ids.
        /// </summary>
        StatusCode CloseAndUpdate(RequestContext context,
                                  PubSubConfigurationModel model,
                                  uint FileHandle,
                                  bool RequireCompleteUpdate,
                                  PubSubConfigurationRefDataType[] ConfigurationReferences,
                                  out bool ChangesApplied,
                                  out StatusCode[] ReferencesResults,
                                  out PubSubConfigurationValueDataType[] ConfigurationValues,
                                  out NodeId[] ConfigurationObjects);

        /// <summary>
        /// Requested counts arrive as ushort values, so each is limited to 0 through 65535. The
        /// default publisher id returns as a Variant next to two ushort id arrays, whose lengths
        /// the signature does not fix.
        /// </summary>
        StatusCode ReserveIds(RequestContext context,
                              PubSubConfigurationModel model,
                              string TransportProfileUri,
                              ushort NumReqWriterGroupIds,
                              ushort NumReqDataSetWriterIds,
                              out Variant DefaultPublisherId,
                              out ushort[] WriterGroupIds,
                              out ushort[] DataSetWriterIds);
    }

    /// <summary>
    /// Adds and deletes entries on a PriorityMappingTableModel; both calls identify an entry by
    /// MappingUri and PriorityLabel.
    /// </summary>
    public interface IPriorityMappingTableMethods
    {
        /// <summary>
        /// PriorityValue_PCP is a byte, limited to 0 through 255, while PriorityValue_DSCP is a
        /// uint.
        /// </summary>
        StatusCode AddPriorityMappingEntry(RequestContext context,
                                           PriorityMappingTableModel model,
                                           string MappingUri,
                                           string PriorityLabel,
                                           byte PriorityValue_PCP,
                                           uint PriorityValue_DSCP);

        /// <summary>
        /// Takes only the two identifying strings, not the priority values.
        /// </summary>
        StatusCode DeletePriorityMappingEntry(RequestContext context,
                                              PriorityMappingTableModel model,
                                              string MappingUri,
                                              string PriorityLabel);
    }

    /// <summary>
    /// Adds reader and writer groups to a PubSubConnectionModel. Each add returns a NodeId, and
    /// RemoveGroup takes a NodeId to remove a group of either kind.
    /// </summary>
    public interface IPubSubConnectionMethods
    {
        /// <summary>
        /// Configuration is a ReaderGroupDataType, and the resulting id returns through GroupId.
        /// </summary>
        StatusCode AddReaderGroup(RequestContext context,
                                  PubSubConnectionModel model,
                                  ReaderGroupDataType Configuration,
                                  out NodeId GroupId);

        /// <summary>
        /// Has the same shape as AddReaderGroup, with a WriterGroupDataType configuration.
        /// </summary>
        StatusCode AddWriterGroup(RequestContext context,
                                  PubSubConnectionModel model,
                                  WriterGroupDataType Configuration,
                                  out NodeId GroupId);

        /// <summary>
        /// One removal call serves both group kinds.
        /// </summary>
        StatusCode RemoveGroup(RequestContext context, PubSubConnectionModel model, NodeId GroupId);
    }

    /// <summary>
    /// Holds a single Reset call on a PubSubDiagnosticsModel, with no arguments beyond the context
    /// and model.
    /// </summary>
    public interface IPubSubDiagnosticsMethods
    {
        StatusCode Reset(RequestContext context, PubSubDiagnosticsModel model);
    }

    /// <summary>
    /// Manages push targets and push target folders. Each add returns a NodeId of the type the
    /// matching remove takes.
    /// </summary>
    public interface IPubSubKeyPushTargetFolderMethods
    {
        /// <summary>
        /// Takes an application URI, endpoint URL, security policy URI, user token policy, a ushort
        /// key count and a double retry interval. The signature gives no unit for RetryInterval.
        /// </summary>
        StatusCode AddPushTarget(RequestContext context,
                                 PubSubKeyPushTargetFolderModel model,
                                 string ApplicationUri,
                                 string EndpointUrl,
                                 string SecurityPolicyUri,
                                 UserTokenPolicy UserTokenType,
                                 ushort RequestedKeyCount,
                                 double RetryInterval,
                                 out NodeId PushTargetId);

        /// <summary>
        /// Creates a folder by name and returns its NodeId.
        /// </summary>
        StatusCode AddPushTargetFolder(RequestContext context,
                                       PubSubKeyPushTargetFolderModel model,
                                       string Name,
                                       out NodeId PushTargetFolderNodeId);

        StatusCode RemovePushTarget(RequestContext context, PubSubKeyPushTargetFolderModel model, NodeId PushTargetId);

        StatusCode RemovePushTargetFolder(RequestContext context,
                                          PubSubKeyPushTargetFolderModel model,
                                          NodeId PushTargetFolderNodeId);
    }

    /// <summary>
    /// Connects and disconnects security groups for a push target and triggers key updates.
    /// </summary>
    public interface IPubSubKeyPushTargetMethods
    {
        /// <summary>
        /// SecurityGroupIds is an array of NodeIds. ConnectResults comes back as a StatusCode array
        /// besides the call's own StatusCode.
        /// </summary>
        StatusCode ConnectSecurityGroups(RequestContext context,
                                         PubSubKeyPushTargetModel model,
                                         NodeId[] SecurityGroupIds,
                                         out StatusCode[] ConnectResults);

        /// <summary>
        /// Has the same shape as ConnectSecurityGroups, returning DisconnectResults as a StatusCode
        /// array.
        /// </summary>
        StatusCode DisconnectSecurityGroups(RequestContext context,
                                            PubSubKeyPushTargetModel model,
                                            NodeId[] SecurityGroupIds,
                                            out StatusCode[] DisconnectResults);

        /// <summary>
        /// Takes no group list, only the context and model.
        /// </summary>
        StatusCode TriggerKeyUpdate(RequestContext context, PubSubKeyPushTargetModel model);
    }

    /// <summary>
    /// IPublishSubscribeMethods inherits both of these calls, so there they still take a
    /// PubSubKeyServiceModel rather than a PublishSubscribeModel.
    /// </summary>
    public interface IPubSubKeyServiceMethods
    {
        /// <summary>
        /// Looks up by a string SecurityGroupId and returns a NodeId.
        /// </summary>
        StatusCode GetSecurityGroup(RequestContext context,
                                    PubSubKeyServiceModel model,
                                    string SecurityGroupId,
                                    out NodeId SecurityGroupNodeId);

        /// <summary>
        /// Takes a uint StartingTokenId and RequestedKeyCount. It returns a policy URI,
        /// FirstTokenId, Keys as an array of byte arrays, and TimeToNextKey and KeyLifetime as
        /// doubles.
        /// </summary>
        StatusCode GetSecurityKeys(RequestContext context,
                                   PubSubKeyServiceModel model,
                                   string SecurityGroupId,
                                   uint StartingTokenId,
                                   uint RequestedKeyCount,
                                   out string SecurityPolicyUri,
                                   out uint FirstTokenId,
                                   out byte[][] Keys,
                                   out double TimeToNextKey,
                                   out double KeyLifetime);
    }

    /// <summary>
    /// Declares Enable and Disable on a PubSubStatusModel, each returning only a StatusCode.
    /// </summary>
    public interface IPubSubStatusMethods
    {
        StatusCode Disable(RequestContext context, PubSubStatusModel model);

        StatusCode Enable(RequestContext context, PubSubStatusModel model);
    }

    /// <summary>
    /// Extends IPubSubKeyServiceMethods, so an implementer provides five methods: these three plus
    /// GetSecurityGroup and GetSecurityKeys.
    /// </summary>
    public interface IPublishSubscribeMethods : IPubSubKeyServiceMethods
    {
        /// <summary>
        /// Takes a PubSubConnectionDataType and returns a NodeId, the type RemoveConnection
        /// accepts.
        /// </summary>
        StatusCode AddConnection(RequestContext context,
                                 PublishSubscribeModel model,
                                 PubSubConnectionDataType Configuration,
                                 out NodeId ConnectionId);

        StatusCode RemoveConnection(RequestContext context, PublishSubscribeModel model, NodeId ConnectionId);

        /// <summary>
        /// Takes SecurityPolicyUri, TimeToNextKey and KeyLifetime as inputs, names and types that
        /// GetSecurityKeys returns as outputs. Keys are split into a single CurrentKey byte array
        /// and a FutureKeys array of byte arrays.
        /// </summary>
        StatusCode SetSecurityKeys(RequestContext context,
                                   PublishSubscribeModel model,
                                   string SecurityGroupId,
                                   string SecurityPolicyUri,
                                   uint CurrentTokenId,
                                   byte[] CurrentKey,
                                   byte[][] FutureKeys,
                                   double TimeToNextKey,
                                   double KeyLifetime);
    }

    /// <summary>
    /// Adds and removes published variables against a ConfigurationVersionDataType. Each call
    /// returns a new version and a StatusCode array.
    /// </summary>
    public interface IPublishedDataItemsMethods
    {
        /// <summary>
        /// Aliases, promoted flags and variables arrive as three separate arrays; the signature
        /// does not tie their lengths together.
        /// </summary>
        StatusCode AddVariables(RequestContext context,
                                PublishedDataItemsModel model,
                                ConfigurationVersionDataType ConfigurationVersion,
                                string[] FieldNameAliases,
                                bool[] PromotedFields,
                                PublishedVariableDataType[] VariablesToAdd,
                                out ConfigurationVersionDataType NewConfigurationVersion,
                                out StatusCode[] AddResults);

        /// <summary>
        /// Variables to remove are given as uint values rather than as variable descriptions.
        /// </summary>
        StatusCode RemoveVariables(RequestContext context,
                                   PublishedDataItemsModel model,
                                   ConfigurationVersionDataType ConfigurationVersion,
                                   uint[] VariablesToRemove,
                                   out ConfigurationVersionDataType NewConfigurationVersion,
                                   out StatusCode[] RemoveResults);
    }

    public interface IPublishedEventsMethods
    {
        /// <summary>
        /// Takes a configuration version with alias, promoted-flag and selected-field arrays. It
        /// returns only a new version, with no StatusCode array as AddVariables has.
        /// </summary>
        StatusCode ModifyFieldSelection(RequestContext context,
                                        PublishedEventsModel model,
                                        ConfigurationVersionDataType ConfigurationVersion,
                                        string[] FieldNameAliases,
                                        bool[] PromotedFields,
                                        SimpleAttributeOperand[] SelectedFields,
                                        out ConfigurationVersionDataType NewConfigurationVersion);
    }

    /// <summary>
    /// Adds and removes dataset readers on a ReaderGroupModel.
    /// </summary>
    public interface IReaderGroupMethods
    {
        /// <summary>
        /// Returns a NodeId, the type RemoveDataSetReader takes.
        /// </summary>
        StatusCode AddDataSetReader(RequestContext context,
                                    ReaderGroupModel model,
                                    DataSetReaderDataType Configuration,
                                    out NodeId DataSetReaderNodeId);

        StatusCode RemoveDataSetReader(RequestContext context, ReaderGroupModel model, NodeId DataSetReaderNodeId);
    }

    /// <summary>
    /// Declares six calls on a RoleModel, in add and remove pairs for applications, endpoints and
    /// identity rules.
    /// </summary>
    public interface IRoleMethods
    {
        /// <summary>
        /// Applications are named by a URI string, which both the add and the remove take.
        /// </summary>
        StatusCode AddApplication(RequestContext context, RoleModel model, string ApplicationUri);

        /// <summary>
        /// Endpoints pass as an EndpointType value, and removal takes the same type.
        /// </summary>
        StatusCode AddEndpoint(RequestContext context, RoleModel model, EndpointType Endpoint);

        /// <summary>
        /// Identities pass as an IdentityMappingRuleType rule, as RemoveIdentity also takes.
        /// </summary>
        StatusCode AddIdentity(RequestContext context, RoleModel model, IdentityMappingRuleType Rule);

        StatusCode RemoveApplication(RequestContext context, RoleModel model, string ApplicationUri);

        StatusCode RemoveEndpoint(RequestContext context, RoleModel model, EndpointType Endpoint);

        StatusCode RemoveIdentity(RequestContext context, RoleModel model, IdentityMappingRuleType Rule);
    }

    public interface IRoleSetMethods
    {
        /// <summary>
        /// A role is added by name and namespace URI, but RemoveRole takes a NodeId such as the
        /// RoleNodeId returned here.
        /// </summary>
        StatusCode AddRole(RequestContext context,
                           RoleSetModel model,
                           string RoleName,
                           string NamespaceUri,
                           out NodeId RoleNodeId);

        StatusCode RemoveRole(RequestContext context, RoleSetModel model, NodeId RoleNodeId);
    }

    public interface ISecurityGroupFolderMethods
    {
        /// <summary>
        /// Takes a name, a double KeyLifetime, a policy URI and uint maximum counts for future and
        /// past keys. It returns both a string SecurityGroupId and a NodeId; RemoveSecurityGroup
        /// takes the NodeId.
        /// </summary>
        StatusCode AddSecurityGroup(RequestContext context,
                                    SecurityGroupFolderModel model,
                                    string SecurityGroupName,
                                    double KeyLifetime,
                                    string SecurityPolicyUri,
                                    uint MaxFutureKeyCount,
                                    uint MaxPastKeyCount,
                                    out string SecurityGroupId,
                                    out NodeId SecurityGroupNodeId);

        /// <summary>
        /// Creates a folder by name and returns its NodeId.
        /// </summary>
        StatusCode AddSecurityGroupFolder(RequestContext context,
                                          SecurityGroupFolderModel model,
                                          string Name,
                                          out NodeId SecurityGroupFolderNodeId);

        StatusCode RemoveSecurityGroup(RequestContext context, SecurityGroupFolderModel model, NodeId SecurityGroupNodeId);

        StatusCode RemoveSecurityGroupFolder(RequestContext context,
                                             SecurityGroupFolderModel model,
                                             NodeId SecurityGroupFolderNodeId);
    }

    /// <summary>
    /// Declares two calls on a SecurityGroupModel that take no further arguments.
    /// </summary>
    public interface ISecurityGroupMethods
    {
        StatusCode ForceKeyRotation(RequestContext context, SecurityGroupModel model);

        StatusCode InvalidateKeys(RequestContext context, SecurityGroupModel model);
    }

    public interface IServerConfigurationMethods
    {
        /// <summary>
        /// ApplyChanges, CancelChanges and ResetToServerDefaults take no arguments beyond the
        /// context and model.
        /// </summary>
        StatusCode ApplyChanges(RequestContext context, ServerConfigurationModel model);

        StatusCode CancelChanges(RequestContext context, ServerConfigurationModel model);

        /// <summary>
        /// Selects by certificate group and type NodeIds, and takes a subject name, a
        /// RegeneratePrivateKey flag and a Nonce byte array. The request comes back as bytes.
        /// </summary>
        StatusCode CreateSigningRequest(RequestContext context,
                                        ServerConfigurationModel model,
                                        NodeId CertificateGroupId,
                                        NodeId CertificateTypeId,
                                        string SubjectName,
                                        bool RegeneratePrivateKey,
                                        byte[] Nonce,
                                        out byte[] CertificateRequest);

        /// <summary>
        /// Returns type ids as a NodeId array and certificates as an array of byte arrays; the
        /// signature does not tie their lengths.
        /// </summary>
        StatusCode GetCertificates(RequestContext context,
                                   ServerConfigurationModel model,
                                   NodeId CertificateGroupId,
                                   out NodeId[] CertificateTypeIds,
                                   out byte[][] Certificates);

        /// <summary>
        /// Returns certificates as an array of byte arrays.
        /// </summary>
        StatusCode GetRejectedList(RequestContext context, ServerConfigurationModel model, out byte[][] Certificates);

        StatusCode ResetToServerDefaults(RequestContext context, ServerConfigurationModel model);

        /// <summary>
        /// Takes the certificate, issuer certificates and private key as bytes, along with a
        /// PrivateKeyFormat string. It reports ApplyChangesRequired as the trust list's
        /// CloseAndUpdate does.
        /// </summary>
        StatusCode UpdateCertificate(RequestContext context,
                                     ServerConfigurationModel model,
                                     NodeId CertificateGroupId,
                                     NodeId CertificateTypeId,
                                     byte[] Certificate,
                                     byte[][] IssuerCertificates,
                                     string PrivateKeyFormat,
                                     byte[] PrivateKey,
                                     out bool ApplyChangesRequired);
    }

    /// <summary>
    /// Manages dataset folders and standalone subscribed datasets. Each add returns a NodeId of the
    /// type its remove takes.
    /// </summary>
    public interface ISubscribedDataSetFolderMethods
    {
        StatusCode AddDataSetFolder(RequestContext context,
                                    SubscribedDataSetFolderModel model,
                                    string Name,
                                    out NodeId DataSetFolderNodeId);

        /// <summary>
        /// Takes a StandaloneSubscribedDataSetDataType description.
        /// </summary>
        StatusCode AddSubscribedDataSet(RequestContext context,
                                        SubscribedDataSetFolderModel model,
                                        StandaloneSubscribedDataSetDataType SubscribedDataSet,
                                        out NodeId SubscribedDataSetNodeId);

        StatusCode RemoveDataSetFolder(RequestContext context,
                                       SubscribedDataSetFolderModel model,
                                       NodeId DataSetFolderNodeId);

        StatusCode RemoveSubscribedDataSet(RequestContext context,
                                           SubscribedDataSetFolderModel model,
                                           NodeId SubscribedDataSetNodeId);
    }

    /// <summary>
    /// Adds and removes target variables against a configuration version. Unlike
    /// IPublishedDataItemsMethods, no new version is returned.
    /// </summary>
    public interface ITargetVariablesMethods
    {
        /// <summary>
        /// Returns AddResults as a StatusCode array besides the call's own StatusCode.
        /// </summary>
        StatusCode AddTargetVariables(RequestContext context,
                                      TargetVariablesModel model,
                                      ConfigurationVersionDataType ConfigurationVersion,
                                      FieldTargetDataType[] TargetVariablesToAdd,
                                      out StatusCode[] AddResults);

        /// <summary>
        /// Targets to remove are given as uint values.
        /// </summary>
        StatusCode RemoveTargetVariables(RequestContext context,
                                         TargetVariablesModel model,
                                         ConfigurationVersionDataType ConfigurationVersion,
                                         uint[] TargetsToRemove,
                                         out StatusCode[] RemoveResults);
    }

    /// <summary>
    /// Adds and removes dataset writers on a WriterGroupModel.
    /// </summary>
    public interface IWriterGroupMethods
    {
        /// <summary>
        /// Returns a NodeId, the type RemoveDataSetWriter takes.
        /// </summary>
        StatusCode AddDataSetWriter(RequestContext context,
                                    WriterGroupModel model,
                                    DataSetWriterDataType Configuration,
                                    out NodeId DataSetWriterNodeId);

        StatusCode RemoveDataSetWriter(RequestContext context, WriterGroupModel model, NodeId DataSetWriterNodeId);
    }
}
