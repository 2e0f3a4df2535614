/*
 * Builds a per-role permission list from a node's role-permission attribute and answers access
 * checks against it. Evaluate keeps only entries whose role appears in the effective role
 * configuration, and HasAccess then matches a caller's role ids against that list.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    class RolePermissions: IRolePermissions
    {
        public RolePermissionTypeCollection AttributeValue { get; set; }

        public List<PermissionsPerRole> Permissions { get; set; }

        /// <summary>
        /// Returns true only when a single matching role holds every requested bit. Bits are not
        /// combined across roles, so one role granting Read and another granting Write fail a
        /// Read|Write check. An empty roleIds list returns false.
        /// </summary>
        public bool HasAccess(IList<uint> roleIds, PermissionTypeDataType permission)
        {
            foreach (uint roleId in roleIds)
            {
                foreach (var item in Permissions)
                {
                    if (item.RoleId == roleId)
                    {
                        if ((item.Permissions & permission) == permission)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public static IRolePermissions Evaluate(
            RolePermissionTypeCollection uaAttributeValue,
            Dictionary<NodeId, RoleModel> effectiveRoleConfiguration)
        {
            var permissions = new RolePermissions()
            {
                Permissions = new List<PermissionsPerRole>(),
                AttributeValue = uaAttributeValue,
            };

            foreach (var item in uaAttributeValue)
            {
                // Entries for roles missing from the configuration are dropped, so they can never
                // grant access.
                if (effectiveRoleConfiguration.TryGetValue(item.RoleId, out RoleModel role))
                {
                    permissions.Permissions.Add(new PermissionsPerRole()
                    {
                        RoleId = role.Id,
                        Permissions = item.Permissions
                    });
                }
            }

            return permissions;
        }
    }

    class PermissionsPerRole
    {
        public uint RoleId { get; set; }

        public PermissionTypeDataType Permissions { get; set; }
    }
}
