/*
 * Defines a static table of NodeId constants, one public static readonly field per name, each
 * built from a numeric literal through NodeId's single-argument constructor. The class has no
 * methods and no mutable state. The runtime runs every field initializer once during type
 * initialization, by the time any field is first read, and after that callers only read the
 * fields. Each name is a path of segments joined by underscores, and the same trailing segment
 * recurs under many prefixes with a different number each time. The numbers are neither sorted in
 * declaration order nor evenly spaced within a group, so every value must be read from its own
 * field and never computed from a neighbour.
 */
namespace NormeTra.UaBase;

/// <summary>
/// GeneratedCodeAttribute records a tool name and a version string on the class. Code analyzers
/// commonly treat members that carry it as generated and relax or skip their warnings. The
/// attribute does not change any field value at run time.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
public static class MethodIds
{
    /// <summary>
    /// This first group has six fields whose numbers rise 15971, 15974, 15976, 15979, 15981, 15984,
    /// with gaps of 3, 2, 3, 2, 3, so the spacing alternates rather than staying fixed. The u
    /// suffix types each literal as uint, so overload resolution binds the constructor call against
    /// a uint parameter; an unsuffixed literal would be an int and would resolve by int's rules. No
    /// initializer in this class passes a namespace index, only the number.
    /// </summary>
    public static readonly NodeId OPCUANamespaceMetadata_NamespaceFile_Open = new NodeId(15971u);
    public static readonly NodeId OPCUANamespaceMetadata_NamespaceFile_Close = new NodeId(15974u);
    public static readonly NodeId OPCUANamespaceMetadata_NamespaceFile_Read = new NodeId(15976u);
    public static readonly NodeId OPCUANamespaceMetadata_NamespaceFile_Write = new NodeId(15979u);
    public static readonly NodeId OPCUANamespaceMetadata_NamespaceFile_GetPosition = new NodeId(15981u);
    public static readonly NodeId OPCUANamespaceMetadata_NamespaceFile_SetPosition = new NodeId(15984u);
    /// <summary>
    /// The AddRole and RemoveRole pair appears under three prefixes:
    /// ServerType_ServerCapabilities_RoleSet (16290, 16293), ServerCapabilitiesType_RoleSet (16296,
    /// 16299) and Server_ServerCapabilities_RoleSet (16301, 16304). Each pair has its own numbers,
    /// so code that tests an id must name the exact field it expects. Matching on the trailing
    /// segment alone would accept the wrong one.
    /// </summary>
    public static readonly NodeId ServerType_ServerCapabilities_RoleSet_AddRole = new NodeId(16290u);
    public static readonly NodeId ServerType_ServerCapabilities_RoleSet_RemoveRole = new NodeId(16293u);
    /// <summary>
    /// ServerType_GetMonitoredItems is 11489, while Server_GetMonitoredItems further down is 11492.
    /// The ServerType_ and Server_ prefixes give different numbers for each of these four trailing
    /// segments: ResendData 12871 and 12873, SetSubscriptionDurable 12746 and 12749,
    /// RequestServerStateChange 12883 and 12886.
    /// </summary>
    public static readonly NodeId ServerType_GetMonitoredItems = new NodeId(11489u);
    public static readonly NodeId ServerType_ResendData = new NodeId(12871u);
    /// <summary>
    /// Declaration order is not numeric order here: SetSubscriptionDurable (12746) comes after
    /// ResendData (12871) although its number is lower. Static field initializers run in textual
    /// order, but no initializer reads another field, so reordering these lines changes no value.
    /// </summary>
    public static readonly NodeId ServerType_SetSubscriptionDurable = new NodeId(12746u);
    public static readonly NodeId ServerType_RequestServerStateChange = new NodeId(12883u);
    public static readonly NodeId ServerCapabilitiesType_RoleSet_AddRole = new NodeId(16296u);
    public static readonly NodeId ServerCapabilitiesType_RoleSet_RemoveRole = new NodeId(16299u);
    /// <summary>
    /// This field stands alone under its prefix. 32416 is the largest number in this table and lies
    /// well within uint range, so no literal here comes near overflow.
    /// </summary>
    public static readonly NodeId NonTransparentBackupRedundancyType_Failover = new NodeId(32416u);
    /// <summary>
    /// FileType holds the same six trailing segments as the first group, 11580 to 11593, with the
    /// same 3, 2, 3, 2, 3 gaps, and each value is 4391 below its counterpart there (15971 minus
    /// 11580). Other groups with these names do not share that offset. For example,
    /// NamespaceMetadataType_NamespaceFile_Open at 11629 is 49 above FileType_Open.
    /// </summary>
    public static readonly NodeId FileType_Open = new NodeId(11580u);
    public static readonly NodeId FileType_Close = new NodeId(11583u);
    public static readonly NodeId FileType_Read = new NodeId(11585u);
    public static readonly NodeId FileType_Write = new NodeId(11588u);
    public static readonly NodeId FileType_GetPosition = new NodeId(11590u);
    public static readonly NodeId FileType_SetPosition = new NodeId(11593u);
    public static readonly NodeId AddressSpaceFileType_ExportNamespace = new NodeId(11615u);
    /// <summary>
    /// These six fields, 11629 to 11642, again use the 3, 2, 3, 2, 3 spacing. Several blocks now
    /// share these trailing names, so a lookup keyed on the last segment, such as Open, meets
    /// several unrelated numbers.
    /// </summary>
    public static readonly NodeId NamespaceMetadataType_NamespaceFile_Open = new NodeId(11629u);
    public static readonly NodeId NamespaceMetadataType_NamespaceFile_Close = new NodeId(11632u);
    public static readonly NodeId NamespaceMetadataType_NamespaceFile_Read = new NodeId(11634u);
    public static readonly NodeId NamespaceMetadataType_NamespaceFile_Write = new NodeId(11637u);
    public static readonly NodeId NamespaceMetadataType_NamespaceFile_GetPosition = new NodeId(11639u);
    public static readonly NodeId NamespaceMetadataType_NamespaceFile_SetPosition = new NodeId(11642u);
    /// <summary>
    /// Names that contain a Placeholder segment still hold one fixed number each, 11659 to 11672
    /// here, and nothing in this class derives an id per instance or per name. With this block,
    /// Open has four different numbers among the fields so far: 15971, 11580, 11629 and 11659.
    /// </summary>
    public static readonly NodeId NamespacesType_NamespaceIdentifier_Placeholder_NamespaceFile_Open = new NodeId(11659u);
    public static readonly NodeId NamespacesType_NamespaceIdentifier_Placeholder_NamespaceFile_Close = new NodeId(11662u);
    public static readonly NodeId NamespacesType_NamespaceIdentifier_Placeholder_NamespaceFile_Read = new NodeId(11664u);
    public static readonly NodeId NamespacesType_NamespaceIdentifier_Placeholder_NamespaceFile_Write = new NodeId(11667u);
    public static readonly NodeId NamespacesType_NamespaceIdentifier_Placeholder_NamespaceFile_GetPosition = new NodeId(11669u);
    public static readonly NodeId NamespacesType_NamespaceIdentifier_Placeholder_NamespaceFile_SetPosition = new NodeId(11672u);
    /// <summary>
    /// The Server_ RoleSet pair, 16301 and 16304, is 11 above the ServerType_ pair (16290, 16293).
    /// GetMonitoredItems, however, is only 3 above its ServerType_ twin (11489 to 11492). No single
    /// offset maps one prefix onto the other.
    /// </summary>
    public static readonly NodeId Server_ServerCapabilities_RoleSet_AddRole = new NodeId(16301u);
    public static readonly NodeId Server_ServerCapabilities_RoleSet_RemoveRole = new NodeId(16304u);
    public static readonly NodeId Server_GetMonitoredItems = new NodeId(11492u);
    public static readonly NodeId Server_ResendData = new NodeId(12873u);
    public static readonly NodeId Server_SetSubscriptionDurable = new NodeId(12749u);
    public static readonly NodeId Server_RequestServerStateChange = new NodeId(12886u);
    /// <summary>
    /// These four fields sit under FileDirectoryName_Placeholder. CreateDirectory, CreateFile and
    /// MoveOrCopy are close together (13355, 13358, 13363), while DeleteFileSystemObject is 17718.
    /// Fields that belong together by name therefore do not form a contiguous numeric block and
    /// cannot be found by scanning a range.
    /// </summary>
    public static readonly NodeId FileDirectoryType_FileDirectoryName_Placeholder_CreateDirectory = new NodeId(13355u);
    public static readonly NodeId FileDirectoryType_FileDirectoryName_Placeholder_CreateFile = new NodeId(13358u);
    public static readonly NodeId FileDirectoryType_FileDirectoryName_Placeholder_DeleteFileSystemObject = new NodeId(17718u);
    public static readonly NodeId FileDirectoryType_FileDirectoryName_Placeholder_MoveOrCopy = new NodeId(13363u);
    /// <summary>
    /// The six Open-to-SetPosition fields under FileName_Placeholder run from 13372 to 13385,
    /// spaced 3, 2, 3, 2, 3 like the earlier blocks with these names.
    /// </summary>
    public static readonly NodeId FileDirectoryType_FileName_Placeholder_Open = new NodeId(13372u);
    public static readonly NodeId FileDirectoryType_FileName_Placeholder_Close = new NodeId(13375u);
    public static readonly NodeId FileDirectoryType_FileName_Placeholder_Read = new NodeId(13377u);
    public static readonly NodeId FileDirectoryType_FileName_Placeholder_Write = new NodeId(13380u);
    public static readonly NodeId FileDirectoryType_FileName_Placeholder_GetPosition = new NodeId(13382u);
    public static readonly NodeId FileDirectoryType_FileName_Placeholder_SetPosition = new NodeId(13385u);
    /// <summary>
    /// FileDirectoryType's own CreateDirectory, CreateFile, DeleteFileSystemObject and MoveOrCopy
    /// are 13387, 13390, 13393 and 13395, with gaps of 3, 3, 2. They are not the numbers of the
    /// FileDirectoryName_Placeholder set above; for example, DeleteFileSystemObject is 13393 here
    /// against 17718 there.
    /// </summary>
    public static readonly NodeId FileDirectoryType_CreateDirectory = new NodeId(13387u);
    public static readonly NodeId FileDirectoryType_CreateFile = new NodeId(13390u);
    public static readonly NodeId FileDirectoryType_DeleteFileSystemObject = new NodeId(13393u);
    public static readonly NodeId FileDirectoryType_MoveOrCopy = new NodeId(13395u);
    /// <summary>
    /// FileSystem repeats the same four trailing segments with the same 3, 3, 2 spacing, from 16348
    /// to 16356. Each is 2961 above its FileDirectoryType counterpart (16348 minus 13387).
    /// </summary>
    public static readonly NodeId FileSystem_CreateDirectory = new NodeId(16348u);
    public static readonly NodeId FileSystem_CreateFile = new NodeId(16351u);
    public static readonly NodeId FileSystem_DeleteFileSystemObject = new NodeId(16354u);
    public static readonly NodeId FileSystem_MoveOrCopy = new NodeId(16356u);
    /// <summary>
    /// TemporaryFileTransferType has three fields: 15746, 15749 and 15751. The next two fields both
    /// end in Reset yet differ: 15794 for the TransferState_Placeholder path and 15843 for
    /// FileTransferStateMachineType. The prefix, not the last segment, decides which number
    /// applies.
    /// </summary>
    public static readonly NodeId TemporaryFileTransferType_GenerateFileForRead = new NodeId(15746u);
    public static readonly NodeId TemporaryFileTransferType_GenerateFileForWrite = new NodeId(15749u);
    public static readonly NodeId TemporaryFileTransferType_CloseAndCommit = new NodeId(15751u);
    public static readonly NodeId TemporaryFileTransferType_TransferState_Placeholder_Reset = new NodeId(15794u);
    public static readonly NodeId FileTransferStateMachineType_Reset = new NodeId(15843u);
    /// <summary>
    /// RoleSetType's AddRole (15997) and RemoveRole (16000) form the fourth pair with these names.
    /// The three earlier pairs start at 16290, 16296 and 16301.
    /// </summary>
    public static readonly NodeId RoleSetType_AddRole = new NodeId(15997u);
    public static readonly NodeId RoleSetType_RemoveRole = new NodeId(16000u);
    /// <summary>
    /// RoleType's six fields split into two runs. AddIdentity and RemoveIdentity are 15624 and
    /// 15626, and the Application and Endpoint pairs run from 16176 to 16182 in steps of 2. Every
    /// WellKnownRole_ block below declares the same six trailing segments in this same order.
    /// </summary>
    public static readonly NodeId RoleType_AddIdentity = new NodeId(15624u);
    public static readonly NodeId RoleType_RemoveIdentity = new NodeId(15626u);
    public static readonly NodeId RoleType_AddApplication = new NodeId(16176u);
    public static readonly NodeId RoleType_RemoveApplication = new NodeId(16178u);
    public static readonly NodeId RoleType_AddEndpoint = new NodeId(16180u);
    public static readonly NodeId RoleType_RemoveEndpoint = new NodeId(16182u);
    /// <summary>
    /// In the Anonymous block, the identity pair is 15648 and 15650, and the Application and
    /// Endpoint run goes from 16195 to 16201 in steps of 2. This is the same two-run shape as
    /// RoleType.
    /// </summary>
    public static readonly NodeId WellKnownRole_Anonymous_AddIdentity = new NodeId(15648u);
    public static readonly NodeId WellKnownRole_Anonymous_RemoveIdentity = new NodeId(15650u);
    public static readonly NodeId WellKnownRole_Anonymous_AddApplication = new NodeId(16195u);
    public static readonly NodeId WellKnownRole_Anonymous_RemoveApplication = new NodeId(16197u);
    public static readonly NodeId WellKnownRole_Anonymous_AddEndpoint = new NodeId(16199u);
    public static readonly NodeId WellKnownRole_Anonymous_RemoveEndpoint = new NodeId(16201u);
    /// <summary>
    /// AuthenticatedUser's AddIdentity is 15660, 12 above Anonymous's 15648. Observer (15672) and
    /// Operator (15684) continue that step of 12. The AddApplication fields instead step by 11:
    /// 16195, 16206, 16217, 16228.
    /// </summary>
    public static readonly NodeId WellKnownRole_AuthenticatedUser_AddIdentity = new NodeId(15660u);
    public static readonly NodeId WellKnownRole_AuthenticatedUser_RemoveIdentity = new NodeId(15662u);
    public static readonly NodeId WellKnownRole_AuthenticatedUser_AddApplication = new NodeId(16206u);
    public static readonly NodeId WellKnownRole_AuthenticatedUser_RemoveApplication = new NodeId(16208u);
    public static readonly NodeId WellKnownRole_AuthenticatedUser_AddEndpoint = new NodeId(16210u);
    public static readonly NodeId WellKnownRole_AuthenticatedUser_RemoveEndpoint = new NodeId(16212u);
    public static readonly NodeId WellKnownRole_Observer_AddIdentity = new NodeId(15672u);
    public static readonly NodeId WellKnownRole_Observer_RemoveIdentity = new NodeId(15674u);
    public static readonly NodeId WellKnownRole_Observer_AddApplication = new NodeId(16217u);
    public static readonly NodeId WellKnownRole_Observer_RemoveApplication = new NodeId(16219u);
    public static readonly NodeId WellKnownRole_Observer_AddEndpoint = new NodeId(16221u);
    public static readonly NodeId WellKnownRole_Observer_RemoveEndpoint = new NodeId(16223u);
    public static readonly NodeId WellKnownRole_Operator_AddIdentity = new NodeId(15684u);
    public static readonly NodeId WellKnownRole_Operator_RemoveIdentity = new NodeId(15686u);
    public static readonly NodeId WellKnownRole_Operator_AddApplication = new NodeId(16228u);
    public static readonly NodeId WellKnownRole_Operator_RemoveApplication = new NodeId(16230u);
    public static readonly NodeId WellKnownRole_Operator_AddEndpoint = new NodeId(16232u);
    public static readonly NodeId WellKnownRole_Operator_RemoveEndpoint = new NodeId(16234u);
    /// <summary>
    /// Engineer breaks the step of 12: its AddIdentity is 16041, and the next value in that
    /// sequence, 15696, belongs to Supervisor in the following block. Extrapolating one role's
    /// numbers from its neighbour's would therefore land on another role's field. Engineer's
    /// AddApplication, 16239, does keep the step of 11 from Operator's 16228.
    /// </summary>
    public static readonly NodeId WellKnownRole_Engineer_AddIdentity = new NodeId(16041u);
    public static readonly NodeId WellKnownRole_Engineer_RemoveIdentity = new NodeId(16043u);
    public static readonly NodeId WellKnownRole_Engineer_AddApplication = new NodeId(16239u);
    public static readonly NodeId WellKnownRole_Engineer_RemoveApplication = new NodeId(16241u);
    public static readonly NodeId WellKnownRole_Engineer_AddEndpoint = new NodeId(16243u);
    public static readonly NodeId WellKnownRole_Engineer_RemoveEndpoint = new NodeId(16245u);
    /// <summary>
    /// Supervisor's identity pair, 15696 and 15698, is 12 above Operator's. Its AddApplication is
    /// 16250, 11 above Engineer's 16239.
    /// </summary>
    public static readonly NodeId WellKnownRole_Supervisor_AddIdentity = new NodeId(15696u);
    public static readonly NodeId WellKnownRole_Supervisor_RemoveIdentity = new NodeId(15698u);
    public static readonly NodeId WellKnownRole_Supervisor_AddApplication = new NodeId(16250u);
    public static readonly NodeId WellKnownRole_Supervisor_RemoveApplication = new NodeId(16252u);
    public static readonly NodeId WellKnownRole_Supervisor_AddEndpoint = new NodeId(16254u);
    public static readonly NodeId WellKnownRole_Supervisor_RemoveEndpoint = new NodeId(16256u);
    /// <summary>
    /// ConfigureAdmin is declared before SecurityAdmin but has the larger numbers in both runs:
    /// identity 15720 against 15708, and application 16272 against 16261. Declaration order says
    /// nothing about numeric order here.
    /// </summary>
    public static readonly NodeId WellKnownRole_ConfigureAdmin_AddIdentity = new NodeId(15720u);
    public static readonly NodeId WellKnownRole_ConfigureAdmin_RemoveIdentity = new NodeId(15722u);
    public static readonly NodeId WellKnownRole_ConfigureAdmin_AddApplication = new NodeId(16272u);
    public static readonly NodeId WellKnownRole_ConfigureAdmin_RemoveApplication = new NodeId(16274u);
    public static readonly NodeId WellKnownRole_ConfigureAdmin_AddEndpoint = new NodeId(16276u);
    public static readonly NodeId WellKnownRole_ConfigureAdmin_RemoveEndpoint = new NodeId(16278u);
    public static readonly NodeId WellKnownRole_SecurityAdmin_AddIdentity = new NodeId(15708u);
    public static readonly NodeId WellKnownRole_SecurityAdmin_RemoveIdentity = new NodeId(15710u);
    public static readonly NodeId WellKnownRole_SecurityAdmin_AddApplication = new NodeId(16261u);
    public static readonly NodeId WellKnownRole_SecurityAdmin_RemoveApplication = new NodeId(16263u);
    public static readonly NodeId WellKnownRole_SecurityAdmin_AddEndpoint = new NodeId(16265u);
    public static readonly NodeId WellKnownRole_SecurityAdmin_RemoveEndpoint = new NodeId(16267u);
    /// <summary>
    /// Each SecurityKeyServer role keeps all six fields in one run stepping by 2, 25572 to 25582
    /// here. The earlier roles instead have two widely separated runs.
    /// </summary>
    public static readonly NodeId WellKnownRole_SecurityKeyServerAdmin_AddIdentity = new NodeId(25572u);
    public static readonly NodeId WellKnownRole_SecurityKeyServerAdmin_RemoveIdentity = new NodeId(25574u);
    public static readonly NodeId WellKnownRole_SecurityKeyServerAdmin_AddApplication = new NodeId(25576u);
    public static readonly NodeId WellKnownRole_SecurityKeyServerAdmin_RemoveApplication = new NodeId(25578u);
    public static readonly NodeId WellKnownRole_SecurityKeyServerAdmin_AddEndpoint = new NodeId(25580u);
    public static readonly NodeId WellKnownRole_SecurityKeyServerAdmin_RemoveEndpoint = new NodeId(25582u);
    /// <summary>
    /// SecurityKeyServerAccess (25610 to 25620) is declared ahead of SecurityKeyServerPush (25591
    /// to 25601) even though its numbers are higher.
    /// </summary>
    public static readonly NodeId WellKnownRole_SecurityKeyServerAccess_AddIdentity = new NodeId(25610u);
    public static readonly NodeId WellKnownRole_SecurityKeyServerAccess_RemoveIdentity = new NodeId(25612u);
    public static readonly NodeId WellKnownRole_SecurityKeyServerAccess_AddApplication = new NodeId(25614u);
    public static readonly NodeId WellKnownRole_SecurityKeyServerAccess_RemoveApplication = new NodeId(25616u);
    public static readonly NodeId WellKnownRole_SecurityKeyServerAccess_AddEndpoint = new NodeId(25618u);
    public static readonly NodeId WellKnownRole_SecurityKeyServerAccess_RemoveEndpoint = new NodeId(25620u);
    public static readonly NodeId WellKnownRole_SecurityKeyServerPush_AddIdentity = new NodeId(25591u);
    public static readonly NodeId WellKnownRole_SecurityKeyServerPush_RemoveIdentity = new NodeId(25593u);
    public static readonly NodeId WellKnownRole_SecurityKeyServerPush_AddApplication = new NodeId(25595u);
    public static readonly NodeId WellKnownRole_SecurityKeyServerPush_RemoveApplication = new NodeId(25597u);
    public static readonly NodeId WellKnownRole_SecurityKeyServerPush_AddEndpoint = new NodeId(25599u);
    public static readonly NodeId WellKnownRole_SecurityKeyServerPush_RemoveEndpoint = new NodeId(25601u);
    /// <summary>
    /// Disable (9028) is declared before Enable (9027), the reverse of numeric order. In the
    /// AlarmGroupType placeholder block further down, Disable is the lower of the pair (16439
    /// against 16440). The relative order of these two names is therefore not fixed across the
    /// table.
    /// </summary>
    public static readonly NodeId ConditionType_Disable = new NodeId(9028u);
    public static readonly NodeId ConditionType_Enable = new NodeId(9027u);
    public static readonly NodeId ConditionType_AddComment = new NodeId(9029u);
    /// <summary>
    /// ConditionRefresh (3875) and ConditionRefresh2 (12912) are separate fields with unrelated
    /// numbers. The digit suffix marks a distinct constant, as with Respond and Respond2 (9069 and
    /// 24312) just below.
    /// </summary>
    public static readonly NodeId ConditionType_ConditionRefresh = new NodeId(3875u);
    public static readonly NodeId ConditionType_ConditionRefresh2 = new NodeId(12912u);
    public static readonly NodeId DialogConditionType_Respond = new NodeId(9069u);
    public static readonly NodeId DialogConditionType_Respond2 = new NodeId(24312u);
    /// <summary>
    /// Acknowledge is 9111 and Confirm is 9113. Acknowledge recurs in many blocks further down,
    /// each time under a longer prefix and with its own number.
    /// </summary>
    public static readonly NodeId AcknowledgeableConditionType_Acknowledge = new NodeId(9111u);
    public static readonly NodeId AcknowledgeableConditionType_Confirm = new NodeId(9113u);
    /// <summary>
    /// The three shelving fields are declared as TimedShelve, Unshelve, OneShotShelve, with numbers
    /// 9213, 9211 and 9212, so the first one declared is the highest. The AlarmGroupType
    /// placeholder (16517, 16515, 16516) and ShelvedStateMachineType (2949, 2947, 2948) follow the
    /// same shape. The CertificateExpired blocks instead rise in declaration order (20097, 20099,
    /// 20100).
    /// </summary>
    public static readonly NodeId AlarmConditionType_ShelvingState_TimedShelve = new NodeId(9213u);
    public static readonly NodeId AlarmConditionType_ShelvingState_Unshelve = new NodeId(9211u);
    public static readonly NodeId AlarmConditionType_ShelvingState_OneShotShelve = new NodeId(9212u);
    /// <summary>
    /// Silence and Suppress are consecutive (16402, 16403), Unsuppress, RemoveFromService and
    /// PlaceInService form another consecutive run (17868 to 17870), and Reset is 18199. Suppress,
    /// Unsuppress, RemoveFromService, PlaceInService and Reset each have a digit-2 twin in the run
    /// 24316 to 24324. That run steps by 2 and is interleaved with the originals in declaration
    /// order.
    /// </summary>
    public static readonly NodeId AlarmConditionType_Silence = new NodeId(16402u);
    public static readonly NodeId AlarmConditionType_Suppress = new NodeId(16403u);
    public static readonly NodeId AlarmConditionType_Suppress2 = new NodeId(24316u);
    public static readonly NodeId AlarmConditionType_Unsuppress = new NodeId(17868u);
    public static readonly NodeId AlarmConditionType_Unsuppress2 = new NodeId(24318u);
    public static readonly NodeId AlarmConditionType_RemoveFromService = new NodeId(17869u);
    public static readonly NodeId AlarmConditionType_RemoveFromService2 = new NodeId(24320u);
    public static readonly NodeId AlarmConditionType_PlaceInService = new NodeId(17870u);
    public static readonly NodeId AlarmConditionType_PlaceInService2 = new NodeId(24322u);
    public static readonly NodeId AlarmConditionType_Reset = new NodeId(18199u);
    public static readonly NodeId AlarmConditionType_Reset2 = new NodeId(24324u);
    public static readonly NodeId AlarmConditionType_GetGroupMemberships = new NodeId(24744u);
    /// <summary>
    /// Seven fields sit under the AlarmConditionInstance_Placeholder path. Disable, Enable and
    /// AddComment are consecutive (16439 to 16441) with Disable lowest, and Acknowledge is 20 above
    /// AddComment at 16461. The shelving trio follows the 9213, 9211, 9212 shape as 16517, 16515,
    /// 16516.
    /// </summary>
    public static readonly NodeId AlarmGroupType_AlarmConditionInstance_Placeholder_Disable = new NodeId(16439u);
    public static readonly NodeId AlarmGroupType_AlarmConditionInstance_Placeholder_Enable = new NodeId(16440u);
    public static readonly NodeId AlarmGroupType_AlarmConditionInstance_Placeholder_AddComment = new NodeId(16441u);
    public static readonly NodeId AlarmGroupType_AlarmConditionInstance_Placeholder_Acknowledge = new NodeId(16461u);
    public static readonly NodeId AlarmGroupType_AlarmConditionInstance_Placeholder_ShelvingState_TimedShelve = new NodeId(16517u);
    public static readonly NodeId AlarmGroupType_AlarmConditionInstance_Placeholder_ShelvingState_Unshelve = new NodeId(16515u);
    public static readonly NodeId AlarmGroupType_AlarmConditionInstance_Placeholder_ShelvingState_OneShotShelve = new NodeId(16516u);
    /// <summary>
    /// ShelvedStateMachineType pairs each shelving field with a digit-2 twin, declared alternately:
    /// 2949 and 24756, 2947 and 24758, 2948 and 24760. The twins rise by 2 in declaration order,
    /// while the originals do not.
    /// </summary>
    public static readonly NodeId ShelvedStateMachineType_TimedShelve = new NodeId(2949u);
    public static readonly NodeId ShelvedStateMachineType_TimedShelve2 = new NodeId(24756u);
    public static readonly NodeId ShelvedStateMachineType_Unshelve = new NodeId(2947u);
    public static readonly NodeId ShelvedStateMachineType_Unshelve2 = new NodeId(24758u);
    public static readonly NodeId ShelvedStateMachineType_OneShotShelve = new NodeId(2948u);
    public static readonly NodeId ShelvedStateMachineType_OneShotShelve2 = new NodeId(24760u);
    /// <summary>
    /// AlarmMetricsType_Reset is 18666. More than a dozen fields in this class end in Reset, each
    /// with its own number, so that trailing segment alone cannot pick out one field.
    /// </summary>
    public static readonly NodeId AlarmMetricsType_Reset = new NodeId(18666u);
    /// <summary>
    /// These five fields use the consecutive numbers 2426 to 2430, declared in ascending order.
    /// 2426 is the smallest value in this table.
    /// </summary>
    public static readonly NodeId ProgramStateMachineType_Start = new NodeId(2426u);
    public static readonly NodeId ProgramStateMachineType_Suspend = new NodeId(2427u);
    public static readonly NodeId ProgramStateMachineType_Resume = new NodeId(2428u);
    public static readonly NodeId ProgramStateMachineType_Halt = new NodeId(2429u);
    public static readonly NodeId ProgramStateMachineType_Reset = new NodeId(2430u);
    /// <summary>
    /// TrustListType's four fields are 12543, 12546, 12548 and 12550, with gaps of 3, 2, 2. The
    /// same four trailing segments recur inside each TrustList block below, where the gaps from
    /// OpenWithMasks are 3, 3, 2 instead.
    /// </summary>
    public static readonly NodeId TrustListType_OpenWithMasks = new NodeId(12543u);
    public static readonly NodeId TrustListType_CloseAndUpdate = new NodeId(12546u);
    public static readonly NodeId TrustListType_AddCertificate = new NodeId(12548u);
    public static readonly NodeId TrustListType_RemoveCertificate = new NodeId(12550u);
    /// <summary>
    /// Each TrustList block holds ten fields. The first six are Open to SetPosition, 13605 to 13618
    /// here with gaps of 3, 2, 3, 2, 3. OpenWithMasks follows 3 above SetPosition at 13621, and
    /// CloseAndUpdate, AddCertificate and RemoveCertificate come after it. The TrustList blocks
    /// below repeat these ten trailing segments in this order.
    /// </summary>
    public static readonly NodeId CertificateGroupType_TrustList_Open = new NodeId(13605u);
    public static readonly NodeId CertificateGroupType_TrustList_Close = new NodeId(13608u);
    public static readonly NodeId CertificateGroupType_TrustList_Read = new NodeId(13610u);
    public static readonly NodeId CertificateGroupType_TrustList_Write = new NodeId(13613u);
    public static readonly NodeId CertificateGroupType_TrustList_GetPosition = new NodeId(13615u);
    public static readonly NodeId CertificateGroupType_TrustList_SetPosition = new NodeId(13618u);
    public static readonly NodeId CertificateGroupType_TrustList_OpenWithMasks = new NodeId(13621u);
    public static readonly NodeId CertificateGroupType_TrustList_CloseAndUpdate = new NodeId(13624u);
    public static readonly NodeId CertificateGroupType_TrustList_AddCertificate = new NodeId(13627u);
    public static readonly NodeId CertificateGroupType_TrustList_RemoveCertificate = new NodeId(13629u);
    /// <summary>
    /// GetRejectedList under CertificateGroupType is 23526. It sits between the TrustList and
    /// CertificateExpired fields in declaration order but above both numerically.
    /// ServerConfigurationType_GetRejectedList is a different number, 12775.
    /// </summary>
    public static readonly NodeId CertificateGroupType_GetRejectedList = new NodeId(23526u);
    /// <summary>
    /// A CertificateExpired block has seven fields: Disable, Enable and AddComment as three
    /// consecutive numbers (19483 to 19485), Acknowledge 20 above AddComment (19505), then
    /// TimedShelve, Unshelve and OneShotShelve. The gap from Acknowledge to TimedShelve is 592 here
    /// (19505 to 20097) but 47 in the TrustListOutOfDate block below. The shelving numbers
    /// therefore cannot be reached from Acknowledge.
    /// </summary>
    public static readonly NodeId CertificateGroupType_CertificateExpired_Disable = new NodeId(19483u);
    public static readonly NodeId CertificateGroupType_CertificateExpired_Enable = new NodeId(19484u);
    public static readonly NodeId CertificateGroupType_CertificateExpired_AddComment = new NodeId(19485u);
    public static readonly NodeId CertificateGroupType_CertificateExpired_Acknowledge = new NodeId(19505u);
    public static readonly NodeId CertificateGroupType_CertificateExpired_ShelvingState_TimedShelve = new NodeId(20097u);
    public static readonly NodeId CertificateGroupType_CertificateExpired_ShelvingState_Unshelve = new NodeId(20099u);
    public static readonly NodeId CertificateGroupType_CertificateExpired_ShelvingState_OneShotShelve = new NodeId(20100u);
    /// <summary>
    /// TrustListOutOfDate keeps the same seven-field shape: 20176 to 20178, then 20198, then 20245,
    /// 20247 and 20248. As in CertificateExpired, the three shelving fields rise by 2 and then by
    /// 1.
    /// </summary>
    public static readonly NodeId CertificateGroupType_TrustListOutOfDate_Disable = new NodeId(20176u);
    public static readonly NodeId CertificateGroupType_TrustListOutOfDate_Enable = new NodeId(20177u);
    public static readonly NodeId CertificateGroupType_TrustListOutOfDate_AddComment = new NodeId(20178u);
    public static readonly NodeId CertificateGroupType_TrustListOutOfDate_Acknowledge = new NodeId(20198u);
    public static readonly NodeId CertificateGroupType_TrustListOutOfDate_ShelvingState_TimedShelve = new NodeId(20245u);
    public static readonly NodeId CertificateGroupType_TrustListOutOfDate_ShelvingState_Unshelve = new NodeId(20247u);
    public static readonly NodeId CertificateGroupType_TrustListOutOfDate_ShelvingState_OneShotShelve = new NodeId(20248u);
    /// <summary>
    /// CertificateGroupFolderType repeats a 24-field group for four certificate groups: ten
    /// TrustList fields, seven CertificateExpired fields and seven TrustListOutOfDate fields. The
    /// four TrustList blocks start 34 apart, at 13821, 13855, 13889 and 13923. This one is 216
    /// above CertificateGroupType's TrustList, which starts at 13605.
    /// </summary>
    public static readonly NodeId CertificateGroupFolderType_DefaultApplicationGroup_TrustList_Open = new NodeId(13821u);
    public static readonly NodeId CertificateGroupFolderType_DefaultApplicationGroup_TrustList_Close = new NodeId(13824u);
    public static readonly NodeId CertificateGroupFolderType_DefaultApplicationGroup_TrustList_Read = new NodeId(13826u);
    public static readonly NodeId CertificateGroupFolderType_DefaultApplicationGroup_TrustList_Write = new NodeId(13829u);
    public static readonly NodeId CertificateGroupFolderType_DefaultApplicationGroup_TrustList_GetPosition = new NodeId(13831u);
    public static readonly NodeId CertificateGroupFolderType_DefaultApplicationGroup_TrustList_SetPosition = new NodeId(13834u);
    public static readonly NodeId CertificateGroupFolderType_DefaultApplicationGroup_TrustList_OpenWithMasks = new NodeId(13837u);
    public static readonly NodeId CertificateGroupFolderType_DefaultApplicationGroup_TrustList_CloseAndUpdate = new NodeId(13840u);
    public static readonly NodeId CertificateGroupFolderType_DefaultApplicationGroup_TrustList_AddCertificate = new NodeId(13843u);
    public static readonly NodeId CertificateGroupFolderType_DefaultApplicationGroup_TrustList_RemoveCertificate = new NodeId(13845u);
    /// <summary>
    /// DefaultApplicationGroup's CertificateExpired block starts at 20324. Across the four groups
    /// these blocks start at 20324, 20622, 20918 and 21417, gaps of 298, 296 and 499. Unlike the
    /// TrustList blocks, they are not evenly spaced. The shelving trio here is 20393, 20395, 20396.
    /// </summary>
    public static readonly NodeId CertificateGroupFolderType_DefaultApplicationGroup_CertificateExpired_Disable = new NodeId(20324u);
    public static readonly NodeId CertificateGroupFolderType_DefaultApplicationGroup_CertificateExpired_Enable = new NodeId(20325u);
    public static readonly NodeId CertificateGroupFolderType_DefaultApplicationGroup_CertificateExpired_AddComment = new NodeId(20326u);
    public static readonly NodeId CertificateGroupFolderType_DefaultApplicationGroup_CertificateExpired_Acknowledge = new NodeId(20346u);
    public static readonly NodeId CertificateGroupFolderType_DefaultApplicationGroup_CertificateExpired_ShelvingState_TimedShelve = new NodeId(20393u);
    public static readonly NodeId CertificateGroupFolderType_DefaultApplicationGroup_CertificateExpired_ShelvingState_Unshelve = new NodeId(20395u);
    public static readonly NodeId CertificateGroupFolderType_DefaultApplicationGroup_CertificateExpired_ShelvingState_OneShotShelve = new NodeId(20396u);
    /// <summary>
    /// TrustListOutOfDate for this group starts at 20474, 150 above its CertificateExpired block.
    /// The same distance is 148 for DefaultHttpsGroup and 351 for DefaultUserTokenGroup.
    /// </summary>
    public static readonly NodeId CertificateGroupFolderType_DefaultApplicationGroup_TrustListOutOfDate_Disable = new NodeId(20474u);
    public static readonly NodeId CertificateGroupFolderType_DefaultApplicationGroup_TrustListOutOfDate_Enable = new NodeId(20475u);
    public static readonly NodeId CertificateGroupFolderType_DefaultApplicationGroup_TrustListOutOfDate_AddComment = new NodeId(20476u);
    public static readonly NodeId CertificateGroupFolderType_DefaultApplicationGroup_TrustListOutOfDate_Acknowledge = new NodeId(20496u);
    public static readonly NodeId CertificateGroupFolderType_DefaultApplicationGroup_TrustListOutOfDate_ShelvingState_TimedShelve = new NodeId(20543u);
    public static readonly NodeId CertificateGroupFolderType_DefaultApplicationGroup_TrustListOutOfDate_ShelvingState_Unshelve = new NodeId(20545u);
    public static readonly NodeId CertificateGroupFolderType_DefaultApplicationGroup_TrustListOutOfDate_ShelvingState_OneShotShelve = new NodeId(20546u);
    /// <summary>
    /// DefaultHttpsGroup's TrustList runs from 13855 to 13879, exactly 34 above each corresponding
    /// DefaultApplicationGroup TrustList field.
    /// </summary>
    public static readonly NodeId CertificateGroupFolderType_DefaultHttpsGroup_TrustList_Open = new NodeId(13855u);
    public static readonly NodeId CertificateGroupFolderType_DefaultHttpsGroup_TrustList_Close = new NodeId(13858u);
    public static readonly NodeId CertificateGroupFolderType_DefaultHttpsGroup_TrustList_Read = new NodeId(13860u);
    public static readonly NodeId CertificateGroupFolderType_DefaultHttpsGroup_TrustList_Write = new NodeId(13863u);
    public static readonly NodeId CertificateGroupFolderType_DefaultHttpsGroup_TrustList_GetPosition = new NodeId(13865u);
    public static readonly NodeId CertificateGroupFolderType_DefaultHttpsGroup_TrustList_SetPosition = new NodeId(13868u);
    public static readonly NodeId CertificateGroupFolderType_DefaultHttpsGroup_TrustList_OpenWithMasks = new NodeId(13871u);
    public static readonly NodeId CertificateGroupFolderType_DefaultHttpsGroup_TrustList_CloseAndUpdate = new NodeId(13874u);
    public static readonly NodeId CertificateGroupFolderType_DefaultHttpsGroup_TrustList_AddCertificate = new NodeId(13877u);
    public static readonly NodeId CertificateGroupFolderType_DefaultHttpsGroup_TrustList_RemoveCertificate = new NodeId(13879u);
    /// <summary>
    /// DefaultHttpsGroup's CertificateExpired block starts at 20622. Its Acknowledge (20644) and
    /// shelving trio (20691, 20693, 20694) keep the in-block shape of the DefaultApplicationGroup
    /// block.
    /// </summary>
    public static readonly NodeId CertificateGroupFolderType_DefaultHttpsGroup_CertificateExpired_Disable = new NodeId(20622u);
    public static readonly NodeId CertificateGroupFolderType_DefaultHttpsGroup_CertificateExpired_Enable = new NodeId(20623u);
    public static readonly NodeId CertificateGroupFolderType_DefaultHttpsGroup_CertificateExpired_AddComment = new NodeId(20624u);
    public static readonly NodeId CertificateGroupFolderType_DefaultHttpsGroup_CertificateExpired_Acknowledge = new NodeId(20644u);
    public static readonly NodeId CertificateGroupFolderType_DefaultHttpsGroup_CertificateExpired_ShelvingState_TimedShelve = new NodeId(20691u);
    public static readonly NodeId CertificateGroupFolderType_DefaultHttpsGroup_CertificateExpired_ShelvingState_Unshelve = new NodeId(20693u);
    public static readonly NodeId CertificateGroupFolderType_DefaultHttpsGroup_CertificateExpired_ShelvingState_OneShotShelve = new NodeId(20694u);
    public static readonly NodeId CertificateGroupFolderType_DefaultHttpsGroup_TrustListOutOfDate_Disable = new NodeId(20770u);
    public static readonly NodeId CertificateGroupFolderType_DefaultHttpsGroup_TrustListOutOfDate_Enable = new NodeId(20771u);
    public static readonly NodeId CertificateGroupFolderType_DefaultHttpsGroup_TrustListOutOfDate_AddComment = new NodeId(20772u);
    public static readonly NodeId CertificateGroupFolderType_DefaultHttpsGroup_TrustListOutOfDate_Acknowledge = new NodeId(20792u);
    public static readonly NodeId CertificateGroupFolderType_DefaultHttpsGroup_TrustListOutOfDate_ShelvingState_TimedShelve = new NodeId(20839u);
    public static readonly NodeId CertificateGroupFolderType_DefaultHttpsGroup_TrustListOutOfDate_ShelvingState_Unshelve = new NodeId(20841u);
    public static readonly NodeId CertificateGroupFolderType_DefaultHttpsGroup_TrustListOutOfDate_ShelvingState_OneShotShelve = new NodeId(20842u);
    /// <summary>
    /// DefaultUserTokenGroup's TrustList starts at 13889, the third block in the stride of 34.
    /// </summary>
    public static readonly NodeId CertificateGroupFolderType_DefaultUserTokenGroup_TrustList_Open = new NodeId(13889u);
    public static readonly NodeId CertificateGroupFolderType_DefaultUserTokenGroup_TrustList_Close = new NodeId(13892u);
    public static readonly NodeId CertificateGroupFolderType_DefaultUserTokenGroup_TrustList_Read = new NodeId(13894u);
    public static readonly NodeId CertificateGroupFolderType_DefaultUserTokenGroup_TrustList_Write = new NodeId(13897u);
    public static readonly NodeId CertificateGroupFolderType_DefaultUserTokenGroup_TrustList_GetPosition = new NodeId(13899u);
    public static readonly NodeId CertificateGroupFolderType_DefaultUserTokenGroup_TrustList_SetPosition = new NodeId(13902u);
    public static readonly NodeId CertificateGroupFolderType_DefaultUserTokenGroup_TrustList_OpenWithMasks = new NodeId(13905u);
    public static readonly NodeId CertificateGroupFolderType_DefaultUserTokenGroup_TrustList_CloseAndUpdate = new NodeId(13908u);
    public static readonly NodeId CertificateGroupFolderType_DefaultUserTokenGroup_TrustList_AddCertificate = new NodeId(13911u);
    public static readonly NodeId CertificateGroupFolderType_DefaultUserTokenGroup_TrustList_RemoveCertificate = new NodeId(13913u);
    public static readonly NodeId CertificateGroupFolderType_DefaultUserTokenGroup_CertificateExpired_Disable = new NodeId(20918u);
    public static readonly NodeId CertificateGroupFolderType_DefaultUserTokenGroup_CertificateExpired_Enable = new NodeId(20919u);
    public static readonly NodeId CertificateGroupFolderType_DefaultUserTokenGroup_CertificateExpired_AddComment = new NodeId(20920u);
    public static readonly NodeId CertificateGroupFolderType_DefaultUserTokenGroup_CertificateExpired_Acknowledge = new NodeId(20940u);
    public static readonly NodeId CertificateGroupFolderType_DefaultUserTokenGroup_CertificateExpired_ShelvingState_TimedShelve = new NodeId(20987u);
    public static readonly NodeId CertificateGroupFolderType_DefaultUserTokenGroup_CertificateExpired_ShelvingState_Unshelve = new NodeId(20989u);
    public static readonly NodeId CertificateGroupFolderType_DefaultUserTokenGroup_CertificateExpired_ShelvingState_OneShotShelve = new NodeId(20990u);
    /// <summary>
    /// This TrustListOutOfDate block starts at 21269, 351 above its CertificateExpired Disable
    /// (20918), whereas the other groups under this prefix sit 148 or 150 apart. A table built by
    /// adding a fixed stride would give wrong numbers from here on.
    /// </summary>
    public static readonly NodeId CertificateGroupFolderType_DefaultUserTokenGroup_TrustListOutOfDate_Disable = new NodeId(21269u);
    public static readonly NodeId CertificateGroupFolderType_DefaultUserTokenGroup_TrustListOutOfDate_Enable = new NodeId(21270u);
    public static readonly NodeId CertificateGroupFolderType_DefaultUserTokenGroup_TrustListOutOfDate_AddComment = new NodeId(21271u);
    public static readonly NodeId CertificateGroupFolderType_DefaultUserTokenGroup_TrustListOutOfDate_Acknowledge = new NodeId(21291u);
    public static readonly NodeId CertificateGroupFolderType_DefaultUserTokenGroup_TrustListOutOfDate_ShelvingState_TimedShelve = new NodeId(21338u);
    public static readonly NodeId CertificateGroupFolderType_DefaultUserTokenGroup_TrustListOutOfDate_ShelvingState_Unshelve = new NodeId(21340u);
    public static readonly NodeId CertificateGroupFolderType_DefaultUserTokenGroup_TrustListOutOfDate_ShelvingState_OneShotShelve = new NodeId(21341u);
    /// <summary>
    /// The AdditionalGroup_Placeholder TrustList, 13923 to 13947, completes the stride of 34. Its
    /// CertificateExpired and TrustListOutOfDate blocks start at 21417 and 21565.
    /// </summary>
    public static readonly NodeId CertificateGroupFolderType_AdditionalGroup_Placeholder_TrustList_Open = new NodeId(13923u);
    public static readonly NodeId CertificateGroupFolderType_AdditionalGroup_Placeholder_TrustList_Close = new NodeId(13926u);
    public static readonly NodeId CertificateGroupFolderType_AdditionalGroup_Placeholder_TrustList_Read = new NodeId(13928u);
    public static readonly NodeId CertificateGroupFolderType_AdditionalGroup_Placeholder_TrustList_Write = new NodeId(13931u);
    public static readonly NodeId CertificateGroupFolderType_AdditionalGroup_Placeholder_TrustList_GetPosition = new NodeId(13933u);
    public static readonly NodeId CertificateGroupFolderType_AdditionalGroup_Placeholder_TrustList_SetPosition = new NodeId(13936u);
    public static readonly NodeId CertificateGroupFolderType_AdditionalGroup_Placeholder_TrustList_OpenWithMasks = new NodeId(13939u);
    public static readonly NodeId CertificateGroupFolderType_AdditionalGroup_Placeholder_TrustList_CloseAndUpdate = new NodeId(13942u);
    public static readonly NodeId CertificateGroupFolderType_AdditionalGroup_Placeholder_TrustList_AddCertificate = new NodeId(13945u);
    public static readonly NodeId CertificateGroupFolderType_AdditionalGroup_Placeholder_TrustList_RemoveCertificate = new NodeId(13947u);
    public static readonly NodeId CertificateGroupFolderType_AdditionalGroup_Placeholder_CertificateExpired_Disable = new NodeId(21417u);
    public static readonly NodeId CertificateGroupFolderType_AdditionalGroup_Placeholder_CertificateExpired_Enable = new NodeId(21418u);
    public static readonly NodeId CertificateGroupFolderType_AdditionalGroup_Placeholder_CertificateExpired_AddComment = new NodeId(21419u);
    public static readonly NodeId CertificateGroupFolderType_AdditionalGroup_Placeholder_CertificateExpired_Acknowledge = new NodeId(21439u);
    public static readonly NodeId CertificateGroupFolderType_AdditionalGroup_Placeholder_CertificateExpired_ShelvingState_TimedShelve = new NodeId(21486u);
    public static readonly NodeId CertificateGroupFolderType_AdditionalGroup_Placeholder_CertificateExpired_ShelvingState_Unshelve = new NodeId(21488u);
    public static readonly NodeId CertificateGroupFolderType_AdditionalGroup_Placeholder_CertificateExpired_ShelvingState_OneShotShelve = new NodeId(21489u);
    public static readonly NodeId CertificateGroupFolderType_AdditionalGroup_Placeholder_TrustListOutOfDate_Disable = new NodeId(21565u);
    public static readonly NodeId CertificateGroupFolderType_AdditionalGroup_Placeholder_TrustListOutOfDate_Enable = new NodeId(21566u);
    public static readonly NodeId CertificateGroupFolderType_AdditionalGroup_Placeholder_TrustListOutOfDate_AddComment = new NodeId(21567u);
    public static readonly NodeId CertificateGroupFolderType_AdditionalGroup_Placeholder_TrustListOutOfDate_Acknowledge = new NodeId(21587u);
    public static readonly NodeId CertificateGroupFolderType_AdditionalGroup_Placeholder_TrustListOutOfDate_ShelvingState_TimedShelve = new NodeId(21634u);
    public static readonly NodeId CertificateGroupFolderType_AdditionalGroup_Placeholder_TrustListOutOfDate_ShelvingState_Unshelve = new NodeId(21636u);
    public static readonly NodeId CertificateGroupFolderType_AdditionalGroup_Placeholder_TrustListOutOfDate_ShelvingState_OneShotShelve = new NodeId(21637u);
    /// <summary>
    /// ServerConfigurationType_CertificateGroups repeats the three default groups, 24 fields per
    /// group and 72 in all. Its TrustList blocks again step by 34 (13958, 13992, 14026). Each is
    /// 137 above the matching CertificateGroupFolderType block.
    /// </summary>
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultApplicationGroup_TrustList_Open = new NodeId(13958u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultApplicationGroup_TrustList_Close = new NodeId(13961u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultApplicationGroup_TrustList_Read = new NodeId(13963u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultApplicationGroup_TrustList_Write = new NodeId(13966u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultApplicationGroup_TrustList_GetPosition = new NodeId(13968u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultApplicationGroup_TrustList_SetPosition = new NodeId(13971u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultApplicationGroup_TrustList_OpenWithMasks = new NodeId(13974u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultApplicationGroup_TrustList_CloseAndUpdate = new NodeId(13977u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultApplicationGroup_TrustList_AddCertificate = new NodeId(13980u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultApplicationGroup_TrustList_RemoveCertificate = new NodeId(13982u);
    /// <summary>
    /// The CertificateExpired blocks under this prefix start at 21713, 22009 and 22305, a steady
    /// 296 apart. Each group's TrustListOutOfDate block sits 148 after its CertificateExpired
    /// block: 21861, 22157, 22453.
    /// </summary>
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultApplicationGroup_CertificateExpired_Disable = new NodeId(21713u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultApplicationGroup_CertificateExpired_Enable = new NodeId(21714u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultApplicationGroup_CertificateExpired_AddComment = new NodeId(21715u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultApplicationGroup_CertificateExpired_Acknowledge = new NodeId(21735u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultApplicationGroup_CertificateExpired_ShelvingState_TimedShelve = new NodeId(21782u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultApplicationGroup_CertificateExpired_ShelvingState_Unshelve = new NodeId(21784u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultApplicationGroup_CertificateExpired_ShelvingState_OneShotShelve = new NodeId(21785u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultApplicationGroup_TrustListOutOfDate_Disable = new NodeId(21861u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultApplicationGroup_TrustListOutOfDate_Enable = new NodeId(21862u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultApplicationGroup_TrustListOutOfDate_AddComment = new NodeId(21863u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultApplicationGroup_TrustListOutOfDate_Acknowledge = new NodeId(21883u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultApplicationGroup_TrustListOutOfDate_ShelvingState_TimedShelve = new NodeId(21930u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultApplicationGroup_TrustListOutOfDate_ShelvingState_Unshelve = new NodeId(21932u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultApplicationGroup_TrustListOutOfDate_ShelvingState_OneShotShelve = new NodeId(21933u);
    /// <summary>
    /// DefaultHttpsGroup's TrustList under this prefix runs from 13992 to 14016, and OpenWithMasks
    /// (14008) is 3 above SetPosition (14005).
    /// </summary>
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultHttpsGroup_TrustList_Open = new NodeId(13992u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultHttpsGroup_TrustList_Close = new NodeId(13995u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultHttpsGroup_TrustList_Read = new NodeId(13997u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultHttpsGroup_TrustList_Write = new NodeId(14000u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultHttpsGroup_TrustList_GetPosition = new NodeId(14002u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultHttpsGroup_TrustList_SetPosition = new NodeId(14005u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultHttpsGroup_TrustList_OpenWithMasks = new NodeId(14008u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultHttpsGroup_TrustList_CloseAndUpdate = new NodeId(14011u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultHttpsGroup_TrustList_AddCertificate = new NodeId(14014u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultHttpsGroup_TrustList_RemoveCertificate = new NodeId(14016u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultHttpsGroup_CertificateExpired_Disable = new NodeId(22009u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultHttpsGroup_CertificateExpired_Enable = new NodeId(22010u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultHttpsGroup_CertificateExpired_AddComment = new NodeId(22011u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultHttpsGroup_CertificateExpired_Acknowledge = new NodeId(22031u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultHttpsGroup_CertificateExpired_ShelvingState_TimedShelve = new NodeId(22078u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultHttpsGroup_CertificateExpired_ShelvingState_Unshelve = new NodeId(22080u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultHttpsGroup_CertificateExpired_ShelvingState_OneShotShelve = new NodeId(22081u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultHttpsGroup_TrustListOutOfDate_Disable = new NodeId(22157u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultHttpsGroup_TrustListOutOfDate_Enable = new NodeId(22158u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultHttpsGroup_TrustListOutOfDate_AddComment = new NodeId(22159u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultHttpsGroup_TrustListOutOfDate_Acknowledge = new NodeId(22179u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultHttpsGroup_TrustListOutOfDate_ShelvingState_TimedShelve = new NodeId(22226u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultHttpsGroup_TrustListOutOfDate_ShelvingState_Unshelve = new NodeId(22228u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultHttpsGroup_TrustListOutOfDate_ShelvingState_OneShotShelve = new NodeId(22229u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultUserTokenGroup_TrustList_Open = new NodeId(14026u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultUserTokenGroup_TrustList_Close = new NodeId(14029u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultUserTokenGroup_TrustList_Read = new NodeId(14031u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultUserTokenGroup_TrustList_Write = new NodeId(14034u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultUserTokenGroup_TrustList_GetPosition = new NodeId(14036u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultUserTokenGroup_TrustList_SetPosition = new NodeId(14039u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultUserTokenGroup_TrustList_OpenWithMasks = new NodeId(14042u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultUserTokenGroup_TrustList_CloseAndUpdate = new NodeId(14045u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultUserTokenGroup_TrustList_AddCertificate = new NodeId(14048u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultUserTokenGroup_TrustList_RemoveCertificate = new NodeId(14050u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultUserTokenGroup_CertificateExpired_Disable = new NodeId(22305u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultUserTokenGroup_CertificateExpired_Enable = new NodeId(22306u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultUserTokenGroup_CertificateExpired_AddComment = new NodeId(22307u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultUserTokenGroup_CertificateExpired_Acknowledge = new NodeId(22327u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultUserTokenGroup_CertificateExpired_ShelvingState_TimedShelve = new NodeId(22374u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultUserTokenGroup_CertificateExpired_ShelvingState_Unshelve = new NodeId(22376u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultUserTokenGroup_CertificateExpired_ShelvingState_OneShotShelve = new NodeId(22377u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultUserTokenGroup_TrustListOutOfDate_Disable = new NodeId(22453u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultUserTokenGroup_TrustListOutOfDate_Enable = new NodeId(22454u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultUserTokenGroup_TrustListOutOfDate_AddComment = new NodeId(22455u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultUserTokenGroup_TrustListOutOfDate_Acknowledge = new NodeId(22475u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultUserTokenGroup_TrustListOutOfDate_ShelvingState_TimedShelve = new NodeId(22522u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultUserTokenGroup_TrustListOutOfDate_ShelvingState_Unshelve = new NodeId(22524u);
    public static readonly NodeId ServerConfigurationType_CertificateGroups_DefaultUserTokenGroup_TrustListOutOfDate_ShelvingState_OneShotShelve = new NodeId(22525u);
    /// <summary>
    /// ServerConfigurationType has seven fields, declared in the order 12616, 32296, 12734, 25698,
    /// 12731, 12775, 25699. CreateSigningRequest (12731) is lower than ApplyChanges (12734)
    /// although it is declared after it. CancelChanges and ResetToServerDefaults are consecutive
    /// (25698, 25699).
    /// </summary>
    public static readonly NodeId ServerConfigurationType_UpdateCertificate = new NodeId(12616u);
    public static readonly NodeId ServerConfigurationType_GetCertificates = new NodeId(32296u);
    public static readonly NodeId ServerConfigurationType_ApplyChanges = new NodeId(12734u);
    public static readonly NodeId ServerConfigurationType_CancelChanges = new NodeId(25698u);
    public static readonly NodeId ServerConfigurationType_CreateSigningRequest = new NodeId(12731u);
    public static readonly NodeId ServerConfigurationType_GetRejectedList = new NodeId(12775u);
    public static readonly NodeId ServerConfigurationType_ResetToServerDefaults = new NodeId(25699u);
    /// <summary>
    /// Under ServerConfiguration_CertificateGroups, the DefaultApplicationGroup TrustList starts at
    /// 12647, below the matching ServerConfigurationType block at 13958. The next group's TrustList
    /// is at 14095, 1448 higher, so the stride of 34 does not hold for the first group here. It
    /// resumes between DefaultHttpsGroup and DefaultUserTokenGroup (14095, 14129).
    /// </summary>
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultApplicationGroup_TrustList_Open = new NodeId(12647u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultApplicationGroup_TrustList_Close = new NodeId(12650u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultApplicationGroup_TrustList_Read = new NodeId(12652u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultApplicationGroup_TrustList_Write = new NodeId(12655u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultApplicationGroup_TrustList_GetPosition = new NodeId(12657u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultApplicationGroup_TrustList_SetPosition = new NodeId(12660u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultApplicationGroup_TrustList_OpenWithMasks = new NodeId(12663u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultApplicationGroup_TrustList_CloseAndUpdate = new NodeId(12666u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultApplicationGroup_TrustList_AddCertificate = new NodeId(12668u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultApplicationGroup_TrustList_RemoveCertificate = new NodeId(12670u);
    /// <summary>
    /// The CertificateExpired blocks under this prefix start at 22601, 22897 and 23193, again 296
    /// apart. Each TrustListOutOfDate block is 148 after its CertificateExpired block: 22749,
    /// 23045, 23341.
    /// </summary>
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultApplicationGroup_CertificateExpired_Disable = new NodeId(22601u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultApplicationGroup_CertificateExpired_Enable = new NodeId(22602u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultApplicationGroup_CertificateExpired_AddComment = new NodeId(22603u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultApplicationGroup_CertificateExpired_Acknowledge = new NodeId(22623u);
    /// <summary>
    /// The shelving trio here is 22670, 22672, 22673, the same +2, +1 shape as the blocks under
    /// ServerConfigurationType.
    /// </summary>
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultApplicationGroup_CertificateExpired_ShelvingState_TimedShelve = new NodeId(22670u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultApplicationGroup_CertificateExpired_ShelvingState_Unshelve = new NodeId(22672u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultApplicationGroup_CertificateExpired_ShelvingState_OneShotShelve = new NodeId(22673u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultApplicationGroup_TrustListOutOfDate_Disable = new NodeId(22749u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultApplicationGroup_TrustListOutOfDate_Enable = new NodeId(22750u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultApplicationGroup_TrustListOutOfDate_AddComment = new NodeId(22751u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultApplicationGroup_TrustListOutOfDate_Acknowledge = new NodeId(22771u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultApplicationGroup_TrustListOutOfDate_ShelvingState_TimedShelve = new NodeId(22818u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultApplicationGroup_TrustListOutOfDate_ShelvingState_Unshelve = new NodeId(22820u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultApplicationGroup_TrustListOutOfDate_ShelvingState_OneShotShelve = new NodeId(22821u);
    /// <summary>
    /// DefaultHttpsGroup's TrustList here runs from 14095 to 14119, and OpenWithMasks (14111) is 3
    /// above SetPosition (14108).
    /// </summary>
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultHttpsGroup_TrustList_Open = new NodeId(14095u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultHttpsGroup_TrustList_Close = new NodeId(14098u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultHttpsGroup_TrustList_Read = new NodeId(14100u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultHttpsGroup_TrustList_Write = new NodeId(14103u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultHttpsGroup_TrustList_GetPosition = new NodeId(14105u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultHttpsGroup_TrustList_SetPosition = new NodeId(14108u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultHttpsGroup_TrustList_OpenWithMasks = new NodeId(14111u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultHttpsGroup_TrustList_CloseAndUpdate = new NodeId(14114u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultHttpsGroup_TrustList_AddCertificate = new NodeId(14117u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultHttpsGroup_TrustList_RemoveCertificate = new NodeId(14119u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultHttpsGroup_CertificateExpired_Disable = new NodeId(22897u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultHttpsGroup_CertificateExpired_Enable = new NodeId(22898u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultHttpsGroup_CertificateExpired_AddComment = new NodeId(22899u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultHttpsGroup_CertificateExpired_Acknowledge = new NodeId(22919u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultHttpsGroup_CertificateExpired_ShelvingState_TimedShelve = new NodeId(22966u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultHttpsGroup_CertificateExpired_ShelvingState_Unshelve = new NodeId(22968u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultHttpsGroup_CertificateExpired_ShelvingState_OneShotShelve = new NodeId(22969u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultHttpsGroup_TrustListOutOfDate_Disable = new NodeId(23045u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultHttpsGroup_TrustListOutOfDate_Enable = new NodeId(23046u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultHttpsGroup_TrustListOutOfDate_AddComment = new NodeId(23047u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultHttpsGroup_TrustListOutOfDate_Acknowledge = new NodeId(23067u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultHttpsGroup_TrustListOutOfDate_ShelvingState_TimedShelve = new NodeId(23114u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultHttpsGroup_TrustListOutOfDate_ShelvingState_Unshelve = new NodeId(23116u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultHttpsGroup_TrustListOutOfDate_ShelvingState_OneShotShelve = new NodeId(23117u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultUserTokenGroup_TrustList_Open = new NodeId(14129u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultUserTokenGroup_TrustList_Close = new NodeId(14132u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultUserTokenGroup_TrustList_Read = new NodeId(14134u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultUserTokenGroup_TrustList_Write = new NodeId(14137u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultUserTokenGroup_TrustList_GetPosition = new NodeId(14139u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultUserTokenGroup_TrustList_SetPosition = new NodeId(14142u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultUserTokenGroup_TrustList_OpenWithMasks = new NodeId(14145u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultUserTokenGroup_TrustList_CloseAndUpdate = new NodeId(14148u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultUserTokenGroup_TrustList_AddCertificate = new NodeId(14151u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultUserTokenGroup_TrustList_RemoveCertificate = new NodeId(14153u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultUserTokenGroup_CertificateExpired_Disable = new NodeId(23193u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultUserTokenGroup_CertificateExpired_Enable = new NodeId(23194u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultUserTokenGroup_CertificateExpired_AddComment = new NodeId(23195u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultUserTokenGroup_CertificateExpired_Acknowledge = new NodeId(23215u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultUserTokenGroup_CertificateExpired_ShelvingState_TimedShelve = new NodeId(23262u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultUserTokenGroup_CertificateExpired_ShelvingState_Unshelve = new NodeId(23264u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultUserTokenGroup_CertificateExpired_ShelvingState_OneShotShelve = new NodeId(23265u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultUserTokenGroup_TrustListOutOfDate_Disable = new NodeId(23341u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultUserTokenGroup_TrustListOutOfDate_Enable = new NodeId(23342u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultUserTokenGroup_TrustListOutOfDate_AddComment = new NodeId(23343u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultUserTokenGroup_TrustListOutOfDate_Acknowledge = new NodeId(23363u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultUserTokenGroup_TrustListOutOfDate_ShelvingState_TimedShelve = new NodeId(23410u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultUserTokenGroup_TrustListOutOfDate_ShelvingState_Unshelve = new NodeId(23412u);
    public static readonly NodeId ServerConfiguration_CertificateGroups_DefaultUserTokenGroup_TrustListOutOfDate_ShelvingState_OneShotShelve = new NodeId(23413u);
    /// <summary>
    /// There are six ServerConfiguration_ fields, and their offsets from the
    /// ServerConfigurationType fields of the same trailing name vary. ApplyChanges and
    /// CreateSigningRequest are 6 higher (12740, 12737), and GetRejectedList is 2 higher (12777).
    /// CancelChanges and ResetToServerDefaults are 10 higher (25708, 25709), and UpdateCertificate
    /// is 1121 higher (13737).
    /// </summary>
    public static readonly NodeId ServerConfiguration_UpdateCertificate = new NodeId(13737u);
    public static readonly NodeId ServerConfiguration_ApplyChanges = new NodeId(12740u);
    public static readonly NodeId ServerConfiguration_CancelChanges = new NodeId(25708u);
    public static readonly NodeId ServerConfiguration_CreateSigningRequest = new NodeId(12737u);
    public static readonly NodeId ServerConfiguration_GetRejectedList = new NodeId(12777u);
    public static readonly NodeId ServerConfiguration_ResetToServerDefaults = new NodeId(25709u);
    /// <summary>
    /// CreateCredential sits under the folder-type prefix at 17522. GetEncryptingKey (17534),
    /// UpdateCredential (18006) and DeleteCredential (18008) sit under
    /// KeyCredentialConfigurationType.
    /// </summary>
    public static readonly NodeId KeyCredentialConfigurationFolderType_CreateCredential = new NodeId(17522u);
    public static readonly NodeId KeyCredentialConfigurationType_GetEncryptingKey = new NodeId(17534u);
    public static readonly NodeId KeyCredentialConfigurationType_UpdateCredential = new NodeId(18006u);
    public static readonly NodeId KeyCredentialConfigurationType_DeleteCredential = new NodeId(18008u);
    /// <summary>
    /// PubSubKeyServiceType's six fields form two runs: 15907 to 15917 for the GetSecurityKeys,
    /// GetSecurityGroup and SecurityGroups fields, and 25278, 25281 for the KeyPushTargets pair.
    /// GetSecurityKeys also appears as PublishSubscribe_GetSecurityKeys at 15215, a different
    /// number.
    /// </summary>
    public static readonly NodeId PubSubKeyServiceType_GetSecurityKeys = new NodeId(15907u);
    public static readonly NodeId PubSubKeyServiceType_GetSecurityGroup = new NodeId(15910u);
    public static readonly NodeId PubSubKeyServiceType_SecurityGroups_AddSecurityGroup = new NodeId(15914u);
    public static readonly NodeId PubSubKeyServiceType_SecurityGroups_RemoveSecurityGroup = new NodeId(15917u);
    public static readonly NodeId PubSubKeyServiceType_KeyPushTargets_AddPushTarget = new NodeId(25278u);
    public static readonly NodeId PubSubKeyServiceType_KeyPushTargets_RemovePushTarget = new NodeId(25281u);
    /// <summary>
    /// Four fields sit under SecurityGroupFolderName_Placeholder: the group pair 15454, 15457 and
    /// the folder pair 25293, 25296. The direct SecurityGroupFolderType fields repeat these names
    /// at 15461, 15464, 25312 and 25315, which is 7 higher for the group pair and 19 higher for the
    /// folder pair.
    /// </summary>
    public static readonly NodeId SecurityGroupFolderType_SecurityGroupFolderName_Placeholder_AddSecurityGroup = new NodeId(15454u);
    public static readonly NodeId SecurityGroupFolderType_SecurityGroupFolderName_Placeholder_RemoveSecurityGroup = new NodeId(15457u);
    public static readonly NodeId SecurityGroupFolderType_SecurityGroupFolderName_Placeholder_AddSecurityGroupFolder = new NodeId(25293u);
    public static readonly NodeId SecurityGroupFolderType_SecurityGroupFolderName_Placeholder_RemoveSecurityGroupFolder = new NodeId(25296u);
    public static readonly NodeId SecurityGroupFolderType_AddSecurityGroup = new NodeId(15461u);
    public static readonly NodeId SecurityGroupFolderType_RemoveSecurityGroup = new NodeId(15464u);
    public static readonly NodeId SecurityGroupFolderType_AddSecurityGroupFolder = new NodeId(25312u);
    public static readonly NodeId SecurityGroupFolderType_RemoveSecurityGroupFolder = new NodeId(25315u);
    /// <summary>
    /// InvalidateKeys and ForceKeyRotation are consecutive numbers, 25624 and 25625.
    /// </summary>
    public static readonly NodeId SecurityGroupType_InvalidateKeys = new NodeId(25624u);
    public static readonly NodeId SecurityGroupType_ForceKeyRotation = new NodeId(25625u);
    /// <summary>
    /// PubSubKeyPushTargetType's three fields step by 3 (25641, 25644, 25647). The
    /// PushTargetName_Placeholder copies below keep that step but are 14 higher (25655, 25658,
    /// 25661).
    /// </summary>
    public static readonly NodeId PubSubKeyPushTargetType_ConnectSecurityGroups = new NodeId(25641u);
    public static readonly NodeId PubSubKeyPushTargetType_DisconnectSecurityGroups = new NodeId(25644u);
    public static readonly NodeId PubSubKeyPushTargetType_TriggerKeyUpdate = new NodeId(25647u);
    /// <summary>
    /// The folder-level fields under PushTargetFolderName_Placeholder are 25348, 25351, 25353 and
    /// 25356, with gaps of 3, 2, 3. The direct PubSubKeyPushTargetFolderType fields repeat those
    /// gaps 18 higher, from 25366 to 25374.
    /// </summary>
    public static readonly NodeId PubSubKeyPushTargetFolderType_PushTargetFolderName_Placeholder_AddPushTarget = new NodeId(25348u);
    public static readonly NodeId PubSubKeyPushTargetFolderType_PushTargetFolderName_Placeholder_RemovePushTarget = new NodeId(25351u);
    public static readonly NodeId PubSubKeyPushTargetFolderType_PushTargetFolderName_Placeholder_AddPushTargetFolder = new NodeId(25353u);
    public static readonly NodeId PubSubKeyPushTargetFolderType_PushTargetFolderName_Placeholder_RemovePushTargetFolder = new NodeId(25356u);
    public static readonly NodeId PubSubKeyPushTargetFolderType_PushTargetName_Placeholder_ConnectSecurityGroups = new NodeId(25655u);
    public static readonly NodeId PubSubKeyPushTargetFolderType_PushTargetName_Placeholder_DisconnectSecurityGroups = new NodeId(25658u);
    public static readonly NodeId PubSubKeyPushTargetFolderType_PushTargetName_Placeholder_TriggerKeyUpdate = new NodeId(25661u);
    public static readonly NodeId PubSubKeyPushTargetFolderType_AddPushTarget = new NodeId(25366u);
    public static readonly NodeId PubSubKeyPushTargetFolderType_RemovePushTarget = new NodeId(25369u);
    public static readonly NodeId PubSubKeyPushTargetFolderType_AddPushTargetFolder = new NodeId(25371u);
    public static readonly NodeId PubSubKeyPushTargetFolderType_RemovePushTargetFolder = new NodeId(25374u);
    /// <summary>
    /// PublishSubscribeType's first four fields are declared with falling numbers: 18679, 17296,
    /// 16598, 14432.
    /// </summary>
    public static readonly NodeId PublishSubscribeType_ConnectionName_Placeholder_Diagnostics_Reset = new NodeId(18679u);
    public static readonly NodeId PublishSubscribeType_SetSecurityKeys = new NodeId(17296u);
    public static readonly NodeId PublishSubscribeType_AddConnection = new NodeId(16598u);
    public static readonly NodeId PublishSubscribeType_RemoveConnection = new NodeId(14432u);
    /// <summary>
    /// PubSubConfiguration under PublishSubscribeType has eight fields. The six Open-to-SetPosition
    /// fields run from 25411 to 25424 with gaps of 3, 2, 3, 2, 3, followed by ReserveIds at 25426
    /// and CloseAndUpdate at 25429. The PublishSubscribe_ copy below is exactly 48 higher, field
    /// for field. PubSubConfigurationType's own ReserveIds and CloseAndUpdate are 25505 and 25508.
    /// </summary>
    public static readonly NodeId PublishSubscribeType_PubSubConfiguration_Open = new NodeId(25411u);
    public static readonly NodeId PublishSubscribeType_PubSubConfiguration_Close = new NodeId(25414u);
    public static readonly NodeId PublishSubscribeType_PubSubConfiguration_Read = new NodeId(25416u);
    public static readonly NodeId PublishSubscribeType_PubSubConfiguration_Write = new NodeId(25419u);
    public static readonly NodeId PublishSubscribeType_PubSubConfiguration_GetPosition = new NodeId(25421u);
    public static readonly NodeId PublishSubscribeType_PubSubConfiguration_SetPosition = new NodeId(25424u);
    public static readonly NodeId PublishSubscribeType_PubSubConfiguration_ReserveIds = new NodeId(25426u);
    public static readonly NodeId PublishSubscribeType_PubSubConfiguration_CloseAndUpdate = new NodeId(25429u);
    /// <summary>
    /// PublishSubscribeType_Diagnostics_Reset is 18727, distinct from the
    /// ConnectionName_Placeholder reset at 18679 and from PublishSubscribe_Diagnostics_Reset at
    /// 17421.
    /// </summary>
    public static readonly NodeId PublishSubscribeType_Diagnostics_Reset = new NodeId(18727u);
    /// <summary>
    /// The PublishSubscribe_ key-service names match PubSubKeyServiceType's but use other numbers:
    /// GetSecurityKeys 15215 against 15907, GetSecurityGroup 15440 against 15910, AddSecurityGroup
    /// 15444 against 15914, and AddPushTarget 25441 against 25278.
    /// </summary>
    public static readonly NodeId PublishSubscribe_GetSecurityKeys = new NodeId(15215u);
    public static readonly NodeId PublishSubscribe_GetSecurityGroup = new NodeId(15440u);
    public static readonly NodeId PublishSubscribe_SecurityGroups_AddSecurityGroup = new NodeId(15444u);
    public static readonly NodeId PublishSubscribe_SecurityGroups_RemoveSecurityGroup = new NodeId(15447u);
    public static readonly NodeId PublishSubscribe_KeyPushTargets_AddPushTarget = new NodeId(25441u);
    public static readonly NodeId PublishSubscribe_KeyPushTargets_RemovePushTarget = new NodeId(25444u);
    /// <summary>
    /// SetSecurityKeys, AddConnection and RemoveConnection here are close together at 17364, 17366
    /// and 17369. The PublishSubscribeType fields with the same trailing names are spread from
    /// 14432 to 17296.
    /// </summary>
    public static readonly NodeId PublishSubscribe_SetSecurityKeys = new NodeId(17364u);
    public static readonly NodeId PublishSubscribe_AddConnection = new NodeId(17366u);
    public static readonly NodeId PublishSubscribe_RemoveConnection = new NodeId(17369u);
    public static readonly NodeId PublishSubscribe_PubSubConfiguration_Open = new NodeId(25459u);
    public static readonly NodeId PublishSubscribe_PubSubConfiguration_Close = new NodeId(25462u);
    public static readonly NodeId PublishSubscribe_PubSubConfiguration_Read = new NodeId(25464u);
    public static readonly NodeId PublishSubscribe_PubSubConfiguration_Write = new NodeId(25467u);
    public static readonly NodeId PublishSubscribe_PubSubConfiguration_GetPosition = new NodeId(25469u);
    public static readonly NodeId PublishSubscribe_PubSubConfiguration_SetPosition = new NodeId(25472u);
    public static readonly NodeId PublishSubscribe_PubSubConfiguration_ReserveIds = new NodeId(25474u);
    public static readonly NodeId PublishSubscribe_PubSubConfiguration_CloseAndUpdate = new NodeId(25477u);
    public static readonly NodeId PublishSubscribe_Diagnostics_Reset = new NodeId(17421u);
    public static readonly NodeId PubSubConfigurationType_ReserveIds = new NodeId(25505u);
    public static readonly NodeId PubSubConfigurationType_CloseAndUpdate = new NodeId(25508u);
    /// <summary>
    /// AddExtensionField and RemoveExtensionField appear three times with different numbers: under
    /// PublishedDataSetType (15482, 15485), under ExtensionFieldsType (15491, 15494), and under
    /// DataSetFolderType's PublishedDataSetName_Placeholder path (15474, 15477).
    /// </summary>
    public static readonly NodeId PublishedDataSetType_DataSetWriterName_Placeholder_Diagnostics_Reset = new NodeId(18883u);
    public static readonly NodeId PublishedDataSetType_ExtensionFields_AddExtensionField = new NodeId(15482u);
    public static readonly NodeId PublishedDataSetType_ExtensionFields_RemoveExtensionField = new NodeId(15485u);
    public static readonly NodeId ExtensionFieldsType_AddExtensionField = new NodeId(15491u);
    public static readonly NodeId ExtensionFieldsType_RemoveExtensionField = new NodeId(15494u);
    /// <summary>
    /// AddVariables and RemoveVariables are 14555 and 14558, and
    /// PublishedEventsType_ModifyFieldSelection is 15052.
    /// </summary>
    public static readonly NodeId PublishedDataItemsType_AddVariables = new NodeId(14555u);
    public static readonly NodeId PublishedDataItemsType_RemoveVariables = new NodeId(14558u);
    public static readonly NodeId PublishedEventsType_ModifyFieldSelection = new NodeId(15052u);
    /// <summary>
    /// The seven fields under DataSetFolderName_Placeholder are declared in an order that does not
    /// follow their numbers: 14479, 14482, 16842, 16881, 14485, 16884, 16923.
    /// RemovePublishedDataSet (14485) is third numerically but fifth in declaration order.
    /// </summary>
    public static readonly NodeId DataSetFolderType_DataSetFolderName_Placeholder_AddPublishedDataItems = new NodeId(14479u);
    public static readonly NodeId DataSetFolderType_DataSetFolderName_Placeholder_AddPublishedEvents = new NodeId(14482u);
    public static readonly NodeId DataSetFolderType_DataSetFolderName_Placeholder_AddPublishedDataItemsTemplate = new NodeId(16842u);
    public static readonly NodeId DataSetFolderType_DataSetFolderName_Placeholder_AddPublishedEventsTemplate = new NodeId(16881u);
    public static readonly NodeId DataSetFolderType_DataSetFolderName_Placeholder_RemovePublishedDataSet = new NodeId(14485u);
    public static readonly NodeId DataSetFolderType_DataSetFolderName_Placeholder_AddDataSetFolder = new NodeId(16884u);
    public static readonly NodeId DataSetFolderType_DataSetFolderName_Placeholder_RemoveDataSetFolder = new NodeId(16923u);
    public static readonly NodeId DataSetFolderType_PublishedDataSetName_Placeholder_ExtensionFields_AddExtensionField = new NodeId(15474u);
    public static readonly NodeId DataSetFolderType_PublishedDataSetName_Placeholder_ExtensionFields_RemoveExtensionField = new NodeId(15477u);
    /// <summary>
    /// The direct DataSetFolderType fields repeat the seven names. AddPublishedDataItems,
    /// AddPublishedEvents and RemovePublishedDataSet are 14 above their placeholder twins (14493,
    /// 14496, 14499). The other four are not: AddPublishedDataItemsTemplate is 93 higher,
    /// AddPublishedEventsTemplate 79 higher, AddDataSetFolder 110 higher and RemoveDataSetFolder 74
    /// higher.
    /// </summary>
    public static readonly NodeId DataSetFolderType_AddPublishedDataItems = new NodeId(14493u);
    public static readonly NodeId DataSetFolderType_AddPublishedEvents = new NodeId(14496u);
    public static readonly NodeId DataSetFolderType_AddPublishedDataItemsTemplate = new NodeId(16935u);
    public static readonly NodeId DataSetFolderType_AddPublishedEventsTemplate = new NodeId(16960u);
    public static readonly NodeId DataSetFolderType_RemovePublishedDataSet = new NodeId(14499u);
    public static readonly NodeId DataSetFolderType_AddDataSetFolder = new NodeId(16994u);
    public static readonly NodeId DataSetFolderType_RemoveDataSetFolder = new NodeId(16997u);
    /// <summary>
    /// PubSubConnectionType has three reset fields at 19119, 19188 and 19253. Its AddWriterGroup
    /// (17427) and AddReaderGroup (17465) come next, then RemoveGroup at 14225, which is lower than
    /// either add field.
    /// </summary>
    public static readonly NodeId PubSubConnectionType_WriterGroupName_Placeholder_Diagnostics_Reset = new NodeId(19119u);
    public static readonly NodeId PubSubConnectionType_ReaderGroupName_Placeholder_Diagnostics_Reset = new NodeId(19188u);
    public static readonly NodeId PubSubConnectionType_Diagnostics_Reset = new NodeId(19253u);
    public static readonly NodeId PubSubConnectionType_AddWriterGroup = new NodeId(17427u);
    public static readonly NodeId PubSubConnectionType_AddReaderGroup = new NodeId(17465u);
    public static readonly NodeId PubSubConnectionType_RemoveGroup = new NodeId(14225u);
    /// <summary>
    /// WriterGroupType's four fields are 17765, 17824, 17969 and 17992, and ReaderGroupType's are
    /// 18104, 21027, 21082 and 21085. The two sets share no common offset.
    /// </summary>
    public static readonly NodeId WriterGroupType_DataSetWriterName_Placeholder_Diagnostics_Reset = new NodeId(17765u);
    public static readonly NodeId WriterGroupType_Diagnostics_Reset = new NodeId(17824u);
    public static readonly NodeId WriterGroupType_AddDataSetWriter = new NodeId(17969u);
    public static readonly NodeId WriterGroupType_RemoveDataSetWriter = new NodeId(17992u);
    public static readonly NodeId ReaderGroupType_DataSetReaderName_Placeholder_Diagnostics_Reset = new NodeId(18104u);
    public static readonly NodeId ReaderGroupType_Diagnostics_Reset = new NodeId(21027u);
    public static readonly NodeId ReaderGroupType_AddDataSetReader = new NodeId(21082u);
    public static readonly NodeId ReaderGroupType_RemoveDataSetReader = new NodeId(21085u);
    /// <summary>
    /// The DataSetWriterType and DataSetReaderType resets are 19562 and 19621.
    /// CreateTargetVariables and CreateDataSetMirror follow at 17386 and 17389, lower than both.
    /// </summary>
    public static readonly NodeId DataSetWriterType_Diagnostics_Reset = new NodeId(19562u);
    public static readonly NodeId DataSetReaderType_Diagnostics_Reset = new NodeId(19621u);
    public static readonly NodeId DataSetReaderType_CreateTargetVariables = new NodeId(17386u);
    public static readonly NodeId DataSetReaderType_CreateDataSetMirror = new NodeId(17389u);
    /// <summary>
    /// TargetVariablesType's AddTargetVariables and RemoveTargetVariables are 15115 and 15118.
    /// </summary>
    public static readonly NodeId TargetVariablesType_AddTargetVariables = new NodeId(15115u);
    public static readonly NodeId TargetVariablesType_RemoveTargetVariables = new NodeId(15118u);
    /// <summary>
    /// The SubscribedDataSetFolderName_Placeholder fields are 23797, 23800, 23802 and 23805. The
    /// direct SubscribedDataSetFolderType fields repeat the same four names with the same 3, 2, 3
    /// gaps, exactly 14 higher, from 23811 to 23819.
    /// </summary>
    public static readonly NodeId SubscribedDataSetFolderType_SubscribedDataSetFolderName_Placeholder_AddSubscribedDataSet = new NodeId(23797u);
    public static readonly NodeId SubscribedDataSetFolderType_SubscribedDataSetFolderName_Placeholder_RemoveSubscribedDataSet = new NodeId(23800u);
    public static readonly NodeId SubscribedDataSetFolderType_SubscribedDataSetFolderName_Placeholder_AddDataSetFolder = new NodeId(23802u);
    public static readonly NodeId SubscribedDataSetFolderType_SubscribedDataSetFolderName_Placeholder_RemoveDataSetFolder = new NodeId(23805u);
    public static readonly NodeId SubscribedDataSetFolderType_AddSubscribedDataSet = new NodeId(23811u);
    public static readonly NodeId SubscribedDataSetFolderType_RemoveSubscribedDataSet = new NodeId(23814u);
    public static readonly NodeId SubscribedDataSetFolderType_AddDataSetFolder = new NodeId(23816u);
    public static readonly NodeId SubscribedDataSetFolderType_RemoveDataSetFolder = new NodeId(23819u);
    /// <summary>
    /// PubSubStatusType declares Enable (14645) before Disable (14646), the opposite declaration
    /// order to ConditionType. In both pairs, Enable has the lower number.
    /// </summary>
    public static readonly NodeId PubSubStatusType_Enable = new NodeId(14645u);
    public static readonly NodeId PubSubStatusType_Disable = new NodeId(14646u);
    public static readonly NodeId PubSubDiagnosticsType_Reset = new NodeId(19689u);
    /// <summary>
    /// FindAlias appears five times. It is 23459 under the SubAliasNameCategories placeholder and
    /// 23462 on AliasNameCategoryType. It is then 23476, 23485 and 23494 under Aliases,
    /// TagVariables and Topics, stepping by 9.
    /// </summary>
    public static readonly NodeId AliasNameCategoryType_SubAliasNameCategories_Placeholder_FindAlias = new NodeId(23459u);
    public static readonly NodeId AliasNameCategoryType_FindAlias = new NodeId(23462u);
    public static readonly NodeId Aliases_FindAlias = new NodeId(23476u);
    public static readonly NodeId TagVariables_FindAlias = new NodeId(23485u);
    public static readonly NodeId Topics_FindAlias = new NodeId(23494u);
    /// <summary>
    /// UserManagementType's four fields step by 2 from 24269 to 24275. The UserManagement_ fields
    /// repeat the names in the same order, 35 higher, from 24304 to 24310.
    /// </summary>
    public static readonly NodeId UserManagementType_AddUser = new NodeId(24269u);
    public static readonly NodeId UserManagementType_ModifyUser = new NodeId(24271u);
    public static readonly NodeId UserManagementType_RemoveUser = new NodeId(24273u);
    public static readonly NodeId UserManagementType_ChangePassword = new NodeId(24275u);
    public static readonly NodeId UserManagement_AddUser = new NodeId(24304u);
    public static readonly NodeId UserManagement_ModifyUser = new NodeId(24306u);
    public static readonly NodeId UserManagement_RemoveUser = new NodeId(24308u);
    public static readonly NodeId UserManagement_ChangePassword = new NodeId(24310u);
    /// <summary>
    /// ProvisionableDeviceType_RequestTickets is 26873 and SetRegistrarEndpoints is 26875.
    /// </summary>
    public static readonly NodeId ProvisionableDeviceType_RequestTickets = new NodeId(26873u);
    public static readonly NodeId ProvisionableDeviceType_SetRegistrarEndpoints = new NodeId(26875u);
    /// <summary>
    /// The ProvisionableDeviceType groups repeat the 24-field certificate-group pattern under an
    /// ApplicationName_Placeholder path. In this TrustList, OpenWithMasks (26907) is 5 above
    /// SetPosition (26902), not 3 as under CertificateGroupType (13618 to 13621). Even the spacing
    /// inside a block varies between prefixes.
    /// </summary>
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultApplicationGroup_TrustList_Open = new NodeId(26889u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultApplicationGroup_TrustList_Close = new NodeId(26892u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultApplicationGroup_TrustList_Read = new NodeId(26894u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultApplicationGroup_TrustList_Write = new NodeId(26897u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultApplicationGroup_TrustList_GetPosition = new NodeId(26899u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultApplicationGroup_TrustList_SetPosition = new NodeId(26902u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultApplicationGroup_TrustList_OpenWithMasks = new NodeId(26907u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultApplicationGroup_TrustList_CloseAndUpdate = new NodeId(26910u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultApplicationGroup_TrustList_AddCertificate = new NodeId(26913u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultApplicationGroup_TrustList_RemoveCertificate = new NodeId(26915u);
    /// <summary>
    /// This CertificateExpired block has Disable 26954, Enable 26955, AddComment 26956 and
    /// Acknowledge 26976, 20 above AddComment. Its shelving trio, 27023, 27027 and 27030, is spaced
    /// 4 and 3 rather than 2 and 1.
    /// </summary>
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultApplicationGroup_CertificateExpired_Disable = new NodeId(26954u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultApplicationGroup_CertificateExpired_Enable = new NodeId(26955u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultApplicationGroup_CertificateExpired_AddComment = new NodeId(26956u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultApplicationGroup_CertificateExpired_Acknowledge = new NodeId(26976u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultApplicationGroup_CertificateExpired_ShelvingState_TimedShelve = new NodeId(27023u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultApplicationGroup_CertificateExpired_ShelvingState_Unshelve = new NodeId(27027u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultApplicationGroup_CertificateExpired_ShelvingState_OneShotShelve = new NodeId(27030u);
    /// <summary>
    /// TrustListOutOfDate keeps that wider shelving spacing: 27189, 27193, 27196.
    /// </summary>
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultApplicationGroup_TrustListOutOfDate_Disable = new NodeId(27120u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultApplicationGroup_TrustListOutOfDate_Enable = new NodeId(27121u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultApplicationGroup_TrustListOutOfDate_AddComment = new NodeId(27122u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultApplicationGroup_TrustListOutOfDate_Acknowledge = new NodeId(27142u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultApplicationGroup_TrustListOutOfDate_ShelvingState_TimedShelve = new NodeId(27189u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultApplicationGroup_TrustListOutOfDate_ShelvingState_Unshelve = new NodeId(27193u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultApplicationGroup_TrustListOutOfDate_ShelvingState_OneShotShelve = new NodeId(27196u);
    /// <summary>
    /// Within ProvisionableDeviceType, every DefaultHttpsGroup field is 372 above its
    /// DefaultApplicationGroup counterpart, for example 27261 against 26889 and 27492 against
    /// 27120. DefaultUserTokenGroup is a further 372 higher. That stride belongs to this prefix;
    /// the other certificate-group layouts step their TrustList blocks by 34.
    /// </summary>
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultHttpsGroup_TrustList_Open = new NodeId(27261u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultHttpsGroup_TrustList_Close = new NodeId(27264u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultHttpsGroup_TrustList_Read = new NodeId(27266u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultHttpsGroup_TrustList_Write = new NodeId(27269u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultHttpsGroup_TrustList_GetPosition = new NodeId(27271u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultHttpsGroup_TrustList_SetPosition = new NodeId(27274u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultHttpsGroup_TrustList_OpenWithMasks = new NodeId(27279u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultHttpsGroup_TrustList_CloseAndUpdate = new NodeId(27282u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultHttpsGroup_TrustList_AddCertificate = new NodeId(27285u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultHttpsGroup_TrustList_RemoveCertificate = new NodeId(27287u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultHttpsGroup_CertificateExpired_Disable = new NodeId(27326u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultHttpsGroup_CertificateExpired_Enable = new NodeId(27327u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultHttpsGroup_CertificateExpired_AddComment = new NodeId(27328u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultHttpsGroup_CertificateExpired_Acknowledge = new NodeId(27348u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultHttpsGroup_CertificateExpired_ShelvingState_TimedShelve = new NodeId(27395u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultHttpsGroup_CertificateExpired_ShelvingState_Unshelve = new NodeId(27399u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultHttpsGroup_CertificateExpired_ShelvingState_OneShotShelve = new NodeId(27402u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultHttpsGroup_TrustListOutOfDate_Disable = new NodeId(27492u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultHttpsGroup_TrustListOutOfDate_Enable = new NodeId(27493u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultHttpsGroup_TrustListOutOfDate_AddComment = new NodeId(27494u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultHttpsGroup_TrustListOutOfDate_Acknowledge = new NodeId(27514u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultHttpsGroup_TrustListOutOfDate_ShelvingState_TimedShelve = new NodeId(27561u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultHttpsGroup_TrustListOutOfDate_ShelvingState_Unshelve = new NodeId(27565u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultHttpsGroup_TrustListOutOfDate_ShelvingState_OneShotShelve = new NodeId(27568u);
    /// <summary>
    /// DefaultUserTokenGroup's TrustList starts at 27633, 372 above the DefaultHttpsGroup TrustList
    /// at 27261.
    /// </summary>
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultUserTokenGroup_TrustList_Open = new NodeId(27633u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultUserTokenGroup_TrustList_Close = new NodeId(27636u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultUserTokenGroup_TrustList_Read = new NodeId(27638u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultUserTokenGroup_TrustList_Write = new NodeId(27641u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultUserTokenGroup_TrustList_GetPosition = new NodeId(27643u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultUserTokenGroup_TrustList_SetPosition = new NodeId(27646u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultUserTokenGroup_TrustList_OpenWithMasks = new NodeId(27651u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultUserTokenGroup_TrustList_CloseAndUpdate = new NodeId(27654u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultUserTokenGroup_TrustList_AddCertificate = new NodeId(27657u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultUserTokenGroup_TrustList_RemoveCertificate = new NodeId(27659u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultUserTokenGroup_CertificateExpired_Disable = new NodeId(27698u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultUserTokenGroup_CertificateExpired_Enable = new NodeId(27699u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultUserTokenGroup_CertificateExpired_AddComment = new NodeId(27700u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultUserTokenGroup_CertificateExpired_Acknowledge = new NodeId(27720u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultUserTokenGroup_CertificateExpired_ShelvingState_TimedShelve = new NodeId(27767u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultUserTokenGroup_CertificateExpired_ShelvingState_Unshelve = new NodeId(27771u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultUserTokenGroup_CertificateExpired_ShelvingState_OneShotShelve = new NodeId(27774u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultUserTokenGroup_TrustListOutOfDate_Disable = new NodeId(27864u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultUserTokenGroup_TrustListOutOfDate_Enable = new NodeId(27865u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultUserTokenGroup_TrustListOutOfDate_AddComment = new NodeId(27866u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultUserTokenGroup_TrustListOutOfDate_Acknowledge = new NodeId(27886u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultUserTokenGroup_TrustListOutOfDate_ShelvingState_TimedShelve = new NodeId(27933u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultUserTokenGroup_TrustListOutOfDate_ShelvingState_Unshelve = new NodeId(27937u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CertificateGroups_DefaultUserTokenGroup_TrustListOutOfDate_ShelvingState_OneShotShelve = new NodeId(27940u);
    /// <summary>
    /// The four ApplicationName_Placeholder fields are 28005, 28008, 28010 and 28013, with gaps of
    /// 3, 2, 3. Here CreateSigningRequest is higher than ApplyChanges, unlike under
    /// ServerConfigurationType.
    /// </summary>
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_UpdateCertificate = new NodeId(28005u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_ApplyChanges = new NodeId(28008u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_CreateSigningRequest = new NodeId(28010u);
    public static readonly NodeId ProvisionableDeviceType_ApplicationName_Placeholder_GetRejectedList = new NodeId(28013u);
    /// <summary>
    /// ProvisionableDevice_RequestTickets is 29880, 3007 above the ProvisionableDeviceType field
    /// with the same trailing name.
    /// </summary>
    public static readonly NodeId ProvisionableDevice_RequestTickets = new NodeId(29880u);
    /// <summary>
    /// PriorityMappingTableType's AddPriorityMappingEntry and DeletePriorityMappingEntry are 25229
    /// and 25231.
    /// </summary>
    public static readonly NodeId PriorityMappingTableType_AddPriorityMappingEntry = new NodeId(25229u);
    public static readonly NodeId PriorityMappingTableType_DeletePriorityMappingEntry = new NodeId(25231u);
    public static readonly NodeId FileDirectoryType_Delete = new NodeId(13393u);
}
