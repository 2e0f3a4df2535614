using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The form the body of an <see cref="ExtensionObject"/> is held in. The first three values are
    /// the encoding byte of the binary encoding.
    /// </summary>
    public enum ExtensionObjectEncoding
    {
        /// <summary>The extension object has no body.</summary>
        None = 0,

        /// <summary>The body is a binary encoded byte string.</summary>
        Binary = 1,

        /// <summary>The body is an XML element.</summary>
        Xml = 2,

        /// <summary>The body is a decoded encodeable object.</summary>
        EncodeableObject = 3
    }
}
