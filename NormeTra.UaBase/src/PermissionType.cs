using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The permissions of a scope in a <see cref="NodeAccessInfo"/>: bits 1 to 9 of each
    /// ten-bit permission field.
    /// </summary>
    /// <remarks>
    /// The NodeSet files write them as the codes that <see cref="NodeAccessInfoUtils.PermissionTypeFromString"/>
    /// reads ("AR", "R", "W", ...). Browse, Read, Write, ReadRolePermissions and WriteRolePermissions
    /// are the names of the role based permissions for the same bits.
    /// </remarks>
    [Flags]
    public enum PermissionType : uint
    {
        /// <summary>No permission.</summary>
        None = 0,

        /// <summary>The attributes can be read (browse).</summary>
        AttrReadable = 0x002,

        /// <summary>The value can be read.</summary>
        Readable = 0x004,

        /// <summary>The value can be written (and methods called).</summary>
        Writable = 0x008,

        /// <summary>The attributes can be written.</summary>
        AttrWritable = 0x010,

        /// <summary>The history can be read.</summary>
        HistoryReadable = 0x020,

        /// <summary>History can be inserted.</summary>
        HistoryInsert = 0x040,

        /// <summary>History can be modified.</summary>
        HistoryModify = 0x080,

        /// <summary>History can be deleted.</summary>
        HistoryDelete = 0x100,

        /// <summary>Events can be received.</summary>
        EventReadable = 0x200,

        /// <summary>Everything that observing needs: attributes, value, history and events.</summary>
        Observation = AttrReadable | Readable | HistoryReadable | EventReadable,

        /// <summary>Observation and writing the value.</summary>
        Operation = Observation | Writable,

        /// <summary>All permissions.</summary>
        AllPermissions = 0x3FE,

        /// <summary>Browse (the same as <see cref="AttrReadable"/>).</summary>
        Browse = AttrReadable,

        /// <summary>Read the value (the same as <see cref="Readable"/>).</summary>
        Read = Readable,

        /// <summary>Write the value (the same as <see cref="Writable"/>).</summary>
        Write = Writable,

        /// <summary>Read the role permissions, an attribute (the same as <see cref="AttrReadable"/>).</summary>
        ReadRolePermissions = AttrReadable,

        /// <summary>Write the role permissions, an attribute (the same as <see cref="AttrWritable"/>).</summary>
        WriteRolePermissions = AttrWritable
    }
}
