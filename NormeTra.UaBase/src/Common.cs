using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace NormeTra.UaBase
{
    /// <summary> 
    /// Client connection states.
    /// </summary>
    public enum ConnectionState
    {
        /// <summary>
        /// Connection has been created the first time.
        /// </summary>
        Created,

        /// <summary>
        /// Connection is being opened: created, no message exchanged yet (the same as Created).
        /// </summary>
        Opening = Created,

        /// <summary>
        /// Connected to the server. 
        /// </summary>
        Connected,

        /// <summary>
        /// Disconnected from the server.
        /// </summary>
        Disconnected,

        /// <summary>
        /// Connection has been disposed.
        /// </summary>
        Disposed
    }

    /// <summary>
    /// Encoding Type.
    /// </summary>
    public enum EncodingType
    {
        /// <summary>
        /// Binary encoding.
        /// </summary>
        Binary,

        /// <summary>
        /// Xml encoding.
        /// </summary>
        Xml,

        /// <summary>
        /// Json encoding.
        /// </summary>
        Json,
    }

    /// <summary>
    /// Bit flags that mark which optional fields of a data value are present, so a field is only
    /// read or written when its bit is set. Each member must keep a distinct power of two, because
    /// combined masks are tested bit by bit.
    /// </summary>
    [Flags]
    internal enum DataValueEncodingBits
    {
        /// <summary>
        /// A mask of 0 means no field is present.
        /// </summary>
        Value = 1,
        StatusCode = 2,
        /// <summary>
        /// These bit positions differ from DataSetFieldContentMask, where SourceTimestamp is 2
        /// rather than 4, so the two masks cannot be cast into one another directly.
        /// </summary>
        SourceTimestamp = 4,
        ServerTimestamp = 8,
        /// <summary>
        /// The picosecond bits extend the matching timestamp bits above them. For example, Value |
        /// SourceTimestamp | SourcePicoseconds gives 1 + 4 + 16 = 21.
        /// </summary>
        SourcePicoseconds = 16,
        ServerPicoseconds = 32
    }

    /// <summary>
    /// Duplex method.
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public enum Duplex
    {
        /// <summary>
        /// Full Duplex.
        /// </summary>
        [EnumMember(Value = "Full_0")]
        Full = 0,

        /// <summary>
        /// Half Duplex.
        /// </summary>
        [EnumMember(Value = "Half_1")]
        Half = 1,

        /// <summary>
        /// Unknown.
        /// </summary>
        [EnumMember(Value = "Unknown_2")]
        Unknown = 2,
    }

    /// <summary>
    /// A bit mask that indicates which fields of a browse result to return.
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public enum BrowseResultMask
    {
        /// <summary>
        /// Return no metadata.
        /// </summary>
        [EnumMember(Value = "None_0")]
        None = 0,

        /// <summary>
        /// Return reference type information.
        /// </summary>
        [EnumMember(Value = "ReferenceTypeId_1")]
        ReferenceTypeId = 1,

        /// <summary>
        /// Return isForward information.
        /// </summary>
        [EnumMember(Value = "IsForward_2")]
        IsForward = 2,

        /// <summary>
        /// Return information about the target NodeClass.
        /// </summary>
        [EnumMember(Value = "NodeClass_4")]
        NodeClass = 4,

        /// <summary>
        /// Return information about the target browse name.
        /// </summary>
        [EnumMember(Value = "BrowseName_8")]
        BrowseName = 8,

        /// <summary>
        /// Return information about the target display name.
        /// </summary>
        [EnumMember(Value = "DisplayName_16")]
        DisplayName = 16,

        /// <summary>
        /// Return information about the target type Definition.
        /// </summary>
        [EnumMember(Value = "TypeDefinition_32")]
        TypeDefinition = 32,

        /// <summary>
        /// Return all information.
        /// </summary>
        [EnumMember(Value = "All_63")]
        All = 63,

        /// <summary>
        /// Return reference and IsForward type information.
        /// </summary>
        [EnumMember(Value = "ReferenceTypeInfo_3")]
        ReferenceTypeInfo = ReferenceTypeId | IsForward,

        /// <summary>
        /// Return target NodeClass, BrowseName, DisplayName and TypeDefinition information.
        /// </summary>
        [EnumMember(Value = "TargetInfo_60")]
        TargetInfo = NodeClass | BrowseName | DisplayName | TypeDefinition,
    };

    /// <summary>
    /// Contains constants for well know certificate store types.
    /// </summary>
    public static class CertificateStoreType
    {
        /// <summary>
        /// The type for a certificate store on the windows certificate store.
        /// </summary>
        public const string Windows = "Windows";

        /// <summary>
        /// The type for a certificate store on the file system.
        /// </summary>
        public const string Directory = "Directory";

        /// <summary>
        /// The type for a certificate store held in memory.
        /// </summary>
        public const string InMemory = "InMemory";
    }
}
