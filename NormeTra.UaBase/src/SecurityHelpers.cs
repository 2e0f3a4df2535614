using System;

namespace NormeTra.UaBase
{
    #region SecureChannelData Class

    /// <summary>
    /// Base class for the open and close secure channel requests.
    /// </summary>
    public class SecureChannelData : EventArgs
    {
        /// <summary>
        /// The time the request was received.
        /// </summary>
        public DateTime ActionTimeStamp { get; set; }

        /// <summary>
        /// Audit entry for matching client and server audit records.
        /// </summary>
        public string ClientAuditEntryId { get; set; }

        /// <summary>
        /// The status code for the the operation.
        /// </summary>
        public bool Status { get; set; }

        /// <summary>
        /// The status code for the the operation.
        /// </summary>
        public StatusCode StatusCodeId { get; set; }

        /// <summary>
        /// The secure channel id.
        /// </summary>
        public string SecureChannelId { get; set; }
    }
    #endregion

    #region OpenSecureChannelData Class

    /// <summary>
    /// Data available when an open secure channel event is generated.
    /// </summary>
    public class OpenSecureChannelData : SecureChannelData
    {
        /// <summary>
        /// The client certificate.
        /// </summary>
        public byte[] ClientCertificate { get; set; }

        /// <summary>
        /// The client certificate thumbprint.
        /// </summary>
        public string ClientThumbprint { get; set; }

        /// <summary>
        /// Whether the client is renewing the a token.
        /// </summary>
        public SecurityTokenRequestType RequestType { get; set; }

        /// <summary>
        /// The lifetime of the new token.
        /// </summary>
        public double RequestedLifetime { get; set; }

        /// <summary>
        /// The security mode for the channel.
        /// </summary>
        public MessageSecurityMode SecurityMode { get; set; }

        /// <summary>
        /// The security profile Uri used for the channel.
        /// </summary>
        public string SecurityProfileUri { get; set; }
    }
    #endregion

    #region CloseSecureChannelData Class

    /// <summary>
    /// Data available when a close secure channel event is generated.
    /// </summary>
    public class CloseSecureChannelData : SecureChannelData
    {
    }
    #endregion
}
