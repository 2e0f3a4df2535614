namespace NormeTra.UaGds
{
    /// <summary>
    /// The NodeIds of the DataType nodes that the OPC UA GDS specification defines.
    /// </summary>
    public static class DataTypeIds
    {
        public static readonly NormeTra.UaBase.ExpandedNodeId ApplicationRecordDataType = new NormeTra.UaBase.ExpandedNodeId(1u, "http://opcfoundation.org/UA/GDS/");
    }
}
