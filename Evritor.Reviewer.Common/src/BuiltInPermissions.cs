namespace Evritor.Reviewer.Common
{
    /// <summary>
    /// The built-in permissions, one public field each. A field's value is the role name that
    /// Authorize attributes and IsInRoleAsync use, and it is the field name in lowercase, so
    /// DefaultSecurityPolicy can list them by reflection and the Admin group gets every one.
    /// </summary>
    public static class BuiltInPermissions
    {
        /// <summary>
        /// A value is matched as a role name. Changing one withdraws that right from every holder
        /// of the old name.
        /// </summary>
        public const string CanAccessDatabaseViewDetails = "canaccessdatabaseviewdetails";
        public const string CanAccessHistoryDownloadUhhFiles = "canaccesshistorydownloaduhhfiles";
        public const string CanAcknowledge = "canacknowledge";
        public const string CanAnnotate = "canannotate";
        public const string CanAnnotateFail = "canannotatefail";
        public const string CanApprove = "canapprove";
        public const string CanAuthorise = "canauthorise";
        public const string CanCreateEditScheduledReport = "cancreateeditscheduledreport";
        public const string CanEditAccessManagement = "caneditaccessmanagement";
        public const string CanEditGroupSettings = "caneditgroupsettings";
        public const string CanEnableDisableCustomGroups = "canenabledisablecustomgroups";
        public const string CanEnableDisablePrintDetail = "canenabledisableprintdetail";
        public const string CanExportToCsv = "canexporttocsv";
        public const string CanManageActiveDirectory = "canmanageactivedirectory";
        public const string CanManageCustomGroups = "canmanagecustomgroups";
        /// <summary>
        /// MigrationController spells this value out literally in its Authorize attributes and its
        /// signature role checks, so those must change with it.
        /// </summary>
        public const string CanManageDatabase = "canmanagedatabase";
        public const string CanManageDataSources = "canmanagedatasources";
        public const string CanManageOpcUa = "canmanageopcua";
        public const string CanManagePointProperties = "canmanagepointproperties";
        public const string CanManageRoles = "canmanageroles";
        public const string CanManageServerConfiguration = "canmanageserverconfiguration";
        public const string CanManageSettings = "canmanagesettings";
        public const string CanManageSyslog = "canmanagesyslog";
        public const string CanManageUserAccounts = "canmanageuseraccounts";
        public const string CanManageUserSessions = "canmanageusersessions";
        public const string CanManageUserViews = "canmanageuserviews";
        public const string CanManualImport = "canmanualimport";
        public const string CanPrint = "canprint";
        public const string CanPrintChannelDetails = "canprintchanneldetails";
        public const string CanRelease = "canrelease";
        public const string CanReview = "canreview";
        public const string CanRunCustomReport = "canruncustomreport";
        public const string CanSign = "cansign";
        public const string CanViewAndPrintEventLog = "canviewandprinteventlog";
    }
}
