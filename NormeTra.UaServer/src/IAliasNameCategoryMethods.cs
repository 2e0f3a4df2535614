namespace NormeTra.UaServer
{
    #region IAliasNameCategoryMethods Interface
    /// <summary>
    /// An interface to an object that implements the standard alias name category methods.
    /// </summary>
    public interface IAliasNameCategoryMethods
    {
        /// <summary>
        /// Called when the FindAlias method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="AliasNameSearchPattern">The AliasNameSearchPattern.</param>
        /// <param name="ReferenceTypeFilter">The ReferenceTypeFilter.</param>
        /// <param name="AliasNodeList">The AliasNodeList.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode FindAlias(
            RequestContext context,
            AliasNameCategoryModel model,
            string AliasNameSearchPattern,
            NormeTra.UaBase.NodeId ReferenceTypeFilter,
            out NormeTra.UaBase.AliasNameDataType[] AliasNodeList);
    }
    #endregion

}
