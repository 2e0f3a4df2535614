using System.Collections.Generic;
using NormeTra.UaBase;
using NormeTra.UaSchema;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Stores the access permissions and the security requirements of a node.
    /// </summary>
    public class NodeAccessInfo : INodeAccessInfo
    {
        /// <summary>
        /// m_mode layout: bits 20-29 hold the scope1 (owner) rights, bits 10-19 the scope2 (group)
        /// rights, bits 0-9 the rights for all others, bit 30 means signing is required and bit 31
        /// means encryption is required.
        /// </summary>
        private uint m_mode;
        private readonly uint m_ownerId;
        private readonly uint m_groupId;

        private const uint PermissionMask = 0x3FE;

        /// <summary>
        /// The number of bits used to encode the permissions.
        /// </summary>
        public const ushort UA_NUM_PERMISSION_BITS = 10; // # Bits for the permission information

        /// <summary>
        /// Initializes the node access info.
        /// </summary>
        public NodeAccessInfo(uint mode, uint ownerId, uint groupId)
        {
            m_mode = mode;
            m_ownerId = ownerId;
            m_groupId = groupId;
        }

        /// <summary>
        /// Creates a node access info from the PermissionType details.
        /// </summary>
        public NodeAccessInfo(PermissionType permissionsScope1, PermissionType permissionsScope2, PermissionType permissionsOther, uint scope1Id, uint scope2Id)
        {
            m_ownerId = scope1Id;
            m_groupId = scope2Id;
            // Example: scope1 = 2, scope2 = 4 and other = 8 give (2 << 20) | (4 << 10) | 8 =
            // 2101256. Each value must fit in 10 bits, or it spills into the field above.
            m_mode = (uint)permissionsScope1;
            m_mode <<= UA_NUM_PERMISSION_BITS;
            m_mode |= (uint)permissionsScope2;
            m_mode <<= UA_NUM_PERMISSION_BITS;
            m_mode |= (uint)permissionsOther;
        }

        /// <summary>
        /// Creates a node access info from the file representation.
        /// </summary>
        public NodeAccessInfo(UaSchema.NodeAccessInfo nodeAccessInfo, IScopeMapper scopeMapper)
        {
            m_mode = 0;
            // The first Group or User entry fills the scope2 field (bits 10-19) and sets the group
            // id. The second fills scope1 (bits 20-29) and sets the owner id. Group entries are
            // used before User entries, and entries after the second are ignored.
            uint currentParameter = 1;
            if (nodeAccessInfo.Group != null)
            {
                foreach (AssignedPermissions permission in nodeAccessInfo.Group)
                {
                    PermissionType thisPermission = NodeAccessInfoUtils.PermissionTypeFromString(permission.Value);
                    if (currentParameter == 1)
                    {
                        // The post-increment shifts by the old value, giving a shift of 10, then
                        // moves on to slot 2.
                        m_mode |= (uint)thisPermission << (int)(UA_NUM_PERMISSION_BITS * currentParameter++);
                        m_groupId = scopeMapper.GroupId(permission.ID);
                    }
                    else if (currentParameter == 2)
                    {
                        m_mode |= (uint)thisPermission << (int)(UA_NUM_PERMISSION_BITS * currentParameter++);
                        m_ownerId = scopeMapper.GroupId(permission.ID);
                    }
                }
            }
            if (nodeAccessInfo.User != null)
            {
                foreach (AssignedPermissions permission in nodeAccessInfo.User)
                {
                    PermissionType thisPermission = NodeAccessInfoUtils.PermissionTypeFromString(permission.Value);
                    if (currentParameter == 1)
                    {
                        m_mode |= (uint)thisPermission << UA_NUM_PERMISSION_BITS;
                        m_groupId = scopeMapper.UserId(permission.ID);
                        currentParameter++;
                    }
                    else if (currentParameter == 2)
                    {
                        m_mode |= (uint)thisPermission << (UA_NUM_PERMISSION_BITS* 2);
                        m_ownerId = scopeMapper.UserId(permission.ID);
                        currentParameter++;
                    }
                }
            }
            if (nodeAccessInfo.Other != null)
            {
                // Other has no id; its rights go into bits 0-9.
                m_mode |= (uint)NodeAccessInfoUtils.PermissionTypeFromString(nodeAccessInfo.Other.Value);
            }
            if (nodeAccessInfo.SigningRequired)
            {
                m_mode |= (1U << 30);
            }
            if (nodeAccessInfo.EncryptionRequired)
            {
                uint signingBitField = 1U << 31;
                m_mode |= signingBitField;
            }
        }
 
        /// <summary>
        /// If true, signing is required.
        /// </summary>
        public bool SigningRequired
        {
            get
            {
                return (m_mode & (1 << 30)) != 0;
            }
            set
            {
                if (value)
                {
                    m_mode |= (1 << 30);
                }
                else
                {
                    // Clears only bit 30.
                    m_mode &= 0xBFFFFFFF;
                }
            }
        }
        
        /// <summary>
        /// If true, encryption is required.
        /// </summary>
        public bool EncrytionRequired
        {
            get
            {
                return (m_mode & (1 << 31)) != 0;
            }
            set
            {
                uint signingBitField = 1U << 31;
                if (value)
                {
                    m_mode |= signingBitField;
                }
                else
                {
                    m_mode &= 0xFFFFFFFF ^ signingBitField;
                }
            }
        }

        /// <summary>
        /// The security rights for the lowest security scope.
        /// </summary>
        /// <returns>The security rights for the lowest security scope.</returns>
        public PermissionType PermissionsScope1
        {
            get { return (PermissionType)((m_mode >> (UA_NUM_PERMISSION_BITS * 2)) & PermissionMask); }
        }

        /// <summary>
        /// The security rights for the middle security scope.
        /// </summary>
        /// <returns>The security rights for the middle security scope.</returns>
        public PermissionType PermissionsScope2
        {
            get { return (PermissionType)((m_mode >> (UA_NUM_PERMISSION_BITS)) & PermissionMask); }
        }

        /// <summary>
        /// The security rights for all users.
        /// </summary>
        /// <returns>The security rights for all users.</returns>
        public PermissionType PermissionsOther
        {
            get { return (PermissionType)(m_mode & PermissionMask); }
        }

        /// <summary>
        /// Id of the owner to which these rights apply.
        /// </summary>
        /// <returns>Id of the owner to which these rights apply.</returns>
		public uint Scope1Id
        {
            get { return m_ownerId; }
        }

        /// <summary>
        /// Id of the group to which these rights apply.
        /// </summary>
        /// <returns>Id of the group to which these rights apply.</returns>
        public uint Scope2Id
        {
            get { return m_groupId; }
        }
        /// <inheritdoc />
        public override string ToString()
        {
            return m_mode.ToString();
        }

        /// <summary>
        /// Determines whether the specified required permissions has the required access using the specified security scopes.
        /// </summary>
        public bool HasAccess(PermissionType requiredPermissions, IList<uint> scopeIds)
        {
            // With no mode given, None is assumed, so a node that requires signing or encryption
            // is denied.
            return HasAccess(requiredPermissions, scopeIds, MessageSecurityMode.None);
        }

        /// <summary>
        /// Determines whether the specified required permissions has the required access using the specified security scopes.
        /// </summary>
        public bool HasAccess(PermissionType requiredPermissions, IList<uint> scopeIds, MessageSecurityMode securityMode)
        {
            long permissionMask = 0;

            // A matching group id is checked against bits 10-19 and a matching owner id against
            // bits 20-29, and every required bit must be set. A scope that matches without enough
            // rights does not deny access: the loop goes on, and the rights for others are tried
            // last. Null or empty scopeIds leave only the rights for others. The security mode is
            // checked on every path.
            if (scopeIds?.Count > 0)
            {
                for (int i = 0; i < scopeIds.Count; i++)
                {
                    if (scopeIds[i] == m_groupId)
                    {
                        permissionMask = (uint)((int)requiredPermissions << (int)(UA_NUM_PERMISSION_BITS));
                        if ((permissionMask & ((m_mode) & (PermissionMask << (int)(UA_NUM_PERMISSION_BITS)))) == permissionMask)
                        {
                            return HasAccess(securityMode);
                        }
                    }
                    if (scopeIds[i] == m_ownerId)
                    {
                        permissionMask = (uint)((int)requiredPermissions << (UA_NUM_PERMISSION_BITS * 2));
                        if ((permissionMask & ((m_mode) & (PermissionMask << (UA_NUM_PERMISSION_BITS * 2)))) == permissionMask)
                        {
                            return HasAccess(securityMode);
                        }
                    }
                }
            }

            permissionMask = (int)requiredPermissions;
            return ((permissionMask & (m_mode & PermissionMask)) == permissionMask && HasAccess(securityMode));
        }

        /// <summary>
        /// Determines whether the node supports access for the specified security mode.
        /// </summary>
        /// <returns></returns>
        public bool HasAccess(MessageSecurityMode securityMode)
        {
            // Encryption is checked first and overrides signing: with bit 31 set, only
            // SignAndEncrypt passes, even if bit 30 is also set.
            if ((m_mode & 0xFFFFFFFF80000000) != 0)
            {
                return securityMode == MessageSecurityMode.SignAndEncrypt;
            }
            // Signing alone accepts Sign or SignAndEncrypt. With neither bit set, every mode
            // passes, including None.
            if ((m_mode & 0x40000000) != 0)
            {
                return securityMode == MessageSecurityMode.SignAndEncrypt || securityMode == MessageSecurityMode.Sign;
            }

            return true;
        }

    }
}
