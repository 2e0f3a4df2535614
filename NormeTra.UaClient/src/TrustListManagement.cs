using System;
using System.IO;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
	/// <summary>
	/// Provides methods to call methods defined for the TrustListType.
	/// </summary>
	public class TrustListManagement : SessionMethodHelper
	{
		#region Private Members
		#region AsyncState Class
		private class ReadAsyncState : AsyncResultBase
		{
			#region Public Members
			/// <summary>
			/// The session used to make the request.
			/// </summary>
			public Session Session;

			/// <summary>
			/// The Masks being requested.
			/// </summary>
			public TrustListMasks Masks;

			/// <summary>
			/// The block size for requests.
			/// </summary>
			public int BlockSize;

			/// <summary>
			/// The file stream.
			/// </summary>
			public MemoryStream Stream;

			/// <summary>
			/// The file handle.
			/// </summary>
			public uint FileHandle;

			/// <summary>
			/// Whether to close the file in the event of a fault.
			/// </summary>
			public bool CloseRequired;
			#endregion

			#region Constructor
			/// <summary>
			/// Initializes the object.
			/// </summary>
			public ReadAsyncState(AsyncCallback callback, object callbackData, int timeout)
			:
				base(callback, callbackData, timeout)
			{
			}
			#endregion
		}
		#endregion

		#region WriteAsyncState Class
		private class WriteAsyncState : AsyncResultBase
		{
			#region Public Members
			/// <summary>
			/// The session used to make the request.
			/// </summary>
			public Session Session;

			/// <summary>
			/// The TrustList being written.
			/// </summary>
			public TrustListDataType TrustList;

			/// <summary>
			/// The block size for requests.
			/// </summary>
			public int BlockSize;

			/// <summary>
			/// The file stream.
			/// </summary>
			public MemoryStream Stream;

			/// <summary>
			/// The file handle.
			/// </summary>
			public uint FileHandle;

			/// <summary>
			/// The temp buffer used to read data from the file.
			/// </summary>
			public byte[] Buffer;

			/// <summary>
			/// Whether to close the file in the event of a fault.
			/// </summary>
			public bool CloseRequired;

			/// <summary>
			/// Set to true if the server requires to be restarted.
			/// </summary>
			public bool RestartRequired;
			#endregion

			#region Constructor
			/// <summary>
			/// Initializes the object.
			/// </summary>
			public WriteAsyncState(AsyncCallback callback, object callbackData, int timeout)
			:
				base(callback, callbackData, timeout)
			{
			}
			#endregion
		}
		#endregion

		#region AddCertificateAsyncState Class
		private class AddCertificateAsyncState : AsyncResultBase
		{
			#region Public Members
			/// <summary>
			/// The Session used to make the request.
			/// </summary>
			public Session Session;

			/// <summary>
			/// The Certificate to be added to the TrustList.
			/// </summary>
			public byte[] Certificate;
			
			/// <summary>
			/// Whether the certificate should be added to the list of TrustedCertificates or IssuerCertificates.
			/// </summary>
			public bool IsTrustedCertificate;
			#endregion

			#region Constructor
			/// <summary>
			/// Initializes the object.
			/// </summary>
			public AddCertificateAsyncState(AsyncCallback callback, object callbackData, int timeout)
			:
				base(callback, callbackData, timeout)
			{
			}
			#endregion
		}
		#endregion
		
		#region RemoveCertificateAsyncState Class
		private class RemoveCertificateAsyncState : AsyncResultBase
		{
			#region Public Members
			/// <summary>
			/// The Session used to make the request.
			/// </summary>
			public Session Session;

			/// <summary>
			/// The thumbprint of the certificate to be removed.
			/// </summary>
			public string Thumbprint;
			
			/// <summary>
			/// Whether the certificate should be removed from the list of TrustedCertificates or IssuerCertificates.
			/// </summary>
			public bool IsTrustedCertificate;
			#endregion

			#region Constructor
			/// <summary>
			/// Initializes the object.
			/// </summary>
			public RemoveCertificateAsyncState(AsyncCallback callback, object callbackData, int timeout)
			:
				base(callback, callbackData, timeout)
			{
			}
			#endregion
		}
		#endregion
		#endregion
		
		#region Public Members
		/// <summary>
		/// Creates an empty object.
		/// </summary>
		public TrustListManagement(ApplicationInstanceBase application)
		:
			base(application)
		{
			DefaultBlockSize = 4096;
		}

		/// <summary>
		/// Creates an empty object.
		/// </summary>
		public TrustListManagement(Session session)
		:
			base(session)
		{
			DefaultBlockSize = 4096;
		}

		/// <summary>
		/// The NodeId for the TrustList object.
		/// </summary>
		public NodeId TrustListId { get; set; }

		/// <summary>
		/// The block size to use when uploading or downloading a file. Set to 4096 by default.
		/// </summary>
		public int DefaultBlockSize { get; set; }

		/// <summary>
		/// Reads the portions of a trust list that are requested.
		/// </summary>
		public TrustListDataType Read(
			TrustListMasks   masks,
			int              blockSize
			)
		{
			// The synchronous form blocks in EndRead until the whole open, read and close chain
			// has finished or faulted.
			IAsyncResult ar = BeginRead(masks, blockSize, null, null);
			return EndRead(ar);
		}

		/// <summary>
		/// Begins an asynchronous request to read a trust list.
		/// </summary>
		public IAsyncResult BeginRead(
			TrustListMasks   masks,
			int              blockSize,
			AsyncCallback    callback,
			object           callbackData
			)
		{
			// create an async result object to manage the progress of the call.
			ReadAsyncState ar = new ReadAsyncState(callback, callbackData, DefaultTimeout);
			ar.Session = Session;
			ar.Masks = masks;
			// A block size of zero or less falls back to DefaultBlockSize, so every Read request
			// asks for a positive byte count.
			ar.BlockSize = (blockSize > 0)?blockSize:DefaultBlockSize;
			ar.Stream = new MemoryStream();

			// ensure a session exists.
			if (!IsConnected)
			{
				// The open call is chained from OnReadConnectComplete instead of here, so no
				// method is called before the session is connected.
				BeginConnect(OnReadConnectComplete, ar);
				// The session is captured again after BeginConnect because connecting may replace
				// Session; the callbacks compare against this reference to detect a later change.
				ar.Session = Session;
				return ar;
			}

			try
			{
				List<Variant> inputArguments = new List<Variant>();
				inputArguments.Add(((uint)masks));
				// Opening with the masks makes the server expose only the requested parts of the
				// trust list as a readable file.
				ar.Session.BeginCall(TrustListId, MethodIds.TrustListType_OpenWithMasks, inputArguments, null, OnReadCallComplete, ar);
			}
			catch (Exception e)
			{
				// A failure to start the call faults the result, so EndRead rethrows it rather
				// than this method throwing.
				ar.Fault(e);
			}

			return ar;
		}

		/// <summary>
		/// Completes an asynchronous request to read a trust list.
		/// </summary>
		public TrustListDataType EndRead(IAsyncResult result)
		{
			ReadAsyncState state = result as ReadAsyncState;

			if (state == null)
			{
				// A result from any other Begin method is rejected as well as null, because its
				// state has no stream to decode.
				throw new ArgumentNullException(nameof(result));
			}

			try
			{
				// wait for operation to complete. throws an exception if it faulted.
				AsyncResultBase.WaitForComplete(state);

				// decode the trust list.
				state.Stream.Position = 0;
				// The decoder reads from the start of the collected stream, so every block must
				// already have been appended before decoding.
				BinaryDecoder decoder = new BinaryDecoder(state.Stream, Session.MessageContext);
				TrustListDataType trustList = new TrustListDataType();
				trustList.Decode(decoder);
				return trustList;
			}
			finally
			{
				// if an error occurs when the file is open, the temporary file must be closed.
				if (state.CloseRequired)
				{
					// This runs only when the file handle was opened and not yet handed to a
					// normal close, so the server does not keep the file open after a fault.
					CloseOnFault(state.Session, state.FileHandle);
				}
			}
		}

		/// <summary>
		/// Called when the request to connect the session has completed.
		/// </summary>
		private void OnReadConnectComplete(IAsyncResult ar)
		{
			ReadAsyncState state = (ReadAsyncState)ar.AsyncState;

			try
			{
				state.Session.EndConnect(ar);

				// check if the session is changed.
				if (!Object.ReferenceEquals(state.Session, Session))
				{
					// A session replaced while the request was pending would not know the file
					// handle or earlier state, so the operation is abandoned.
					state.Fault(StatusCodes.BadOperationAbandoned);
					return;
				}

				List<Variant> inputArguments = new List<Variant>();
				inputArguments.Add(((uint)state.Masks));
				
				// must call the method on the server.
				state.Session.BeginCall(TrustListId, MethodIds.TrustListType_OpenWithMasks, inputArguments, null, OnReadCallComplete, state);
			}
			catch (Exception e)
			{
				state.Fault(e);
				return;
			}
		}

		/// <summary>
		/// Called when the request to Open finishes.
		/// </summary>
		private void OnReadCallComplete(IAsyncResult ar)
		{
			ReadAsyncState state = (ReadAsyncState)ar.AsyncState;

			try
			{
				List<StatusCode> diagnosticInfos = null;
				List<Variant>    outputArguments = null;

				// complete the call and check the results.
				StatusCode result = state.Session.EndCall(ar, out diagnosticInfos, out outputArguments);

				// check if the session is changed.
				if (!Object.ReferenceEquals(state.Session, Session))
				{
					state.Fault(StatusCodes.BadOperationAbandoned);
					return;
				}

				if (result.IsBad())
				{
					state.Fault(result);
					return;
				}

				if (outputArguments == null || outputArguments.Count < 1)
				{
					state.Fault(StatusCodes.BadUnknownResponse);
					return;
				}

				// save file handle.
				state.FileHandle = outputArguments[0].GetValue<uint>(0);
				// From here on the server holds an open file, so EndRead must close it if a later
				// step faults.
				state.CloseRequired = true;
				
				// read the file.
				List<Variant> inputArguments = new List<Variant>();
				inputArguments.Add(state.FileHandle);
				// The block size is the byte count requested from the server for each read.
				inputArguments.Add(state.BlockSize);
				state.Session.BeginCall(TrustListId, MethodIds.FileType_Read, inputArguments, null, OnReadDataComplete, state);
			}
			catch (Exception e)
			{
				state.Fault(e);
				return;
			}
		}

		/// <summary>
		/// Called when the read request completes
		/// </summary>
		private void OnReadDataComplete(IAsyncResult ar)
		{
			ReadAsyncState state = (ReadAsyncState)ar.AsyncState;

			try
			{
				List<StatusCode> diagnosticInfos = null;
				List<Variant>    outputArguments = null;

				// complete the call and check the results.
				StatusCode result = state.Session.EndCall(ar, out diagnosticInfos, out outputArguments);

				// check if the session is changed.
				if (!Object.ReferenceEquals(state.Session, Session))
				{
					state.Fault(StatusCodes.BadOperationAbandoned);
					return;
				}

				if (result.IsBad())
				{
					state.Fault(result);
					return;
				}

				if (outputArguments == null || outputArguments.Count < 1)
				{
					state.Fault(StatusCodes.BadUnknownResponse);
					return;
				}

				List<Variant> inputArguments = new List<Variant>();

				// write data to stream.
				byte[] buffer = outputArguments[0].ToByteString();
				// Each block is appended in arrival order; the stream holds the whole encoded
				// trust list only after the last block.
				state.Stream.Write(buffer, 0, buffer.Length);

				// check if end of file reached.
				if (state.BlockSize != buffer.Length)
				{
					// A block shorter than the requested size marks the end of the file. With size
					// 4096 and a 10000 byte list, the reads return 4096, 4096 and 1808 bytes and
					// the third ends the loop. A list whose length is an exact multiple needs one
					// more read that returns zero bytes.
					state.CloseRequired = false;
					inputArguments.Add(state.FileHandle);
					// CloseRequired is cleared before the normal close so a fault in that close
					// does not trigger a second close from EndRead.
					ar = state.Session.BeginCall(TrustListId, MethodIds.FileType_Close, inputArguments, null, OnReadCloseComplete, state);
					return;
				}

				// read the next block.
				inputArguments.Add(state.FileHandle);
				inputArguments.Add(state.BlockSize);
				state.Session.BeginCall(TrustListId, MethodIds.FileType_Read, inputArguments, null, OnReadDataComplete, state);
			}
			catch (Exception e)
			{
				state.Fault(e);
			}
		}

		/// <summary>
		/// Called when the request to close the file completes
		/// </summary>
		private void OnReadCloseComplete(IAsyncResult ar)
		{
			ReadAsyncState state = (ReadAsyncState)ar.AsyncState;

			try
			{
				List<StatusCode> diagnosticInfos = null;
				List<Variant>    outputArguments = null;

				// complete the call and check the results.
				StatusCode result = state.Session.EndCall(ar, out diagnosticInfos, out outputArguments);

				// check if the session is changed.
				if (!Object.ReferenceEquals(state.Session, Session))
				{
					state.Fault(StatusCodes.BadOperationAbandoned);
					return;
				}

				if (result.IsBad())
				{
					state.Fault(result);
					return;
				}

				// file read completely.
				state.OperationCompleted();
			}
			catch (Exception e)
			{
				state.Fault(e);
			}
		}

		/// <summary>
		/// Closes a file on error.
		/// </summary>
		private void CloseOnFault(Session session, uint fileHandle)
		{
			// close the file on a fault.
			try
			{
				List<Variant> inputArguments = new List<Variant>();
				List<StatusCode> diagnosticInfos = null;
				List<Variant> outputArguments = null;

				inputArguments.Add(fileHandle);
				// A synchronous call is used because this runs from the finally block of an End
				// method after the asynchronous chain has stopped.
				session.Call(TrustListId, MethodIds.FileType_Close, inputArguments, null, out diagnosticInfos, out outputArguments);
			}
			catch (Exception e)
			{
				// Errors are only traced so that a failing close does not hide the exception that
				// caused the fault.
				TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error closing trust list file.");
			}
		}

		/// <summary>
		/// Writes the portions of a trust list that are requested.
		/// </summary>
		public bool Write(TrustListDataType trustList, int blockSize)
		{
			IAsyncResult ar = BeginWrite(trustList, blockSize, null, null);
			// Returns whether the server reports that a restart is needed to apply the new trust
			// list.
			return EndWrite(ar);
		}

		/// <summary>
		/// Begins an asynchronous request to write a trust list.
		/// </summary>
		public IAsyncResult BeginWrite(
			TrustListDataType trustList,
			int               blockSize,
			AsyncCallback     callback,
			object            callbackData
			)
		{
			// create an async result object to manage the progress of the call.
			WriteAsyncState ar = new WriteAsyncState(callback, callbackData, DefaultTimeout);
			ar.Session = Session;
			ar.TrustList = trustList;
			ar.BlockSize = (blockSize > 0)?blockSize:DefaultBlockSize;
			ar.Stream = new MemoryStream();

			// ensure a session exists.
			if (!IsConnected)
			{
				BeginConnect(OnWriteConnectComplete, ar);
				ar.Session = Session;
				return ar;
			}
			
			try
			{
				// encode trust list upload.
				BinaryEncoder encoder = new BinaryEncoder(ar.Stream, Session.MessageContext);
				// The whole trust list is encoded into memory first and then sent in blocks of the
				// chosen size.
				encoder.WriteEncodeable(null, ar.TrustList, null);
				// Rewinding is required because BeginWrite(WriteAsyncState) reads the blocks from
				// the start of the stream.
				ar.Stream.Position = 0;
				// One reusable buffer of the block size holds each chunk before it is sent.
				ar.Buffer = new byte[ar.BlockSize];
				
				// must call the method on the server (open for writing, erase existing content).
				List<Variant> inputArguments = new List<Variant>();
				// The open mode 6 is the one the comment above describes: write access with the
				// existing contents erased.
				inputArguments.Add((byte)6);
				ar.Session.BeginCall(TrustListId, MethodIds.FileType_Open, inputArguments, null, OnWriteCallComplete, ar);
			}
			catch (Exception e)
			{
				ar.Fault(e);
			}

			return ar;
		}

		/// <summary>
		/// Completes an asynchronous request to write a trust list.
		/// </summary>
		public bool EndWrite(IAsyncResult result)
		{
			WriteAsyncState state = result as WriteAsyncState;

			if (state == null)
			{
				throw new ArgumentNullException(nameof(result));
			}

			try
			{
				// wait for operation to complete. throws an exception if it faulted.
				AsyncResultBase.WaitForComplete(state);
				
				// check if restart of server is required.
				return state.RestartRequired;
			}
			finally
			{
				// if an error occurs when the file is open, the temporary file must be closed.
				if (state.CloseRequired)
				{
					CloseOnFault(state.Session, state.FileHandle);
				}
			}
		}

		/// <summary>
		/// Called when the request to connect the session has completed.
		/// </summary>
		private void OnWriteConnectComplete(IAsyncResult ar)
		{
			WriteAsyncState state = (WriteAsyncState)ar.AsyncState;

			try
			{
				state.Session.EndConnect(ar);

				// check if the session is changed.
				if (!Object.ReferenceEquals(state.Session, Session))
				{
					state.Fault(StatusCodes.BadOperationAbandoned);
					return;
				}

				// encode trust list upload.
				BinaryEncoder encoder = new BinaryEncoder(state.Stream, Session.MessageContext);
				encoder.WriteEncodeable(null, state.TrustList, null);
				state.Stream.Position = 0;
				state.Buffer = new byte[state.BlockSize];
				
				// must call the method on the server (open for writing, erase existing content).
				List<Variant> inputArguments = new List<Variant>();
				inputArguments.Add((byte)6);
				state.Session.BeginCall(TrustListId, MethodIds.FileType_Open, inputArguments, null, OnWriteCallComplete, state);
			}
			catch (Exception e)
			{
				state.Fault(e);
				return;
			}
		}

		/// <summary>
		/// Called when the request to Open finishes.
		/// </summary>
		private void OnWriteCallComplete(IAsyncResult ar)
		{
			WriteAsyncState state = (WriteAsyncState)ar.AsyncState;

			try
			{
				List<StatusCode> diagnosticInfos = null;
				List<Variant>    outputArguments = null;

				// complete the call and check the results.
				StatusCode result = state.Session.EndCall(ar, out diagnosticInfos, out outputArguments);

				// check if the session is changed.
				if (!Object.ReferenceEquals(state.Session, Session))
				{
					state.Fault(StatusCodes.BadOperationAbandoned);
					return;
				}

				if (result.IsBad())
				{
					state.Fault(result);
					return;
				}

				if (outputArguments == null || outputArguments.Count < 1)
				{
					state.Fault(StatusCodes.BadUnknownResponse);
					return;
				}

				// save file handle.
				state.FileHandle = outputArguments[0].GetValue<uint>(0);
				// From here on the server holds an open file, so EndWrite must close it if a later
				// step faults.
				state.CloseRequired = true;

				// send next block.
				BeginWrite(state);
			}
			catch (Exception e)
			{
				state.Fault(e);
				return;
			}
		}

		/// <summary>
		/// Called when the request to write completes.
		/// </summary>
		private void OnWriteDataComplete(IAsyncResult ar)
		{
			WriteAsyncState state = (WriteAsyncState)ar.AsyncState;

			try
			{
				List<StatusCode> diagnosticInfos = null;
				List<Variant>    outputArguments = null;

				// complete the call and check the results.
				StatusCode result = state.Session.EndCall(ar, out diagnosticInfos, out outputArguments);

				// check if the session is changed.
				if (!Object.ReferenceEquals(state.Session, Session))
				{
					state.Fault(StatusCodes.BadOperationAbandoned);
					return;
				}

				if (result.IsBad())
				{
					state.Fault(result);
					return;
				}

				// send next block.
				BeginWrite(state);
			}
			catch (Exception e)
			{
				state.Fault(e);
				return;
			}
		}

		/// <summary>
		/// Begins an asynchronous request to write a block in a trust list file.
		/// </summary>
		private void BeginWrite(WriteAsyncState ar)
		{
			byte[] buffer = ar.Buffer;
			List<Variant> inputArguments = new List<Variant>();

			// copy block from stream into buffer.
			int bytesRead = ar.Stream.Read(buffer, 0, buffer.Length);

			// all done - close the file handle and store the results.
			if (bytesRead == 0)
			{
				inputArguments.Add(ar.FileHandle);
				// CloseAndUpdate is what makes the server apply the uploaded content; writing the
				// blocks alone does not change the trust list.
				ar.Session.BeginCall(TrustListId, MethodIds.TrustListType_CloseAndUpdate, inputArguments, null, OnWriteCloseComplete, ar);
				return;
			}

			// resize buffer to fit.
			if (bytesRead != ar.Buffer.Length)
			{
				// The last chunk is usually shorter than the buffer, so it is copied to an array
				// of the exact length and no stale bytes from the previous block are sent.
				byte[] buffer2 = new byte[bytesRead];
				Buffer.BlockCopy(buffer, 0, buffer2, 0, bytesRead);
				buffer = buffer2;
			}

			// initialize the call arguments.
			inputArguments.Add(ar.FileHandle);
			inputArguments.Add(buffer);
			
			// must call the method on the server.
			ar.Session.BeginCall(TrustListId, MethodIds.FileType_Write, inputArguments, null, OnWriteDataComplete, ar);
		}

		/// <summary>
		/// Called when the request to close the file completes
		/// </summary>
		private void OnWriteCloseComplete(IAsyncResult ar)
		{
			WriteAsyncState state = (WriteAsyncState)ar.AsyncState;

			try
			{
				List<StatusCode> diagnosticInfos = null;
				List<Variant>    outputArguments = null;

				// complete the call and check the results.
				StatusCode result = state.Session.EndCall(ar, out diagnosticInfos, out outputArguments);

				// check if the session is changed.
				if (!Object.ReferenceEquals(state.Session, Session))
				{
					state.Fault(StatusCodes.BadOperationAbandoned);
					return;
				}

				if (result.IsBad())
				{
					state.Fault(result);
					return;
				}
				
				if (outputArguments == null || outputArguments.Count < 1)
				{
					state.Fault(StatusCodes.BadUnknownResponse);
					return;
				}

				// get the output argument.
				state.CloseRequired = false;
				// If the output carries no boolean, restart is taken as not required.
				state.RestartRequired = outputArguments[0].GetValue<bool>(false);

				// file written completely.
				state.OperationCompleted();
			}
			catch (Exception e)
			{
				state.Fault(e);
			}
		}

		/// <summary>
		/// Adds the specified certificate to the list of trusted or issuer certificates.
		/// </summary>
		public void AddCertificate(byte[] certificate, bool isTrustedCertificate)
		{
			IAsyncResult ar = BeginAddCertificate(certificate, isTrustedCertificate, null, null);
			EndAddCertificate(ar);
					
		}
		
		/// <summary>
		/// Begins an asynchronous request to add a certificate to a TrustList.
		/// </summary>
		public IAsyncResult BeginAddCertificate(
			byte[]        certificate,
			bool          isTrustedCertificate,
			AsyncCallback callback,
			object        callbackData
			)
		{
			AddCertificateAsyncState ar = new AddCertificateAsyncState(callback, callbackData, DefaultTimeout);
			ar.Session = Session;
			ar.Certificate = certificate;
			ar.IsTrustedCertificate = isTrustedCertificate;

			if (!IsConnected)
			{
				BeginConnect(OnAddCertificateConnectComplete, ar);
				ar.Session = Session;
				return ar;
			}

			try
			{
				List<Variant> inputArguments = new List<Variant>();
				inputArguments.Add(ar.Certificate);
				inputArguments.Add(ar.IsTrustedCertificate);
				ar.Session.BeginCall(TrustListId, MethodIds.TrustListType_AddCertificate, inputArguments, null, OnAddCertificateCallComplete, ar);
			}
			catch (Exception e)
			{
				ar.Fault(e);
			}

			return ar;
		}

		/// <summary>
		/// Finishes an asynchronous request to add a certificate to a TrustList.
		/// </summary>
		public void EndAddCertificate(IAsyncResult result)
		{
			var state = result as AddCertificateAsyncState;

			if (!(result is AddCertificateAsyncState))
			{
				// Any object that is not this method's own state type is rejected, not only null.
				throw new ArgumentNullException(nameof(result));
			}

			// Throws the stored exception or status if the call faulted; there is no result to
			// return on success.
			AsyncResultBase.WaitForComplete(state);	
		}

		/// <summary>
		/// Called when the request to connect the session completes.
		/// </summary>
		private void OnAddCertificateConnectComplete(IAsyncResult ar)
		{
			var state = (AddCertificateAsyncState)ar.AsyncState;

			try
			{
				state.Session.EndConnect(ar);

				// check if the session is changed.
				if (!Object.ReferenceEquals(state.Session, Session))
				{
					state.Fault(StatusCodes.BadOperationAbandoned);
					return;
				}

				// must call the method on the server.
				List<Variant> inputArguments = new List<Variant>();
				inputArguments.Add(state.Certificate);
				inputArguments.Add(state.IsTrustedCertificate);
				state.Session.BeginCall(TrustListId, MethodIds.TrustListType_AddCertificate, inputArguments, null, OnAddCertificateCallComplete, state);
			}
			catch (Exception e)
			{
				state.Fault(e);
				return;
			}
		}

		/// <summary>
		/// Called when the request to AddCertificate finishes.
		/// </summary>
		private void OnAddCertificateCallComplete(IAsyncResult ar)
		{
			var state = (AddCertificateAsyncState)ar.AsyncState;

			try
			{
				List<StatusCode> diagnosticInfos = null;
				List<Variant>    outputArguments = null;

				// complete the call and check the results.
				StatusCode result = state.Session.EndCall(ar, out diagnosticInfos, out outputArguments);

				// check if the session is changed.
				if (!Object.ReferenceEquals(state.Session, Session))
				{
					state.Fault(StatusCodes.BadOperationAbandoned);
					return;
				}

				if (result.IsBad())
				{
					state.Fault(result);
					return;
				}

				state.OperationCompleted();
			}
			catch (Exception e)
			{
				state.Fault(e);
			}
		}

		/// <summary>
		/// Tries to remove the specified certificate from the list of trusted or issuer certificates.
		/// </summary>
		public void RemoveCertificate(string thumbprint, bool isTrustedCertificate)
		{
			IAsyncResult ar = BeginRemoveCertificate(thumbprint, isTrustedCertificate, null, null);
			EndRemoveCertificate(ar);					
		}
		
		/// <summary>
		/// Begins an asynchronous request to remove a certificate from a TrustList.
		/// </summary>
		public IAsyncResult BeginRemoveCertificate(
			string   thumbprint,
			bool     isTrustedCertificate,
			AsyncCallback callback,
			object   callbackData
			)
		{
			var ar = new RemoveCertificateAsyncState(callback, callbackData, DefaultTimeout);
			ar.Session = Session;
			ar.Thumbprint = thumbprint;
			ar.IsTrustedCertificate = isTrustedCertificate;

			if (!IsConnected)
			{
				BeginConnect(OnRemoveCertificateConnectComplete, ar);
				ar.Session = Session;
				return ar;
			}

			try
			{
				List<Variant> inputArguments = new List<Variant>();
				inputArguments.Add(ar.Thumbprint);
				inputArguments.Add(ar.IsTrustedCertificate);
				ar.Session.BeginCall(TrustListId, MethodIds.TrustListType_RemoveCertificate, inputArguments, null, OnRemoveCertificateCallComplete, ar);
			}
			catch (Exception e)
			{
				ar.Fault(e);
			}

			return ar;
		}

		/// <summary>
		/// Finishes an asynchronous request to remove a certificate from a TrustList.
		/// </summary>
		public void EndRemoveCertificate(IAsyncResult result)
		{
			var state = result as RemoveCertificateAsyncState;

			if (!(result is RemoveCertificateAsyncState))
			{
				// Any object that is not this method's own state type is rejected, not only null.
				throw new ArgumentNullException(nameof(result));
			}

			AsyncResultBase.WaitForComplete(state);	
		}

		/// <summary>
		/// Called when the request to connect the session completes.
		/// </summary>
		private void OnRemoveCertificateConnectComplete(IAsyncResult ar)
		{
			var state = (RemoveCertificateAsyncState)ar.AsyncState;

			try
			{
				state.Session.EndConnect(ar);

				// check if the session is changed.
				if (!Object.ReferenceEquals(state.Session, Session))
				{
					state.Fault(StatusCodes.BadOperationAbandoned);
					return;
				}

				// must call the method on the server.
				List<Variant> inputArguments = new List<Variant>();
				inputArguments.Add(state.Thumbprint);
				inputArguments.Add(state.IsTrustedCertificate);
				state.Session.BeginCall(TrustListId, MethodIds.TrustListType_RemoveCertificate, inputArguments, null, OnRemoveCertificateCallComplete, state);
			}
			catch (Exception e)
			{
				state.Fault(e);
				return;
			}
		}

		/// <summary>
		/// Called when the request to RemoveCertificate finishes.
		/// </summary>
		private void OnRemoveCertificateCallComplete(IAsyncResult ar)
		{
			var state = (RemoveCertificateAsyncState)ar.AsyncState;

			try
			{
				List<StatusCode> diagnosticInfos = null;
				List<Variant>    outputArguments = null;

				// complete the call and check the results.
				StatusCode result = state.Session.EndCall(ar, out diagnosticInfos, out outputArguments);

				// check if the session is changed.
				if (!Object.ReferenceEquals(state.Session, Session))
				{
					state.Fault(StatusCodes.BadOperationAbandoned);
					return;
				}

				if (result.IsBad())
				{
					state.Fault(result);
					return;
				}

				state.OperationCompleted();
			}
			catch (Exception e)
			{
				state.Fault(e);
			}
		}
		#endregion
	}
}
