namespace NormeTra.UaGds
{    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public static class VariableIds
    {          
        // OPCUAGDSNamespaceMetadata_NamespaceUri
        public static readonly NormeTra.UaBase.ExpandedNodeId OPCUAGDSNamespaceMetadata_NamespaceUri = new NormeTra.UaBase.ExpandedNodeId(722, "http://opcfoundation.org/UA/GDS/");

        // OPCUAGDSNamespaceMetadata_NamespaceVersion
        public static readonly NormeTra.UaBase.ExpandedNodeId OPCUAGDSNamespaceMetadata_NamespaceVersion = new NormeTra.UaBase.ExpandedNodeId(723, "http://opcfoundation.org/UA/GDS/");

        // OPCUAGDSNamespaceMetadata_NamespacePublicationDate
        public static readonly NormeTra.UaBase.ExpandedNodeId OPCUAGDSNamespaceMetadata_NamespacePublicationDate = new NormeTra.UaBase.ExpandedNodeId(724, "http://opcfoundation.org/UA/GDS/");

        // OPCUAGDSNamespaceMetadata_IsNamespaceSubset
        public static readonly NormeTra.UaBase.ExpandedNodeId OPCUAGDSNamespaceMetadata_IsNamespaceSubset = new NormeTra.UaBase.ExpandedNodeId(725, "http://opcfoundation.org/UA/GDS/");

        // OPCUAGDSNamespaceMetadata_StaticNodeIdTypes
        public static readonly NormeTra.UaBase.ExpandedNodeId OPCUAGDSNamespaceMetadata_StaticNodeIdTypes = new NormeTra.UaBase.ExpandedNodeId(726, "http://opcfoundation.org/UA/GDS/");

        // OPCUAGDSNamespaceMetadata_StaticNumericNodeIdRange
        public static readonly NormeTra.UaBase.ExpandedNodeId OPCUAGDSNamespaceMetadata_StaticNumericNodeIdRange = new NormeTra.UaBase.ExpandedNodeId(727, "http://opcfoundation.org/UA/GDS/");

        // OPCUAGDSNamespaceMetadata_StaticStringNodeIdPattern
        public static readonly NormeTra.UaBase.ExpandedNodeId OPCUAGDSNamespaceMetadata_StaticStringNodeIdPattern = new NormeTra.UaBase.ExpandedNodeId(728, "http://opcfoundation.org/UA/GDS/");

        // OPCUAGDSNamespaceMetadata_NamespaceFile_Size
        public static readonly NormeTra.UaBase.ExpandedNodeId OPCUAGDSNamespaceMetadata_NamespaceFile_Size = new NormeTra.UaBase.ExpandedNodeId(730, "http://opcfoundation.org/UA/GDS/");

        // OPCUAGDSNamespaceMetadata_NamespaceFile_Writable
        public static readonly NormeTra.UaBase.ExpandedNodeId OPCUAGDSNamespaceMetadata_NamespaceFile_Writable = new NormeTra.UaBase.ExpandedNodeId(731, "http://opcfoundation.org/UA/GDS/");

        // OPCUAGDSNamespaceMetadata_NamespaceFile_UserWritable
        public static readonly NormeTra.UaBase.ExpandedNodeId OPCUAGDSNamespaceMetadata_NamespaceFile_UserWritable = new NormeTra.UaBase.ExpandedNodeId(732, "http://opcfoundation.org/UA/GDS/");

        // OPCUAGDSNamespaceMetadata_NamespaceFile_OpenCount
        public static readonly NormeTra.UaBase.ExpandedNodeId OPCUAGDSNamespaceMetadata_NamespaceFile_OpenCount = new NormeTra.UaBase.ExpandedNodeId(733, "http://opcfoundation.org/UA/GDS/");

        // OPCUAGDSNamespaceMetadata_NamespaceFile_Open_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId OPCUAGDSNamespaceMetadata_NamespaceFile_Open_InputArguments = new NormeTra.UaBase.ExpandedNodeId(736, "http://opcfoundation.org/UA/GDS/");

        // OPCUAGDSNamespaceMetadata_NamespaceFile_Open_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId OPCUAGDSNamespaceMetadata_NamespaceFile_Open_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(737, "http://opcfoundation.org/UA/GDS/");

        // OPCUAGDSNamespaceMetadata_NamespaceFile_Close_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId OPCUAGDSNamespaceMetadata_NamespaceFile_Close_InputArguments = new NormeTra.UaBase.ExpandedNodeId(739, "http://opcfoundation.org/UA/GDS/");

        // OPCUAGDSNamespaceMetadata_NamespaceFile_Read_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId OPCUAGDSNamespaceMetadata_NamespaceFile_Read_InputArguments = new NormeTra.UaBase.ExpandedNodeId(741, "http://opcfoundation.org/UA/GDS/");

        // OPCUAGDSNamespaceMetadata_NamespaceFile_Read_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId OPCUAGDSNamespaceMetadata_NamespaceFile_Read_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(742, "http://opcfoundation.org/UA/GDS/");

        // OPCUAGDSNamespaceMetadata_NamespaceFile_Write_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId OPCUAGDSNamespaceMetadata_NamespaceFile_Write_InputArguments = new NormeTra.UaBase.ExpandedNodeId(744, "http://opcfoundation.org/UA/GDS/");

        // OPCUAGDSNamespaceMetadata_NamespaceFile_GetPosition_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId OPCUAGDSNamespaceMetadata_NamespaceFile_GetPosition_InputArguments = new NormeTra.UaBase.ExpandedNodeId(746, "http://opcfoundation.org/UA/GDS/");

        // OPCUAGDSNamespaceMetadata_NamespaceFile_GetPosition_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId OPCUAGDSNamespaceMetadata_NamespaceFile_GetPosition_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(747, "http://opcfoundation.org/UA/GDS/");

        // OPCUAGDSNamespaceMetadata_NamespaceFile_SetPosition_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId OPCUAGDSNamespaceMetadata_NamespaceFile_SetPosition_InputArguments = new NormeTra.UaBase.ExpandedNodeId(749, "http://opcfoundation.org/UA/GDS/");

        // OPCUAGDSNamespaceMetadata_DefaultRolePermissions
        public static readonly NormeTra.UaBase.ExpandedNodeId OPCUAGDSNamespaceMetadata_DefaultRolePermissions = new NormeTra.UaBase.ExpandedNodeId(862, "http://opcfoundation.org/UA/GDS/");

        // OPCUAGDSNamespaceMetadata_DefaultUserRolePermissions
        public static readonly NormeTra.UaBase.ExpandedNodeId OPCUAGDSNamespaceMetadata_DefaultUserRolePermissions = new NormeTra.UaBase.ExpandedNodeId(863, "http://opcfoundation.org/UA/GDS/");

        // OPCUAGDSNamespaceMetadata_DefaultAccessRestrictions
        public static readonly NormeTra.UaBase.ExpandedNodeId OPCUAGDSNamespaceMetadata_DefaultAccessRestrictions = new NormeTra.UaBase.ExpandedNodeId(864, "http://opcfoundation.org/UA/GDS/");

        // DirectoryType_FindApplications_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId DirectoryType_FindApplications_InputArguments = new NormeTra.UaBase.ExpandedNodeId(16, "http://opcfoundation.org/UA/GDS/");

        // DirectoryType_FindApplications_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId DirectoryType_FindApplications_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(17, "http://opcfoundation.org/UA/GDS/");

        // DirectoryType_RegisterApplication_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId DirectoryType_RegisterApplication_InputArguments = new NormeTra.UaBase.ExpandedNodeId(19, "http://opcfoundation.org/UA/GDS/");

        // DirectoryType_RegisterApplication_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId DirectoryType_RegisterApplication_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(20, "http://opcfoundation.org/UA/GDS/");

        // DirectoryType_UpdateApplication_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId DirectoryType_UpdateApplication_InputArguments = new NormeTra.UaBase.ExpandedNodeId(189, "http://opcfoundation.org/UA/GDS/");

        // DirectoryType_UnregisterApplication_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId DirectoryType_UnregisterApplication_InputArguments = new NormeTra.UaBase.ExpandedNodeId(22, "http://opcfoundation.org/UA/GDS/");

        // DirectoryType_GetApplication_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId DirectoryType_GetApplication_InputArguments = new NormeTra.UaBase.ExpandedNodeId(211, "http://opcfoundation.org/UA/GDS/");

        // DirectoryType_GetApplication_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId DirectoryType_GetApplication_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(212, "http://opcfoundation.org/UA/GDS/");

        // DirectoryType_QueryApplications_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId DirectoryType_QueryApplications_InputArguments = new NormeTra.UaBase.ExpandedNodeId(869, "http://opcfoundation.org/UA/GDS/");

        // DirectoryType_QueryApplications_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId DirectoryType_QueryApplications_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(870, "http://opcfoundation.org/UA/GDS/");

        // DirectoryType_QueryServers_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId DirectoryType_QueryServers_InputArguments = new NormeTra.UaBase.ExpandedNodeId(24, "http://opcfoundation.org/UA/GDS/");

        // DirectoryType_QueryServers_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId DirectoryType_QueryServers_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(25, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_FindApplications_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_FindApplications_InputArguments = new NormeTra.UaBase.ExpandedNodeId(66, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_FindApplications_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_FindApplications_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(67, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_RegisterApplication_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_RegisterApplication_InputArguments = new NormeTra.UaBase.ExpandedNodeId(69, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_RegisterApplication_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_RegisterApplication_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(70, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_UpdateApplication_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_UpdateApplication_InputArguments = new NormeTra.UaBase.ExpandedNodeId(194, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_UnregisterApplication_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_UnregisterApplication_InputArguments = new NormeTra.UaBase.ExpandedNodeId(72, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_GetApplication_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_GetApplication_InputArguments = new NormeTra.UaBase.ExpandedNodeId(214, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_GetApplication_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_GetApplication_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(215, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_QueryApplications_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_QueryApplications_InputArguments = new NormeTra.UaBase.ExpandedNodeId(872, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_QueryApplications_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_QueryApplications_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(873, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_QueryServers_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_QueryServers_InputArguments = new NormeTra.UaBase.ExpandedNodeId(74, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_QueryServers_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_QueryServers_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(75, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_Size
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_Size = new NormeTra.UaBase.ExpandedNodeId(514, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_Writable
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_Writable = new NormeTra.UaBase.ExpandedNodeId(515, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_UserWritable
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_UserWritable = new NormeTra.UaBase.ExpandedNodeId(516, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_OpenCount
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_OpenCount = new NormeTra.UaBase.ExpandedNodeId(517, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_Open_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_Open_InputArguments = new NormeTra.UaBase.ExpandedNodeId(520, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_Open_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_Open_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(521, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_Close_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_Close_InputArguments = new NormeTra.UaBase.ExpandedNodeId(523, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_Read_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_Read_InputArguments = new NormeTra.UaBase.ExpandedNodeId(525, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_Read_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_Read_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(526, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_Write_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_Write_InputArguments = new NormeTra.UaBase.ExpandedNodeId(528, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_GetPosition_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_GetPosition_InputArguments = new NormeTra.UaBase.ExpandedNodeId(530, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_GetPosition_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_GetPosition_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(531, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_SetPosition_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_SetPosition_InputArguments = new NormeTra.UaBase.ExpandedNodeId(533, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_LastUpdateTime
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_LastUpdateTime = new NormeTra.UaBase.ExpandedNodeId(534, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_OpenWithMasks_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_OpenWithMasks_InputArguments = new NormeTra.UaBase.ExpandedNodeId(536, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_OpenWithMasks_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_OpenWithMasks_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(537, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_CloseAndUpdate_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_CloseAndUpdate_InputArguments = new NormeTra.UaBase.ExpandedNodeId(539, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_CloseAndUpdate_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_CloseAndUpdate_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(540, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_AddCertificate_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_AddCertificate_InputArguments = new NormeTra.UaBase.ExpandedNodeId(542, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_RemoveCertificate_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList_RemoveCertificate_InputArguments = new NormeTra.UaBase.ExpandedNodeId(544, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_CertificateTypes
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_CertificateTypes = new NormeTra.UaBase.ExpandedNodeId(545, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_Size
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_Size = new NormeTra.UaBase.ExpandedNodeId(548, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_Writable
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_Writable = new NormeTra.UaBase.ExpandedNodeId(549, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_UserWritable
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_UserWritable = new NormeTra.UaBase.ExpandedNodeId(550, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_OpenCount
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_OpenCount = new NormeTra.UaBase.ExpandedNodeId(551, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_Open_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_Open_InputArguments = new NormeTra.UaBase.ExpandedNodeId(554, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_Open_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_Open_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(555, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_Close_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_Close_InputArguments = new NormeTra.UaBase.ExpandedNodeId(557, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_Read_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_Read_InputArguments = new NormeTra.UaBase.ExpandedNodeId(559, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_Read_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_Read_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(560, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_Write_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_Write_InputArguments = new NormeTra.UaBase.ExpandedNodeId(562, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_GetPosition_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_GetPosition_InputArguments = new NormeTra.UaBase.ExpandedNodeId(564, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_GetPosition_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_GetPosition_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(565, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_SetPosition_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_SetPosition_InputArguments = new NormeTra.UaBase.ExpandedNodeId(567, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_LastUpdateTime
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_LastUpdateTime = new NormeTra.UaBase.ExpandedNodeId(568, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_OpenWithMasks_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_OpenWithMasks_InputArguments = new NormeTra.UaBase.ExpandedNodeId(570, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_OpenWithMasks_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_OpenWithMasks_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(571, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_CloseAndUpdate_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_CloseAndUpdate_InputArguments = new NormeTra.UaBase.ExpandedNodeId(573, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_CloseAndUpdate_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_CloseAndUpdate_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(574, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_AddCertificate_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_AddCertificate_InputArguments = new NormeTra.UaBase.ExpandedNodeId(576, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_RemoveCertificate_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_TrustList_RemoveCertificate_InputArguments = new NormeTra.UaBase.ExpandedNodeId(578, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_CertificateTypes
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultHttpsGroup_CertificateTypes = new NormeTra.UaBase.ExpandedNodeId(579, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_Size
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_Size = new NormeTra.UaBase.ExpandedNodeId(582, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_Writable
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_Writable = new NormeTra.UaBase.ExpandedNodeId(583, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_UserWritable
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_UserWritable = new NormeTra.UaBase.ExpandedNodeId(584, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_OpenCount
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_OpenCount = new NormeTra.UaBase.ExpandedNodeId(585, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_Open_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_Open_InputArguments = new NormeTra.UaBase.ExpandedNodeId(588, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_Open_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_Open_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(589, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_Close_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_Close_InputArguments = new NormeTra.UaBase.ExpandedNodeId(591, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_Read_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_Read_InputArguments = new NormeTra.UaBase.ExpandedNodeId(593, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_Read_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_Read_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(594, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_Write_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_Write_InputArguments = new NormeTra.UaBase.ExpandedNodeId(596, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_GetPosition_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_GetPosition_InputArguments = new NormeTra.UaBase.ExpandedNodeId(598, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_GetPosition_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_GetPosition_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(599, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_SetPosition_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_SetPosition_InputArguments = new NormeTra.UaBase.ExpandedNodeId(601, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_LastUpdateTime
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_LastUpdateTime = new NormeTra.UaBase.ExpandedNodeId(602, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_OpenWithMasks_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_OpenWithMasks_InputArguments = new NormeTra.UaBase.ExpandedNodeId(604, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_OpenWithMasks_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_OpenWithMasks_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(605, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_CloseAndUpdate_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_CloseAndUpdate_InputArguments = new NormeTra.UaBase.ExpandedNodeId(607, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_CloseAndUpdate_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_CloseAndUpdate_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(608, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_AddCertificate_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_AddCertificate_InputArguments = new NormeTra.UaBase.ExpandedNodeId(610, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_RemoveCertificate_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_TrustList_RemoveCertificate_InputArguments = new NormeTra.UaBase.ExpandedNodeId(612, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_CertificateTypes
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultUserTokenGroup_CertificateTypes = new NormeTra.UaBase.ExpandedNodeId(613, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_StartSigningRequest_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_StartSigningRequest_InputArguments = new NormeTra.UaBase.ExpandedNodeId(80, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_StartSigningRequest_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_StartSigningRequest_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(81, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_StartNewKeyPairRequest_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_StartNewKeyPairRequest_InputArguments = new NormeTra.UaBase.ExpandedNodeId(77, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_StartNewKeyPairRequest_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_StartNewKeyPairRequest_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(78, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_FinishRequest_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_FinishRequest_InputArguments = new NormeTra.UaBase.ExpandedNodeId(86, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_FinishRequest_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_FinishRequest_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(87, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_RevokeCertificate_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_RevokeCertificate_InputArguments = new NormeTra.UaBase.ExpandedNodeId(15004, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_GetCertificateGroups_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_GetCertificateGroups_InputArguments = new NormeTra.UaBase.ExpandedNodeId(370, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_GetCertificateGroups_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_GetCertificateGroups_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(371, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_GetTrustList_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_GetTrustList_InputArguments = new NormeTra.UaBase.ExpandedNodeId(198, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_GetTrustList_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_GetTrustList_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(199, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_GetCertificateStatus_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_GetCertificateStatus_InputArguments = new NormeTra.UaBase.ExpandedNodeId(223, "http://opcfoundation.org/UA/GDS/");

        // CertificateDirectoryType_GetCertificateStatus_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_GetCertificateStatus_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(224, "http://opcfoundation.org/UA/GDS/");

        // CertificateRequestedAuditEventType_CertificateGroup
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateRequestedAuditEventType_CertificateGroup = new NormeTra.UaBase.ExpandedNodeId(717, "http://opcfoundation.org/UA/GDS/");

        // CertificateRequestedAuditEventType_CertificateType
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateRequestedAuditEventType_CertificateType = new NormeTra.UaBase.ExpandedNodeId(718, "http://opcfoundation.org/UA/GDS/");

        // CertificateDeliveredAuditEventType_CertificateGroup
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDeliveredAuditEventType_CertificateGroup = new NormeTra.UaBase.ExpandedNodeId(719, "http://opcfoundation.org/UA/GDS/");

        // CertificateDeliveredAuditEventType_CertificateType
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDeliveredAuditEventType_CertificateType = new NormeTra.UaBase.ExpandedNodeId(720, "http://opcfoundation.org/UA/GDS/");

        // KeyCredentialManagement_ServiceName_Placeholder_ResourceUri
        public static readonly NormeTra.UaBase.ExpandedNodeId KeyCredentialManagement_ServiceName_Placeholder_ResourceUri = new NormeTra.UaBase.ExpandedNodeId(1010, "http://opcfoundation.org/UA/GDS/");

        // KeyCredentialManagement_ServiceName_Placeholder_ProfileUris
        public static readonly NormeTra.UaBase.ExpandedNodeId KeyCredentialManagement_ServiceName_Placeholder_ProfileUris = new NormeTra.UaBase.ExpandedNodeId(1011, "http://opcfoundation.org/UA/GDS/");

        // KeyCredentialManagement_ServiceName_Placeholder_StartRequest_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId KeyCredentialManagement_ServiceName_Placeholder_StartRequest_InputArguments = new NormeTra.UaBase.ExpandedNodeId(1013, "http://opcfoundation.org/UA/GDS/");

        // KeyCredentialManagement_ServiceName_Placeholder_StartRequest_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId KeyCredentialManagement_ServiceName_Placeholder_StartRequest_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(1014, "http://opcfoundation.org/UA/GDS/");

        // KeyCredentialManagement_ServiceName_Placeholder_FinishRequest_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId KeyCredentialManagement_ServiceName_Placeholder_FinishRequest_InputArguments = new NormeTra.UaBase.ExpandedNodeId(1016, "http://opcfoundation.org/UA/GDS/");

        // KeyCredentialManagement_ServiceName_Placeholder_FinishRequest_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId KeyCredentialManagement_ServiceName_Placeholder_FinishRequest_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(1017, "http://opcfoundation.org/UA/GDS/");

        // KeyCredentialManagement_ServiceName_Placeholder_Revoke_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId KeyCredentialManagement_ServiceName_Placeholder_Revoke_InputArguments = new NormeTra.UaBase.ExpandedNodeId(1019, "http://opcfoundation.org/UA/GDS/");

        // KeyCredentialServiceType_ResourceUri
        public static readonly NormeTra.UaBase.ExpandedNodeId KeyCredentialServiceType_ResourceUri = new NormeTra.UaBase.ExpandedNodeId(1021, "http://opcfoundation.org/UA/GDS/");

        // KeyCredentialServiceType_ProfileUris
        public static readonly NormeTra.UaBase.ExpandedNodeId KeyCredentialServiceType_ProfileUris = new NormeTra.UaBase.ExpandedNodeId(1022, "http://opcfoundation.org/UA/GDS/");

        // KeyCredentialServiceType_StartRequest_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId KeyCredentialServiceType_StartRequest_InputArguments = new NormeTra.UaBase.ExpandedNodeId(1024, "http://opcfoundation.org/UA/GDS/");

        // KeyCredentialServiceType_StartRequest_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId KeyCredentialServiceType_StartRequest_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(1025, "http://opcfoundation.org/UA/GDS/");

        // KeyCredentialServiceType_FinishRequest_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId KeyCredentialServiceType_FinishRequest_InputArguments = new NormeTra.UaBase.ExpandedNodeId(1027, "http://opcfoundation.org/UA/GDS/");

        // KeyCredentialServiceType_FinishRequest_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId KeyCredentialServiceType_FinishRequest_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(1028, "http://opcfoundation.org/UA/GDS/");

        // KeyCredentialServiceType_Revoke_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId KeyCredentialServiceType_Revoke_InputArguments = new NormeTra.UaBase.ExpandedNodeId(1030, "http://opcfoundation.org/UA/GDS/");

        // AuthorizationServices_ServiceName_Placeholder_ServiceUri
        public static readonly NormeTra.UaBase.ExpandedNodeId AuthorizationServices_ServiceName_Placeholder_ServiceUri = new NormeTra.UaBase.ExpandedNodeId(1000, "http://opcfoundation.org/UA/GDS/");

        // AuthorizationServices_ServiceName_Placeholder_ServiceCertificate
        public static readonly NormeTra.UaBase.ExpandedNodeId AuthorizationServices_ServiceName_Placeholder_ServiceCertificate = new NormeTra.UaBase.ExpandedNodeId(962, "http://opcfoundation.org/UA/GDS/");

        // AuthorizationServices_ServiceName_Placeholder_GetServiceDescription_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId AuthorizationServices_ServiceName_Placeholder_GetServiceDescription_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(1002, "http://opcfoundation.org/UA/GDS/");

        // AuthorizationServices_ServiceName_Placeholder_RequestAccessToken_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId AuthorizationServices_ServiceName_Placeholder_RequestAccessToken_InputArguments = new NormeTra.UaBase.ExpandedNodeId(964, "http://opcfoundation.org/UA/GDS/");

        // AuthorizationServices_ServiceName_Placeholder_RequestAccessToken_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId AuthorizationServices_ServiceName_Placeholder_RequestAccessToken_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(965, "http://opcfoundation.org/UA/GDS/");

        // AuthorizationServiceType_ServiceUri
        public static readonly NormeTra.UaBase.ExpandedNodeId AuthorizationServiceType_ServiceUri = new NormeTra.UaBase.ExpandedNodeId(1003, "http://opcfoundation.org/UA/GDS/");

        // AuthorizationServiceType_ServiceCertificate
        public static readonly NormeTra.UaBase.ExpandedNodeId AuthorizationServiceType_ServiceCertificate = new NormeTra.UaBase.ExpandedNodeId(968, "http://opcfoundation.org/UA/GDS/");

        // AuthorizationServiceType_UserTokenPolicies
        public static readonly NormeTra.UaBase.ExpandedNodeId AuthorizationServiceType_UserTokenPolicies = new NormeTra.UaBase.ExpandedNodeId(967, "http://opcfoundation.org/UA/GDS/");

        // AuthorizationServiceType_GetServiceDescription_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId AuthorizationServiceType_GetServiceDescription_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(1005, "http://opcfoundation.org/UA/GDS/");

        // AuthorizationServiceType_RequestAccessToken_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId AuthorizationServiceType_RequestAccessToken_InputArguments = new NormeTra.UaBase.ExpandedNodeId(970, "http://opcfoundation.org/UA/GDS/");

        // AuthorizationServiceType_RequestAccessToken_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId AuthorizationServiceType_RequestAccessToken_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(971, "http://opcfoundation.org/UA/GDS/");

        // Directory_FindApplications_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_FindApplications_InputArguments = new NormeTra.UaBase.ExpandedNodeId(144, "http://opcfoundation.org/UA/GDS/");

        // Directory_FindApplications_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_FindApplications_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(145, "http://opcfoundation.org/UA/GDS/");

        // Directory_RegisterApplication_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_RegisterApplication_InputArguments = new NormeTra.UaBase.ExpandedNodeId(147, "http://opcfoundation.org/UA/GDS/");

        // Directory_RegisterApplication_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_RegisterApplication_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(148, "http://opcfoundation.org/UA/GDS/");

        // Directory_UpdateApplication_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_UpdateApplication_InputArguments = new NormeTra.UaBase.ExpandedNodeId(201, "http://opcfoundation.org/UA/GDS/");

        // Directory_UnregisterApplication_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_UnregisterApplication_InputArguments = new NormeTra.UaBase.ExpandedNodeId(150, "http://opcfoundation.org/UA/GDS/");

        // Directory_GetApplication_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_GetApplication_InputArguments = new NormeTra.UaBase.ExpandedNodeId(217, "http://opcfoundation.org/UA/GDS/");

        // Directory_GetApplication_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_GetApplication_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(218, "http://opcfoundation.org/UA/GDS/");

        // Directory_QueryApplications_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_QueryApplications_InputArguments = new NormeTra.UaBase.ExpandedNodeId(993, "http://opcfoundation.org/UA/GDS/");

        // Directory_QueryApplications_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_QueryApplications_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(994, "http://opcfoundation.org/UA/GDS/");

        // Directory_QueryServers_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_QueryServers_InputArguments = new NormeTra.UaBase.ExpandedNodeId(152, "http://opcfoundation.org/UA/GDS/");

        // Directory_QueryServers_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_QueryServers_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(153, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultApplicationGroup_TrustList_Size
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultApplicationGroup_TrustList_Size = new NormeTra.UaBase.ExpandedNodeId(617, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultApplicationGroup_TrustList_Writable
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultApplicationGroup_TrustList_Writable = new NormeTra.UaBase.ExpandedNodeId(618, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultApplicationGroup_TrustList_UserWritable
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultApplicationGroup_TrustList_UserWritable = new NormeTra.UaBase.ExpandedNodeId(619, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultApplicationGroup_TrustList_OpenCount
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultApplicationGroup_TrustList_OpenCount = new NormeTra.UaBase.ExpandedNodeId(620, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultApplicationGroup_TrustList_Open_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultApplicationGroup_TrustList_Open_InputArguments = new NormeTra.UaBase.ExpandedNodeId(623, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultApplicationGroup_TrustList_Open_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultApplicationGroup_TrustList_Open_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(624, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultApplicationGroup_TrustList_Close_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultApplicationGroup_TrustList_Close_InputArguments = new NormeTra.UaBase.ExpandedNodeId(626, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultApplicationGroup_TrustList_Read_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultApplicationGroup_TrustList_Read_InputArguments = new NormeTra.UaBase.ExpandedNodeId(628, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultApplicationGroup_TrustList_Read_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultApplicationGroup_TrustList_Read_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(629, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultApplicationGroup_TrustList_Write_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultApplicationGroup_TrustList_Write_InputArguments = new NormeTra.UaBase.ExpandedNodeId(631, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultApplicationGroup_TrustList_GetPosition_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultApplicationGroup_TrustList_GetPosition_InputArguments = new NormeTra.UaBase.ExpandedNodeId(633, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultApplicationGroup_TrustList_GetPosition_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultApplicationGroup_TrustList_GetPosition_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(634, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultApplicationGroup_TrustList_SetPosition_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultApplicationGroup_TrustList_SetPosition_InputArguments = new NormeTra.UaBase.ExpandedNodeId(636, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultApplicationGroup_TrustList_LastUpdateTime
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultApplicationGroup_TrustList_LastUpdateTime = new NormeTra.UaBase.ExpandedNodeId(637, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultApplicationGroup_TrustList_OpenWithMasks_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultApplicationGroup_TrustList_OpenWithMasks_InputArguments = new NormeTra.UaBase.ExpandedNodeId(639, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultApplicationGroup_TrustList_OpenWithMasks_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultApplicationGroup_TrustList_OpenWithMasks_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(640, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultApplicationGroup_TrustList_CloseAndUpdate_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultApplicationGroup_TrustList_CloseAndUpdate_InputArguments = new NormeTra.UaBase.ExpandedNodeId(642, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultApplicationGroup_TrustList_CloseAndUpdate_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultApplicationGroup_TrustList_CloseAndUpdate_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(643, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultApplicationGroup_TrustList_AddCertificate_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultApplicationGroup_TrustList_AddCertificate_InputArguments = new NormeTra.UaBase.ExpandedNodeId(645, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultApplicationGroup_TrustList_RemoveCertificate_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultApplicationGroup_TrustList_RemoveCertificate_InputArguments = new NormeTra.UaBase.ExpandedNodeId(647, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultApplicationGroup_CertificateTypes
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultApplicationGroup_CertificateTypes = new NormeTra.UaBase.ExpandedNodeId(648, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultHttpsGroup_TrustList_Size
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultHttpsGroup_TrustList_Size = new NormeTra.UaBase.ExpandedNodeId(651, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultHttpsGroup_TrustList_Writable
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultHttpsGroup_TrustList_Writable = new NormeTra.UaBase.ExpandedNodeId(652, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultHttpsGroup_TrustList_UserWritable
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultHttpsGroup_TrustList_UserWritable = new NormeTra.UaBase.ExpandedNodeId(653, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultHttpsGroup_TrustList_OpenCount
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultHttpsGroup_TrustList_OpenCount = new NormeTra.UaBase.ExpandedNodeId(654, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultHttpsGroup_TrustList_Open_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultHttpsGroup_TrustList_Open_InputArguments = new NormeTra.UaBase.ExpandedNodeId(657, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultHttpsGroup_TrustList_Open_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultHttpsGroup_TrustList_Open_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(658, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultHttpsGroup_TrustList_Close_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultHttpsGroup_TrustList_Close_InputArguments = new NormeTra.UaBase.ExpandedNodeId(660, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultHttpsGroup_TrustList_Read_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultHttpsGroup_TrustList_Read_InputArguments = new NormeTra.UaBase.ExpandedNodeId(662, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultHttpsGroup_TrustList_Read_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultHttpsGroup_TrustList_Read_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(663, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultHttpsGroup_TrustList_Write_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultHttpsGroup_TrustList_Write_InputArguments = new NormeTra.UaBase.ExpandedNodeId(665, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultHttpsGroup_TrustList_GetPosition_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultHttpsGroup_TrustList_GetPosition_InputArguments = new NormeTra.UaBase.ExpandedNodeId(667, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultHttpsGroup_TrustList_GetPosition_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultHttpsGroup_TrustList_GetPosition_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(668, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultHttpsGroup_TrustList_SetPosition_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultHttpsGroup_TrustList_SetPosition_InputArguments = new NormeTra.UaBase.ExpandedNodeId(670, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultHttpsGroup_TrustList_LastUpdateTime
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultHttpsGroup_TrustList_LastUpdateTime = new NormeTra.UaBase.ExpandedNodeId(671, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultHttpsGroup_TrustList_OpenWithMasks_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultHttpsGroup_TrustList_OpenWithMasks_InputArguments = new NormeTra.UaBase.ExpandedNodeId(673, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultHttpsGroup_TrustList_OpenWithMasks_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultHttpsGroup_TrustList_OpenWithMasks_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(674, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultHttpsGroup_TrustList_CloseAndUpdate_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultHttpsGroup_TrustList_CloseAndUpdate_InputArguments = new NormeTra.UaBase.ExpandedNodeId(676, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultHttpsGroup_TrustList_CloseAndUpdate_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultHttpsGroup_TrustList_CloseAndUpdate_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(677, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultHttpsGroup_TrustList_AddCertificate_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultHttpsGroup_TrustList_AddCertificate_InputArguments = new NormeTra.UaBase.ExpandedNodeId(679, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultHttpsGroup_TrustList_RemoveCertificate_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultHttpsGroup_TrustList_RemoveCertificate_InputArguments = new NormeTra.UaBase.ExpandedNodeId(681, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultHttpsGroup_CertificateTypes
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultHttpsGroup_CertificateTypes = new NormeTra.UaBase.ExpandedNodeId(682, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_Size
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_Size = new NormeTra.UaBase.ExpandedNodeId(685, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_Writable
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_Writable = new NormeTra.UaBase.ExpandedNodeId(686, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_UserWritable
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_UserWritable = new NormeTra.UaBase.ExpandedNodeId(687, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_OpenCount
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_OpenCount = new NormeTra.UaBase.ExpandedNodeId(688, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_Open_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_Open_InputArguments = new NormeTra.UaBase.ExpandedNodeId(691, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_Open_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_Open_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(692, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_Close_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_Close_InputArguments = new NormeTra.UaBase.ExpandedNodeId(694, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_Read_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_Read_InputArguments = new NormeTra.UaBase.ExpandedNodeId(696, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_Read_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_Read_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(697, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_Write_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_Write_InputArguments = new NormeTra.UaBase.ExpandedNodeId(699, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_GetPosition_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_GetPosition_InputArguments = new NormeTra.UaBase.ExpandedNodeId(701, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_GetPosition_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_GetPosition_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(702, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_SetPosition_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_SetPosition_InputArguments = new NormeTra.UaBase.ExpandedNodeId(704, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_LastUpdateTime
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_LastUpdateTime = new NormeTra.UaBase.ExpandedNodeId(705, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_OpenWithMasks_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_OpenWithMasks_InputArguments = new NormeTra.UaBase.ExpandedNodeId(707, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_OpenWithMasks_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_OpenWithMasks_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(708, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_CloseAndUpdate_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_CloseAndUpdate_InputArguments = new NormeTra.UaBase.ExpandedNodeId(710, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_CloseAndUpdate_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_CloseAndUpdate_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(711, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_AddCertificate_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_AddCertificate_InputArguments = new NormeTra.UaBase.ExpandedNodeId(713, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_RemoveCertificate_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultUserTokenGroup_TrustList_RemoveCertificate_InputArguments = new NormeTra.UaBase.ExpandedNodeId(715, "http://opcfoundation.org/UA/GDS/");

        // Directory_CertificateGroups_DefaultUserTokenGroup_CertificateTypes
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultUserTokenGroup_CertificateTypes = new NormeTra.UaBase.ExpandedNodeId(716, "http://opcfoundation.org/UA/GDS/");

        // Directory_StartSigningRequest_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_StartSigningRequest_InputArguments = new NormeTra.UaBase.ExpandedNodeId(158, "http://opcfoundation.org/UA/GDS/");

        // Directory_StartSigningRequest_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_StartSigningRequest_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(159, "http://opcfoundation.org/UA/GDS/");

        // Directory_StartNewKeyPairRequest_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_StartNewKeyPairRequest_InputArguments = new NormeTra.UaBase.ExpandedNodeId(155, "http://opcfoundation.org/UA/GDS/");

        // Directory_StartNewKeyPairRequest_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_StartNewKeyPairRequest_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(156, "http://opcfoundation.org/UA/GDS/");

        // Directory_FinishRequest_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_FinishRequest_InputArguments = new NormeTra.UaBase.ExpandedNodeId(164, "http://opcfoundation.org/UA/GDS/");

        // Directory_FinishRequest_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_FinishRequest_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(165, "http://opcfoundation.org/UA/GDS/");

        // Directory_RevokeCertificate_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_RevokeCertificate_InputArguments = new NormeTra.UaBase.ExpandedNodeId(15006, "http://opcfoundation.org/UA/GDS/");

        // Directory_GetCertificateGroups_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_GetCertificateGroups_InputArguments = new NormeTra.UaBase.ExpandedNodeId(509, "http://opcfoundation.org/UA/GDS/");

        // Directory_GetCertificateGroups_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_GetCertificateGroups_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(510, "http://opcfoundation.org/UA/GDS/");

        // Directory_GetTrustList_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_GetTrustList_InputArguments = new NormeTra.UaBase.ExpandedNodeId(205, "http://opcfoundation.org/UA/GDS/");

        // Directory_GetTrustList_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_GetTrustList_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(206, "http://opcfoundation.org/UA/GDS/");

        // Directory_GetCertificateStatus_InputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_GetCertificateStatus_InputArguments = new NormeTra.UaBase.ExpandedNodeId(226, "http://opcfoundation.org/UA/GDS/");

        // Directory_GetCertificateStatus_OutputArguments
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_GetCertificateStatus_OutputArguments = new NormeTra.UaBase.ExpandedNodeId(227, "http://opcfoundation.org/UA/GDS/");

        // OpcUaGds_BinarySchema
        public static readonly NormeTra.UaBase.ExpandedNodeId OpcUaGds_BinarySchema = new NormeTra.UaBase.ExpandedNodeId(135, "http://opcfoundation.org/UA/GDS/");

        // OpcUaGds_BinarySchema_NamespaceUri
        public static readonly NormeTra.UaBase.ExpandedNodeId OpcUaGds_BinarySchema_NamespaceUri = new NormeTra.UaBase.ExpandedNodeId(137, "http://opcfoundation.org/UA/GDS/");

        // OpcUaGds_BinarySchema_Deprecated
        public static readonly NormeTra.UaBase.ExpandedNodeId OpcUaGds_BinarySchema_Deprecated = new NormeTra.UaBase.ExpandedNodeId(8002, "http://opcfoundation.org/UA/GDS/");

        // OpcUaGds_BinarySchema_ApplicationRecordDataType
        public static readonly NormeTra.UaBase.ExpandedNodeId OpcUaGds_BinarySchema_ApplicationRecordDataType = new NormeTra.UaBase.ExpandedNodeId(138, "http://opcfoundation.org/UA/GDS/");

        // OpcUaGds_XmlSchema
        public static readonly NormeTra.UaBase.ExpandedNodeId OpcUaGds_XmlSchema = new NormeTra.UaBase.ExpandedNodeId(128, "http://opcfoundation.org/UA/GDS/");

        // OpcUaGds_XmlSchema_NamespaceUri
        public static readonly NormeTra.UaBase.ExpandedNodeId OpcUaGds_XmlSchema_NamespaceUri = new NormeTra.UaBase.ExpandedNodeId(130, "http://opcfoundation.org/UA/GDS/");

        // OpcUaGds_XmlSchema_Deprecated
        public static readonly NormeTra.UaBase.ExpandedNodeId OpcUaGds_XmlSchema_Deprecated = new NormeTra.UaBase.ExpandedNodeId(8004, "http://opcfoundation.org/UA/GDS/");

        // OpcUaGds_XmlSchema_ApplicationRecordDataType
        public static readonly NormeTra.UaBase.ExpandedNodeId OpcUaGds_XmlSchema_ApplicationRecordDataType = new NormeTra.UaBase.ExpandedNodeId(131, "http://opcfoundation.org/UA/GDS/");

    }
}
