namespace NormeTra.UaBase
{
    /// <summary>
    /// What a ReverseHello message carries.
    /// </summary>
    public class ReverseConnectData
    {
        /// <summary>The application URI of the server.</summary>
        public string ServerUri { get; set; }

        /// <summary>The endpoint URL the client connects to.</summary>
        public string EndpointUrl { get; set; }
    }

    /// <summary>
    /// The result of processing a chunk of a service request.
    /// </summary>
    public class ProcessRequestData
    {
        /// <summary>The request, null until its last chunk has arrived.</summary>
        public IServiceRequest Request { get; set; }

        /// <summary>Whether the sender aborted the request.</summary>
        public bool Aborted { get; set; }

        /// <summary>The id of the request.</summary>
        public uint RequestId { get; set; }
    }

    /// <summary>
    /// The result of processing a chunk of a service response.
    /// </summary>
    public class ProcessResponseData
    {
        /// <summary>The response, null until its last chunk has arrived.</summary>
        public IServiceResponse Response { get; set; }

        /// <summary>Whether the sender aborted the response.</summary>
        public bool Aborted { get; set; }

        /// <summary>The id of the request the response answers.</summary>
        public uint RequestId { get; set; }
    }
}
