namespace NormeTra.UaBase
{
    #region BinaryEncodingSupport Enumeration
#if (!OPCUA_EXCLUDE_BinaryEncodingSupport)
    /// <summary>
    /// DEPRECATED in v1.03. The DataTypeDefinition Attribute should be used instead. If defined 
    /// available encodings information are provided through a ReferenceType named HasEncoding.
    /// Defines supported binary encodings for a data type.
    /// </summary>
    public enum BinaryEncodingSupport
    {
        /// <summary>
        /// Optional.
        /// </summary>
        Optional = 0,
        
        /// <summary>
        /// Required.
        /// </summary>
        Required = 1,

        /// <summary>
        /// Is not defined.
        /// </summary>
        None = 2
    }
#endif
    #endregion
}
