using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The role permissions of a node evaluated against the roles a server knows.
    /// </summary>
    public interface IRolePermissions
    {
        /// <summary>
        /// Returns true if any of the roles grants the permission.
        /// </summary>
        bool HasAccess(IList<uint> roleIds, PermissionTypeDataType permission);
    }
}
