namespace NormeTra.UaServer
{
    #region IExtensionFieldsMethods Interface
    /// <summary>
    /// An interface to an object that implements the standard extension fields methods.
    /// </summary>
    public interface IExtensionFieldsMethods
    {
        /// <summary>
        /// Called when the AddExtensionField method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="FieldName">The FieldName.</param>
        /// <param name="FieldValue">The FieldValue.</param>
        /// <param name="FieldId">The FieldId.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode AddExtensionField(
            RequestContext context,
            ExtensionFieldsModel model,
            NormeTra.UaBase.QualifiedName FieldName,
            NormeTra.UaBase.Variant FieldValue,
            out NormeTra.UaBase.NodeId FieldId);

        /// <summary>
        /// Called when the RemoveExtensionField method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="FieldId">The FieldId.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode RemoveExtensionField(
            RequestContext context,
            ExtensionFieldsModel model,
            NormeTra.UaBase.NodeId FieldId);
    }
    #endregion

}
