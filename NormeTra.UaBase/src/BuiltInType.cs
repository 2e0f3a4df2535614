using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The built-in types of the OPC UA type system. The values 0 to 25 are the type ids that the
    /// binary encoding writes into a Variant's encoding byte; the abstract types above them are
    /// only used to describe a value (never encoded).
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public enum BuiltInType
    {
        /// <summary>An invalid or unspecified value.</summary>
        [EnumMember] Null = 0,
        /// <summary>A boolean logic value (true or false).</summary>
        [EnumMember] Boolean = 1,
        /// <summary>An 8 bit signed integer value.</summary>
        [EnumMember] SByte = 2,
        /// <summary>An 8 bit unsigned integer value.</summary>
        [EnumMember] Byte = 3,
        /// <summary>A 16 bit signed integer value.</summary>
        [EnumMember] Int16 = 4,
        /// <summary>A 16 bit unsigned integer value.</summary>
        [EnumMember] UInt16 = 5,
        /// <summary>A 32 bit signed integer value.</summary>
        [EnumMember] Int32 = 6,
        /// <summary>A 32 bit unsigned integer value.</summary>
        [EnumMember] UInt32 = 7,
        /// <summary>A 64 bit signed integer value.</summary>
        [EnumMember] Int64 = 8,
        /// <summary>A 64 bit unsigned integer value.</summary>
        [EnumMember] UInt64 = 9,
        /// <summary>An IEEE single precision (32 bit) floating point value.</summary>
        [EnumMember] Float = 10,
        /// <summary>An IEEE double precision (64 bit) floating point value.</summary>
        [EnumMember] Double = 11,
        /// <summary>A sequence of Unicode characters.</summary>
        [EnumMember] String = 12,
        /// <summary>An instance in time.</summary>
        [EnumMember] DateTime = 13,
        /// <summary>A 128-bit globally unique identifier.</summary>
        [EnumMember] Guid = 14,
        /// <summary>A sequence of bytes.</summary>
        [EnumMember] ByteString = 15,
        /// <summary>An XML element.</summary>
        [EnumMember] XmlElement = 16,
        /// <summary>An identifier for a node in the address space of a UA server.</summary>
        [EnumMember] NodeId = 17,
        /// <summary>A node id that stores the namespace URI instead of the namespace index.</summary>
        [EnumMember] ExpandedNodeId = 18,
        /// <summary>A structured result code.</summary>
        [EnumMember] StatusCode = 19,
        /// <summary>A string qualified with a namespace.</summary>
        [EnumMember] QualifiedName = 20,
        /// <summary>A localized text string with a locale identifier.</summary>
        [EnumMember] LocalizedText = 21,
        /// <summary>An opaque object with a syntax that may be unknown to the receiver.</summary>
        [EnumMember] ExtensionObject = 22,
        /// <summary>A data value with an associated quality and timestamp.</summary>
        [EnumMember] DataValue = 23,
        /// <summary>Any of the other built-in types.</summary>
        [EnumMember] Variant = 24,
        /// <summary>A diagnostic information associated with a result code.</summary>
        [EnumMember] DiagnosticInfo = 25,
        /// <summary>Any numeric value (abstract).</summary>
        [EnumMember] Number = 26,
        /// <summary>A signed integer (abstract).</summary>
        [EnumMember] Integer = 27,
        /// <summary>An unsigned integer (abstract).</summary>
        [EnumMember] UInteger = 28,
        /// <summary>An enumerated value (encoded as Int32).</summary>
        [EnumMember] Enumeration = 29
    }
}
