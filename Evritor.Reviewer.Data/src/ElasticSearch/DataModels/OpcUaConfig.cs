using Evritor.Reviewer.Common.EsMigration;
using Nest;
using DomainOpcUaConfig = Evritor.Reviewer.OpcUa.Models.OpcUaConfig;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    /// <summary>
    /// The OPC UA server settings as stored in the metadata index; a new one holds the defaults of
    /// an unsaved configuration.
    /// </summary>
    public class OpcUaConfig : BaseRecord
    {
        /// <summary>
        /// Stored as a boolean field, so a document only matches a term query on true or false.
        /// </summary>
        [Boolean]
        public bool Enable { get; set; }

        [Number(NumberType.Integer)]
        public int Port { get; set; }

        /// <summary>
        /// Each policy is its own flag, so any mix of them, including none, can be stored.
        /// </summary>
        public bool SecurityPolicy_None { get; set; }
        public bool SecurityPolicy_Basic256Sha256 { get; set; }
        public bool SecurityPolicy_Aes128_Sha256_RsaOaep { get; set; }
        public bool SecurityPolicy_Aes256_Sha256_RsaPss { get; set; }
        public DomainOpcUaConfig.MessageSecurityModeType MessageSecurityMode { get; set; }
        public bool BuildCttTree { get; set; }

        /// <summary>
        /// Keyword mapping keeps the thumbprint whole, so it matches only exactly.
        /// </summary>
        [Keyword]
        public string Thumbprint { get; set; }

        /// <summary>
        /// Every stored field is copied. A field added to this class but left out here reads back
        /// as the domain default.
        /// </summary>
        public DomainOpcUaConfig ToDomain()
        {
            return new DomainOpcUaConfig
            {
                Enable = Enable,
                Port = Port,
                SecurityPolicy_None = SecurityPolicy_None,
                SecurityPolicy_Basic256Sha256 = SecurityPolicy_Basic256Sha256,
                SecurityPolicy_Aes128_Sha256_RsaOaep = SecurityPolicy_Aes128_Sha256_RsaOaep,
                SecurityPolicy_Aes256_Sha256_RsaPss = SecurityPolicy_Aes256_Sha256_RsaPss,
                MessageSecurityMode = MessageSecurityMode,
                BuildCttTree = BuildCttTree,
                Thumbprint = Thumbprint
            };
        }
    }
}
