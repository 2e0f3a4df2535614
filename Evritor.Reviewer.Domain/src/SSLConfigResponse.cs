/*
 * Two certificate views: SSLConfigModel describes one certificate with an optional Root of the
 * same type, and SSLConfigByRootModel groups certificates under a root. Its constructor copies the
 * root's scalar fields and always starts an empty Certificates list.
 */
using System;
using System.Collections.Generic;

namespace Evritor.Reviewer.Domain
{
    public class SSLConfigModel
    {
        public string FriendlyName { get; set; } = null!;
        public string StoreName { get; set; } = null!;
        public string Thumbprint { get; set; } = null!;
        public DateTime ExpirationDate { get; set; }
        public SSLConfigModel Root { get; set; } = null!;
        public bool IsLocal { get; set; }
        public bool IsValid { get; set; }
        public bool IsInUse { get; set; }
    }

    public class SSLConfigByRootModel
    {
        public SSLConfigByRootModel(SSLConfigModel root)
        {
            // Without a root, only the list and two flags are set; names and thumbprint stay null,
            // ExpirationDate stays default and IsInUse stays false.
            if(root != null)
            {
                this.FriendlyName = root.FriendlyName;
                this.StoreName = root.StoreName;
                this.Thumbprint = root.Thumbprint;
                this.ExpirationDate = root.ExpirationDate;
                // The root's own Root is not carried over, and no certificates are copied in.
                this.Certificates = new List<SSLConfigModel>();
                this.IsLocal = root.IsLocal;
                this.IsValid = root.IsValid;
                this.IsInUse = root.IsInUse;
            }
            else
            {
                this.Certificates = new List<SSLConfigModel>();
                this.IsLocal = false;
                this.IsValid = false;
            }
        }

        public string FriendlyName { get; set; } = null!;
        public string StoreName { get; set; } = null!;
        public string Thumbprint { get; set; } = null!;
        public DateTime ExpirationDate { get; set; }
        public List<SSLConfigModel> Certificates { get; set; } = null!;
        public bool IsLocal { get; set; }
        public bool IsValid { get; set; }
        public bool IsInUse { get; set; }
    }
}
