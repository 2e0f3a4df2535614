using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// An object that can encode and decode itself with an <see cref="IEncoder"/> and an
    /// <see cref="IDecoder"/> (the structured data types and the service messages).
    /// </summary>
    public interface IEncodeable : ICloneable
    {
        /// <summary>
        /// The data type id of the object.
        /// </summary>
        ExpandedNodeId TypeId { get; }

        /// <summary>
        /// The id of the DefaultBinary encoding object of the data type.
        /// </summary>
        ExpandedNodeId BinaryEncodingId { get; }

        /// <summary>
        /// The id of the DefaultXml encoding object of the data type.
        /// </summary>
        ExpandedNodeId XmlEncodingId { get; }

        /// <summary>
        /// Writes the fields of the object in the order the data type defines them.
        /// </summary>
        void Encode(IEncoder encoder);

        /// <summary>
        /// Reads the fields of the object in the order the data type defines them.
        /// </summary>
        void Decode(IDecoder decoder);

        /// <summary>
        /// Checks whether the other object holds the same values.
        /// </summary>
        bool IsEqual(IEncodeable encodeable);
    }

    /// <summary>
    /// A service request message: an encodeable object that carries a request header.
    /// </summary>
    public interface IServiceRequest : IEncodeable
    {
        /// <summary>
        /// The header of the request.
        /// </summary>
        RequestHeader RequestHeader { get; set; }
    }

    /// <summary>
    /// A service response message: an encodeable object that carries a response header.
    /// </summary>
    public interface IServiceResponse : IEncodeable
    {
        /// <summary>
        /// The header of the response.
        /// </summary>
        ResponseHeader ResponseHeader { get; set; }
    }
}
