/*
 * Defines the Active Directory settings stored as an Elasticsearch record of type "config", and a
 * signed model that carries those settings as a payload. The directory password is held only in
 * encrypted form: Password encrypts on set and decrypts on get through Utils with the Key
 * constant. EncryptedPassword holds the stored value. LdapDomain derives an LDAP domain-component
 * suffix from the dotted Domain.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Common.Signature;
using AspNetCore.Identity.ElasticSearch;
using Nest;

namespace Evritor.Reviewer.Api.Controllers.Addons
{
    [ElasticsearchType(Name = "config", IdProperty = "Id")]
    public class SecurityAddonConfig : ElasticBaseRecord
    {
        [Required] public ActiveDirectoryConfig ActiveDirectoryConfig { get; set; }
    }
    public class SecurityAddonConfigSigned : Models.Validation.SignatureValidation
    {
        [Required]
        [PayloadObject]
        public SecurityAddonConfig SecurityAddonConfig { get; set; }
    }
    
    
    public class ActiveDirectoryConfig
    {
        private const string Key = "<ENCRYPTION_KEY>";
        private string _encryptedPassword;

        public bool Enable { get; set; }
        public bool OnlyADLoginEnabled { get; set; }
        [Keyword] [Required] public string Address { get; set; }
        [Keyword] public string Domain { get; set; }
        [Keyword] public string NetbiosName { get; set; }

        /// <summary>
        /// Each dot-separated part of Domain becomes a DC= component, joined with commas; for
        /// example "sales.local" gives "DC=sales,DC=local", and a null or empty Domain gives an
        /// empty string.
        /// </summary>
        public string LdapDomain
        {
            get
            {

                var domainLDAP = String.Empty;

                if (!string.IsNullOrEmpty(Domain))
                {
                    foreach (var element in Domain.Split('.'))
                    {
                        if (!string.IsNullOrEmpty(domainLDAP))
                            domainLDAP += ",";

                        domainLDAP += $"DC={element}";
                    }
                }
                return domainLDAP;
            }
        }
        public int ServerMajorVersion { get; set; }
        public string ServerMajorVersionText { get; set; }
        public bool SecureConnection { get; set; }
        public bool UseTLS { get; set; }
        public string SecureConnectionDescription { get; set; }

        public bool IgnoreUnvalidCertificate { get; set; }

        public string OrganisationUnit { get; set; }
        public string LdapFilter { get; set; }

        [Keyword]
        [Required]
        public string Login { get; set; }
        /// <summary>
        /// Excluded from Newtonsoft JSON output, so only EncryptedPassword appears there; every
        /// read decrypts the current EncryptedPassword.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string Password
        {
            get
            {
                return Utils.Decrypt(EncryptedPassword, Key);
            }
            set
            {
                if (value != EncryptedPassword)
                    EncryptedPassword = Utils.Encrypt(value, Key);
            }
        }
        public string UpdatedPassword { get; set; }



        [Keyword]
        public string EncryptedPassword
        {
            get => _encryptedPassword;
            // Null or empty assignments are ignored, so once a value is stored it cannot be
            // cleared through this setter.
            set
            {
                if(!string.IsNullOrEmpty(value))
                    _encryptedPassword = value;
            }
        }

        public bool ConfigIsValid { get; set; }
        public string LastConfigError { get; set; }
        /// <summary>
        /// Validation accepts values from 5 to 100 inclusive.
        /// </summary>
        [Range(5, 100)]
        public int PageSize { get; set; }
        /// <summary>
        /// Validation accepts values from 5 to 120 inclusive.
        /// </summary>
        [Range(5,120)]
        public int TimeOut { get; set; }
    }
}
