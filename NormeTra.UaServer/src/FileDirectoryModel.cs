using System;
using System.Collections.Generic;

namespace NormeTra.UaServer
{
    /// <summary>
    /// A file directory within a data model.
    /// </summary>
    [NormeTra.UaBase.UaTypeDefinitionAttribute(NodeId=13353u, NamespaceUri="http://opcfoundation.org/UA/")]
    public class FileDirectoryModel : FolderModel, IFileDirectoryMethods, System.IDisposable, IMethodDispatcher
    {
        #region IDisposable Members

        /// <remarks />
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <remarks />
        protected virtual void Dispose(bool disposing)
        {
            // nothing to do.
        }
        #endregion

        /// <remarks />
        public NormeTra.UaBase.NodeId NodeId { get; set; }

        /// <remarks />
        public System.IO.DirectoryInfo DirectoryOnDisk { get; set; }

        /// <remarks />
        protected object Lock = new object();

        /// <remarks />
        public event System.EventHandler<CreateDirectoryRequestEventArgs> CreateDirectoryRequest;

        /// <remarks />
        public event System.EventHandler<CreateFileRequestEventArgs> CreateFileRequest;

        /// <remarks />
        public event System.EventHandler<DeleteFileRequestEventArgs> DeleteFileRequest;

        /// <remarks />
        public event System.EventHandler<MoveFileRequestEventArgs> MoveFileRequest;

        public FileDirectoryModel()
        :
            this(null, null)
        {
            // Intentionally left blank.
        }

        public FileDirectoryModel(FileDirectoryModel template, NormeTra.UaBase.DummyArgument dummy = null)
        :
            base(template, null)
        {
            // Intentionally left blank.
        }
        #region IMethodDispatcher Members

        /// <remarks />
        public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NormeTra.UaBase.NodeId objectId, NormeTra.UaBase.NodeId methodId)
        {
            return this.DispatchMethod;
        }

        /// <remarks />
        public virtual NormeTra.UaBase.StatusCode DispatchMethod(
            RequestContext context, 
            MethodHandle methodHandle,
            IList<NormeTra.UaBase.Variant> inputArguments,
            List<NormeTra.UaBase.StatusCode> inputArgumentResults, 
            List<NormeTra.UaBase.Variant> outputArguments)
        {
            // Methods are routed to the FileDirectoryMethods handler when it is set; otherwise to
            // this class's own implementation, which raises the request events.
            var methods = this.FileDirectoryMethods ?? this as IFileDirectoryMethods;

            // This class implements IFileDirectoryMethods, so methods is never null here and this
            // branch is not reached.
            if (methods == null)
            {
                return NormeTra.UaBase.StatusCodes.BadUserAccessDenied;
            }
            
            if (methodHandle.MethodDeclarationId == NormeTra.UaBase.MethodIds.FileDirectoryType_CreateDirectory)
            {
                NormeTra.UaBase.NodeId directoryNodeId;
                // A null name argument is passed on as null so that the name check rejects it;
                // other values are converted with ToString.
                var error = methods.CreateDirectory(context, this, (inputArguments[0].IsNull)?null:inputArguments[0].ToString(), out directoryNodeId);
                if (error.IsGood())
                {
                    outputArguments[0] = new NormeTra.UaBase.Variant(directoryNodeId);
                }
                return error;
            }

            if (methodHandle.MethodDeclarationId == NormeTra.UaBase.MethodIds.FileDirectoryType_CreateFile)
            {
                NormeTra.UaBase.NodeId fileNodeId;
                System.UInt32 fileHandle;
                // The second argument asks for the new file to be opened; the handle is returned
                // only when that succeeds.
                var error = methods.CreateFile(context, this, (inputArguments[0].IsNull)?null:inputArguments[0].ToString(), inputArguments[1].ToBoolean(), out fileNodeId, out fileHandle);
                if (error.IsGood())
                {
                    outputArguments[0] = new NormeTra.UaBase.Variant(fileNodeId);
                    outputArguments[1] = new NormeTra.UaBase.Variant(fileHandle);
                }
                return error;
            }

            // Deletion returns no output arguments, only the status code.
            if (methodHandle.MethodDeclarationId == NormeTra.UaBase.MethodIds.FileDirectoryType_DeleteFileSystemObject)
            {
                var error = methods.DeleteFileSystemObject(context, this, inputArguments[0].ToNodeId());
                return error;
            }

            if (methodHandle.MethodDeclarationId == NormeTra.UaBase.MethodIds.FileDirectoryType_MoveOrCopy)
            {
                NormeTra.UaBase.NodeId newNodeId;
                // The arguments are the object, the target directory, the copy flag and the new
                // name, in that order; a null new name is passed on as null.
                var error = methods.MoveOrCopy(context, this, inputArguments[0].ToNodeId(), inputArguments[1].ToNodeId(), inputArguments[2].ToBoolean(), (inputArguments[3].IsNull)?null:inputArguments[3].ToString(), out newNodeId);
                if (error.IsGood())
                {
                    outputArguments[0] = new NormeTra.UaBase.Variant(newNodeId);
                }
                return error;
            }

            // Any method this type does not recognise is reported as an invalid method.
            return NormeTra.UaBase.StatusCodes.BadMethodInvalid;
        }
        #endregion
        #region IFileDirectory Members

        /// <remarks />
        public IFileDirectoryMethods FileDirectoryMethods { get; set; }

        #region IFileDirectoryMethods Members

        /// <remarks />
        public NormeTra.UaBase.StatusCode CreateDirectory(RequestContext context, FileDirectoryModel model, System.String DirectoryName, out NormeTra.UaBase.NodeId DirectoryNodeId)
        {
            DirectoryNodeId = null;

            // A name is refused when it is null, empty, has leading or trailing white space, or
            // holds a character that is invalid in a file name.
            if (String.IsNullOrEmpty(DirectoryName) || DirectoryName != DirectoryName.Trim() || DirectoryName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) != -1)
            {
                // The rejection is thrown rather than returned, so the caller must turn the
                // exception into a status code.
                throw new MethodCallArgumentException("DirectoryName", "A valid directory name must not be provided.");
            }

            CreateDirectoryRequestEventArgs args = new CreateDirectoryRequestEventArgs(context, model, DirectoryName);

            // The delegate is copied to a local so a subscriber removed on another thread cannot
            // make it null between the check and the call.
            var callback = this.CreateDirectoryRequest;

            // With no subscriber the call succeeds and returns a null node id, so nothing is
            // created.
            if (callback != null)
            {
                try
                {
                    callback(this, args);
                }
                catch (Exception e)
                {
                    // An exception from a handler becomes BadUnexpectedError rather than reaching
                    // the client's call.
                    return new NormeTra.UaBase.StatusCode(e, NormeTra.UaBase.StatusCodes.BadUnexpectedError, "Unexpected error raising CreateDirectoryRequest event.");
                }

                // A handler reports failure by setting StatusCode on the arguments; a value left
                // at its default is treated as success.
                if (args.StatusCode.IsBad())
                {
                    return args.StatusCode;
                }
            }

            // assign the new directory node id.
            DirectoryNodeId = args.NewNodeId;

            return NormeTra.UaBase.StatusCodes.Good;
        }

        /// <remarks />
        public NormeTra.UaBase.StatusCode CreateFile(RequestContext context, FileDirectoryModel model, System.String FileName, System.Boolean RequestFileOpen, out NormeTra.UaBase.NodeId FileNodeId, out System.UInt32 FileHandle)
        {
            FileNodeId = null;
            FileHandle = 0;

            // File names follow the same rules as directory names: not empty, not padded with
            // white space, and no invalid characters.
            if (String.IsNullOrEmpty(FileName) || FileName != FileName.Trim() || FileName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) != -1)
            {
                throw new MethodCallArgumentException("FileName", "A valid file name must not be provided.");
            }

            CreateFileRequestEventArgs args = new CreateFileRequestEventArgs(context, model, FileName, RequestFileOpen);

            // The delegate is copied first so a subscriber removed on another thread cannot make
            // it null before the call.
            var callback = this.CreateFileRequest;

            // With no subscriber the call succeeds with a null node id and a handle of zero.
            if (callback != null)
            {
                try
                {
                    callback(this, args);
                }
                catch (Exception e)
                {
                    return new NormeTra.UaBase.StatusCode(e, NormeTra.UaBase.StatusCodes.BadUnexpectedError, "Unexpected error raising CreateFileRequest event.");
                }

                if (args.StatusCode.IsBad())
                {
                    return args.StatusCode;
                }
            }

            // assign the new file nodeid.
            FileNodeId = args.NewNodeId;
            // The handle is taken from the handler as set; when no file was opened it stays zero.
            FileHandle = args.FileHandle;

            return NormeTra.UaBase.StatusCodes.Good;
        }

        /// <remarks />
        public NormeTra.UaBase.StatusCode Delete(RequestContext context, FileDirectoryModel model, NormeTra.UaBase.NodeId ObjectToDelete)
        {
            // Only a null node id is refused here; whether the node exists is left to the event
            // handler.
            if (NormeTra.UaBase.NodeId.IsNull(ObjectToDelete))
            {
                throw new MethodCallArgumentException("ObjectToDelete", "A valid file node id must not be provided.");
            }

            DeleteFileRequestEventArgs args = new DeleteFileRequestEventArgs(context, model, ObjectToDelete);

            var callback = this.DeleteFileRequest;

            // With no subscriber the deletion reports success without deleting anything.
            if (callback != null)
            {
                try
                {
                    callback(this, args);
                }
                catch (Exception e)
                {
                    return new NormeTra.UaBase.StatusCode(e, NormeTra.UaBase.StatusCodes.BadUnexpectedError, "Unexpected error raising DeleteFileRequest event.");
                }

                if (args.StatusCode.IsBad())
                {
                    return args.StatusCode;
                }
            }

            return NormeTra.UaBase.StatusCodes.Good;
        }

        /// <remarks />
        public NormeTra.UaBase.StatusCode DeleteFileSystemObject(RequestContext context, FileDirectoryModel model, NormeTra.UaBase.NodeId objectToDelete)
        {
            // Delete and DeleteFileSystemObject share this implementation, so both raise the same
            // event.
            return Delete(context, model, objectToDelete);
        }

        /// <remarks />
        public NormeTra.UaBase.StatusCode MoveOrCopy(RequestContext context, FileDirectoryModel model, NormeTra.UaBase.NodeId ObjectToMoveOrCopy, NormeTra.UaBase.NodeId TargetDirectory, System.Boolean CreateCopy, System.String NewName, out NormeTra.UaBase.NodeId NewNodeId)
        {
            NewNodeId = null;

            // Only the object to move is checked here; a null target directory or new name reaches
            // the handler unchanged.
            if (NormeTra.UaBase.NodeId.IsNull(ObjectToMoveOrCopy))
            {
                throw new MethodCallArgumentException("ObjectToMoveOrCopy", "A valid file node id must not be provided.");
            }

            // The copy flag is last in the event arguments but third in the method's argument
            // order.
            MoveFileRequestEventArgs args = new MoveFileRequestEventArgs(context, model, ObjectToMoveOrCopy, TargetDirectory, NewName, CreateCopy);

            var callback = this.MoveFileRequest;

            // With no subscriber the call succeeds and returns a null node id.
            if (callback != null)
            {
                try
                {
                    callback(this, args);
                }
                catch (Exception e)
                {
                    // A handler exception becomes BadUnexpectedError, leaving NewNodeId null.
                    return new NormeTra.UaBase.StatusCode(e, NormeTra.UaBase.StatusCodes.BadUnexpectedError, "Unexpected error raising MoveFileRequest event.");
                }

                if (args.StatusCode.IsBad())
                {
                    return args.StatusCode;
                }
            }

            // assign the new nodeid.
            NewNodeId = args.NewNodeId;

            return NormeTra.UaBase.StatusCodes.Good;
        }
        #endregion
        #endregion
    }
    #region FileDirectoryType EventArgs Class
    #region CreateDirectoryRequestEventArgs Class
    /// <summary>
    /// The event arguments provided when a CreateDirectory method is called.
    /// </summary>
    public class CreateDirectoryRequestEventArgs : System.EventArgs
    {
        /// <summary>
        /// Initializes the object with its arguments.
        /// </summary>
        public CreateDirectoryRequestEventArgs(RequestContext context, FileDirectoryModel parent, string newName)
        {
            Context = context;
            Parent = parent;
            NewName = newName;
        }

        /// <summary>
        /// The context associated with the request that caused the event.
        /// </summary>
        public RequestContext Context { get; private set; }

        /// <summary>
        /// The parent directory.
        /// </summary>
        public FileDirectoryModel Parent { get; private set; }

        /// <summary>
        /// The name of the directory to create.
        /// </summary>
        public string NewName { get; private set; }

        /// <summary>
        /// The result assigned to the method.
        /// </summary>
        public NormeTra.UaBase.StatusCode StatusCode { get; set; }

        /// <summary>
        /// Contains the result provided by the directory.
        /// </summary>
        public NormeTra.UaBase.NodeId NewNodeId { get; set; }
    }
    #endregion
    #region CreateFileRequestEventArgs Class
    /// <summary>
    /// The event arguments provided when a CreateFile method is called.
    /// </summary>
    public class CreateFileRequestEventArgs : System.EventArgs
    {
        /// <summary>
        /// Initializes the object with its arguments.
        /// </summary>
        public CreateFileRequestEventArgs(RequestContext context, FileDirectoryModel parent, string newName, bool openFile)
        {
            Context = context;
            Parent = parent;
            NewName = newName;
            OpenFile = openFile;
        }

        /// <summary>
        /// The context associated with the request that caused the event.
        /// </summary>
        public RequestContext Context { get; private set; }

        /// <summary>
        /// The directory that will contain the new file.
        /// </summary>
        public FileDirectoryModel Parent { get; private set; }

        /// <summary>
        /// The name of the file to create.
        /// </summary>
        public string NewName { get; private set; }

        /// <summary>
        /// Whether the file should be opened for writing.
        /// </summary>
        public bool OpenFile { get; private set; }

        /// <summary>
        /// The result assigned to the method.
        /// </summary>
        public NormeTra.UaBase.StatusCode StatusCode { get; set; }

        /// <summary>
        /// The new file node id.
        /// </summary>
        public NormeTra.UaBase.NodeId NewNodeId { get; set; }

        /// <summary>
        /// The file handle.
        /// </summary>
        public uint FileHandle { get; set; }
    }
    #endregion
    #region DeleteFileRequestEventArgs Class
    /// <summary>
    /// The event arguments provided when a Delete method is called.
    /// </summary>
    public class DeleteFileRequestEventArgs : System.EventArgs
    {
        /// <summary>
        /// Initializes the object with its arguments.
        /// </summary>
        public DeleteFileRequestEventArgs(RequestContext context, FileDirectoryModel parent, NormeTra.UaBase.NodeId fileToDelete)
        {
            Context = context;
            Parent = parent;
            FileToDelete = fileToDelete;
        }

        /// <summary>
        /// The context associated with the request that caused the event.
        /// </summary>
        public RequestContext Context { get; private set; }

        /// <summary>
        /// The directory that contains the file to delete.
        /// </summary>
        public FileDirectoryModel Parent { get; private set; }

        /// <summary>
        /// The nodeid for the file to delete.
        /// </summary>
        public NormeTra.UaBase.NodeId FileToDelete { get; private set; }

        /// <summary>
        /// The result assigned to the method.
        /// </summary>
        public NormeTra.UaBase.StatusCode StatusCode { get; set; }
    }
    #endregion
    #region MoveFileRequestEventArgs Class
    /// <summary>
    /// The event arguments provided when a MoveOrCopy method is called.
    /// </summary>
    public class MoveFileRequestEventArgs : System.EventArgs
    {
        /// <summary>
        /// Initializes the object with its arguments.
        /// </summary>
        public MoveFileRequestEventArgs(
            RequestContext context, 
            FileDirectoryModel parent, 
            NormeTra.UaBase.NodeId fileToMove, 
            NormeTra.UaBase.NodeId targetDirectory, 
            string newName,
            bool makeCopy)
        {
            Context = context;
            Parent = parent;
            FileToMove = fileToMove;
            TargetDirectory = targetDirectory;
            NewName = newName;
            MakeCopy = makeCopy;
        }

        /// <summary>
        /// The context associated with the request that caused the event.
        /// </summary>
        public RequestContext Context { get; private set; }

        /// <summary>
        /// The directory that contains the file to move.
        /// </summary>
        public FileDirectoryModel Parent { get; private set; }

        /// <summary>
        /// The node id for the file to move.
        /// </summary>
        public NormeTra.UaBase.NodeId FileToMove { get; private set; }

        /// <summary>
        /// The node id for the directory that will contain the file.
        /// </summary>
        public NormeTra.UaBase.NodeId TargetDirectory { get; private set; }

        /// <summary>
        /// The name to assign to the new file.
        /// </summary>
        public string NewName { get; private set; }

        /// <summary>
        /// Wether the file should be copied.
        /// </summary>
        public bool MakeCopy { get; private set; }

        /// <summary>
        /// The result assigned to the method.
        /// </summary>
        public NormeTra.UaBase.StatusCode StatusCode { get; set; }

        /// <summary>
        /// The new node id.
        /// </summary>
        public NormeTra.UaBase.NodeId NewNodeId { get; set; }
    }
    #endregion
    #endregion
}
