/*
 * Endpoint configuration holding an enable switch, a port, one flag per security policy, a message
 * security mode, a BuildCttTree flag and a certificate thumbprint.
 */
namespace Evritor.Reviewer.OpcUa.Models
{
    public class OpcUaConfig
    {
        public enum MessageSecurityModeType
        {
            SignAndEncrypt,
            Sign,
            /// <summary>
            /// Unlike the two modes above it, this value names a combination of Sign and
            /// SignAndEncrypt.
            /// </summary>
            SignPlusSignAndEncrypt,
        }
        public bool Enable { get; set; }
        public int Port { get; set; }
        public bool SecurityPolicy_None { get; set; }
        public bool SecurityPolicy_Basic256Sha256 { get; set; }
        public bool SecurityPolicy_Aes128_Sha256_RsaOaep { get; set; }
        public bool SecurityPolicy_Aes256_Sha256_RsaPss { get; set; }
        public MessageSecurityModeType MessageSecurityMode { get; set; }
        public bool BuildCttTree { get; set; }
        public string Thumbprint { get; set; }
    }
} 
