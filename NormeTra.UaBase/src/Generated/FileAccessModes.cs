using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region FileAccessModes Enumeration
    /// <summary>
    /// The modes in which the Open method of a file object opens the file (the OpenFileMode of the specification).
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    [Flags]
    public enum FileAccessModes : byte
    {
        /// <summary>
        /// The file is opened for reading.
        /// </summary>
        [EnumMember(Value = "Read_1")]
        Read = 1,

        /// <summary>
        /// The file is opened for writing.
        /// </summary>
        [EnumMember(Value = "Write_2")]
        Write = 2,

        /// <summary>
        /// The existing content of the file is erased when it is opened for writing.
        /// </summary>
        [EnumMember(Value = "EraseExisting_4")]
        EraseExisting = 4,

        /// <summary>
        /// Writing starts at the end of the file.
        /// </summary>
        [EnumMember(Value = "Append_8")]
        Append = 8
    }
    #endregion
}
