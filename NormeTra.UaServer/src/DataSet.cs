namespace NormeTra.UaServer
{
    #region IDataSetFolderMethods Interface
    /// <summary>
    /// An interface to an object that implements the standard data set folder methods.
    /// </summary>
    public interface IDataSetFolderMethods
    {
        /// <summary>
        /// Called when the AddDataSetFolder method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="Name">The Name.</param>
        /// <param name="DataSetFolderNodeId">The DataSetFolderNodeId.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode AddDataSetFolder(
            RequestContext context,
            DataSetFolderModel model,
            string Name,
            out NormeTra.UaBase.NodeId DataSetFolderNodeId);

        /// <summary>
        /// Called when the AddPublishedDataItems method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="Name">The Name.</param>
        /// <param name="FieldNameAliases">The FieldNameAliases.</param>
        /// <param name="FieldFlags">The FieldFlags.</param>
        /// <param name="VariablesToAdd">The VariablesToAdd.</param>
        /// <param name="DataSetNodeId">The DataSetNodeId.</param>
        /// <param name="ConfigurationVersion">The ConfigurationVersion.</param>
        /// <param name="AddResults">The AddResults.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode AddPublishedDataItems(
            RequestContext context,
            DataSetFolderModel model,
            string Name,
            string[] FieldNameAliases,
            NormeTra.UaBase.DataSetFieldFlags[] FieldFlags,
            NormeTra.UaBase.PublishedVariableDataType[] VariablesToAdd,
            out NormeTra.UaBase.NodeId DataSetNodeId,
            out NormeTra.UaBase.ConfigurationVersionDataType ConfigurationVersion,
            out NormeTra.UaBase.StatusCode[] AddResults);

        /// <summary>
        /// Called when the AddPublishedDataItemsTemplate method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="Name">The Name.</param>
        /// <param name="DataSetMetaData">The DataSetMetaData.</param>
        /// <param name="VariablesToAdd">The VariablesToAdd.</param>
        /// <param name="DataSetNodeId">The DataSetNodeId.</param>
        /// <param name="AddResults">The AddResults.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode AddPublishedDataItemsTemplate(
            RequestContext context,
            DataSetFolderModel model,
            string Name,
            NormeTra.UaBase.DataSetMetaDataType DataSetMetaData,
            NormeTra.UaBase.PublishedVariableDataType[] VariablesToAdd,
            out NormeTra.UaBase.NodeId DataSetNodeId,
            out NormeTra.UaBase.StatusCode[] AddResults);

        /// <summary>
        /// Called when the AddPublishedEvents method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="Name">The Name.</param>
        /// <param name="EventNotifier">The EventNotifier.</param>
        /// <param name="FieldNameAliases">The FieldNameAliases.</param>
        /// <param name="FieldFlags">The FieldFlags.</param>
        /// <param name="SelectedFields">The SelectedFields.</param>
        /// <param name="Filter">The Filter.</param>
        /// <param name="ConfigurationVersion">The ConfigurationVersion.</param>
        /// <param name="DataSetNodeId">The DataSetNodeId.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode AddPublishedEvents(
            RequestContext context,
            DataSetFolderModel model,
            string Name,
            NormeTra.UaBase.NodeId EventNotifier,
            string[] FieldNameAliases,
            NormeTra.UaBase.DataSetFieldFlags[] FieldFlags,
            NormeTra.UaBase.SimpleAttributeOperand[] SelectedFields,
            NormeTra.UaBase.ContentFilter Filter,
            out NormeTra.UaBase.ConfigurationVersionDataType ConfigurationVersion,
            out NormeTra.UaBase.NodeId DataSetNodeId);

        /// <summary>
        /// Called when the AddPublishedEventsTemplate method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="Name">The Name.</param>
        /// <param name="DataSetMetaData">The DataSetMetaData.</param>
        /// <param name="EventNotifier">The EventNotifier.</param>
        /// <param name="SelectedFields">The SelectedFields.</param>
        /// <param name="Filter">The Filter.</param>
        /// <param name="DataSetNodeId">The DataSetNodeId.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode AddPublishedEventsTemplate(
            RequestContext context,
            DataSetFolderModel model,
            string Name,
            NormeTra.UaBase.DataSetMetaDataType DataSetMetaData,
            NormeTra.UaBase.NodeId EventNotifier,
            NormeTra.UaBase.SimpleAttributeOperand[] SelectedFields,
            NormeTra.UaBase.ContentFilter Filter,
            out NormeTra.UaBase.NodeId DataSetNodeId);

        /// <summary>
        /// Called when the RemoveDataSetFolder method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="DataSetFolderNodeId">The DataSetFolderNodeId.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode RemoveDataSetFolder(
            RequestContext context,
            DataSetFolderModel model,
            NormeTra.UaBase.NodeId DataSetFolderNodeId);

        /// <summary>
        /// Called when the RemovePublishedDataSet method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="DataSetNodeId">The DataSetNodeId.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode RemovePublishedDataSet(
            RequestContext context,
            DataSetFolderModel model,
            NormeTra.UaBase.NodeId DataSetNodeId);
    }
    #endregion

    #region IDataSetLocator Interface
    /// <summary>
    /// An interface to an object that finds published and subscribed data sets by name.
    /// </summary>
    internal interface IDataSetLocator
    {
        /// <summary>
        /// Finds the published data set with the specified name.
        /// </summary>
        /// <param name="name">The name of the data set.</param>
        /// <returns>The published data set.</returns>
        IPublishedDataSet FindPublishedDataSet(string name);

        /// <summary>
        /// Finds the subscribed data set with the specified name.
        /// </summary>
        /// <param name="name">The name of the data set.</param>
        /// <returns>The subscribed data set.</returns>
        ISubscribedDataSet FindSubscribedDataSet(string name);
    }
    #endregion

    #region IDataSetReaderMethods Interface
    /// <summary>
    /// An interface to an object that implements the standard data set reader methods.
    /// </summary>
    public interface IDataSetReaderMethods
    {
        /// <summary>
        /// Called when the CreateDataSetMirror method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="ParentNodeName">The ParentNodeName.</param>
        /// <param name="RolePermissions">The RolePermissions.</param>
        /// <param name="ParentNodeId">The ParentNodeId.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode CreateDataSetMirror(
            RequestContext context,
            DataSetReaderModel model,
            string ParentNodeName,
            NormeTra.UaBase.RolePermissionType[] RolePermissions,
            out NormeTra.UaBase.NodeId ParentNodeId);

        /// <summary>
        /// Called when the CreateTargetVariables method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="ConfigurationVersion">The ConfigurationVersion.</param>
        /// <param name="TargetVariablesToAdd">The TargetVariablesToAdd.</param>
        /// <param name="AddResults">The AddResults.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode CreateTargetVariables(
            RequestContext context,
            DataSetReaderModel model,
            NormeTra.UaBase.ConfigurationVersionDataType ConfigurationVersion,
            NormeTra.UaBase.FieldTargetDataType[] TargetVariablesToAdd,
            out NormeTra.UaBase.StatusCode[] AddResults);
    }
    #endregion

}
