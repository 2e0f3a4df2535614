namespace NormeTra.UaServer
{
    #region IAdvancedNodeManager Class

    /// <summary>
    /// An interface to support browsing of complex address space structures.
    /// </summary>
    public interface IAdvancedNodeManager
    {
        /// <summary>
        /// Gets the flags specifying the methods which are supported by the node manager.
        /// </summary>
        /// <value>The flags specifying the methods which are supported by the node manager.</value>
        AdvancedNodeManagerMethods SupportedMethods { get; }

        /// <summary>
        /// Returns the metadata for a node.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="browseHandle">The handle of the node from a Browse request.</param>
        /// <param name="fieldsToReturn">A bit mask specifying the metadata fields to return.</param>
        /// <param name="nodeClassFilter">A filter that restricts the results of a GetNodeMetadata call to nodes with a specified node class.</param>
        /// <returns>The metadata for a node.</returns>
        /// <exception cref="UaServices.ServiceResultException"></exception>
        NodeMetadata GetNodeMetadata(
            RequestContext context,
            BrowseHandle browseHandle,
            NodeMetadataMask fieldsToReturn,
            NormeTra.UaBase.NodeClass nodeClassFilter);

        /// <summary>
        /// Returns the attributes for a node.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="browseHandle">The handle of the node from a Browse request.</param>
        /// <param name="expectedNodeClass">The criterium for the node class to return.</param>
        /// <returns>The attributes for a node.</returns>
        /// <exception cref="UaServices.ServiceResultException"></exception>
        NormeTra.UaBase.Node GetNodeAttributes(
            RequestContext context,
            BrowseHandle browseHandle,
            NormeTra.UaBase.NodeClass expectedNodeClass);

        /// <summary>
        /// Returns the data value for the node.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeHandle">The node handle.</param>
        /// <returns>The read data value.</returns>
        /// <exception cref="UaServices.ServiceResultException"></exception>
        NormeTra.UaBase.DataValue ReadAttribute(RequestContext context, NodeAttributeHandle nodeHandle);

        /// <summary>
        /// Reads the value of the specified component of a node.
        /// </summary>
        /// <typeparam name="T">Type of the read value.</typeparam>
        /// <param name="context">The context.</param>
        /// <param name="nodeHandle">The node from which the value shall be read.</param>
        /// <param name="componentName">The name of the component for which the value shall be read.</param>
        /// <param name="defaultValue">Returned as value if the read value could not be converted to the expected type.</param>
        /// <returns>The converted value of the component or the defaultValue.</returns>
        /// <exception cref="UaServices.ServiceResultException"></exception>
        T ReadValue<T>(RequestContext context, NodeAttributeHandle nodeHandle, NormeTra.UaBase.QualifiedName componentName, T defaultValue);

        /// <summary>
        /// Reads the value of the component at the end of a browse path.
        /// </summary>
        /// <typeparam name="T">Type of the read value.</typeparam>
        /// <param name="context">The context.</param>
        /// <param name="nodeHandle">The node from which the value shall be read.</param>
        /// <param name="browsePath">The browse path from the node to the component for which the value shall be read.</param>
        /// <param name="defaultValue">Returned as value if the read value could not be converted to the expected type.</param>
        /// <returns>The converted value of the component or the defaultValue.</returns>
        /// <exception cref="UaServices.ServiceResultException"></exception>
        T ReadValue<T>(RequestContext context, NodeAttributeHandle nodeHandle, NormeTra.UaBase.QualifiedName[] browsePath, T defaultValue);

        /// <summary>
        /// Writes the value to the Node. If no value is valid for the attribute null shall be returned.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeHandle">The handle of the node to write.</param>
        /// <param name="valueToWrite">The value to write for the Node.</param>
        /// <returns>
        /// The status of the write operation or null if no value is valid for the attribute.
        /// </returns>
        /// <exception cref="UaServices.ServiceResultException">If the write operation failed.</exception>
        System.Nullable<NormeTra.UaBase.StatusCode> WriteAttribute(RequestContext context, NodeAttributeHandle nodeHandle, NormeTra.UaBase.Variant valueToWrite);

        /// <summary>
        /// Write the value of the component.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeHandle">The node which contains the component.</param>
        /// <param name="componentName">The name of the component to write.</param>
        /// <param name="valueToWrite">The value to write for the component.</param>
        /// <returns>The status of the write operation.</returns>
        /// <exception cref="UaServices.ServiceResultException"></exception>
        NormeTra.UaBase.StatusCode WriteValue(RequestContext context, NodeAttributeHandle nodeHandle, NormeTra.UaBase.QualifiedName componentName, NormeTra.UaBase.Variant valueToWrite);

        /// <summary>
        /// Write the value at the end of a browse path.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeHandle">The node which contains the component.</param>
        /// <param name="browsePath">The browse path from the node to the component.</param>
        /// <param name="valueToWrite">The value to write for the component.</param>
        /// <returns>The status of the write operation.</returns>
        /// <exception cref="UaServices.ServiceResultException"></exception>
        NormeTra.UaBase.StatusCode WriteValue(
            RequestContext context,
            NodeAttributeHandle nodeHandle,
            NormeTra.UaBase.QualifiedName[] browsePath,
            NormeTra.UaBase.Variant valueToWrite);
    }
    #endregion

    #region AdvancedNodeManagerMethods Enumeration
    /// <summary>
    /// Specifies the methods provided by the Node Manager.
    /// </summary>
    [System.Flags]
    public enum AdvancedNodeManagerMethods: int
    {
        /// <summary>
        /// The GetNodeMetadata method is supported.
        /// </summary>
        GetNodeMetadata = 0x1,

        /// <summary>
        /// The GetNodeAttributes method is supported.
        /// </summary>
        GetNodeAttributes = 0x2,

        /// <summary>
        /// The ReadAttribute method is supported.
        /// </summary>
        ReadAttribute = 0x4,

        /// <summary>
        /// The ReadValueWithName method is supported.
        /// </summary>
        ReadValueWithName = 0x8,

        /// <summary>
        /// The ReadValueWithPath method is supported.
        /// </summary>
        ReadValueWithPath = 0x10,

        /// <summary>
        /// The WriteAttribute method is supported.
        /// </summary>
        WriteAttribute = 0x20,

        /// <summary>
        /// The WriteValueWithName method is supported.
        /// </summary>
        WriteValueWithName = 0x40,

        /// <summary>
        /// The WriteValueWithPath method is supported.
        /// </summary>
        WriteValueWithPath = 0x80
    }
    #endregion

}
