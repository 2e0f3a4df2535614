using System;

namespace NormeTra.UaBase
{
    #region TransportProfiles Class
    /// <summary>
    /// The URIs of the transport profiles that the OPC UA specification defines, and helpers to choose and show them.
    /// </summary>
    public static class TransportProfiles
    {
        #region Profile URIs
        /// <summary>
        /// UA TCP with UA Secure Conversation and UA Binary (opc.tcp).
        /// </summary>
        public const string UaTcp = "http://opcfoundation.org/UA-Profile/Transport/uatcp-uasc-uabinary";

        /// <summary>
        /// HTTPS with UA Binary.
        /// </summary>
        public const string HttpsBinary = "http://opcfoundation.org/UA-Profile/Transport/https-uabinary";

        /// <summary>
        /// HTTPS with UA SOAP/XML.
        /// </summary>
        public const string HttpsXml = "http://opcfoundation.org/UA-Profile/Transport/https-uasoapxml";

        /// <summary>
        /// HTTPS with UA SOAP/XML or UA Binary.
        /// </summary>
        public const string HttpsXmlOrBinary = "http://opcfoundation.org/UA-Profile/Transport/https-uasoapxml-uabinary";

        /// <summary>
        /// SOAP/HTTP with WS Secure Conversation and UA XML.
        /// </summary>
        public const string WsHttpXml = "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml";

        /// <summary>
        /// SOAP/HTTP with WS Secure Conversation and UA XML or UA Binary.
        /// </summary>
        public const string WsHttpXmlOrBinary = "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml-uabinary";

        /// <summary>
        /// Secure WebSockets with UA Secure Conversation and UA Binary.
        /// </summary>
        public const string WssUaBinary = "http://opcfoundation.org/UA-Profile/Transport/wss-uasc-uabinary";

        /// <summary>
        /// Secure WebSockets with UA JSON.
        /// </summary>
        public const string WssJson = "http://opcfoundation.org/UA-Profile/Transport/wss-uajson";
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the spelling of a known profile URI that the specification uses (the comparison ignores case
        /// and surrounding white space); other URIs are returned as they are.
        /// </summary>
        public static string NormalizeUri(string profileUri)
        {
            if (profileUri == null)
            {
                return null;
            }

            string trimmed = profileUri.Trim();

            foreach (string known in s_knownProfiles)
            {
                if (String.Equals(known, trimmed, StringComparison.OrdinalIgnoreCase))
                {
                    return known;
                }
            }

            return profileUri;
        }

        /// <summary>
        /// Returns a short name of the profile for display.
        /// </summary>
        public static string GetDisplayName(string profileUri)
        {
            switch (NormalizeUri(profileUri))
            {
                case UaTcp: return "UA TCP";
                case HttpsBinary: return "HTTPS UA Binary";
                case HttpsXml: return "HTTPS UA XML";
                case HttpsXmlOrBinary: return "HTTPS UA XML/Binary";
                case WsHttpXml: return "SOAP/HTTP UA XML";
                case WsHttpXmlOrBinary: return "SOAP/HTTP UA XML/Binary";
                case WssUaBinary: return "WSS UA Binary";
                case WssJson: return "WSS UA JSON";
            }

            return profileUri ?? String.Empty;
        }

        /// <summary>
        /// Returns the profile that fits the scheme of the URL, or null if the scheme is not known.
        /// </summary>
        public static string ChooseProfile(string url)
        {
            if (String.IsNullOrEmpty(url))
            {
                return null;
            }

            int index = url.IndexOf("://", StringComparison.Ordinal);
            string scheme = (index > 0) ? url.Substring(0, index).ToLowerInvariant() : String.Empty;

            switch (scheme)
            {
                case "opc.tcp": return UaTcp;
                case "opc.https":
                case "https": return HttpsBinary;
                case "opc.wss":
                case "wss": return WssUaBinary;
                case "http": return WsHttpXmlOrBinary;
            }

            return null;
        }
        #endregion

        #region Private Fields
        private static readonly string[] s_knownProfiles = new string[]
        {
            UaTcp, HttpsBinary, HttpsXml, HttpsXmlOrBinary, WsHttpXml, WsHttpXmlOrBinary, WssUaBinary, WssJson
        };
        #endregion
    }
    #endregion
}
