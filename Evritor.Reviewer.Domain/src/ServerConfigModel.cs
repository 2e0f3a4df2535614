/*
 * Server settings: HTTP and HTTPS on/off flags with their binding lists, warning mail and HTTP
 * logging options, and user folders listing named reports. Urls builds the listening addresses
 * from whichever protocols are on, each binding formatting its own URL from protocol, IP and port.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Evritor.Reviewer.Domain
{
    public class ServerConfigModel
    {
        public bool ConfigIsNotValid { get; set; }
        public bool IsRunningConfig { get; set; }
        public bool UseHttp { get; set; }
        public List<ServerBindingModel> HttpBindings { get; set; } = null!;
        public bool UseHttps { get; set; }
        public bool SmtpSettingIsOk { get; set; }
        public bool SendWarning { get; set; }
        public string SendWarningEmail { get; set; } = null!;
        public bool LogHttp { get; set; }
        public int LogHttpRetention { get; set; }

        public List<ServerBindingModel> HttpsBindings { get; set; } = null!;

        /// <summary>
        /// Skipped by Newtonsoft JSON on both write and read, so it lives only in memory.
        /// </summary>
        [JsonIgnore]
        public bool? ActiveUserManagement { get; set; }

        public string[] Urls
        {
            get 
            {
                // HTTP URLs come first, then HTTPS, each in list order; a protocol that is off or
                // has a null list adds nothing, so with both off the result is an empty array, not
                // null.
                List<string> ret = new List<string>();

                if (this.UseHttp && this.HttpBindings != null)
                {
                    foreach (var item in this.HttpBindings)
                    {
                        ret.Add(item.Url);
                    }
                }
                
                if (this.UseHttps && this.HttpsBindings != null)
                {
                    foreach (var item in this.HttpsBindings)
                    {
                        ret.Add(item.Url);
                    }
                }

                return ret.ToArray();

            }
        }

        public List<UsersFolder> UsersFolders { get; set; } = null!;
    }

    public class UsersFolder
    {
        public string Folder { get; set; } = null!;
        public bool status { get; set; }
        public List<UserFolderItem> UserFolderItems { get; set; } = null!;
    }

    public class ServerBindingModel
    {
        public UrlProtocol Protocol { get; set; }
        public string IpBinding { get; set; } = null!;
        public ushort Port { get; set; }
        public bool ForceHstsHeader { get; set; }
        public string CertificateThumbprint { get; set; } = null!;
        public string CertificateName { get; set; } = null!;
        public bool IsReviewerServiceDefault { get; set; }
        public bool SendWarning { get; set; }
        public string SendWarningEmail { get; set; } = null!;

        public string Url
        {
            get
            {
                return Protocol.ToString() + "://" + this.IpBinding + ":" + this.Port.ToString();
            }
        }
    }

    public class UserFolderItem
    {
        public string Name { get; set; } = null!;
        public ReportType ReportType { get; set; }
    }
}
