/*
 * Presents a publish-subscribe configuration as a file node. Opening the file writes a binary
 * snapshot of the parent model's configuration into an in-memory stream. The CloseAndUpdate method
 * reads that stream back, after the client has rewritten it, and hands the decoded configuration
 * to the parent to apply. DispatchMethod sends CloseAndUpdate and ReserveIds calls to the method
 * implementation and passes every other call to the base file dispatcher. CloseAndUpdate runs
 * under the shared Lock and expects a handle from an earlier open.
 */
namespace NormeTra.UaServer
{
    using NormeTra.UaBase;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Holds the outcome of a configuration update; CloseAndUpdate copies each property into its
    /// matching out parameter.
    /// </summary>
    public class PubSubConfigurationChangeResult
    {
        public StatusCode Result { get; set; }
        public bool ChangesApplied { get; set; }
        public StatusCode[] ReferencesResults { get; set; }
        public PubSubConfigurationValueDataType[] ConfigurationValues { get; set; }
        public NodeId[] ConfigurationObjects { get; set; }
    }

    [UaTypeDefinition(NodeId = ObjectTypes.PubSubConfigurationType, NamespaceUri = Namespaces.OpcUa)]
    public partial class PubSubConfigurationModel : FileModel, IPubSubConfigurationMethods
    {
        /// <summary>
        /// Source of the snapshot written on open and target of the update on close; only the
        /// parent-taking constructor sets it, so the other constructors leave it null.
        /// </summary>
        private readonly PublishSubscribeModel m_parent;

        /// <summary>
        /// Chains to the template constructor with no template, then subscribes to open requests so
        /// each open gets a fresh snapshot.
        /// </summary>
        public PubSubConfigurationModel(PublishSubscribeModel parent)
            : this((PubSubConfigurationModel)null)
        {
            m_parent = parent;
            OpenRequested += OnOpenRequested;
        }

        /// <summary>
        /// Read, read-write and write-with-erase opens each get a new stream; any other mode, such
        /// as Write alone, is refused with BadUserAccessDenied.
        /// </summary>
        private void OnOpenRequested(object sender, OpenFileEventArgs e)
        {
            switch (e.Mode) {
                case FileAccessModes.Read:
                case FileAccessModes.Read | FileAccessModes.Write:
                case FileAccessModes.Write | FileAccessModes.EraseExisting: {
                    try {
                        var messageContext = e.Context.Server.MessageContext;
                        var stream = new System.IO.MemoryStream();
                        var configuration = m_parent.ToDataType(false);
                        // Skips namespace index 0, the base OPC UA namespace, so the header lists
                        // only the server's additional namespace URIs.
                        var header = new UABinaryFileDataType {
                            Namespaces = new StringCollection(messageContext.NamespaceUris.Skip(1)),
                            Body = new Variant(configuration)
                        };
                        header.Write(stream, messageContext, true);
                        // Rewinds so the client's first read starts at the header rather than at
                        // the end of the written data.
                        stream.Position = 0;
                        e.Stream = stream;
                    }
                    catch (System.Exception ex) {
                        // A serialization failure is reported through the status code, and no
                        // stream is assigned to the open.
                        e.StatusCode = new StatusCode(ex);
                    }
                    break;
                }
                default: {
                    e.StatusCode = new StatusCode(StatusCodes.BadUserAccessDenied, "The access mode '{0}' is not supported for the PubSubConfigurationType.", e.Mode);
                    break;
                }
            }
        }

        /// <summary>
        /// Decodes the file, applies it through the parent and then closes the handle, returning
        /// the update's outputs.
        /// </summary>
        public StatusCode CloseAndUpdate(
            RequestContext context,
            PubSubConfigurationModel model,
            uint FileHandle,
            bool RequireCompleteUpdate,
            PubSubConfigurationRefDataType[] ConfigurationReferences,
            out bool ChangesApplied,
            out StatusCode[] ReferencesResults,
            out PubSubConfigurationValueDataType[] ConfigurationValues,
            out NodeId[] ConfigurationObjects)
        {
            lock (Lock) {
                var openFile = FindHandle(context, FileHandle);
                // Decodes from the start no matter where the client's last read or write left the
                // stream position.
                openFile.Stream.Position = 0;
                StatusCode result;
                try {
                    var newConfiguration = UABinaryFileDataType.Read(openFile.Stream, context.Server.MessageContext, out var namespaceUris);
                    // Rejects content whose namespace table differs from the request context's
                    // table instead of remapping indexes.
                    if (!namespaceUris.Equals(context.NamespaceUris)) {
                        throw new StatusException(StatusCodes.BadConfigurationError, "Do not want to apply NamespaceTable");
                    }
                    // Converts the caller's roles to node ids for the update call.
                    var roleIds = context.Server.GetRoleNodeIds(context.RoleIds);
                    var updateRes = m_parent.UpdateConfiguration(newConfiguration, RequireCompleteUpdate, ConfigurationReferences, context.PreferredLocales, roleIds.ToArray());
                    ChangesApplied = updateRes.ChangesApplied;
                    ReferencesResults = updateRes.ReferencesResults;
                    ConfigurationValues = updateRes.ConfigurationValues;
                    ConfigurationObjects = updateRes.ConfigurationObjects;
                    result = updateRes.Result;
                }
                catch (System.Exception ex) {
                    // On any failure, every output is reset, so callers never see partial results.
                    ChangesApplied = false;
                    ReferencesResults = null;
                    ConfigurationValues = null;
                    ConfigurationObjects = null;
                    result = new StatusCode(ex);
                }
                // The handle is closed even when the update failed. A bad update status wins over
                // the close status. For example, if the update returns BadConfigurationError and
                // the close is good, the caller gets BadConfigurationError; the close status is
                // returned only when the update was good.
                var closeResult = Close(context, model, FileHandle);
                if (result.IsGood()) {
                    return closeResult;
                }
                return result;
            }
        }

        public PubSubConfigurationModel() : this((PubSubConfigurationModel)null)
        {
        }

        public PubSubConfigurationModel(PubSubConfigurationModel template, DummyArgument dummy = null) : base(template) {
        }

        /// <summary>
        /// Returns the same dispatcher whatever the object and method ids.
        /// </summary>
        public override CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
        {
            return DispatchMethod;
        }

        public override StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle methodHandle,
            System.Collections.Generic.IList<Variant> inputArguments,
            System.Collections.Generic.List<StatusCode> inputArgumentResults,
            System.Collections.Generic.List<Variant> outputArguments)
        {
            // Prefers an external FileMethods implementation when it supports the configuration
            // methods, otherwise uses this instance.
            var model = FileMethods as IPubSubConfigurationMethods ?? this;
            if (model == null) {
                return StatusCodes.BadUserAccessDenied;
            }
            // Inputs are read by position: handle, complete-update flag, then the reference array.
            if (methodHandle.MethodDeclarationId == MethodIds.PubSubConfigurationType_CloseAndUpdate) {
                var result = model.CloseAndUpdate(
                    context,
                    this,
                    inputArguments[0].ToUInt32(),
                    inputArguments[1].ToBoolean(),
                    inputArguments[2].GetValue<PubSubConfigurationRefDataType[]>(null),
                    out var ChangesApplied,
                    out var ReferencesResults,
                    out var ConfigurationValues,
                    out var ConfigurationObjects);
                // Output arguments are filled only on success and stay untouched otherwise.
                if (result.IsGood()) {
                    outputArguments[0] = new Variant(ChangesApplied);
                    outputArguments[1] = new Variant(ReferencesResults);
                    outputArguments[2] = new Variant(ConfigurationValues);
                    outputArguments[3] = new Variant(ConfigurationObjects);
                }
                return result;
            }
            else if (methodHandle.MethodDeclarationId == MethodIds.PubSubConfigurationType_ReserveIds) {
                var result = model.ReserveIds(
                    context,
                    this,
                    inputArguments[0].IsNull ? null : inputArguments[0].ToString(),
                    inputArguments[1].ToUInt16(),
                    inputArguments[2].ToUInt16(),
                    out var DefaultPublisherId,
                    out var WriterGroupIds,
                    out var DataSetWriterIds);
                if (result.IsGood()) {
                    outputArguments[0] = DefaultPublisherId;
                    outputArguments[1] = new Variant(WriterGroupIds);
                    outputArguments[2] = new Variant(DataSetWriterIds);
                }
                return result;
            }
            // Any other method id, including the plain file methods, goes to the FileModel
            // dispatcher.
            return base.DispatchMethod(context, methodHandle, inputArguments, inputArgumentResults, outputArguments);
        }
    }
}
