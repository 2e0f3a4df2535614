/*
 * Supplies the default permission lists for the built-in role groups. The permission and user-type
 * lists are read by reflection from the public field names of BuiltInPermissions and
 * BuiltInUserTypes. DefaultBuiltInPolicy returns a fixed list of lowercase permission names for a
 * known group, or, for "Admin", every reflected permission name lowercased. Each call builds a new
 * list, so a caller can change its copy without affecting later calls.
 */
using System.Collections.Generic;
using System.Linq;

namespace Evritor.Reviewer.Common
{
    public static class DefaultSecurityPolicy
    {

        /// <summary>
        /// Returns the names of the public fields of BuiltInPermissions, not their values. The
        /// reflection runs again on every read.
        /// </summary>
        public static List<string> DefaultBuiltInPermissions
        {
            get
            {
                return
                    typeof(BuiltInPermissions)
                        .GetFields()
                        .Select(x => x.Name)
                        .ToList();
            }
        }
        /// <summary>
        /// Works the same way for the field names of BuiltInUserTypes.
        /// </summary>
        public static List<string> DefaultBuiltInUserTypes
        {
            get
            {
                return
                    typeof(BuiltInUserTypes)
                        .GetFields()
                        .Select(x => x.Name)
                        .ToList();
            }
        }

        /// <summary>
        /// roleGroup is matched exactly and case-sensitively against five group names. Any other
        /// value, including null, falls through to the end and gets an empty list, meaning no
        /// permissions rather than an error.
        /// </summary>
        public static List<string> DefaultBuiltInPolicy(string roleGroup)
        {
            switch (roleGroup)
            {
                // The literal names are written in lowercase, the same case the Admin branch
                // produces by lowercasing field names.
                case "User":
                    return
                    [
                        "canacknowledge",
                        "canannotate",
                        "canapprove",
                        "canreview",
                        "canannotatefail",
                        "canrelease",
                        "canaccessdatabaseviewdetails",
                        "canprint",
                        "canmanagesettings",
                        "cansign"
                    ];
                case "Quality":
                    return
                    [
                        "canaccesshistorydownloaduhhfiles",
                        "canacknowledge",
                        "canannotate",
                        "canapprove",
                        "canreview",
                        "canannotatefail",
                        "canrelease",
                        "canmanagecustomgroups",
                        "canmanagepointproperties",
                        "canaccessdatabaseviewdetails",
                        "canexporttocsv",
                        "canprint",
                        "canmanagesettings",
                        "caneditgroupsettings",
                        "cansign",
                        "canauthorise",
                        "canenabledisableprintdetail",
                        "canmanualimport",
                        "cancreateeditscheduledreport",
                        "canruncustomreport",
                    ];
                case "Engineer":
                    return
                    [
                        "canaccesshistorydownloaduhhfiles",
                        "canacknowledge",
                        "canmanagedatasources",
                        "canannotate",
                        "canapprove",
                        "canreview",
                        "canannotatefail",
                        "canrelease",
                        "canmanagecustomgroups",
                        "canmanagepointproperties",
                        "canaccessdatabaseviewdetails",
                        "canmanagedatabase",
                        "canprint",
                        "canmanagesettings",
                        "caneditgroupsettings",
                        "cansign",
                        "canauthorise",
                        "canmanageuserviews",
                        "canmanualimport",
                        "canviewandprinteventlog",
                        "canprintchanneldetails",
                        "canexporttocsv",
                    ];
                // Admin gets every field name of BuiltInPermissions, so a permission added there
                // reaches Admin automatically, while the fixed lists for the other groups must be
                // edited by hand. ToLowerInvariant keeps the result independent of the machine's
                // culture.
                case "Admin":
                    List<string> adminList = [];
                    foreach (string s in DefaultBuiltInPermissions) { adminList.Add(s.ToLowerInvariant()); }
                    return adminList;
                // This group holds the user account, session, role and server configuration
                // permissions that the User, Quality and Engineer lists do not contain.
                case "21CFR":
                    return
                    [
                        "canannotate",
                        "canapprove",
                        "canreview",
                        "canannotatefail",
                        "canrelease",
                        "canacknowledge",
                        "canmanagesettings",
                        "caneditgroupsettings",

                        "canmanageuseraccounts",
                        "canmanageusersessions",
                        "canmanageuserviews",
                        "canmanageroles",
                        "caneditaccessmanagement",

                        "canmanagedatabase",
                        "canmanagedatasources",
                        "canmanageactivedirectory",
                        "canmanagecustomgroups",
                        "canmanageserverconfiguration",
                        "canmanagepointproperties",
                        "canexporttocsv",
                        "canenabledisablecustomgroups",
                        "canenabledisableprintdetail",
                        "canmanualimport",
                        "cancreateeditscheduledreport",
                        "canruncustomreport",
                        "canmanagesyslog",
                        "canmanageopcua",
                        "canprint"

                    ];
            }
            return new List<string>();
        }

    }
}
