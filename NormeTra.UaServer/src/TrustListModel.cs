/*
 * Exposes a trust list as a file object. A read builds the file content by raising
 * ReadTrustListRequested and binary-encoding the returned TrustListDataType into an in-memory
 * stream attached to a new file handle. A write collects bytes through the base file methods;
 * CloseAndUpdate then decodes that stream and hands the result to WriteTrustListRequested before
 * closing the handle. AddCertificate and RemoveCertificate forward their arguments to their
 * events. DispatchMethod routes calls by method declaration id to an ITrustListMethods
 * implementation and falls back to the base dispatcher. Handle and event work runs under the
 * shared Lock.
 */
using System;
using NormeTra.UaBase;
using System.Collections.Generic;
using System.IO;

#pragma warning disable 1591

namespace NormeTra.UaServer
{
    /// <exclude />
    /// <remarks />
    [UaTypeDefinition(NodeId = 12522, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class TrustListModel : NormeTra.UaServer.FileModel,

        ITrustListMethods
    {
        /// <summary>
        /// Backing fields for the instance properties; the nullable ones stay null until set, which
        /// the copy constructor checks with HasValue.
        /// </summary>
        private double? m_ActivityTimeout;
        private TrustListValidationOptions? m_DefaultValidationOptions;
        private DateTime m_LastUpdateTime;
        private double? m_UpdateFrequency;

        /// <exclude />
        /// <remarks />
        #region Event handler

        /// <summary>
        /// The event raised for the TrustListType.ReadTrustList method call.
        /// </summary>
        public event EventHandler<ReadTrustListEventArgs> ReadTrustListRequested;

        /// <summary>
        /// The event raised for the TrustListType.WriteTrustList method call.
        /// </summary>
        public event EventHandler<WriteTrustListEventArgs> WriteTrustListRequested;

        /// <summary>
        /// The event raised for the TrustListType.AddCertificate method call.
        /// </summary>
        public event EventHandler<CertificateAddedEventArgs> AddCertificateRequested;

        /// <summary>
        /// The event raised for the TrustListType.RemoveCertificate method call.
        /// </summary>
        public event EventHandler<RemoveCertificateEventArgs> RemoveCertificateRequested;

        #endregion

        /// <summary>
        /// Gets or sets the path of the trust list store.
        /// </summary>
        public string StorePath { get; set; }

        /// <summary>
        /// Opens a file for reading or writing. In read mode, the ReadTrustListRequested event is raised and the filehandle containts a data stream for reading.
        /// In write mode, a new empty stream is created for writing. The WriteTrustListRequested event is raised when the file is closed by method
        /// CloseAndUpdate(context, model, fileHandle, out restartRequired).
        /// </summary>
        public override StatusCode Open(RequestContext context, FileModel model, byte mode, out uint fileHandle)
        {
            // Assigned first so the out parameter is 0 on the BadNotSupported path as well.
            fileHandle = 0;

            // read mode
            if (mode == 1)
            {
                // Mode 1 is the read bit of the file mode mask. Reading always builds the content
                // from this instance, ignores the model argument and requests all four
                // TrustListMasks parts.
                return OpenWithMasks(context, this, (uint)(TrustListMasks.TrustedCertificates | TrustListMasks.TrustedCrls | TrustListMasks.IssuerCertificates | TrustListMasks.IssuerCrls), out fileHandle);
            }

            // only write with erase existing is allowed besides reading
            if (mode != 6)
            {
                // Mode 6 is write plus erase-existing. Any other combination, such as 3 (read and
                // write) or 10 (write and append), is rejected here.
                return new StatusCode(StatusCodes.BadNotSupported, "The mode is not allowed.");
            }

            // The write-mode handle starts empty; nothing reaches WriteTrustListRequested until
            // CloseAndUpdate decodes what the client wrote.
            return base.Open(context, model, mode, out fileHandle);
        }

        /// <summary>
        /// The masks value is cast to TrustListMasks and passed to the handler, which decides which
        /// parts of the list to fill in.
        /// </summary>
        public virtual StatusCode OpenWithMasks(RequestContext context, TrustListModel model, uint masks, out uint fileHandle)
        {
            fileHandle = 0;

            // Raising the event, opening the handle and attaching the stream all happen under the
            // lock, so no other handle operation on this model can run in between.
            lock (Lock)
            {
                // Created before the event so that, with no subscriber, the handle still gets a
                // stream; a read of it then returns zero bytes.
                MemoryStream stream = new MemoryStream();

                // initialize the trust list.
                var requested = ReadTrustListRequested;

                // The handler is copied to a local first, so an unsubscribe after the null check
                // cannot leave a null delegate to invoke.
                if (requested != null)
                {
                    var args = new ReadTrustListEventArgs(this, context, (TrustListMasks)masks);
                    requested(this, args);

                    // A bad result is returned before base.Open runs, so no handle is created for
                    // a failed read.
                    if (args.StatusCode.IsBad()) { return args.StatusCode; }
                    // A handler that leaves TrustList null is treated as supplying an empty list,
                    // so the encoder still writes a complete structure.
                    if (args.TrustList == null) { args.TrustList = new TrustListDataType(); }

                    // encode the message.
                    var messageContext = new MessageContext();
                    // Gives the encoder the request's namespace and server tables.
                    messageContext.NamespaceUris = context.NamespaceUris;
                    messageContext.ServerUris = context.ServerUris;

                    var encoder = new BinaryEncoder(stream, messageContext);
                    encoder.WriteEncodeable(null, args.TrustList, null);
                    // Rewinds after encoding; otherwise the position would sit at the end and the
                    // first Read would return nothing.
                    stream.Position = 0;
                }

                // open the file handle.
                StatusCode result = base.Open(context, model, 1, out fileHandle);

                if (result.IsGood())
                {
                    // The encoded stream is attached only when the new handle can be found for
                    // this context.
                    var handle = FindHandle(context, fileHandle);

                    if (handle != null)
                    {
                        handle.Stream = stream;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Expects a handle opened for writing; its whole stream is decoded as one binary
        /// TrustListDataType.
        /// </summary>
        public virtual StatusCode CloseAndUpdate(RequestContext context, TrustListModel model, uint fileHandle, out bool restartRequired)
        {
            // Stays false unless a handler runs and sets RestartRequired.
            restartRequired = false;

            lock (Lock)
            {
                var handle = FindHandle(context, fileHandle);
                var messageContext = new MessageContext();
                messageContext.NamespaceUris = context.NamespaceUris;
                messageContext.ServerUris = context.ServerUris;

                // Rewinds because the client's writes leave the position at the end of the data.
                handle.Stream.Position = 0;
                var decoder = new BinaryDecoder(handle.Stream, messageContext);
                var trustList = (TrustListDataType)decoder.ReadEncodeable(null, typeof(TrustListDataType));

                var requested = WriteTrustListRequested;
                if (requested != null)
                {
                    var args = new WriteTrustListEventArgs(this, context, trustList);
                    requested(this, args);

                    // On a bad handler result this returns before base.Close, so the handle stays
                    // open.
                    if (args.StatusCode.IsBad()) { return args.StatusCode; }
                    restartRequired = args.RestartRequired;
                }

                // With no subscriber, the decoded list is discarded and the handle is still closed
                // normally.
                return base.Close(context, model, fileHandle);
            }
        }

        /// Adds a certificate to the trusted or issuers certificate store.
        public StatusCode AddCertificate(RequestContext context, TrustListModel model, byte[] Certificate, bool IsTrustedCertificate)
        {
            lock (Lock)
            {
                ICertificate certificate = null;

                try
                {
                    certificate = SecurityUtils.LoadCertificate(Certificate, false);

                    // A load that yields no certificate or no thumbprint is treated as invalid
                    // input.
                    if (certificate == null || certificate.Thumbprint == null)
                    {
                        throw new MethodCallArgumentException("Certificate", "The certificate is not a valid DER encoded X509 entity.");
                    }
                }
                catch (Exception e)
                {
                    // This also catches the exception thrown just above, so every load failure
                    // reaches the caller wrapped with BadOutOfRange.
                    throw new MethodCallArgumentException("Certificate", new StatusCode(e, StatusCodes.BadOutOfRange, "The certificate is not a valid DER encoded X509 entity."));
                }

                var requested = AddCertificateRequested;

                if (requested != null)
                {
                    var args = new CertificateAddedEventArgs(this, context, certificate, IsTrustedCertificate);
                    requested(this, args);
                    // The handler's StatusCode is returned as is, so the handler must set it to
                    // report success or failure.
                    return args.StatusCode;
                }

                // Without a subscriber the certificate is parsed but not stored, and the call
                // reports BadNotImplemented.
                return StatusCodes.BadNotImplemented;
            }
        }

        /// Removes a certificate from the trusted or issuers certificate store.
        public StatusCode RemoveCertificate(RequestContext context, TrustListModel model, string thumbprint, bool isTrustedCertificate)
        {
            lock (Lock)
            {
                // Unlike AddCertificate, the thumbprint is passed on unchecked, and it may be
                // null; any validation is left to the handler.
                var requested = RemoveCertificateRequested;

                if (requested != null)
                {
                    var args = new RemoveCertificateEventArgs(this, context, thumbprint, isTrustedCertificate);
                    requested(this, args);
                    return args.StatusCode;
                }

                // No subscriber means nothing is removed and BadNotImplemented is returned.
                return StatusCodes.BadNotImplemented;
            }
        }

        #region Constructors
        /// Constructs TrustListModel.
        public TrustListModel() : this(null, null) { }

        /// Constructs TrustListModel from another instance.
        public TrustListModel(TrustListModel template, DummyArgument dummy = null)
            : base(template, null)
        {

            // A null template leaves every field at its default. Nullable values are copied only
            // when set, while LastUpdateTime is always copied.
            if (template != null)
            {
                if (template.ActivityTimeout.HasValue) { ActivityTimeout = template.ActivityTimeout; }
                if (template.DefaultValidationOptions.HasValue) { DefaultValidationOptions = template.DefaultValidationOptions; }
                LastUpdateTime = template.LastUpdateTime;
                if (template.UpdateFrequency.HasValue) { UpdateFrequency = template.UpdateFrequency; }
            }
        }
        #endregion

        /// <exclude />
        /// <remarks />
        #region Instance Members

        /// <summary>
        /// Gets or sets the ActivityTimeout value.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public double? ActivityTimeout
        {
            get { return m_ActivityTimeout; }
            // Writes go through SetField with the property name, which the base model uses for
            // field updates.
            set { SetField(ref m_ActivityTimeout, value, "ActivityTimeout"); }
        }
        /// <summary>
        /// Gets or sets the DefaultValidationOptions value.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public TrustListValidationOptions? DefaultValidationOptions
        {
            get { return m_DefaultValidationOptions; }
            set { SetField(ref m_DefaultValidationOptions, value, "DefaultValidationOptions"); }
        }
        /// <summary>
        /// Gets or sets the LastUpdateTime value.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public DateTime LastUpdateTime
        {
            get { return m_LastUpdateTime; }
            set { SetField(ref m_LastUpdateTime, value, "LastUpdateTime"); }
        }
        /// <summary>
        /// Gets or sets the UpdateFrequency value.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public double? UpdateFrequency
        {
            get { return m_UpdateFrequency; }
            set { SetField(ref m_UpdateFrequency, value, "UpdateFrequency"); }
        }
        #endregion

        /// <exclude />
        /// <remarks />
        #region Method Members

        /// <exclude />
        /// <remarks />
        public override CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
        {
            // One dispatcher serves every object and method id; DispatchMethod does the routing.
            return DispatchMethod;
        }

        /// <exclude />
        /// <remarks />
        public override StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<Variant> outputArguments)
        {
            // FileMethods is used only if it also implements ITrustListMethods; otherwise this
            // instance handles the calls.
            ITrustListMethods services = this.FileMethods as ITrustListMethods;
            if (services == null)
            {
                services = this;
            }

            #region AddCertificate
            // Input 0 is the certificate as a ByteString and input 1 the trusted flag; the call
            // returns no output arguments.
            if (methodHandle.MethodDeclarationId == MethodIds.TrustListType_AddCertificate)
            {
                // invoke service to do additional transport/encoding specific validation.
                StatusCode result2 = services.AddCertificate(
                    context,
                    this,
                    inputArguments[0].ToByteString(),
                    inputArguments[1].ToBoolean());

                return result2;
            }
            #endregion

            #region CloseAndUpdate
            if (methodHandle.MethodDeclarationId == MethodIds.TrustListType_CloseAndUpdate)
            {
                // invoke service to do additional transport/encoding specific validation.
                StatusCode result3 = services.CloseAndUpdate(
                    context,
                    this,
                    inputArguments[0].ToUInt32(),
                    out bool restartRequired);

                // The restart flag is written to output 0 only on a good result.
                if (result3.IsGood())
                {
                    outputArguments[0] = new Variant(restartRequired);
                }

                return result3;
            }
            #endregion

            #region OpenWithMasks
            // Input 0 carries the TrustListMasks bits as a UInt32.
            if (methodHandle.MethodDeclarationId == MethodIds.TrustListType_OpenWithMasks)
            {
                // invoke service to do additional transport/encoding specific validation.
                StatusCode result4 = services.OpenWithMasks(
                    context,
                    this,
                    inputArguments[0].ToUInt32(),
                    out uint fileHandle);

                if (result4.IsGood())
                {
                    // The new handle is returned in output 0 only when the open succeeds.
                    outputArguments[0] = new Variant(fileHandle);
                }

                return result4;
            }
            #endregion

            #region RemoveCertificate
            if (methodHandle.MethodDeclarationId == MethodIds.TrustListType_RemoveCertificate)
            {
                // invoke service to do additional transport/encoding specific validation.
                StatusCode result5 = services.RemoveCertificate(
                    context,
                    this,
                    (inputArguments[0].IsNull)?null:inputArguments[0].ToString(),
                    inputArguments[1].ToBoolean());

                return result5;
            }
            #endregion

            // Ids not matched above, such as the plain file methods, are handled by FileModel's
            // dispatcher.
            return base.DispatchMethod(context, methodHandle, inputArguments, inputArgumentResults, outputArguments);
        }
        #endregion
    }
}
