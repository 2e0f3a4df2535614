/*
 * API model of the OPC UA server settings: the enable switch and port, four security-policy
 * switches, the message security mode and a set of certificate-acceptance and check-disabling
 * flags. ToOpcUaModel converts it into the OpcUa library's config type. It copies only the enable
 * switch, port, policies, mode and BuildCttTree. The Accept* and Disable*Check flags have no
 * counterpart in the object it builds.
 */
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;
using Evritor.Reviewer.OpcUa.Models;

namespace Evritor.Reviewer.Api.Models
{
    public class OpcUaConfig: ValidatedModel
    {
        [Required]
        public bool Enable { get; set; }
        [Required]
        public int Port { get; set; }
        [Required]
        public bool SecurityPolicy_None { get; set; }
        [Required]
        public bool SecurityPolicy_Basic256Sha256 { get; set; }
        [Required]
        public bool SecurityPolicy_Aes128_Sha256_RsaOaep { get; set; }
        [Required]
        public bool SecurityPolicy_Aes256_Sha256_RsaPss { get; set; }
        /// <summary>
        /// This reuses the enum declared on the OpcUa library's config type, so the value passes
        /// across in ToOpcUaModel without any mapping.
        /// </summary>
        [Required]
        public OpcUa.Models.OpcUaConfig.MessageSecurityModeType MessageSecurityMode { get; set; }
        [Required]
        public bool AcceptAllCertificates { get; set; }
        [Required]
        public bool AcceptExpiredCertificates { get; set; }
        [Required]
        public bool AcceptMissingIssuerCrls { get; set; }
        [Required]
        public bool AcceptMissingCrls { get; set; }
        [Required]
        public bool DisableApplicationUriCheck { get; set; }
        [Required]
        public bool DisableCertificateSignatureAlgorithmCheck { get; set; }
        [Required]
        public bool DisableCertificateUsageCheck { get; set; }
        [Required]
        public bool DisableNonceLengthCheck { get; set; }
        [Required]
        public bool DisableUseTokenPolicyIdCheck { get; set; }

        /// <summary>
        /// This is the only setting here without [Required].
        /// </summary>
        public bool BuildCttTree { get; set; }

        /// <summary>
        /// Builds a new library config by direct assignment of eight members. The library object's
        /// other members keep whatever defaults that type gives them.
        /// </summary>
        public Evritor.Reviewer.OpcUa.Models.OpcUaConfig ToOpcUaModel()
        {
            return new OpcUa.Models.OpcUaConfig
            {
                Enable = Enable,
                Port = Port,
                SecurityPolicy_None = SecurityPolicy_None,
                SecurityPolicy_Basic256Sha256 = SecurityPolicy_Basic256Sha256,
                SecurityPolicy_Aes128_Sha256_RsaOaep = SecurityPolicy_Aes128_Sha256_RsaOaep,
                SecurityPolicy_Aes256_Sha256_RsaPss = SecurityPolicy_Aes256_Sha256_RsaPss,
                MessageSecurityMode = MessageSecurityMode,
                BuildCttTree = BuildCttTree,
            };
        }
    }
}
