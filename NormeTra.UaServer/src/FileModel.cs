#region Using Directives

#pragma warning disable 4014

using System;
using System.Collections.Generic;
using System.IO;
using NormeTra.UaBase;
using NormeTra.UaServer;
#endregion

namespace NormeTra.UaServer
{
    #region FileModel Class
    #if (!OPCUA_EXCLUDE_FileModel)
    /// <summary>
    /// Stores an instance of the FileType ObjectType.
    /// </summary>
    [UaTypeDefinition(NodeId = 11575, NamespaceUri = Namespaces.OpcUa)]
    public class FileModel : BaseObjectModel, IFileMethods, IDisposable, IMethodDispatcher
    {        
        #region Private Fields
        #region Finalizers

        /// <summary>
        /// Dispose of any resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose of any resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_handles != null)
                {
                    Dictionary<uint, OpenFileHandle>.ValueCollection handles = m_handles.Values;

                    m_handles = null;

                    foreach (var handle in handles)
                    {
                        if (handle.Stream != null)
                        {
                            handle.Stream.Dispose();
                        }
                    }
                }
            }
        }
        #endregion
        protected object Lock = new object();

        private Dictionary<uint, OpenFileHandle> m_handles;
        private OpenFileHandle m_activeWriteHandle;
        private DateTime? m_LastModifiedTime;
        private uint? m_MaxByteStringLength;
        private string m_MimeType;
        private UInt16 m_OpenCount;
        private UInt64 m_Size;
        private bool m_UserWritable;
        private bool m_Writable;

        #endregion

        #region Event Definitions
        
        /// <summary>
        /// Raised when a client opens the file.
        /// </summary>
        public event EventHandler<OpenFileEventArgs> OpenRequested;

        /// <summary>
        /// Raised when a client closes the file.
        /// </summary>
        public event EventHandler<CloseFileEventArgs> CloseRequested;

        #endregion
        
        #region Public Properties

        /// <summary>
        /// Gets or sets the file that is being modelled. If null, the contents are not persisted between sessions.
        /// </summary>
        /// <value>
        /// The file on disk.
        /// </value>
        public FileInfo FileOnDisk { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of bytes that can be read or written in a single operation.
        /// </summary>
        /// <value>
        /// Unlimited if zero.
        /// </value>
        public int MaxFileSize { get; set; }

        /// <summary>
        /// Gets or sets the object that stores security permission for roles that can be assigned to users.
        /// </summary>
        /// <value>
        /// The node access info.
        /// </value>
        public INodeAccessInfo NodeAccessInfo { get; set; }

        /// <summary>
        /// Gets or sets the object that stores security permission for roles that can be assigned to users.
        /// </summary>
        /// <value>
        /// The role permissions.
        /// </value>
        public IRolePermissions RolePermissions { get; set; }

        /// <summary>
        /// Gets or sets the access restriction for the node.
        /// </summary>
        /// <value>
        /// The access restrictions of the node.
        /// </value>
        public AccessRestrictionType? AccessRestriction { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Opens a file in the specified mode.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="mode">The mode.</param>
        /// <param name="fileHandle">The file handle.</param>
        /// <returns>The status code.</returns>
        public virtual StatusCode Open(RequestContext context, FileModel model, byte mode, out uint fileHandle)
        {
            fileHandle = 0;

            lock (Lock)
            {
                // purge expired or closed handles.
                CleanupExpiredHandles();

                // check if file is already opened
                if (m_activeWriteHandle != null)
                {
                    // if request is for reading return a specific error
                    if (mode == 0x01)
                    {
                        return StatusCodes.BadNotReadable;
                    }

                    // otherwise return a different error.
                    return StatusCodes.BadInvalidState;
                }

                // check if readonly file is already opened
                if (m_handles != null)
                {
                    // if client requests write access it must be the only client reading the file.
                    if (mode != 0x01 && m_handles.Count > 0)
                    {
                        return StatusCodes.BadInvalidState;
                    }
                }

                // check if file is writable.
                if ((mode & 0x02) != 0)
                {
                    if (!this.Writable || !this.UserWritable)
                    {
                        return StatusCodes.BadNotWritable;
                    }
                }

                // check access restrictions
                if (this.AccessRestriction != null)
                {
                    if (!context.EvaluateAccessRestriction(this.AccessRestriction.Value))
                    {
                        return StatusCodes.BadSecurityModeInsufficient;
                    }
                }

                // check if read access is restricted.
                if ((mode & 0x01) != 0 && !this.HasAccess(context, UserAccessMask.Read))
                {
                    return StatusCodes.BadUserAccessDenied;
                }

                // check if write access is restricted.
                if ((mode & 0x0E) != 0 && !this.HasAccess(context, UserAccessMask.Write))
                {
                    return StatusCodes.BadUserAccessDenied;
                }

                // create new handle.
                var handle = new OpenFileHandle();
                handle.Mode = (FileAccessModes)mode;
                handle.Session = context.Session;

                // allow server to open the stream.
                Stream stream = null;

                if (OpenRequested != null)
                {
                    var args = new OpenFileEventArgs(context, (FileAccessModes)mode, this.FileOnDisk);

                    OpenRequested(this, args);

                    if (args.StatusCode.IsBad())
                    {
                        return args.StatusCode;
                    }

                    stream = args.Stream;
                }
                
                // open standard stream.
                if (stream == null)
                {
                    StatusCode statusCode = OpenStream(handle);

                    if (statusCode.IsBad())
                    {
                        return statusCode;
                    }
                }

                // use the stream provided by the server.
                else
                {
                    handle.Stream = stream;
                }

                SaveHandle(handle);

                fileHandle = handle.FileHandle;
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// Closes a previously opened file.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="fileHandle">The file handle.</param>
        /// <returns>The status code.</returns>
        public virtual StatusCode Close(RequestContext context, FileModel model, uint fileHandle)
        {
            lock (Lock)
            {
                // validate the handle.
                OpenFileHandle handle = FindHandle(context, fileHandle);

                // check if the stream is to be left open by the server.
                bool doNotCloseStream = false;

                // allow server to handle close.
                if (CloseRequested != null)
                {
                    var args = new CloseFileEventArgs(context, handle.Stream);
                    CloseRequested(this, args);

                    // check for an error.
                    StatusCode statusCode = args.StatusCode;

                    if (statusCode.IsBad())
                    {
                        return statusCode;
                    }

                    // check if should not close stream.
                    doNotCloseStream = args.DoNotCloseStream;
                }

                // keep the stream open if requested.
                if (doNotCloseStream)
                {
                    handle.Stream = null;
                }

                // close default stream.
                CloseHandle(handle);
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// Reads the file.
        /// </summary>
        /// <param name="context">The RequestContext.</param>
        /// <param name="model">The model.</param>
        /// <param name="fileHandle">The file handle.</param>
        /// <param name="length">The number of bytes to read.</param>
        /// <param name="data">The data returned to the client.</param>
        /// <returns>Any error code.</returns>
        public virtual StatusCode Read(RequestContext context, FileModel model, uint fileHandle, int length, out byte[] data)
        {
            // initialize output parameters.
            data = null;

            lock (Lock)
            {
                OpenFileHandle handle = FindHandle(context, fileHandle);

                if (((int)handle.Mode & 0x01) == 0)
                {
                    return new StatusCode(StatusCodes.BadInvalidState, "The file was not opened for reading.");
                }

                if (length < 0)
                {
                    throw new MethodCallArgumentException("Length", "The number of bytes to read must not be negative.");
                }

                // check for unlimited file size.
                if (this.MaxFileSize != 0)
                {
                    // adjust length.
                    if (length > this.MaxFileSize)
                    {
                        length = this.MaxFileSize;
                    }
                }

                // never read past the end of the stream.
                if (handle.Stream.CanSeek)
                {
                    long remaining = handle.Stream.Length - handle.Stream.Position;

                    if (remaining < 0)
                    {
                        remaining = 0;
                    }

                    if (length > remaining)
                    {
                        length = (int)remaining;
                    }
                }

                // allocate buffer.
                data = new byte[length];

                // read the data.
                if (length > 0)
                {
                    int bytesRead = handle.Stream.Read(data, 0, length);

                    // trim buffer.
                    if (bytesRead < length)
                    {
                        byte[] buffer = new byte[bytesRead];

                        if (bytesRead > 0)
                        {
                            Buffer.BlockCopy(data, 0, buffer, 0, bytesRead);
                        }

                        data = buffer;
                    }
                }
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// Writes the file.
        /// </summary>
        /// <param name="context">The RequestContext.</param>
        /// <param name="model">The model.</param>
        /// <param name="FileHandle">The file handle.</param>
        /// <param name="Data">The data.</param>
        /// <returns>Any error code.</returns>
        public virtual StatusCode Write(RequestContext context, FileModel model, uint FileHandle, byte[] Data)
        {
            lock (Lock)
            {
                OpenFileHandle handle = FindHandle(context, FileHandle);

                if (((int)handle.Mode & 0x02) == 0)
                {
                    return new StatusCode(StatusCodes.BadInvalidState, "The file was not opened for writing.");
                }

                if (Data != null && Data.Length > 0)
                {
                    int dataLength = Data.Length;

                    // check if unlimited.
                    if (this.MaxFileSize != 0)
                    {
                        if (dataLength > this.MaxFileSize)
                        {
                            throw new MethodCallArgumentException("Data", $"Write failed because the resulting size of the file would exceed the {this.MaxFileSize} byte limits set by the server.");
                        }

                        if (this.FileOnDisk != null)
                        {
                            if (dataLength + handle.Stream.Position > this.MaxFileSize)
                            {
                                throw new MethodCallArgumentException("Data", $"Write failed because the resulting size of the file would exceed the {this.MaxFileSize} byte limits set by the server.");
                            }
                        }
                    }

                    // write the file contents.
                    handle.Stream.Write(Data, 0, Data.Length);
                    handle.Stream.Flush();
                }
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// Sets the position.
        /// </summary>
        /// <param name="context">The RequestContext.</param>
        /// <param name="model">The model.</param>
        /// <param name="fileHandle">The file handle.</param>
        /// <param name="position">The current position.</param>
        /// <returns>Any error code.</returns>
        public virtual StatusCode SetPosition(RequestContext context, FileModel model, uint fileHandle, ulong position)
        {
            lock (Lock)
            {
                OpenFileHandle handle = FindHandle(context, fileHandle);

                // check if position exceeds file length.
                if (this.FileOnDisk != null)
                {
                    this.FileOnDisk.Refresh();

                    if (position >= (ulong)this.FileOnDisk.Length)
                    {
                        handle.Stream.Seek(0, SeekOrigin.End);
                        return StatusCodes.Good;
                    }
                }

                // check for unlimited file size.
                else if (this.MaxFileSize != 0)
                {
                    if (position > (ulong)this.MaxFileSize)
                    {
                        position = (ulong)this.MaxFileSize;
                    }
                }

                // set the position in stream.
                handle.Stream.Seek((long)position, SeekOrigin.Begin);
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// Gets the position.
        /// </summary>
        /// <param name="context">The RequestContext.</param>
        /// <param name="model">The model.</param>
        /// <param name="fileHandle">The file handle.</param>
        /// <param name="position">The current position.</param>
        /// <returns>Any error code.</returns>
        public virtual StatusCode GetPosition(RequestContext context, FileModel model, uint fileHandle, out ulong position)
        {
            position = 0;

            lock (Lock)
            {
                OpenFileHandle handle = FindHandle(context, fileHandle);

                position = (ulong)handle.Stream.Position;
            }

            return StatusCodes.Good;
        }
        #region Private Methods
        protected virtual bool HasAccess(RequestContext context, UserAccessMask accessMasks)
        {
            if (context.IsDefaultServerContext || context.UserIdentity.IsAdministrator)
            {
                return true;
            }

            if (this.RolePermissions != null)
            {
                return this.RolePermissions.HasAccess(context.RoleIds, (PermissionTypeDataType)accessMasks);
            }

            if (this.NodeAccessInfo != null)
            {
                PermissionType permissions = 0;

                if ((accessMasks & UserAccessMask.Read) != 0)
                {
                    permissions |= PermissionType.Browse | PermissionType.ReadRolePermissions;
                }

                if ((accessMasks & UserAccessMask.Write) != 0)
                {
                    permissions |= PermissionType.Write;
                }

                return this.NodeAccessInfo.HasAccess(permissions, context.ScopeIds, context.SecurityMode);
            }

            return true;
        }

        /// <summary>
        /// The next file handle to assign.
        /// </summary>
        /// <value>
        /// The next file handle.
        /// </value>
        protected uint NextFileHandle { get; set; }

        /// <summary>
        /// Cleanup any handles for sessions that have disappeared.
        /// </summary>
        protected void CleanupExpiredHandles()
        {
            if (m_handles != null)
            {
                List<OpenFileHandle> expiredHandles = null;

                foreach (var handle in m_handles.Values)
                {
                    // check if session is expired or closed.
                    if (handle.Session.CheckIfExpired(0) || handle.Session.IsClosed)
                    {
                        if (expiredHandles == null)
                        {
                            expiredHandles = new List<OpenFileHandle>();
                        }

                        expiredHandles.Add(handle);

                        // clear write handle if it is expired.
                        if (Object.ReferenceEquals(handle, m_activeWriteHandle))
                        {
                            m_activeWriteHandle = null;
                        }
                    }
                }

                // close all expired handles.
                if (expiredHandles != null)
                {
                    foreach (var handle in expiredHandles)
                    {
                        handle.Stream.Close();
                        m_handles.Remove(handle.FileHandle);
                    }

                    this.OpenCount = (ushort)m_handles.Count;

                    if (this.FileOnDisk != null)
                    {
                        this.FileOnDisk.Refresh();
                        this.Size = (ulong)this.FileOnDisk.Length;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the standard stream (disk or memory).
        /// </summary>
        protected StatusCode OpenStream(OpenFileHandle handle)
        {
            if (this.FileOnDisk == null)
            {
                handle.Stream = new MemoryStream();

                return StatusCodes.Good;
            }

            try
            {
                switch (handle.Mode)
                {
                    case FileAccessModes.Read:
                    {
                        handle.Stream = this.FileOnDisk.Open(FileMode.Open, FileAccess.Read, FileShare.Read);
                        break;
                    }

                    case FileAccessModes.Append | FileAccessModes.Write:
                    {
                        handle.Stream = this.FileOnDisk.Open(FileMode.Append, FileAccess.Write, FileShare.None);
                        break;
                    }

                    case FileAccessModes.Append | FileAccessModes.Write | FileAccessModes.Read:
                    {
                        handle.Stream = this.FileOnDisk.Open(FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                        handle.Stream.Seek(0, SeekOrigin.End);
                        break;
                    }

                    case FileAccessModes.EraseExisting | FileAccessModes.Write:
                    case FileAccessModes.EraseExisting | FileAccessModes.Write | FileAccessModes.Read:
                    {
                        handle.Stream = this.FileOnDisk.Open(FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                        break;
                    }

                    case FileAccessModes.Read | FileAccessModes.Write:
                    {
                        handle.Stream = this.FileOnDisk.Open(FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                        break;
                    }

                    case FileAccessModes.Write:
                    {
                        handle.Stream = this.FileOnDisk.Open(FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
                        break;
                    }

                    default:
                    {
                        return StatusCodes.BadInvalidArgument;
                    }
                }

                this.FileOnDisk.Refresh();
                this.Size = (ulong)this.FileOnDisk.Length;
            }
            catch (Exception e)
            {
                return new StatusCode(e, StatusCodes.BadUnexpectedError, "Could not open file for {0}.", handle.Mode);
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// Finds a handle by id and make sure it is assigned to the session.
        /// </summary>
        protected OpenFileHandle FindHandle(RequestContext context, uint FileHandle)
        {
            OpenFileHandle handle = null;

            if (m_handles != null)
            {
                if (m_handles.TryGetValue(FileHandle, out handle))
                {
                    // RequestContext is null if not a client request.
                    if (context == null || context.IsDefaultServerContext || handle.Session.Id == context.SessionId)
                    {
                        return handle;
                    }

                    // another session owns the handle and cannot use it.
                    throw new StatusException(StatusCodes.BadUserAccessDenied, "The file has been opened by another session.");
                }
            }

            throw new MethodCallArgumentException("FileHandle", "The file handle is not valid.");
        }

        /// <summary>
        /// Saves the handle in the list of open handles.
        /// </summary>
        protected void SaveHandle(OpenFileHandle handle)
        {
            if (m_handles == null)
            {
                m_handles = new Dictionary<uint, OpenFileHandle>();
            }

            handle.FileHandle = ++this.NextFileHandle;

            m_handles.Add(handle.FileHandle, handle);

            // keep track of any active write handles.
            if (!handle.IsReadOnly)
            {
                m_activeWriteHandle = handle;
            }

            this.OpenCount = (ushort)m_handles.Count;
        }

        /// <summary>
        /// Closes the handle.
        /// </summary>
        protected void CloseHandle(OpenFileHandle handle)
        {
            if (m_handles != null)
            {
                m_handles.Remove(handle.FileHandle);

                this.OpenCount = (ushort)m_handles.Count;
            }

            // clear write handle if it is closed.
            if (Object.ReferenceEquals(handle, m_activeWriteHandle))
            {
                m_activeWriteHandle = null;
            }

            if (handle.Stream != null)
            {
                handle.Stream.Close();
            }

            if (this.FileOnDisk != null)
            {
                this.FileOnDisk.Refresh();
                this.Size = (ulong)this.FileOnDisk.Length;
            }
        }
        #endregion
        #endregion

        #region OpenFileHandle Class

        /// <summary>
        /// Stores information about a file handle.
        /// </summary>
        protected class OpenFileHandle
        {
            public uint FileHandle;
            public Session Session;
            public Stream Stream;
            public FileAccessModes Mode;

            public bool IsReadOnly => Mode == FileAccessModes.Read;
        }
        #endregion
        
        #region Optional Modelling Rule Code
        /// <summary>
        /// A constructor used by Activator.CreateInstance().
        /// </summary>
        public FileModel() :
            this(null)
        {
        }
        /// <summary>
        /// Initializes the instance from a template.
        /// </summary>
        /// <param name="template">The template to copy.</param>
        /// <param name="dummy">Allows the overloaded template construct to work with the NodeManagerFactory.</param>
        public FileModel(FileModel template, DummyArgument dummy = null) :
            base(template)
        {
            if (template != null)
            {
                if (template.LastModifiedTime != null)
                {
                    this.LastModifiedTime = template.LastModifiedTime;
                }

                if (template.MaxByteStringLength != null)
                {
                    this.MaxByteStringLength = template.MaxByteStringLength;
                }

                if (template.MimeType != null)
                {
                    this.MimeType = template.MimeType.Clone() as string;
                }

                this.OpenCount = template.OpenCount;
                this.Size = template.Size;
                this.UserWritable = template.UserWritable;
                this.Writable = template.Writable;
            }
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// A DateTime value which represents the last time the file was modified.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public DateTime? LastModifiedTime
        {
            get => m_LastModifiedTime;

            set => this.SetField(ref m_LastModifiedTime, value, nameof(this.LastModifiedTime));
        }

        /// <summary>
        /// The maximum length in bytes for any value with DataType ByteString.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint? MaxByteStringLength
        {
            get => m_MaxByteStringLength;

            set => this.SetField(ref m_MaxByteStringLength, value, nameof(this.MaxByteStringLength));
        }

        /// <summary>
        /// A string which represents the Internet Media Type of the file.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public string MimeType
        {
            get => m_MimeType;

            set => this.SetField(ref m_MimeType, value, nameof(this.MimeType));
        }

        /// <summary>
        /// The number of clients that have the file currently opened.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public ushort OpenCount
        {
            get => m_OpenCount;

            set => this.SetField(ref m_OpenCount, value, nameof(this.OpenCount));
        }

        /// <summary>
        /// The size of the file in bytes.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public ulong Size
        {
            get => m_Size;
            
            set => this.SetField(ref m_Size, value, nameof(this.Size));
        }

        /// <summary>
        /// Whether the file can be written by the user.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public bool UserWritable
        {
            get => m_UserWritable;

            set => this.SetField(ref m_UserWritable, value, nameof(this.UserWritable));
        }

        /// <summary>
        /// Whether the file can be written.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public bool Writable
        {
            get => m_Writable;

            set => this.SetField(ref m_Writable, value, nameof(this.Writable));
        }
        #endregion

        #region IMethodDispatcher Members
        /// <summary>
        /// Gives the instance an opportunity to provide method specific dispatch information.
        /// </summary>
        public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
        {
            return DispatchMethod;
        }

        /// <summary>
        /// Dispatches a call to a method.
        /// </summary>
        public virtual StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<Variant> outputArguments)
        {
        	IFileMethods methods = this.FileMethods;
        	
            if (methods == null)
            {
                methods = this;
            }
            
            if (methods == null)
            {
                return StatusCodes.BadUserAccessDenied;
            }
            
            StatusCode result;

            // dispatch method call.
            if (methodHandle.MethodDeclarationId == MethodIds.FileType_Close)
            {
                result = methods.Close(
                    context,
                    this,
                    inputArguments[0].ToUInt32());

                return result;
            }

            // dispatch method call.
            if (methodHandle.MethodDeclarationId == MethodIds.FileType_GetPosition)
            {
                UInt64 position;

                result = methods.GetPosition(
                    context,
                    this,
                    inputArguments[0].ToUInt32(),
                    out position);

                if (result.IsGood())
                {
                    outputArguments[0] = new Variant(position);
                }

                return result;
            }

            // dispatch method call.
            if (methodHandle.MethodDeclarationId == MethodIds.FileType_Open)
            {
                uint fileHandle;

                result = methods.Open(
                    context,
                    this,
                    inputArguments[0].ToByte(),
                    out fileHandle);

                if (result.IsGood())
                {
                    outputArguments[0] = new Variant(fileHandle);
                }

                return result;
            }

            // dispatch method call.
            if (methodHandle.MethodDeclarationId == MethodIds.FileType_Read)
            {
                byte[] data;

                result = methods.Read(
                    context,
                    this,
                    inputArguments[0].ToUInt32(),
                    inputArguments[1].ToInt32(),
                    out data);

                if (result.IsGood())
                {
                    outputArguments[0] = new Variant(data);
                }

                return result;
            }

            // dispatch method call.
            if (methodHandle.MethodDeclarationId == MethodIds.FileType_SetPosition)
            {
                result = methods.SetPosition(
                    context,
                    this,
                    inputArguments[0].ToUInt32(),
                    inputArguments[1].ToUInt64());

                return result;
            }

            // dispatch method call.
            if (methodHandle.MethodDeclarationId == MethodIds.FileType_Write)
            {
                result = methods.Write(
                    context,
                    this,
                    inputArguments[0].ToUInt32(),
                    inputArguments[1].ToByteString());

                return result;
            }

            return StatusCodes.BadMethodInvalid;
        }
        #endregion
        #region FileMethods
        /// <summary>
        /// A reference to a user specified method helper.
        /// </summary>
        /// <value>A reference to the methods to use when dispatching Method calls.</value>
        public IFileMethods FileMethods { get; set; }
        #endregion
    }
    #endif
    #endregion
}
