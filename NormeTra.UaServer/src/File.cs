namespace NormeTra.UaServer
{
    #region IFileMethods Interface
    /// <summary>
    /// An interface to an object that implements the standard file methods.
    /// </summary>
    public interface IFileMethods
    {
        /// <summary>
        /// Called when the Close method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="FileHandle">The file handle.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode Close(RequestContext context, FileModel model, uint FileHandle);

        /// <summary>
        /// Called when the GetPosition method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="FileHandle">The file handle.</param>
        /// <param name="Position">The current position.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode GetPosition(RequestContext context, FileModel model, uint FileHandle, out ulong Position);

        /// <summary>
        /// Called when the Open method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="Mode">The open mode.</param>
        /// <param name="FileHandle">The file handle.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode Open(RequestContext context, FileModel model, byte Mode, out uint FileHandle);

        /// <summary>
        /// Called when the Read method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="FileHandle">The file handle.</param>
        /// <param name="Length">The number of bytes to read.</param>
        /// <param name="Data">The data read.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode Read(RequestContext context, FileModel model, uint FileHandle, int Length, out byte[] Data);

        /// <summary>
        /// Called when the SetPosition method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="FileHandle">The file handle.</param>
        /// <param name="Position">The new position.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode SetPosition(RequestContext context, FileModel model, uint FileHandle, ulong Position);

        /// <summary>
        /// Called when the Write method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="FileHandle">The file handle.</param>
        /// <param name="Data">The data to write.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode Write(RequestContext context, FileModel model, uint FileHandle, byte[] Data);
    }
    #endregion

    #region IAddressSpaceFileMethods Interface
    /// <summary>
    /// An interface to an object that implements the standard address space file methods.
    /// </summary>
    public interface IAddressSpaceFileMethods : IFileMethods
    {
        /// <summary>
        /// Called when the ExportNamespace method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode ExportNamespace(RequestContext context, AddressSpaceFileModel model);
    }
    #endregion

    #region IFileTransferStateMachineMethods Interface
    /// <summary>
    /// An interface to an object that implements the standard file transfer state machine methods.
    /// </summary>
    public interface IFileTransferStateMachineMethods
    {
        /// <summary>
        /// Called when the Reset method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode Reset(RequestContext context, FileTransferStateMachineModel model);
    }
    #endregion

}
