/*
 * Holds numeric node identifiers for objects in the GDS namespace, each built once at type
 * initialization as a static readonly ExpandedNodeId from a uint id and the GDS namespace URI.
 * Each id carries the URI rather than a namespace index, so it stays valid whatever index a
 * namespace table gives that URI, and turning it into a local NodeId needs that table. Entries are
 * listed by ascending numeric id, so related entries, such as one type's encodings, end up apart.
 * The class has no methods and no mutable fields; every reader gets the same instances.
 */
namespace NormeTra.UaGds
{
    /// <summary>
    /// The NodeIds of the Object nodes that the OPC UA GDS specification defines.
    /// </summary>
    public static class ObjectIds
    {
        /// <summary>
        /// The DirectoryType_ entries name members as declared on a type, while the Directory_
        /// entries below name the matching members of the Directory object itself. The two sets
        /// have different ids: Applications is 14 on the type and 142 on the object, so swapping
        /// one for the other addresses a different node.
        /// </summary>
        public static readonly NormeTra.UaBase.ExpandedNodeId DirectoryType_Applications = new NormeTra.UaBase.ExpandedNodeId(14u, "http://opcfoundation.org/UA/GDS/");
        public static readonly NormeTra.UaBase.ExpandedNodeId KeyCredentialManagementFolderType_ServiceName_Placeholder = new NormeTra.UaBase.ExpandedNodeId(61u, "http://opcfoundation.org/UA/GDS/");
        /// <summary>
        /// The XML (127), binary (134) and JSON (8001) encoding ids of ApplicationRecordDataType,
        /// whose DataType id is 1 in DataTypeIds, are spread across the list by the ascending-id
        /// order. They match the kind of id that the encodeable classes return from
        /// BinaryEncodingId and XmlEncodingId.
        /// </summary>
        public static readonly NormeTra.UaBase.ExpandedNodeId ApplicationRecordDataType_Encoding_DefaultXml = new NormeTra.UaBase.ExpandedNodeId(127u, "http://opcfoundation.org/UA/GDS/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ApplicationRecordDataType_Encoding_DefaultBinary = new NormeTra.UaBase.ExpandedNodeId(134u, "http://opcfoundation.org/UA/GDS/");
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory = new NormeTra.UaBase.ExpandedNodeId(141u, "http://opcfoundation.org/UA/GDS/");
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_Applications = new NormeTra.UaBase.ExpandedNodeId(142u, "http://opcfoundation.org/UA/GDS/");
        public static readonly NormeTra.UaBase.ExpandedNodeId AuthorizationServicesFolderType_ServiceName_Placeholder = new NormeTra.UaBase.ExpandedNodeId(234u, "http://opcfoundation.org/UA/GDS/");
        /// <summary>
        /// Ids along one member path are not computed from the path. Here 511, 512 and 513 run in
        /// sequence, but under Directory the ids jump from 616 to 649 for DefaultHttpsGroup, so a
        /// new entry's id cannot be inferred from its neighbours.
        /// </summary>
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups = new NormeTra.UaBase.ExpandedNodeId(511u, "http://opcfoundation.org/UA/GDS/");
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup = new NormeTra.UaBase.ExpandedNodeId(512u, "http://opcfoundation.org/UA/GDS/");
        public static readonly NormeTra.UaBase.ExpandedNodeId CertificateDirectoryType_CertificateGroups_DefaultApplicationGroup_TrustList = new NormeTra.UaBase.ExpandedNodeId(513u, "http://opcfoundation.org/UA/GDS/");
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups = new NormeTra.UaBase.ExpandedNodeId(614u, "http://opcfoundation.org/UA/GDS/");
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultApplicationGroup = new NormeTra.UaBase.ExpandedNodeId(615u, "http://opcfoundation.org/UA/GDS/");
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultApplicationGroup_TrustList = new NormeTra.UaBase.ExpandedNodeId(616u, "http://opcfoundation.org/UA/GDS/");
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultHttpsGroup = new NormeTra.UaBase.ExpandedNodeId(649u, "http://opcfoundation.org/UA/GDS/");
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultHttpsGroup_TrustList = new NormeTra.UaBase.ExpandedNodeId(650u, "http://opcfoundation.org/UA/GDS/");
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultUserTokenGroup = new NormeTra.UaBase.ExpandedNodeId(683u, "http://opcfoundation.org/UA/GDS/");
        public static readonly NormeTra.UaBase.ExpandedNodeId Directory_CertificateGroups_DefaultUserTokenGroup_TrustList = new NormeTra.UaBase.ExpandedNodeId(684u, "http://opcfoundation.org/UA/GDS/");
        public static readonly NormeTra.UaBase.ExpandedNodeId OPCUAGDSNamespaceMetadata = new NormeTra.UaBase.ExpandedNodeId(721u, "http://opcfoundation.org/UA/GDS/");
        public static readonly NormeTra.UaBase.ExpandedNodeId AuthorizationServices = new NormeTra.UaBase.ExpandedNodeId(959u, "http://opcfoundation.org/UA/GDS/");
        public static readonly NormeTra.UaBase.ExpandedNodeId KeyCredentialManagement = new NormeTra.UaBase.ExpandedNodeId(1008u, "http://opcfoundation.org/UA/GDS/");
        /// <summary>
        /// Each WellKnownRole entry is a separate field, and nothing in this class groups them, so
        /// code that needs all five roles must name each one.
        /// </summary>
        public static readonly NormeTra.UaBase.ExpandedNodeId WellKnownRole_DiscoveryAdmin = new NormeTra.UaBase.ExpandedNodeId(1661u, "http://opcfoundation.org/UA/GDS/");
        public static readonly NormeTra.UaBase.ExpandedNodeId WellKnownRole_CertificateAuthorityAdmin = new NormeTra.UaBase.ExpandedNodeId(1680u, "http://opcfoundation.org/UA/GDS/");
        public static readonly NormeTra.UaBase.ExpandedNodeId WellKnownRole_RegistrationAuthorityAdmin = new NormeTra.UaBase.ExpandedNodeId(1699u, "http://opcfoundation.org/UA/GDS/");
        public static readonly NormeTra.UaBase.ExpandedNodeId WellKnownRole_KeyCredentialAdmin = new NormeTra.UaBase.ExpandedNodeId(1718u, "http://opcfoundation.org/UA/GDS/");
        public static readonly NormeTra.UaBase.ExpandedNodeId WellKnownRole_AuthorizationServiceAdmin = new NormeTra.UaBase.ExpandedNodeId(1737u, "http://opcfoundation.org/UA/GDS/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ApplicationRecordDataType_Encoding_DefaultJson = new NormeTra.UaBase.ExpandedNodeId(8001u, "http://opcfoundation.org/UA/GDS/");
    }
}
