namespace NormeTra.UaServer
{
    #region BindMode Enumeration
    /// <summary>
    /// An enumeration that specifies behavior of a model/node attribute binding.
    /// </summary>
    public enum BindMode
    {
        /// <summary>
        /// No direct binding. The value from the model is provided as default if an attribute is not read from the local node manager or a remote uri.
        /// </summary>
        None,

        /// <summary>
        /// A one-directional binding. The value from the model will override the local node / remote uri values.
        /// </summary>
        FromModelToNode,

        /// <summary>
        /// A two-directional binding. A value from the model will override the local node / remote uri values. A changed value at the local node or from remote uri reads will be written back to the model.
        /// </summary>
        TwoWay,

        /// <summary>
        /// A one-directional binding. Values written to the node are passed to the model; the model does not write the node.
        /// </summary>
        FromNodeToModel
    }
    #endregion




}
