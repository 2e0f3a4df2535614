/*
 * Drives a remote server's configuration through its OPC UA ServerConfiguration object. It can
 * read the server's capabilities and supported private key formats, push a new certificate, ask
 * for a signing request, replace the default application group's trust list and apply pending
 * changes. Each operation has a blocking call built on a Begin/End pair, and the Begin method
 * stores its inputs in a private AsyncResultBase subclass that travels through the callbacks. When
 * the client is not connected, Begin first starts BeginConnect and the connect callback issues the
 * real request; otherwise the request goes out at once. Every completion path ends in
 * OperationCompleted or Fault on that state, and the End method waits on it before returning the
 * stored result.
 */
namespace NormeTra.UaClient
{
    using System;
    using System.Collections.Generic;
    using NormeTra.UaBase;
    using ApplicationRecordDataType = NormeTra.UaGds.ApplicationRecordDataType;

    /// <summary>
    /// Client for the ServerConfiguration methods; session handling, connection state, EndpointUrl
    /// and the default timeout come from SessionMethodHelper.
    /// </summary>
    public class ServerConfigurationClient : SessionMethodHelper
    {
        /// <summary>
        /// Builds the client from an application instance, leaving session creation to the base
        /// class.
        /// </summary>
        public ServerConfigurationClient(ApplicationInstanceBase application) : base(application)
        {
        }

        /// <summary>
        /// Builds the client around an existing session.
        /// </summary>
        public ServerConfigurationClient(Session session) : base(session)
        {
        }

        /// <summary>
        /// Describes the endpoint of the current session, or null while there is no session.
        /// </summary>
        public EndpointDescription Endpoint
        {
            get
            {
                if (this.Session != null)
                {
                    return this.Session.EndpointDescription;
                }
                return null;
            }
        }

        /// <summary>
        /// Filled by ReadServerInfo from the endpoint description and the capabilities read from
        /// the server.
        /// </summary>
        public ApplicationRecordDataType ApplicationRecord { get; private set; }

        /// <summary>
        /// Read in the same round trip as the capabilities; GetValue is given null as its fallback,
        /// so this can be null.
        /// </summary>
        public IList<string> SupportedPrivateKeyFormats { get; private set; }

        /// <summary>
        /// Starts the read without a callback and waits for it in EndReadServerInfo.
        /// </summary>
        public ApplicationRecordDataType ReadServerInfo()
        {
            IAsyncResult result = this.BeginReadServerInfo(null, null);
            return this.EndReadServerInfo(result);
        }

        public IAsyncResult BeginReadServerInfo(AsyncCallback callback, object callbackData)
        {
            // The helper's default timeout is handed to the state. The Session captured here is
            // compared with this.Session in the callbacks to detect a session that was replaced.
            ReadServerInfoAsyncState state = new ReadServerInfoAsyncState(callback, callbackData, this.DefaultTimeout)
            {
                Session = this.Session,
                ValuesToRead = new List<ReadValueId>()
            };
            // The completion handler reads results by position: index 0 must be ServerCapabilities
            // and index 1 SupportedPrivateKeyFormats. The order of these two Add calls must not
            // change.
            state.ValuesToRead.Add(new ReadValueId
            {
                NodeId = VariableIds.ServerConfiguration_ServerCapabilities,
                AttributeId = Attributes.Value
            });
            state.ValuesToRead.Add(new ReadValueId
            {
                NodeId = VariableIds.ServerConfiguration_SupportedPrivateKeyFormats,
                AttributeId = Attributes.Value
            });
            // When not connected, the read is deferred to OnReadServerInfoConnectComplete, which
            // calls BeginRead once the connection is up.
            if (!this.IsConnected)
            {
                this.BeginConnect(new AsyncCallback(this.OnReadServerInfoConnectComplete), state);
                // Re-captured after BeginConnect because the connect callback calls EndConnect on
                // this stored session. That callback faults the operation unless the stored
                // session still equals this.Session.
                state.Session = this.Session;
                return state;
            }
            // Errors thrown while starting the read are stored on the state instead of escaping,
            // so the caller receives them through the End method.
            try
            {
                state.Session.BeginRead(state.ValuesToRead, 0, new AsyncCallback(this.OnReadServerInfoReadComplete), state);
            }
            catch (Exception exception)
            {
                state.Fault(exception);
            }
            return state;
        }

        /// <summary>
        /// Accepts only the state object returned by BeginReadServerInfo; null or any other
        /// IAsyncResult raises ArgumentNullException.
        /// </summary>
        public ApplicationRecordDataType EndReadServerInfo(IAsyncResult result)
        {
            ReadServerInfoAsyncState state = result as ReadServerInfoAsyncState;
            if (!(result is ReadServerInfoAsyncState))
            {
                throw new ArgumentNullException("result");
            }
            // Record is set only on the success path, so it is read after the wait.
            AsyncResultBase.WaitForComplete(state);
            return state.Record;
        }

        /// <summary>
        /// Finishes the connect started by BeginReadServerInfo. If the session is still the current
        /// one, it sends the same two-value read.
        /// </summary>
        private void OnReadServerInfoConnectComplete(IAsyncResult result)
        {
            ReadServerInfoAsyncState asyncState = (ReadServerInfoAsyncState) result.AsyncState;
            try
            {
                asyncState.Session.EndConnect(result);
                // A different this.Session means the session was replaced while connecting. The
                // work is abandoned with BadOperationAbandoned instead of reading on a stale
                // session.
                if (asyncState.Session != this.Session)
                {
                    asyncState.Fault(StatusCodes.BadOperationAbandoned);
                }
                else
                {
                    asyncState.Session.BeginRead(asyncState.ValuesToRead, 0, new AsyncCallback(this.OnReadServerInfoReadComplete), asyncState);
                }
            }
            catch (Exception exception)
            {
                asyncState.Fault(exception);
            }
        }

        /// <summary>
        /// Turns the read results into an ApplicationRecordDataType, combining identity fields from
        /// the endpoint description with the two values read from the server.
        /// </summary>
        private void OnReadServerInfoReadComplete(IAsyncResult result)
        {
            ReadServerInfoAsyncState asyncState = (ReadServerInfoAsyncState) result.AsyncState;
            try
            {
                List<DataValue> list = asyncState.Session.EndRead(result);
                if (asyncState.Session != this.Session)
                {
                    asyncState.Fault(StatusCodes.BadOperationAbandoned);
                }
                else if ((list == null) || (list.Count < 2))
                {
                    // Fewer than two values means a requested node has no result. For example, a
                    // list holding one value faults here instead of failing on list[1].
                    asyncState.Fault(StatusCodes.BadUnknownResponse);
                }
                else
                {
                    ApplicationRecordDataType type = (ApplicationRecord = new ApplicationRecordDataType());
                    // Identity fields come from the endpoint description, not from the server's
                    // address space; without one, the record carries only the capabilities.
                    if (this.Session.EndpointDescription != null)
                    {
                        type.ApplicationUri = this.Session.EndpointDescription.Server.ApplicationUri;
                        type.ApplicationType = this.Session.EndpointDescription.Server.ApplicationType;
                        // The server's single ApplicationName becomes the only entry of
                        // ApplicationNames.
                        type.ApplicationNames.Add(this.Session.EndpointDescription.Server.ApplicationName);
                        type.ProductUri = this.Session.EndpointDescription.Server.ProductUri;
                        type.DiscoveryUrls.AddRange(this.Session.EndpointDescription.Server.DiscoveryUrls);
                    }
                    string[] value = list[0].GetValue<string[]>(null);
                    // A missing array leaves ServerCapabilities null instead of an empty
                    // collection.
                    type.ServerCapabilities = (value != null) ? new StringCollection(value) : (StringCollection) value;
                    SupportedPrivateKeyFormats = list[1].GetValue<string[]>(null);
                    // The same record is stored on the client and handed to the waiting End call
                    // before completion is signalled.
                    asyncState.Record = (ApplicationRecord = type);
                    asyncState.OperationCompleted();
                }
            }
            catch (Exception exception)
            {
                asyncState.Fault(exception);
            }
        }

        /// <summary>
        /// Updates the certificate and waits for the result, which tells whether the server
        /// reported that ApplyChanges is needed.
        /// </summary>
        public bool UpdateCertificate(NodeId certificateGroupId, NodeId certificateTypeId, ICertificate certificate, ICertificate[] issuerCertificates, string privateKeyFormat, byte[] privateKey)
        {
            IAsyncResult result = this.BeginUpdateCertificate(certificateGroupId, certificateTypeId, certificate, issuerCertificates, privateKeyFormat, privateKey, null, null);
            return this.EndUpdateCertificate(result);
        }

        public IAsyncResult BeginUpdateCertificate(NodeId certificateGroupId, NodeId certificateTypeId, ICertificate certificate, ICertificate[] issuerCertificates, string privateKeyFormat, byte[] privateKey, AsyncCallback callback, object callbackData)
        {
            IAsyncResult result;
            // Only the new certificate is mandatory; the issuers, private key format and private
            // key may be null.
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }
            List<byte[]> list = new List<byte[]>();
            // Issuer certificates are flattened to raw byte arrays and null entries are skipped.
            // For example, three issuers with the middle one null send two arrays.
            if ((issuerCertificates != null) && (issuerCertificates.Length > 0))
            {
                foreach (ICertificate certificate2 in issuerCertificates)
                {
                    if (certificate2 != null)
                    {
                        list.Add(certificate2.GetRawData(false));
                    }
                }
            }
            // The certificate is converted to bytes here, before any connect, so the connect
            // callback can reuse the prepared values.
            UpdateCertificateAsyncState state = new UpdateCertificateAsyncState(callback, callbackData, this.DefaultTimeout)
            {
                Session = this.Session,
                CertificateGroup = certificateGroupId,
                CertificateType = certificateTypeId,
                Certificate = certificate.GetRawData(false),
                IssuerCertificates = list,
                PrivateKeyFormat = privateKeyFormat,
                PrivateKey = privateKey
            };
            if (!this.IsConnected)
            {
                this.BeginConnect(new AsyncCallback(this.OnUpdateCertificateConnectComplete), state);
                state.Session = this.Session;
                result = state;
            }
            else
            {
                try
                {
                    // Arguments are positional: certificate group, certificate type, certificate,
                    // issuer array, private key format, private key.
                    // OnUpdateCertificateConnectComplete builds the same list, and both must keep
                    // this order.
                    List<Variant> inputArguments = new List<Variant>
                    {
                        state.CertificateGroup,
                        state.CertificateType,
                        state.Certificate,
                        state.IssuerCertificates.ToArray(),
                        state.PrivateKeyFormat,
                        state.PrivateKey
                    };
                    state.Session.BeginCall(ObjectIds.ServerConfiguration, MethodIds.ServerConfiguration_UpdateCertificate, inputArguments, null, new AsyncCallback(this.OnUpdateCertificateCallComplete), state);
                }
                catch (Exception exception)
                {
                    state.Fault(exception);
                }
                result = state;
            }
            return result;
        }

        /// <summary>
        /// Returns the applyChangesRequired flag after the wait; a null or foreign result raises
        /// ArgumentNullException.
        /// </summary>
        public bool EndUpdateCertificate(IAsyncResult result)
        {
            UpdateCertificateAsyncState state = result as UpdateCertificateAsyncState;
            if (!(result is UpdateCertificateAsyncState))
            {
                throw new ArgumentNullException("result");
            }
            AsyncResultBase.WaitForComplete(state);
            return state.ApplyChangesRequired;
        }

        /// <summary>
        /// Completes the deferred connect and issues the UpdateCertificate call with the arguments
        /// stored on the state.
        /// </summary>
        private void OnUpdateCertificateConnectComplete(IAsyncResult result)
        {
            UpdateCertificateAsyncState asyncState = (UpdateCertificateAsyncState) result.AsyncState;
            try
            {
                asyncState.Session.EndConnect(result);
                if (asyncState.Session != this.Session)
                {
                    asyncState.Fault(StatusCodes.BadOperationAbandoned);
                }
                else
                {
                    List<Variant> inputArguments = new List<Variant>
                    {
                        asyncState.CertificateGroup,
                        asyncState.CertificateType,
                        asyncState.Certificate,
                        asyncState.IssuerCertificates.ToArray(),
                        asyncState.PrivateKeyFormat,
                        asyncState.PrivateKey
                    };
                    asyncState.Session.BeginCall(ObjectIds.ServerConfiguration, MethodIds.ServerConfiguration_UpdateCertificate, inputArguments, null, new AsyncCallback(this.OnUpdateCertificateCallComplete), asyncState);
                }
            }
            catch (Exception exception)
            {
                asyncState.Fault(exception);
            }
        }

        /// <summary>
        /// Checks the outcome in order: a replaced session, then a bad status code, which faults
        /// with that same code, then a missing output argument, which faults with
        /// BadUnknownResponse.
        /// </summary>
        private void OnUpdateCertificateCallComplete(IAsyncResult result)
        {
            UpdateCertificateAsyncState asyncState = (UpdateCertificateAsyncState) result.AsyncState;
            try
            {
                List<StatusCode> diagnosticInfos = null;
                List<Variant> outputArguments = null;
                StatusCode code = asyncState.Session.EndCall(result, out diagnosticInfos, out outputArguments);
                if (asyncState.Session != this.Session)
                {
                    asyncState.Fault(StatusCodes.BadOperationAbandoned);
                }
                else if (code.IsBad())
                {
                    asyncState.Fault(code);
                }
                else if ((outputArguments == null) || (outputArguments.Count < 1))
                {
                    asyncState.Fault(StatusCodes.BadUnknownResponse);
                }
                else
                {
                    // The first output argument is read as a bool with false as its fallback; any
                    // further outputs are ignored.
                    asyncState.ApplyChangesRequired = outputArguments[0].GetValue<bool>(false);
                    asyncState.OperationCompleted();
                }
            }
            catch (Exception exception)
            {
                asyncState.Fault(exception);
            }
        }

        /// <summary>
        /// Calls ApplyChanges and waits; EndApplyChanges disconnects afterwards.
        /// </summary>
        public void ApplyChanges()
        {
            IAsyncResult result = this.BeginApplyChanges(null, null);
            this.EndApplyChanges(result);
        }

        public IAsyncResult BeginApplyChanges(AsyncCallback callback, object callbackData)
        {
            ApplyChangesAsyncState state = new ApplyChangesAsyncState(callback, callbackData, this.DefaultTimeout)
            {
                Session = this.Session
            };
            if (!this.IsConnected)
            {
                this.BeginConnect(new AsyncCallback(this.OnApplyChangesConnectComplete), state);
                state.Session = this.Session;
                return state;
            }
            try
            {
                // ApplyChanges takes no input arguments, so an empty list is sent.
                List<Variant> inputArguments = new List<Variant>();
                state.Session.BeginCall(ObjectIds.ServerConfiguration, MethodIds.ServerConfiguration_ApplyChanges, inputArguments, null, new AsyncCallback(this.OnApplyChangesCallComplete), state);
            }
            catch (Exception exception)
            {
                state.Fault(exception);
            }
            return state;
        }

        /// <summary>
        /// Returns no value; once the wait is over, the client disconnects from the server.
        /// </summary>
        public void EndApplyChanges(IAsyncResult result)
        {
            ApplyChangesAsyncState state = result as ApplyChangesAsyncState;
            if (!(result is ApplyChangesAsyncState))
            {
                throw new ArgumentNullException("result");
            }
            AsyncResultBase.WaitForComplete(state);
            // Runs after the wait, so the disconnect follows the call's completion.
            this.Disconnect();
        }

        /// <summary>
        /// Deferred path of BeginApplyChanges: finishes the connect, then sends the same call with
        /// no arguments.
        /// </summary>
        private void OnApplyChangesConnectComplete(IAsyncResult result)
        {
            ApplyChangesAsyncState asyncState = (ApplyChangesAsyncState) result.AsyncState;
            try
            {
                asyncState.Session.EndConnect(result);
                if (asyncState.Session != this.Session)
                {
                    asyncState.Fault(StatusCodes.BadOperationAbandoned);
                }
                else
                {
                    List<Variant> inputArguments = new List<Variant>();
                    asyncState.Session.BeginCall(ObjectIds.ServerConfiguration, MethodIds.ServerConfiguration_ApplyChanges, inputArguments, null, new AsyncCallback(this.OnApplyChangesCallComplete), asyncState);
                }
            }
            catch (Exception exception)
            {
                asyncState.Fault(exception);
            }
        }

        /// <summary>
        /// Only the session check and the status code decide the outcome; any output arguments are
        /// ignored.
        /// </summary>
        private void OnApplyChangesCallComplete(IAsyncResult result)
        {
            ApplyChangesAsyncState asyncState = (ApplyChangesAsyncState) result.AsyncState;
            try
            {
                List<StatusCode> diagnosticInfos = null;
                List<Variant> outputArguments = null;
                StatusCode code = asyncState.Session.EndCall(result, out diagnosticInfos, out outputArguments);
                if (asyncState.Session != this.Session)
                {
                    asyncState.Fault(StatusCodes.BadOperationAbandoned);
                }
                else if (code.IsBad())
                {
                    asyncState.Fault(code);
                }
                else
                {
                    asyncState.OperationCompleted();
                }
            }
            catch (Exception exception)
            {
                asyncState.Fault(exception);
            }
        }

        /// <summary>
        /// Asks the server for a signing request and waits, returning the bytes the server
        /// produced, or null.
        /// </summary>
        public byte[] CreateSigningRequest(NodeId certificateGroupId, NodeId certificateTypeId, string subjectName, bool regeneratePrivateKey, byte[] nonce)
        {
            IAsyncResult result = this.BeginCreateSigningRequest(certificateGroupId, certificateTypeId, subjectName, regeneratePrivateKey, nonce, null, null);
            return this.EndCreateSigningRequest(result);
        }

        public IAsyncResult BeginCreateSigningRequest(NodeId certificateGroupId, NodeId certificateTypeId, string subjectName, bool regeneratePrivateKey, byte[] nonce, AsyncCallback callback, object callbackData)
        {
            // The nonce and the regenerate flag are passed through unchanged; no check is made on
            // them here.
            CreateSigningRequestAsyncState state = new CreateSigningRequestAsyncState(callback, callbackData, this.DefaultTimeout)
            {
                Session = this.Session,
                CertificateGroup = certificateGroupId,
                CertificateType = certificateTypeId,
                SubjectName = subjectName,
                RegeneratePrivateKey = regeneratePrivateKey,
                Nonce = nonce
            };
            if (!this.IsConnected)
            {
                this.BeginConnect(new AsyncCallback(this.OnCreateSigningRequestConnectComplete), state);
                state.Session = this.Session;
                return state;
            }
            try
            {
                // Argument order is certificate group, certificate type, subject name, regenerate
                // flag, nonce. OnCreateSigningRequestConnectComplete repeats this order.
                List<Variant> inputArguments = new List<Variant>
                {
                    state.CertificateGroup,
                    state.CertificateType,
                    state.SubjectName,
                    state.RegeneratePrivateKey,
                    state.Nonce
                };
                state.Session.BeginCall(ObjectIds.ServerConfiguration, MethodIds.ServerConfiguration_CreateSigningRequest, inputArguments, null, new AsyncCallback(this.OnCreateSigningRequestCallComplete), state);
            }
            catch (Exception exception)
            {
                state.Fault(exception);
            }
            return state;
        }

        /// <summary>
        /// Returns CertificateRequest, which is set only when the call succeeded with at least one
        /// output.
        /// </summary>
        public byte[] EndCreateSigningRequest(IAsyncResult result)
        {
            CreateSigningRequestAsyncState state = result as CreateSigningRequestAsyncState;
            if (!(result is CreateSigningRequestAsyncState))
            {
                throw new ArgumentNullException("result");
            }
            AsyncResultBase.WaitForComplete(state);
            return state.CertificateRequest;
        }

        /// <summary>
        /// Finishes the deferred connect and issues CreateSigningRequest with the stored arguments.
        /// </summary>
        private void OnCreateSigningRequestConnectComplete(IAsyncResult result)
        {
            CreateSigningRequestAsyncState asyncState = (CreateSigningRequestAsyncState) result.AsyncState;
            try
            {
                asyncState.Session.EndConnect(result);
                if (asyncState.Session != this.Session)
                {
                    asyncState.Fault(StatusCodes.BadOperationAbandoned);
                }
                else
                {
                    List<Variant> inputArguments = new List<Variant>
                    {
                        asyncState.CertificateGroup,
                        asyncState.CertificateType,
                        asyncState.SubjectName,
                        asyncState.RegeneratePrivateKey,
                        asyncState.Nonce
                    };
                    asyncState.Session.BeginCall(ObjectIds.ServerConfiguration, MethodIds.ServerConfiguration_CreateSigningRequest, inputArguments, null, new AsyncCallback(this.OnCreateSigningRequestCallComplete), asyncState);
                }
            }
            catch (Exception exception)
            {
                asyncState.Fault(exception);
            }
        }

        private void OnCreateSigningRequestCallComplete(IAsyncResult result)
        {
            CreateSigningRequestAsyncState asyncState = (CreateSigningRequestAsyncState) result.AsyncState;
            try
            {
                List<StatusCode> diagnosticInfos = null;
                List<Variant> outputArguments = null;
                StatusCode code = asyncState.Session.EndCall(result, out diagnosticInfos, out outputArguments);
                if (asyncState.Session != this.Session)
                {
                    asyncState.Fault(StatusCodes.BadOperationAbandoned);
                }
                else if (code.IsBad())
                {
                    asyncState.Fault(code);
                }
                else if ((outputArguments == null) || (outputArguments.Count == 0))
                {
                    // An empty output list is reported here as BadUnexpectedError, while the
                    // certificate update uses BadUnknownResponse for the same case.
                    asyncState.Fault(StatusCodes.BadUnexpectedError);
                }
                else
                {
                    // The request is read as a byte array with null given as the fallback value.
                    asyncState.CertificateRequest = outputArguments[0].GetValue<byte[]>(null);
                    asyncState.OperationCompleted();
                }
            }
            catch (Exception exception)
            {
                asyncState.Fault(exception);
            }
        }

        /// <summary>
        /// Writes the trust list and waits, returning whether the write reported that ApplyChanges
        /// is needed.
        /// </summary>
        public bool UpdateTrustList(TrustListDataType trustList)
        {
            IAsyncResult result = this.BeginUpdateTrustList(trustList, null, null);
            return this.EndUpdateTrustList(result);
        }

        public IAsyncResult BeginUpdateTrustList(TrustListDataType trustList, AsyncCallback callback, object callbackData)
        {
            // A null trust list is rejected before any connect is attempted.
            if (trustList == null)
            {
                throw new ArgumentNullException("trustList");
            }
            UpdateTrustListAsyncState state = new UpdateTrustListAsyncState(callback, callbackData, this.DefaultTimeout)
            {
                Session = this.Session,
                TrustList = trustList
            };
            if (!this.IsConnected)
            {
                this.BeginConnect(new AsyncCallback(this.OnUpdateTrustListConnectComplete), state);
                state.Session = this.Session;
                return state;
            }
            try
            {
                // The write is delegated to a TrustListManagement helper bound to this session and
                // aimed at the default application group's trust list. The helper is kept on the
                // state so the completion handler can call its EndWrite.
                state.InnerManager = new TrustListManagement(state.Session);
                state.InnerManager.EndpointUrl = this.EndpointUrl;
                state.InnerManager.TrustListId = ObjectIds.ServerConfiguration_CertificateGroups_DefaultApplicationGroup_TrustList;
                state.InnerManager.BeginWrite(state.TrustList, 0, new AsyncCallback(this.OnTrustListWriteComplete), state);
            }
            catch (Exception exception)
            {
                state.Fault(exception);
            }
            return state;
        }

        /// <summary>
        /// Returns the flag produced by TrustListManagement.EndWrite after the wait; a null or
        /// foreign result raises ArgumentNullException.
        /// </summary>
        public bool EndUpdateTrustList(IAsyncResult result)
        {
            UpdateTrustListAsyncState state = result as UpdateTrustListAsyncState;
            if (!(result is UpdateTrustListAsyncState))
            {
                throw new ArgumentNullException("result");
            }
            AsyncResultBase.WaitForComplete(state);
            return state.ApplyChangesRequired;
        }

        /// <summary>
        /// Completes the deferred connect and starts the trust list write with a new helper on the
        /// connected session.
        /// </summary>
        private void OnUpdateTrustListConnectComplete(IAsyncResult result)
        {
            UpdateTrustListAsyncState asyncState = (UpdateTrustListAsyncState) result.AsyncState;
            try
            {
                asyncState.Session.EndConnect(result);
                if (asyncState.Session != this.Session)
                {
                    asyncState.Fault(StatusCodes.BadOperationAbandoned);
                }
                else
                {
                    asyncState.InnerManager = new TrustListManagement(asyncState.Session);
                    asyncState.InnerManager.EndpointUrl = this.EndpointUrl;
                    asyncState.InnerManager.TrustListId = ObjectIds.ServerConfiguration_CertificateGroups_DefaultApplicationGroup_TrustList;
                    asyncState.InnerManager.BeginWrite(asyncState.TrustList, 0, new AsyncCallback(this.OnTrustListWriteComplete), asyncState);
                }
            }
            catch (Exception exception)
            {
                asyncState.Fault(exception);
            }
        }

        /// <summary>
        /// The helper's EndWrite result becomes the ApplyChangesRequired flag; any exception it
        /// throws faults the operation.
        /// </summary>
        private void OnTrustListWriteComplete(IAsyncResult result)
        {
            UpdateTrustListAsyncState asyncState = (UpdateTrustListAsyncState) result.AsyncState;
            try
            {
                asyncState.ApplyChangesRequired = asyncState.InnerManager.EndWrite(result);
                asyncState.OperationCompleted();
            }
            catch (Exception exception)
            {
                asyncState.Fault(exception);
            }
        }

        /// <summary>
        /// State for ReadServerInfo: the session to compare against, the ordered read list and the
        /// record that is built.
        /// </summary>
        private class ReadServerInfoAsyncState : AsyncResultBase
        {
            public Session Session;
            public List<ReadValueId> ValuesToRead;
            public ApplicationRecordDataType Record;

            public ReadServerInfoAsyncState(AsyncCallback callback, object callbackData, int timeout) : base(callback, callbackData, timeout)
            {
            }
        }

        /// <summary>
        /// State for UpdateCertificate: the arguments already converted to wire form, plus the flag
        /// the server returns.
        /// </summary>
        private class UpdateCertificateAsyncState : AsyncResultBase
        {
            public Session Session;
            public NodeId CertificateGroup;
            public NodeId CertificateType;
            public byte[] Certificate;
            /// <summary>
            /// Raw issuer certificates; never null but possibly empty, and turned into an array
            /// when the call is built.
            /// </summary>
            public List<byte[]> IssuerCertificates;
            public string PrivateKeyFormat;
            public byte[] PrivateKey;
            public bool ApplyChangesRequired;

            public UpdateCertificateAsyncState(AsyncCallback callback, object callbackData, int timeout) : base(callback, callbackData, timeout)
            {
            }
        }

        /// <summary>
        /// State for ApplyChanges; only the session is needed, for EndConnect and the session
        /// check.
        /// </summary>
        private class ApplyChangesAsyncState : AsyncResultBase
        {
            public Session Session;

            public ApplyChangesAsyncState(AsyncCallback callback, object callbackData, int timeout) : base(callback, callbackData, timeout)
            {
            }
        }

        /// <summary>
        /// State for CreateSigningRequest: the call's inputs and the returned request bytes.
        /// </summary>
        private class CreateSigningRequestAsyncState : AsyncResultBase
        {
            public Session Session;
            public NodeId CertificateGroup;
            public NodeId CertificateType;
            public string SubjectName;
            public bool RegeneratePrivateKey;
            public byte[] Nonce;
            public byte[] CertificateRequest;

            public CreateSigningRequestAsyncState(AsyncCallback callback, object callbackData, int timeout) : base(callback, callbackData, timeout)
            {
            }
        }

        /// <summary>
        /// State for UpdateTrustList; InnerManager is set only once the write starts.
        /// </summary>
        private class UpdateTrustListAsyncState : AsyncResultBase
        {
            public Session Session;
            public TrustListDataType TrustList;
            public bool ApplyChangesRequired;
            public TrustListManagement InnerManager;

            public UpdateTrustListAsyncState(AsyncCallback callback, object callbackData, int timeout) : base(callback, callbackData, timeout)
            {
            }
        }
    }
}
