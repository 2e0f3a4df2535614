using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The encoding a request arrived in, which is also the encoding its structured results are
    /// returned in.
    /// </summary>
    public enum RequestEncoding
    {
        /// <summary>The encoding is not known; the default (binary) applies.</summary>
        Default = 0,

        /// <summary>The OPC UA binary encoding.</summary>
        Binary = 1,

        /// <summary>The OPC UA XML encoding.</summary>
        Xml = 2,

        /// <summary>The OPC UA JSON encoding.</summary>
        Json = 3
    }
}
