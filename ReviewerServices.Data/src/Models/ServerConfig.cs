/*
 * Holds HTTP and HTTPS listening settings and turns them into the list of URLs to serve on.
 * IsRunningConfig is left out of Newtonsoft JSON output.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ReviewerServices.Data.Models
{
    public class ServerConfig
    {
        public bool EnableHttp { get; set; }
        public string HttpHost { get; set; }
        public int? HttpPort { get; set; }

        public bool EnableHttps { get; set; }
        public string HttpsHost { get; set; }
        public int? HttpsPort { get; set; }
        public string CertificateThumbprint { get; set; }
        [JsonIgnore]
        public bool IsRunningConfig { get; set; }
        public string[] Urls
        {
            get
            {
                var list = new List<String>();

                if(EnableHttp && !string.IsNullOrEmpty(HttpHost))
                {
                    if (HttpPort != null)
                    {
                        list.Add($"http://{HttpHost}:{HttpPort}");
                    }
                }

                if(EnableHttps && !string.IsNullOrEmpty(HttpsHost))
                {
                    if (HttpsPort != null && !string.IsNullOrEmpty(CertificateThumbprint))
                    {
                        list.Add($"https://{HttpsHost}:{HttpsPort}");
                    }
                }

                return list.ToArray();
            }
        }
    }
}
