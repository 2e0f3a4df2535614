namespace NormeTra.UaServer
{
    #region IFileDirectoryMethods Interface
    /// <summary>
    /// An interface to an object that implements the standard file directory methods.
    /// </summary>
    public interface IFileDirectoryMethods
    {
        /// <summary>
        /// Called when the CreateDirectory method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="DirectoryName">Name of the directory.</param>
        /// <param name="DirectoryNodeId">The directory node id.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode CreateDirectory(
            RequestContext context,
            FileDirectoryModel model,
            string DirectoryName,
            out NormeTra.UaBase.NodeId DirectoryNodeId);

        /// <summary>
        /// Called when the CreateFile method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="FileName">Name of the file.</param>
        /// <param name="RequestFileOpen">if set to <c>true</c> if the file should be opened for writing.</param>
        /// <param name="FileNodeId">The file node id.</param>
        /// <param name="FileHandle">The file handle.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode CreateFile(
            RequestContext context,
            FileDirectoryModel model,
            string FileName,
            bool RequestFileOpen,
            out NormeTra.UaBase.NodeId FileNodeId,
            out uint FileHandle);

        /// <summary>
        /// Called when the DeleteFileSystemObject method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="ObjectToDelete">The node id of the object to delete.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode DeleteFileSystemObject(
            RequestContext context,
            FileDirectoryModel model,
            NormeTra.UaBase.NodeId ObjectToDelete);

        /// <summary>
        /// Called when the MoveOrCopy method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="ObjectToMoveOrCopy">The node id of the object to move or copy.</param>
        /// <param name="TargetDirectory">The node id for the target directory.</param>
        /// <param name="CreateCopy">if set to <c>true</c> a copy should be created; otherwise moved.</param>
        /// <param name="NewName">The new name to use. If null the old name is used.</param>
        /// <param name="NewNodeId">The new node id.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode MoveOrCopy(
            RequestContext context,
            FileDirectoryModel model,
            NormeTra.UaBase.NodeId ObjectToMoveOrCopy,
            NormeTra.UaBase.NodeId TargetDirectory,
            bool CreateCopy,
            string NewName,
            out NormeTra.UaBase.NodeId NewNodeId);
    }
    #endregion




}
