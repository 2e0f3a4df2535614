using System;
using System.Collections.Generic;
using System.Threading;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
	#region CertificateDirectoryClient Declaration
	/// <summary>
	/// A high level client for the Directory object.
	/// </summary>
	public class CertificateDirectoryClient : SessionMethodHelper
	{
		#region Public Methods
		/// <summary>
		/// Initializes a new instance with an application.
		/// </summary>
		public CertificateDirectoryClient(NormeTra.UaBase.ApplicationInstanceBase application) :
            base(application)
        {
        }

		/// <summary>
		/// Initializes a new instance with a session.
		/// </summary>
		public CertificateDirectoryClient(Session session) : base(session)
        {
        }

        /// <summary>
        ///  Requests a list of applications that match filter criteria.
        /// </summary>
        /// <param name="applicationUri">The application uri.</param>
        /// <returns>Matching applications</returns>
        public NormeTra.UaGds.ApplicationRecordDataType[] FindApplications(
            string applicationUri)
        {
            var activity = BeginFindApplications(
                applicationUri,
                null,
                null);

            return EndFindApplications(activity);
        }

		/// <summary>
		/// Begins an asynchronous operation to find applications.
		/// </summary>
		/// <param name="applicationUri">The application URI.</param>
		/// <param name="callback">The callback to invoke when the operation completes.</param>
		/// <param name="callbackData">A caller defined object that is passed to the callback.</param>
		/// <returns>An object that can be used to cancel the operation or wait for the results.</returns>
		public IAsyncResult BeginFindApplications(
			string applicationUri,
			AsyncCallback callback,
			object callbackData)
		{
			// An empty URI is rejected as well as null, both reported as ArgumentNullException.
			if (string.IsNullOrEmpty(applicationUri))
            {
                throw new System.ArgumentNullException(nameof(applicationUri));
            }

			// The shared DefaultTimeout bounds the wait in End*.
			var activity = new FindApplicationsAsyncState(callback, callbackData, DefaultTimeout)
			{
                Session = Session,
				ApplicationUri = applicationUri
			};

			// When not connected, the connect completion sends the call. The activity is returned
			// at once and later finishes through that path.
			if (!IsConnected) {
                // try to connect to the server.
                BeginConnect(
                    OnFindApplicationsConnectComplete,
                    activity);

                // save the session regardless of connect success in case its useful for diagnostic purposes.
                activity.Session = Session;
                return activity;
			}

			try 
			{
			    // initiate the call.
			    var inputArguments = new List<Variant>
			    {
			        (Variant)activity.ApplicationUri
			    };

			    // BeginCall takes the activity as its state, and the completion handler reads it
			    // back from AsyncState.
			    activity.Session.BeginCall(
			        UaGds.ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
			        UaGds.MethodIds.Directory_FindApplications.ToNodeId(Session.NamespaceUris),
			        inputArguments,
			        null,
			        OnFindApplicationsCallComplete,
			        activity);
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}

			// return the activity.
			return activity;
		}

		/// <summary>
		/// Completes the asychronous operation before the specified time expires.
		/// </summary>
		/// <param name="result">Child result.</param>
		/// <returns>array of ApplicationRecords</returns>
		public NormeTra.UaGds.ApplicationRecordDataType[] EndFindApplications(IAsyncResult result)
		{
			var activity = result as FindApplicationsAsyncState;

			// Any result not made by BeginFindApplications is rejected, including null, before the
			// wait.
			if (!(result is FindApplicationsAsyncState))
            {
                throw new System.ArgumentNullException(nameof(result));
            }

		    // wait for completion.
			AsyncResultBase.WaitForComplete(activity);
			
			// return result.
			return activity.Records;
		}
        #endregion

		#region Private Methods
		/// <summary>
		/// Handles the BeginConnect result
		/// </summary>

		private void OnFindApplicationsConnectComplete(IAsyncResult result)
		{
			// get the activity that was passed as callback data.
			var activity = (FindApplicationsAsyncState)result.AsyncState;
			
			try 
			{
			    // complete the connection.
			    activity.Session.EndConnect(result);

			    // check if the current session has changed.
			    if (!ReferenceEquals(activity.Session, Session))
			    {
			        activity.Fault(StatusCodes.BadOperationAbandoned);
			        return;
			    }

			    // initiate the call.
			    var inputArguments = new List<Variant>
			    {
			        (Variant)activity.ApplicationUri
			    };

			    activity.Session.BeginCall(
			        UaGds.ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
			        UaGds.MethodIds.Directory_FindApplications.ToNodeId(Session.NamespaceUris),
			        inputArguments,
			        null,
			        OnFindApplicationsCallComplete,
			        activity);
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}
		}

		/// <summary>
		/// Handles the BeginCall result.
		/// </summary>
		/// <param name="result">The result.</param>

		private void OnFindApplicationsCallComplete(IAsyncResult result)
		{
			// get the activity that was passed as callback data.
			var activity = (FindApplicationsAsyncState)result.AsyncState;

			try 
			{
			    // complete call.
				List<StatusCode> results;
				List<Variant> outputArguments;

				var error = activity.Session.EndCall(
					result,
					out results,
					out outputArguments);

			    // check if the current session has changed.
			    if (!ReferenceEquals(activity.Session, Session))
			    {
			        activity.Fault(StatusCodes.BadOperationAbandoned);
			        return;
			    }

			    // check for error.
			    if (error.IsBad())
			    {
			        activity.Fault(error);
			        return;
			    }

			    // validate output arguments.
			    if (outputArguments == null || outputArguments.Count < 1)
			    {
			        activity.Fault(StatusCodes.BadUnknownResponse);
			        return;
			    }

			    // A mismatched output type gives null records, not an exception.
			    activity.Records = outputArguments[0].GetValue<UaGds.ApplicationRecordDataType[]>(null);

                // signal that the operation is done.
                activity.OperationCompleted();
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}
		}
		#endregion

		#region FindApplicationsAsyncState Class
		/// <summary>
		/// Stores the state of an asynchronous FindApplications operation.
		/// </summary>

		private class FindApplicationsAsyncState : AsyncResultBase
		{
			#region Public Members
			public Session Session;
			public string ApplicationUri;
			public UaGds.ApplicationRecordDataType[] Records;
			#endregion

			#region Constructors
			/// <summary>
			/// Initializes the object.
			/// </summary>
			public FindApplicationsAsyncState(AsyncCallback callback, object callbackData, int timeout) :
                base(callback, callbackData, timeout)
            {
            }
			#endregion
		}
		#endregion
        
		/// <summary>
		/// Requests information about an application.
		/// </summary>
		/// <param name="applicationId">The application id.</param>
		/// <returns>
		/// The requested application.
		/// </returns>
		public NormeTra.UaGds.ApplicationRecordDataType GetApplication(NodeId applicationId)
		{
			var activity = BeginGetApplication(
				applicationId,
				null,
				null);

			return EndGetApplication(activity);
		}

		/// <summary>
		/// Begins an asynchronous operation to get application.
		/// </summary>
		/// <param name="applicationId">The application id.</param>
		/// <param name="callback">The callback to invoke when the operation completes.</param>
		/// <param name="callbackData">A caller defined object that is passed to the callback.</param>
		/// <returns>An object that can be used to cancel the operation or wait for the results.</returns>
		public IAsyncResult BeginGetApplication(
			NodeId applicationId, 
			AsyncCallback callback, 
			object callbackData)
		{
			// Only a null reference is rejected here; a NodeId.Null value is sent on to the
			// server.
			if (applicationId == null)
            {
                throw new System.ArgumentNullException(nameof(applicationId));
            }

			var activity = new GetApplicationAsyncState(callback, callbackData, DefaultTimeout)
			{
			    Session = Session,
			    ApplicationId = applicationId
			};

			if (!IsConnected) {
                // try to connect to the server.
                BeginConnect(
                    OnGetApplicationConnectComplete,
                    activity);

                // save the session regardless of connect success in case its useful for diagnostic purposes.
                activity.Session = Session;
                return activity;
			}

			try 
			{
			    // initiate the call.
			    var inputArguments = new List<Variant>
			    {
			        (Variant)activity.ApplicationId
			    };

			    activity.Session.BeginCall(
			        UaGds.ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
			        UaGds.MethodIds.Directory_GetApplication.ToNodeId(Session.NamespaceUris),
			        inputArguments,
			        null,
			        OnGetApplicationCallComplete,
			        activity);
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}

			// return the activity.
			return activity;
		}

		/// <summary>
		/// Completes the asychronous operation before the specified time expires.
		/// </summary>
		/// <param name="result">Child result.</param>
		/// <returns>Application record.</returns>
		public NormeTra.UaGds.ApplicationRecordDataType EndGetApplication(IAsyncResult result)
		{
			var activity = result as GetApplicationAsyncState;

			if (!(result is GetApplicationAsyncState))
            {
                throw new System.ArgumentNullException(nameof(result));
            }

		    // wait for completion.
			AsyncResultBase.WaitForComplete(activity);
			
			// return result.
			return activity.Application;
		}

		/// <summary>
		/// Handles the BeginConnect result
		/// </summary>

		private void OnGetApplicationConnectComplete(IAsyncResult result)
		{
			// get the activity that was passed as callback data.
			var activity = (GetApplicationAsyncState)result.AsyncState;
			
			try 
			{
			    // complete the connection.
			    activity.Session.EndConnect(result);

			    // check if the current session has changed.
			    if (!ReferenceEquals(activity.Session, Session))
			    {
			        activity.Fault(StatusCodes.BadOperationAbandoned);
			        return;
			    }

			    // initiate the call.
			    var inputArguments = new List<Variant>
			    {
			        (Variant)activity.ApplicationId
			    };

			    activity.Session.BeginCall(
			        UaGds.ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
			        UaGds.MethodIds.Directory_GetApplication.ToNodeId(Session.NamespaceUris),
			        inputArguments,
			        null,
			        OnGetApplicationCallComplete,
			        activity);
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}
		}

		/// <summary>
		/// Handles the BeginCall result.
		/// </summary>
		/// <param name="result">The result.</param>

		private void OnGetApplicationCallComplete(IAsyncResult result)
		{
			// get the activity that was passed as callback data.
			var activity = (GetApplicationAsyncState)result.AsyncState;

			try 
			{
			    // complete call.
				List<StatusCode> results;
				List<Variant> outputArguments;

				var error = activity.Session.EndCall(
					result,
					out results,
					out outputArguments);

			    // check if the current session has changed.
			    if (!ReferenceEquals(activity.Session, Session))
			    {
			        activity.Fault(StatusCodes.BadOperationAbandoned);
			        return;
			    }

			    // check for error.
			    if (error.IsBad())
			    {
			        activity.Fault(error);
			        return;
			    }

			    // validate output arguments.
			    if (outputArguments == null || outputArguments.Count < 1)
			    {
			        activity.Fault(StatusCodes.BadUnknownResponse);
			        return;
			    }

			    // An output that is not an application record gives null.
			    activity.Application = outputArguments[0].GetValue<UaGds.ApplicationRecordDataType>(null);

                // signal that the operation is done.
                activity.OperationCompleted();
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}
		}
		#region GetApplicationAsyncState Class
		/// <summary>
		/// Stores the state of an asynchronous GetApplication operation.
		/// </summary>

		private class GetApplicationAsyncState : AsyncResultBase
		{
			#region Public Members
			public Session Session;
			public NodeId ApplicationId;
			public UaGds.ApplicationRecordDataType Application;
			#endregion
			
			#region Constructors
			/// <summary>
			/// Initializes the object.
			/// </summary>
			public GetApplicationAsyncState(AsyncCallback callback, object callbackData, int timeout) : 
                base(callback, callbackData, timeout)
			{
			}
			#endregion
		}
		#endregion

		/// <summary>
		///  Registers an application instance with discoveryUrls
		/// </summary>
		/// <param name="application">Application record.</param>
		/// <returns>Generated application id.</returns>
		public NodeId RegisterApplication(UaGds.ApplicationRecordDataType application)
		{
			var activity = BeginRegisterApplication(application, null, null);
			return EndRegisterApplication(activity);
		}

		/// <summary>
		/// Begins an asynchronous operation to register application.
		/// </summary>
		/// <param name="application">The application.</param>
		/// <param name="callback">The callback to invoke when the operation completes.</param>
		/// <param name="callbackData">A caller defined object that is passed to the callback.</param>
		/// <returns>An object that can be used to cancel the operation or wait for the results.</returns>
		public IAsyncResult BeginRegisterApplication(
			UaGds.ApplicationRecordDataType application, 
			AsyncCallback callback, 
			object callbackData)
		{
			if (application == null)
            {
                throw new System.ArgumentNullException(nameof(application));
            }

			var activity = new RegisterApplicationAsyncState(callback, callbackData, DefaultTimeout)
			{
			    Session = Session,
			    Application = application
			};

		    if (!IsConnected) {
                // try to connect to the server.
                BeginConnect(
                    OnRegisterApplicationConnectComplete,
                    activity);

                // save the session regardless of connect success in case its useful for diagnostic purposes.
                activity.Session = Session;
                return activity;
			}

			try 
			{
			    // initiate the call.
			    var inputArguments = new List<Variant>
			    {
			        (Variant)new ExtensionObject(activity.Application)
			    };

			    activity.Session.BeginCall(
			        UaGds.ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
			        UaGds.MethodIds.Directory_RegisterApplication.ToNodeId(Session.NamespaceUris),
			        inputArguments,
			        null,
			        OnRegisterApplicationCallComplete,
			        activity);
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}

			// return the activity.
			return activity;
		}


		/// <summary>
		/// Completes the asychronous operation before the specified time expires.
		/// </summary>
		/// <param name="result">Child result.</param>
		/// <returns>Application ID.</returns>
		public NodeId EndRegisterApplication(IAsyncResult result)
		{
			var activity = result as RegisterApplicationAsyncState;

			if (!(result is RegisterApplicationAsyncState))
            {
                throw new System.ArgumentNullException(nameof(result));
            }

		    // wait for completion.
			AsyncResultBase.WaitForComplete(activity);
			
			// return result.
			return activity.ApplicationId;
		}

		/// <summary>
		/// Handles the BeginConnect result
		/// </summary>

		private void OnRegisterApplicationConnectComplete(IAsyncResult result)
		{
			// get the activity that was passed as callback data.
			var activity = (RegisterApplicationAsyncState)result.AsyncState;
			
			try 
			{
			    // complete the connection.
			    activity.Session.EndConnect(result);

			    // check if the current session has changed.
			    if (!ReferenceEquals(activity.Session, Session))
			    {
			        activity.Fault(StatusCodes.BadOperationAbandoned);
			        return;
			    }

			    // initiate the call.
			    var inputArguments = new List<Variant>
			    {
			        (Variant)new ExtensionObject(activity.Application)
			    };

			    activity.Session.BeginCall(
			        UaGds.ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
			        UaGds.MethodIds.Directory_RegisterApplication.ToNodeId(Session.NamespaceUris),
			        inputArguments,
			        null,
			        OnRegisterApplicationCallComplete,
			        activity);
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}
		}

		/// <summary>
		/// Handles the BeginCall result.
		/// </summary>
		/// <param name="result">The result.</param>

		private void OnRegisterApplicationCallComplete(IAsyncResult result)
		{
			// get the activity that was passed as callback data.
			var activity = (RegisterApplicationAsyncState)result.AsyncState;

			try 
			{
			    // complete call.
				List<StatusCode> results;
				List<Variant> outputArguments;

				var error = activity.Session.EndCall(
					result,
					out results,
					out outputArguments);

			    // check if the current session has changed.
			    if (!ReferenceEquals(activity.Session, Session))
			    {
			        activity.Fault(StatusCodes.BadOperationAbandoned);
			        return;
			    }

			    // check for error.
			    if (error.IsBad())
			    {
			        activity.Fault(error);
			        return;
			    }

			    // validate output arguments.
			    if (outputArguments == null || outputArguments.Count < 1)
			    {
			        activity.Fault(StatusCodes.BadUnknownResponse);
			        return;
			    }

			    // The server-assigned id of the new record. It is null if the output has another
			    // type.
			    activity.ApplicationId = outputArguments[0].GetValue<NodeId>(null);

                // signal that the operation is done.
                activity.OperationCompleted();
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}
		}
		#region RegisterApplicationAsyncState Class
		/// <summary>
		/// Stores the state of an asynchronous RegisterApplication operation.
		/// </summary>

		private class RegisterApplicationAsyncState : AsyncResultBase
		{
			#region Public Members
			public Session Session;
			public UaGds.ApplicationRecordDataType Application;
			public NodeId ApplicationId;
			#endregion
            
			#region Constructors
			/// <summary>
			/// Initializes the object.
			/// </summary>
			public RegisterApplicationAsyncState(AsyncCallback callback, object callbackData, int timeout) : 
                base(callback, callbackData, timeout)
            {
            }
			#endregion
		}
		#endregion

		/// <summary>
		///  Modifies an application instance with discoveryUrls.
		/// </summary>
		/// <param name="application">The application.</param>
		public void UpdateApplication(UaGds.ApplicationRecordDataType application)
		{
			var activity = BeginUpdateApplication(application, null, null);
			EndUpdateApplication(activity);
		}

		/// <summary>
		/// Begins an asynchronous operation to update application record.
		/// </summary>
		/// <param name="application">The application.</param>
		/// <param name="callback">The callback to invoke when the operation completes.</param>
		/// <param name="callbackData">A caller defined object that is passed to the callback.</param>
		/// <returns>An object that can be used to cancel the operation or wait for the results.</returns>
		public IAsyncResult BeginUpdateApplication(
			UaGds.ApplicationRecordDataType application, 
			AsyncCallback callback, 
			object callbackData)
		{
			if (application == null)
            {
                throw new System.ArgumentNullException(nameof(application));
            }

			var activity = new UpdateApplicationAsyncState(callback, callbackData, DefaultTimeout)
			{
			    Session = Session,
			    Application = application
			};

		    if (!IsConnected) {
                // try to connect to the server.
                BeginConnect(
                    OnUpdateApplicationConnectComplete,
                    activity);

                // save the session regardless of connect success in case its useful for diagnostic purposes.
                activity.Session = Session;
                return activity;
			}

			try 
			{
			    // initiate the call.
			    var inputArguments = new List<Variant>
			    {
			        (Variant)new ExtensionObject(activity.Application)
			    };

			    activity.Session.BeginCall(
			        UaGds.ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
			        UaGds.MethodIds.Directory_UpdateApplication.ToNodeId(Session.NamespaceUris),
			        inputArguments,
			        null,
			        OnUpdateApplicationCallComplete,
			        activity);
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}

			// return the activity.
			return activity;
		}

		/// <summary>
		/// Completes the asychronous operation before the specified time expires.
		/// </summary>
		/// <param name="result">Child result.</param>
		public void EndUpdateApplication(IAsyncResult result)
		{
			var activity = result as UpdateApplicationAsyncState;

			if (!(result is UpdateApplicationAsyncState))
            {
                throw new System.ArgumentNullException(nameof(result));
            }

		    // wait for completion.
			AsyncResultBase.WaitForComplete(activity);
		}

		/// <summary>
		/// Handles the BeginConnect result
		/// </summary>

		private void OnUpdateApplicationConnectComplete(IAsyncResult result)
		{
			// get the activity that was passed as callback data.
			var activity = (UpdateApplicationAsyncState)result.AsyncState;
			
			try 
			{
			    // complete the connection.
			    activity.Session.EndConnect(result);

			    // check if the current session has changed.
			    if (!ReferenceEquals(activity.Session, Session))
			    {
			        activity.Fault(StatusCodes.BadOperationAbandoned);
			        return;
			    }

			    // initiate the call.
			    var inputArguments = new List<Variant>
			    {
			        (Variant)new ExtensionObject(activity.Application)
			    };

			    activity.Session.BeginCall(
			        UaGds.ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
			        UaGds.MethodIds.Directory_UpdateApplication.ToNodeId(Session.NamespaceUris),
			        inputArguments,
			        null,
			        OnUpdateApplicationCallComplete,
			        activity);
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}
		}

		/// <summary>
		/// Handles the BeginCall result.
		/// </summary>
		/// <param name="result">The result.</param>

		private void OnUpdateApplicationCallComplete(IAsyncResult result)
		{
			// get the activity that was passed as callback data.
			var activity = (UpdateApplicationAsyncState)result.AsyncState;

			try 
			{
			    // complete call.
				List<StatusCode> results;
				List<Variant> outputArguments;

				var error = activity.Session.EndCall(
					result,
					out results,
					out outputArguments);

			    // check if the current session has changed.
			    if (!ReferenceEquals(activity.Session, Session))
			    {
			        activity.Fault(StatusCodes.BadOperationAbandoned);
			        return;
			    }

			    // check for error.
			    if (error.IsBad())
			    {
			        // Update returns no outputs, so success is just a status that is not bad.
			        activity.Fault(error);
			        return;
			    }

                // signal that the operation is done.
                activity.OperationCompleted();
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}
		}
		#region UpdateApplicationAsyncState Class
		/// <summary>
		/// Stores the state of an asynchronous UpdateApplication operation.
		/// </summary>

		private class UpdateApplicationAsyncState : AsyncResultBase
		{
			#region Public Members
			public Session Session;
			public UaGds.ApplicationRecordDataType Application;
			#endregion
            
			#region Constructors
			/// <summary>
			/// Initializes the object.
			/// </summary>
			public UpdateApplicationAsyncState(AsyncCallback callback, object callbackData, int timeout) : 
                base(callback, callbackData, timeout)
            {
            }
			#endregion
		}
		#endregion

		/// <summary>
		///  Unregisters an application instance.
		///  The application id is used to identify the instance record.
		/// </summary>
		/// <param name="applicationId">Application ID</param>
		public void UnregisterApplication(NodeId applicationId)
		{
			var activity = BeginUnregisterApplication(applicationId, null, null);
			EndUnregisterApplication(activity);
		}

		/// <summary>
		/// Begins an asynchronous operation to unregister application.
		/// </summary>
		/// <param name="applicationId">The application id.</param>
		/// <param name="callback">The callback to invoke when the operation completes.</param>
		/// <param name="callbackData">A caller defined object that is passed to the callback.</param>
		/// <returns>An object that can be used to cancel the operation or wait for the results.</returns>
		public IAsyncResult BeginUnregisterApplication(
			NodeId applicationId, 
			AsyncCallback callback, 
			object callbackData)
		{
			// Only a null reference is rejected; a NodeId.Null id goes through to the server.
			if (applicationId == null)
            {
                throw new System.ArgumentNullException(nameof(applicationId));
            }

			var activity = new UnregisterApplicationAsyncState(callback, callbackData, DefaultTimeout)
			{
			    Session = Session,
			    ApplicationId = applicationId
			};

			if (!IsConnected) {
                // try to connect to the server.
                BeginConnect(
                    OnUnregisterApplicationConnectComplete,
                    activity);

                // save the session regardless of connect success in case its useful for diagnostic purposes.
                activity.Session = Session;
                return activity;
			}

			try 
			{
			    // initiate the call.
			    var inputArguments = new List<Variant>
			    {
			        (Variant)activity.ApplicationId
			    };

			    activity.Session.BeginCall(
			        UaGds.ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
			        UaGds.MethodIds.Directory_UnregisterApplication.ToNodeId(Session.NamespaceUris),
			        inputArguments,
			        null,
			        OnUnregisterApplicationCallComplete,
			        activity);
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}

			// return the activity.
			return activity;
		}

		/// <summary>
		/// Completes the asychronous operation before the specified time expires.
		/// </summary>
		/// <param name="result">Child result.</param>
		public void EndUnregisterApplication(IAsyncResult result)
		{
			var activity = result as UnregisterApplicationAsyncState;

			if (!(result is UnregisterApplicationAsyncState))
            {
                throw new System.ArgumentNullException(nameof(result));
            }

		    // wait for completion.
			AsyncResultBase.WaitForComplete(activity);
		}

		/// <summary>
		/// Handles the BeginConnect result
		/// </summary>

		private void OnUnregisterApplicationConnectComplete(IAsyncResult result)
		{
			// get the activity that was passed as callback data.
			var activity = (UnregisterApplicationAsyncState)result.AsyncState;
			
			try 
			{
			    // complete the connection.
			    activity.Session.EndConnect(result);

			    // check if the current session has changed.
			    if (!ReferenceEquals(activity.Session, Session))
			    {
			        activity.Fault(StatusCodes.BadOperationAbandoned);
			        return;
			    }

			    // initiate the call.
			    var inputArguments = new List<Variant>
			    {
			        (Variant)activity.ApplicationId
			    };

			    activity.Session.BeginCall(
			        UaGds.ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
			        UaGds.MethodIds.Directory_UnregisterApplication.ToNodeId(Session.NamespaceUris),
			        inputArguments,
			        null,
			        OnUnregisterApplicationCallComplete,
			        activity);
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}
		}

		/// <summary>
		/// Handles the BeginCall result.
		/// </summary>
		/// <param name="result">The result.</param>

		private void OnUnregisterApplicationCallComplete(IAsyncResult result)
		{
			// get the activity that was passed as callback data.
			var activity = (UnregisterApplicationAsyncState)result.AsyncState;

			try 
			{
			    // complete call.
				List<StatusCode> results;
				List<Variant> outputArguments;

				var error = activity.Session.EndCall(
					result,
					out results,
					out outputArguments);

			    // check if the current session has changed.
			    if (!ReferenceEquals(activity.Session, Session))
			    {
			        activity.Fault(StatusCodes.BadOperationAbandoned);
			        return;
			    }

			    // check for error.
			    if (error.IsBad())
			    {
			        // Unregister returns no outputs; a non-bad status completes it.
			        activity.Fault(error);
			        return;
			    }

                // signal that the operation is done.
                activity.OperationCompleted();
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}
		}
		#region UnregisterApplicationAsyncState Class
		/// <summary>
		/// Stores the state of an asynchronous UnregisterApplication operation.
		/// </summary>

		private class UnregisterApplicationAsyncState : AsyncResultBase
		{
			#region Public Members
			public Session Session;
			public NodeId ApplicationId;
			#endregion
			
			#region Constructors
			/// <summary>
			/// Initializes the object.
			/// </summary>
			public UnregisterApplicationAsyncState(AsyncCallback callback, object callbackData, int timeout) : base(callback, callbackData, timeout)
            {
            }
			#endregion
		}
		#endregion

		/// <summary>
		///  Creates a request to sign a new key pair with a certificate authority.
		/// </summary>
		/// <param name="applicationId">The application id.</param>
		/// <param name="certificateGroupId">The certificate group id.</param>
		/// <param name="certificateTypeId">The certificate type id.</param>
		/// <param name="certificateRequest">
		/// A certificate request that has been DER encoded.
		/// </param>
		/// <returns>Request ID.</returns>
		public NodeId StartSigningRequest(
			NodeId applicationId, 
			NodeId certificateGroupId, 
			NodeId certificateTypeId, 
			byte[] certificateRequest)
		{
			var activity = BeginStartSigningRequest(
				applicationId,
				certificateGroupId,
				certificateTypeId,
				certificateRequest,				
				null,
				null);

			return EndStartSigningRequest(activity);
		}

		/// <summary>
		/// Begins an asynchronous operation to start signing request.
		/// </summary>
		/// <param name="applicationId">The application id.</param>
		/// <param name="certificateGroupId">The certificate group id.</param>
		/// <param name="certificateTypeId">The certificate type id.</param>
		/// <param name="certificateRequest">The certificate request.</param>
		/// <param name="callback">The callback to invoke when the operation completes.</param>
		/// <param name="callbackData">A caller defined object that is passed to the callback.</param>
		/// <returns>An object that can be used to cancel the operation or wait for the results.</returns>
		public IAsyncResult BeginStartSigningRequest(
			NodeId applicationId, 
			NodeId certificateGroupId, 
			NodeId certificateTypeId, 
			byte[] certificateRequest, 
			AsyncCallback callback, 
			object callbackData)
		{
			// Both a null reference and a NodeId that NodeId.IsNull reports as null are rejected.
			// Group and type ids are passed through unchecked.
			if (applicationId == null || NodeId.IsNull(applicationId))
            {
                throw new System.ArgumentNullException(nameof(applicationId));
            }

			if (certificateRequest == null)
            {
                throw new System.ArgumentNullException(nameof(certificateRequest));
            }

			// Start signing, new key pair and finish requests all share one state type, because
			// each creates a request id that FinishRequest then uses.
			var activity = new FinishRequestAsyncState(
				callback, 
				callbackData, 
				DefaultTimeout)
			{
			    Session = Session,
			    ApplicationId = applicationId,
			    CertificateGroup = certificateGroupId,
			    CertificateType = certificateTypeId,
			    CertificateRequest = certificateRequest
			};

		    if (!IsConnected) {
                // try to connect to the server.
                BeginConnect(
                    OnStartSigningRequestConnectComplete,
                    activity);

                // save the session regardless of connect success in case its useful for diagnostic purposes.
                activity.Session = Session;
                return activity;
			}

			// initiate the call.
			var inputArguments = new List<Variant>
			{
			    (Variant)applicationId,
			    (Variant)certificateGroupId,
			    (Variant)certificateTypeId,
			    (Variant)certificateRequest
			};

		    // This uses the client's current Session, which was also stored in the activity above;
		    // the completion handler compares the two.
		    Session.BeginCall(
		        UaGds.ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
		        UaGds.MethodIds.Directory_StartSigningRequest.ToNodeId(Session.NamespaceUris),
		        inputArguments,
		        null,
		        OnStartSigningRequestCallComplete,
		        activity);


		    // return the activity.
			return activity;
		}

		/// <summary>
		/// Completes the asychronous operation before the specified time expires.
		/// </summary>
		/// <param name="result">Child result.</param>
		/// <returns>Request ID.</returns>
		public NodeId EndStartSigningRequest(IAsyncResult result)
		{
			var activity = result as FinishRequestAsyncState;

			if (!(result is FinishRequestAsyncState))
            {
                throw new System.ArgumentNullException(nameof(result));
            }

		    // wait for completion.
			AsyncResultBase.WaitForComplete(activity);
			
			// return result.
			return activity.RequestId;
		}

		/// <summary>
		/// Handles the BeginConnect result
		/// </summary>

		private void OnStartSigningRequestConnectComplete(IAsyncResult result)
		{
			var activity = (FinishRequestAsyncState)result.AsyncState;

			try
			{
			    // complete the connection.
			    activity.Session.EndConnect(result);

			    // check if the current session has changed.
			    if (!ReferenceEquals(activity.Session, Session))
			    {
			        activity.Fault(StatusCodes.BadOperationAbandoned);
			        return;
			    }

			    // initiate the call.
			    var inputArguments = new List<Variant>
			    {
			        (Variant)activity.ApplicationId,
			        (Variant)activity.CertificateGroup,
			        (Variant)activity.CertificateType,
			        (Variant)activity.CertificateRequest
			    };

			    activity.Session.BeginCall(
			        UaGds.ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
			        UaGds.MethodIds.Directory_StartSigningRequest.ToNodeId(Session.NamespaceUris),
			        inputArguments,
			        null,
			        OnStartSigningRequestCallComplete,
			        activity);
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}
		}

		/// <summary>
		/// Handles the BeginCall result.
		/// </summary>
		/// <param name="result">The result.</param>

		private void OnStartSigningRequestCallComplete(IAsyncResult result)
		{
			// get the activity that was passed as callback data.
			var activity = (FinishRequestAsyncState)result.AsyncState;

			try 
			{
			    // complete call.
				List<StatusCode> results;
				List<Variant> outputArguments;

				var error = activity.Session.EndCall(
					result,
					out results,
					out outputArguments);

			    // check if the current session has changed.
			    if (!ReferenceEquals(activity.Session, Session))
			    {
			        activity.Fault(StatusCodes.BadOperationAbandoned);
			        return;
			    }
			    
			    // check for error.
			    if (error.IsBad())
			    {
			        activity.Fault(error);
			        return;
			    }

			    // validate output arguments.
			    if (outputArguments == null || outputArguments.Count < 1)
			    {
			        activity.Fault(StatusCodes.BadUnknownResponse);
			        return;
			    }

			    // The request id here is what FinishRequest polls with.
			    activity.RequestId = outputArguments[0].GetValue<NodeId>(null);

                // signal that the operation is done.
                activity.OperationCompleted();
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}
		}

		/// <summary>
		/// Requests a new private key and returns a reqeust id.
		/// </summary>
		/// <param name="applicationId">The application id.</param>
		/// <param name="certificateGroupId">The certificate group id.</param>
		/// <param name="certificateTypeId">The certificate type id.</param>
		/// <returns>
		/// The request id.
		/// </returns>
		public NodeId StartNewKeyPairRequest(
			NodeId applicationId, 
			NodeId certificateGroupId, 
			NodeId certificateTypeId)
		{
			// The short overload asks for a key in PFX format with no subject, domain names or
			// password.
			var activity = BeginStartNewKeyPairRequest(
				applicationId,
				certificateGroupId,
				certificateTypeId,
				null,
				null,
				"PFX",
				null,
				null,
				null);

			return EndStartNewKeyPairRequest(activity);
		}

		/// <summary>
		/// Request a new private key and returns a reqeust id.
		/// </summary>
		/// <param name="applicationId">The application id.</param>
		/// <param name="certificateGroupId">The certificate group id.</param>
		/// <param name="certificateTypeId">The certificate type id.</param>
		/// <param name="subjectName">The subject name.</param>
		/// <param name="domainNames">The domain names.</param>
		/// <param name="privateKeyFormat">The private key format.</param>
		/// <param name="privateKeyPassword">The private key password.</param>
		/// <returns>
		/// The request id.
		/// </returns>
		public NodeId StartNewKeyPairRequest(
			NodeId applicationId, 
			NodeId certificateGroupId, 
			NodeId certificateTypeId, 
			string subjectName, 
			IList<string> domainNames, 
			string privateKeyFormat, 
			string privateKeyPassword)
		{
			var activity = BeginStartNewKeyPairRequest(
				applicationId,
				certificateGroupId,
				certificateTypeId,
				subjectName,
				domainNames,
				privateKeyFormat,
				privateKeyPassword,
				null,
				null);

			return EndStartNewKeyPairRequest(activity);
		}

		/// <summary>
		/// Begins an asynchronous operation to start a new key pair request.
		/// </summary>
		/// <param name="applicationId">The application id.</param>
		/// <param name="certificateGroupId">The certificate group id.</param>
		/// <param name="certificateTypeId">The certificate type id.</param>
		/// <param name="callback">The callback to invoke when the operation completes.</param>
		/// <param name="callbackData">A caller defined object that is passed to the callback.</param>
		/// <returns>An object that can be used to cancel the operation or wait for the results.</returns>
		public IAsyncResult BeginStartNewKeyPairRequest(
			NodeId applicationId, 
			NodeId certificateGroupId, 
			NodeId certificateTypeId, 
			AsyncCallback callback, 
			object callbackData)
		{
			return BeginStartNewKeyPairRequest(
				applicationId,
				certificateGroupId,
				certificateTypeId,
				null,
				null,
				"PFX",
				null,
				callback,
				callbackData);
		}

		/// <summary>
		/// Begins an asynchronous operation to start a new key pair request.
		/// </summary>
		/// <param name="applicationId">The application id.</param>
		/// <param name="certificateGroupId">The certificate group id.</param>
		/// <param name="certificateTypeId">The certificate type id.</param>
		/// <param name="subjectName">The subject name.</param>
		/// <param name="domainNames">The domain names.</param>
		/// <param name="privateKeyFormat">The private key format.</param>
		/// <param name="privateKeyPassword">The private key password.</param>
		/// <param name="callback">The callback to invoke when the operation completes.</param>
		/// <param name="callbackData">A caller defined object that is passed to the callback.</param>
		/// <returns>An object that can be used to cancel the operation or wait for the results.</returns>
		public IAsyncResult BeginStartNewKeyPairRequest(
			NodeId applicationId, 
			NodeId certificateGroupId, 
			NodeId certificateTypeId, 
			string subjectName, 
			IList<string> domainNames, 
			string privateKeyFormat, 
			string privateKeyPassword, 
			AsyncCallback callback, 
			object callbackData)
		{
			if (applicationId == null || NodeId.IsNull(applicationId))
            {
                throw new System.ArgumentNullException(nameof(applicationId));
            }

			var activity = new FinishRequestAsyncState(
				callback, 
				callbackData, 
				DefaultTimeout)
			{
			    Session = Session,
			    ApplicationId = applicationId,
			    CertificateGroup = certificateGroupId,
			    CertificateType = certificateTypeId,
			    SubjectName = subjectName,
			    DomainNames = domainNames,
			    PrivateKeyFormat = privateKeyFormat,
			    PrivateKeyPassword = privateKeyPassword
			};

		    if (!IsConnected) {
                // try to connect to the server.
                BeginConnect(
                    OnStartNewKeyPairRequestConnectComplete,
                    activity);

                // save the session regardless of connect success in case its useful for diagnostic purposes.
                activity.Session = Session;
                return activity;
			}

			// initiate the call.
			var inputArguments = new List<Variant>
			{
			    (Variant)applicationId,
			    (Variant)certificateGroupId,
			    (Variant)certificateTypeId,
			    (Variant)subjectName,
			    new Variant(domainNames), 
			    (Variant)privateKeyFormat,
			    (Variant)privateKeyPassword
			};

		    Session.BeginCall(
		        UaGds.ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
		        UaGds.MethodIds.Directory_StartNewKeyPairRequest.ToNodeId(Session.NamespaceUris),
		        inputArguments,
		        null,
		        OnStartNewKeyPairRequestCallComplete,
		        activity);

		    // return the activity.
			return activity;
		}

		/// <summary>
		/// Completes the asychronous operation before the specified time expires.
		/// </summary>
		/// <param name="result">Child result.</param>
		/// <returns>Request ID.</returns>
		public NodeId EndStartNewKeyPairRequest(IAsyncResult result)
		{
			var activity = result as FinishRequestAsyncState;

			if (!(result is FinishRequestAsyncState))
            {
                throw new System.ArgumentNullException(nameof(result));
            }

		    // wait for completion.
			AsyncResultBase.WaitForComplete(activity);
			
			// return result.
			return activity.RequestId;
		}

		/// <summary>
		/// Handles the BeginConnect result
		/// </summary>

		private void OnStartNewKeyPairRequestConnectComplete(IAsyncResult result)
		{
			// get the activity that was passed as callback data.
			var activity = (FinishRequestAsyncState)result.AsyncState;

			try 
			{
			    // complete the connection.
			    activity.Session.EndConnect(result);

			    // check if the current session has changed.
			    if (!ReferenceEquals(activity.Session, Session))
			    {
			        activity.Fault(StatusCodes.BadOperationAbandoned);
			        return;
			    }

			    // initiate the call.
			    var inputArguments = new List<Variant>
			    {
			        (Variant)activity.ApplicationId,
			        (Variant)activity.CertificateGroup,
			        (Variant)activity.CertificateType,
			        (Variant)activity.SubjectName,
			        new Variant(activity.DomainNames),
			        (Variant)activity.PrivateKeyFormat,
			        (Variant)activity.PrivateKeyPassword
			    };

			    activity.Session.BeginCall(
			        UaGds.ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
			        UaGds.MethodIds.Directory_StartNewKeyPairRequest.ToNodeId(Session.NamespaceUris),
			        inputArguments,
			        null,
			        OnStartNewKeyPairRequestCallComplete,
			        activity);
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}
		}

		/// <summary>
		/// Handles the BeginCall result.
		/// </summary>
		/// <param name="result">The result.</param>

		private void OnStartNewKeyPairRequestCallComplete(IAsyncResult result)
		{
			// get the activity that was passed as callback data.
			var activity = (FinishRequestAsyncState)result.AsyncState;

			try 
			{
			    // complete call.
				List<StatusCode> results;
				List<Variant> outputArguments;

				var error = activity.Session.EndCall(
					result,
					out results,
					out outputArguments);

			    // check if the current session has changed.
			    if (!ReferenceEquals(activity.Session, Session))
			    {
			        activity.Fault(StatusCodes.BadOperationAbandoned);
			        return;
			    }

			    // check for error.
			    if (error.IsBad())
			    {
			        activity.Fault(error);
			        return;
			    }

			    // validate output arguments.
			    if (outputArguments == null || outputArguments.Count < 1)
			    {
			        activity.Fault(StatusCodes.BadUnknownResponse);
			        return;
			    }

			    // Same request id semantics as StartSigningRequest.
			    activity.RequestId = outputArguments[0].GetValue<NodeId>(null);

                // signal that the operation is done.
                activity.OperationCompleted();
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}
		}

		/// <summary>
		/// Completes a request that has been approved by an administrator.
		/// </summary>
		/// <param name="applicationId">The application id.</param>
		/// <param name="requestId">The request id.</param>
		/// <param name="pollingInterval">The polling interval.</param>
		/// <param name="privateKey">A new private key if one was requested.</param>
		/// <param name="issuerCertificates">The issuer certificates.</param>
		/// <returns>
		/// A signed certificate.
		/// </returns>
		public ICertificate FinishRequest(
			NodeId applicationId, 
			NodeId requestId, 
			int pollingInterval, 
			out byte[] privateKey, 
			out ICertificate[] issuerCertificates)
		{
			var activity = BeginFinishRequest(
				applicationId,
				requestId,
				pollingInterval,
				null,
				null);

			return EndFinishRequest(activity, out privateKey, out issuerCertificates);
		}

		/// <summary>
		/// Begins an asynchronous operation to finish a request.
		/// </summary>
		/// <param name="applicationId">The application id.</param>
		/// <param name="requestId">The request id.</param>
		/// <param name="pollingInterval">The polling interval in seconds.</param>
		/// <param name="callback">The callback to invoke when the operation completes.</param>
		/// <param name="callbackData">A caller defined object that is passed to the callback.</param>
		/// <returns>An object that can be used to cancel the operation or wait for the results.</returns>
		public IAsyncResult BeginFinishRequest(
			NodeId applicationId, 
			NodeId requestId, 
			int pollingInterval, 
			AsyncCallback callback, 
			object callbackData)
		{
			if (applicationId == null || NodeId.IsNull(applicationId))
            {
                throw new System.ArgumentNullException(nameof(applicationId));
            }

			// Polling starts from a request id already obtained; the request id is sent unchanged
			// on every poll.
			var activity = new FinishRequestAsyncState(callback, callbackData, DefaultTimeout)
			{
			    Session = Session,
			    ApplicationId = applicationId,
			    RequestId = requestId,
			    PollingInterval = pollingInterval
			};

		    if (!IsConnected) {
                // try to connect to the server.
                BeginConnect(
                    OnFinishRequestConnectComplete,
                    activity);

                // save the session regardless of connect success in case its useful for diagnostic purposes.
                activity.Session = Session;
                return activity;
			}

			// initiate the call.
			var inputArguments = new List<Variant>
			{
			    (Variant)activity.ApplicationId,
			    (Variant)activity.RequestId
			};

		    activity.Session.BeginCall(
		        UaGds.ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
		        UaGds.MethodIds.Directory_FinishRequest.ToNodeId(Session.NamespaceUris),
		        inputArguments,
		        null,
		        OnFinishRequestCallComplete,
		        activity);
		    
		    // return the activity.
			return activity;
		}

		/// <summary>
		/// Completes the asychronous operation before the specified time expires.
		/// </summary>
		/// <param name="result">Child result.</param>
		/// <param name="privateKey">The private key.</param>
		/// <param name="issuerCertificates">The issuer certificates.</param>
		/// <returns>Signed certificate.</returns>
		public ICertificate EndFinishRequest(
			IAsyncResult result,
			out byte[] privateKey, 
			out ICertificate[] issuerCertificates)
		{
			var activity = result as FinishRequestAsyncState;

			// Unlike the other End methods this checks the cast result directly; any IAsyncResult
			// that is not this client's request state is rejected.
			if (activity == null)
            {
                throw new System.ArgumentNullException(nameof(result));
            }

		    // The out values are set before the wait, so they hold null if the wait throws for a
		    // fault or timeout.
		    privateKey = null;
            issuerCertificates = null;

            // wait for completion.
            AsyncResultBase.WaitForComplete(activity);

            privateKey = activity.PrivateKey;
            
            // With no issuer certificates returned, the out array stays null rather than empty.
            if (activity.IssuerCertificates != null)
            {
                issuerCertificates = new ICertificate[activity.IssuerCertificates.Length];

                for (var ii = 0; ii < issuerCertificates.Length; ii++)
                {
                    issuerCertificates[ii] = SecurityUtils.LoadCertificate(activity.IssuerCertificates[ii], false);
                }
            }

            // A missing or empty certificate returns null, not an exception.
            if (activity.Certificate != null && activity.Certificate.Length > 0)
            {
                return SecurityUtils.LoadCertificate(activity.Certificate, false);
            }

            // return result.
            return null;
		}

		/// <summary>
		/// Handles the BeginConnect result
		/// </summary>

		private void OnFinishRequestConnectComplete(IAsyncResult result)
		{
			var activity = (FinishRequestAsyncState)result.AsyncState;

			try
			{
			    // complete the connection.
			    activity.Session.EndConnect(result);

			    // check if the current session has changed.
			    if (!ReferenceEquals(activity.Session, Session))
			    {
			        activity.Fault(StatusCodes.BadOperationAbandoned);
			        return;
			    }

			    // initiate the call.
			    var inputArguments = new List<Variant>
			    {
			        (Variant)activity.ApplicationId,
			        (Variant)activity.RequestId
			    };

			    activity.Session.BeginCall(
			        UaGds.ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
			        UaGds.MethodIds.Directory_FinishRequest.ToNodeId(Session.NamespaceUris),
			        inputArguments,
			        null,
			        OnFinishRequestCallComplete,
			        activity);
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}
		}

		/// <summary>
		/// Handles the BeginCall result.
		/// </summary>
		/// <param name="result">The result.</param>

		private void OnFinishRequestCallComplete(IAsyncResult result)
		{
			// get the activity that was passed as callback data.
			var activity = (FinishRequestAsyncState)result.AsyncState;

			try 
			{
			    // complete call.
			    List<StatusCode> results;
			    List<Variant> outputArguments;

			    var error = activity.Session.EndCall(
			        result,
			        out results,
			        out outputArguments);

			    // check if the current session has changed.
			    if (!ReferenceEquals(activity.Session, Session))
			    {
			        activity.Fault(StatusCodes.BadOperationAbandoned);
			        return;
			    }

			    // check for 'in progress' error.
			    if (error.IsBad() && error.Code == StatusCodes.BadNothingToDo)
			    {
			        // stop the timer.
			        if (activity.Timer != null)
			        {
			            // The old one-shot timer is disposed before a new one takes its place, so
			            // repeated polls do not pile up live timers.
			            activity.Timer.Dispose();
			        }

			        // check if polling should be aborted.
			        if (activity.PollingInterval < 0)
			        {
			            activity.Fault(error);
			            return;
			        }

			        // The timer fires once (period -1) and each reply re-arms it, so at most one
			        // FinishRequest call is in flight. The due time is the interval in seconds
			        // times 1000, so 5 gives 5000 ms; 0 falls back to 1000 ms.
			        activity.Timer = new Timer(
			            OnFinishRequest,
			            activity,
			            activity.PollingInterval > 0 ? activity.PollingInterval * 1000 : 1000,
			            -1);

			        return;
			    }

			    // check for error.
			    if (error.IsBad())
			    {
			        activity.Fault(error);
			        return;
			    }

			    // validate output arguments.
			    if (outputArguments == null || outputArguments.Count < 3)
			    {
			        activity.Fault(StatusCodes.BadUnknownResponse);
			        return;
			    }

			    activity.Certificate = outputArguments[0].GetValue<byte[]>(null);
			    // The private key is null unless the request was a new key pair request.
			    activity.PrivateKey = outputArguments[1].GetValue<byte[]>(null);	
			    activity.IssuerCertificates = outputArguments[2].GetValue<byte[][]>(null);

                // signal that the operation is done.
                activity.OperationCompleted();
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}
		}

		/// <summary>
		/// Called when the polling timer elapses.
		/// </summary>
		/// <param name="state">The state.</param>
		private void OnFinishRequest(object state)
		{
			// Runs on a thread pool thread. Any exception becomes a fault on the activity, because
			// nothing else would observe it.
			var activity = (FinishRequestAsyncState)state;

			try 
			{
			    // check if the current session has changed.
			    if (!ReferenceEquals(activity.Session, Session))
			    {
			        activity.Fault(StatusCodes.BadOperationAbandoned);
			        return;
			    }

			    // stop the timer.
			    if (activity.Timer != null)
			    {
			        // The timer is cleared before the next call goes out; the pending branch of
			        // the call handler then finds no stale timer to dispose.
			        activity.Timer.Dispose();
			        activity.Timer = null;
			    }

			    // initiate the call.
			    var inputArguments = new List<Variant>
			    {
			        (Variant)activity.ApplicationId,
			        (Variant)activity.RequestId
			    };

			    activity.Session.BeginCall(
			        UaGds.ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
			        UaGds.MethodIds.Directory_FinishRequest.ToNodeId(Session.NamespaceUris),
			        inputArguments,
			        null,
			        OnFinishRequestCallComplete,
			        activity);
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}
		}

		#region FinishRequestAsyncState Class
		/// <summary>
		/// Stores the state of an asynchronous certificate request operation.
		/// </summary>

		private class FinishRequestAsyncState : AsyncResultBase
		{
			#region Public Members
			public Session Session;
			public Timer Timer;
			public NodeId ApplicationId;
			public NodeId CertificateGroup;
			public NodeId CertificateType;
			public string SubjectName;
			public IList<string> DomainNames;
			public string PrivateKeyFormat;
			public string PrivateKeyPassword;
			public byte[] CertificateRequest;
		    /// <summary>
		    /// Seconds between polls. Zero means one second and a negative value means no polling.
		    /// </summary>
		    public int PollingInterval;
			public NodeId RequestId;
            public byte[] Certificate;
            public byte[] PrivateKey;
			public byte[][] IssuerCertificates;
			#endregion
			
			#region Constructors
			/// <summary>
			/// Initializes the object.
			/// </summary>
			public FinishRequestAsyncState(AsyncCallback callback, object callbackData, int timeout) : base(callback, callbackData, timeout)
			{
			}
            #endregion

            /// <summary>
            /// Releases resources.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                // Disposing the state also stops a pending poll timer, so a poll cannot fire on a
                // disposed activity.
                if (disposing)
                {
                    if (Timer != null)
                    {
                        Timer.Dispose();
                        Timer = null;
                    }
                }

                base.Dispose(disposing);
            }
        }
		#endregion

		/// <summary>
		/// Requests a list of certificate groups.
		/// </summary>
		/// <param name="applicationId">The application ID.</param>
		/// <returns>
		/// The set of certificate groups.
		/// </returns>
		public List<NodeId> GetCertificateGroups(NodeId applicationId)
		{
			var activity = BeginGetCertificateGroups(
				applicationId,
				null,
				null);

			return EndGetCertificateGroups(activity);
		}

		/// <summary>
		/// Begins an asynchronous operation to get certificate groups.
		/// </summary>
		/// <param name="applicationId">The application ID.</param>
		/// <param name="callback">The callback to invoke when the operation completes.</param>
		/// <param name="callbackData">A caller defined object that is passed to the callback.</param>
		/// <returns>An object that can be used to cancel the operation or wait for the results.</returns>
		public IAsyncResult BeginGetCertificateGroups(
			NodeId applicationId, 
			AsyncCallback callback, 
			object callbackData)
		{
			// NodeId.IsNull is used here for the null-reference check too, while some Begin
			// methods test == null first.
			if (NodeId.IsNull(applicationId))
            {
                throw new System.ArgumentNullException(nameof(applicationId));
            }

			var activity = new GetCertificateGroupsAsyncState(callback, callbackData, DefaultTimeout)
			{
			    Session = Session,
			    ApplicationId = applicationId
			};

			if (!IsConnected) {
                // try to connect to the server.
                BeginConnect(
                    OnGetCertificateGroupsConnectComplete,
                    activity);

                // save the session regardless of connect success in case its useful for diagnostic purposes.
                activity.Session = Session;
                return activity;
			}

			try 
			{
			    // initiate the call.
			    var inputArguments = new List<Variant>
			    {
			        (Variant)activity.ApplicationId
			    };

			    activity.Session.BeginCall(
			        UaGds.ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
			        UaGds.MethodIds.Directory_GetCertificateGroups.ToNodeId(Session.NamespaceUris),
			        inputArguments,
			        null,
			        OnGetCertificateGroupsCallComplete,
			        activity);
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}

			// return the activity.
			return activity;
		}

		/// <summary>
		/// Completes the asychronous operation before the specified time expires.
		/// </summary>
		/// <param name="result">Child result.</param>
		/// <returns>The set of certificate groups.</returns>
		public List<NodeId> EndGetCertificateGroups(IAsyncResult result)
		{
			var activity = result as GetCertificateGroupsAsyncState;

			if (!(result is GetCertificateGroupsAsyncState))
            {
                throw new System.ArgumentNullException(nameof(result));
            }

		    // wait for completion.
			AsyncResultBase.WaitForComplete(activity);
			
			// return result.
			return activity.CertificateGroupIds;
		}

		/// <summary>
		/// Handles the BeginConnect result
		/// </summary>

		private void OnGetCertificateGroupsConnectComplete(IAsyncResult result)
		{
			// get the activity that was passed as callback data.
			var activity = (GetCertificateGroupsAsyncState)result.AsyncState;
			
			try 
			{
			    // complete the connection.
			    activity.Session.EndConnect(result);

			    // check if the current session has changed.
			    if (!ReferenceEquals(activity.Session, Session))
			    {
			        activity.Fault(StatusCodes.BadOperationAbandoned);
			        return;
			    }

			    // initiate the call.
			    var inputArguments = new List<Variant>
			    {
			        (Variant)activity.ApplicationId
			    };

			    activity.Session.BeginCall(
			        UaGds.ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
			        UaGds.MethodIds.Directory_GetCertificateGroups.ToNodeId(Session.NamespaceUris),
			        inputArguments,
			        null,
			        OnGetCertificateGroupsCallComplete,
			        activity);
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}
		}

		/// <summary>
		/// Handles the BeginCall result.
		/// </summary>
		/// <param name="result">The result.</param>

		private void OnGetCertificateGroupsCallComplete(IAsyncResult result)
		{
			// get the activity that was passed as callback data.
			var activity = (GetCertificateGroupsAsyncState)result.AsyncState;

			try 
			{
			    // complete call.
				List<StatusCode> results;
				List<Variant> outputArguments;

				var error = activity.Session.EndCall(
					result,
					out results,
					out outputArguments);

			    // check if the current session has changed.
			    if (!ReferenceEquals(activity.Session, Session))
			    {
			        activity.Fault(StatusCodes.BadOperationAbandoned);
			        return;
			    }

			    // check for error.
			    if (error.IsBad())
			    {
			        activity.Fault(error);
			        return;
			    }

			    // validate output arguments.
			    if (outputArguments == null || outputArguments.Count < 1)
			    {
			        activity.Fault(StatusCodes.BadUnknownResponse);
			        return;
			    }

			    // A wrong output type yields null here through the default, and is handled below
			    // as no groups.
			    NodeId[] certificateGroupIds = outputArguments[0].GetValue<NodeId[]>(null);

			    // A null array from the server becomes an empty list, so callers never get null on
			    // success.
			    if (certificateGroupIds != null)
			    {
			        activity.CertificateGroupIds = new List<NodeId>(certificateGroupIds);
			    }
			    else
			    {
			        activity.CertificateGroupIds = new List<NodeId>();
			    }

                // signal that the operation is done.
                activity.OperationCompleted();
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}
		}
		#region GetCertificateGroupsAsyncState Class
		/// <summary>
		/// Stores the state of an asynchronous GetCertificateGroups operation.
		/// </summary>

		private class GetCertificateGroupsAsyncState : AsyncResultBase
		{
			#region Public Members
			public Session Session;
			public NodeId ApplicationId;
			public List<NodeId> CertificateGroupIds;
			#endregion
			
			#region Constructors
			/// <summary>
			/// Initializes the object.
			/// </summary>
			public GetCertificateGroupsAsyncState(AsyncCallback callback, object callbackData, int timeout) : base(callback, callbackData, timeout)
			{
			}
			#endregion
		}
		#endregion

		/// <summary>
		///  Requests a recommended trust list id for an application's certificate group
		/// </summary>
		/// <param name="applicationId">The application id.</param>
		/// <param name="certificateGroupId">The certificate group id.</param>
		/// <returns>Trust List ID.</returns>
		public NodeId GetTrustListId(NodeId applicationId, NodeId certificateGroupId)
		{
			var activity = BeginGetTrustListId(
				applicationId,
				certificateGroupId,
				null,
				null);

			return EndGetTrustListId(activity);
		}

		/// <summary>
		/// Begins an asynchronous operation to get a trust list id.
		/// </summary>
		/// <param name="applicationId">The application id.</param>
		/// <param name="certificateGroupId">The certificate group id.</param>
		/// <param name="callback">The callback to invoke when the operation completes.</param>
		/// <param name="callbackData">A caller defined object that is passed to the callback.</param>
		/// <returns>An object that can be used to cancel the operation or wait for the results.</returns>
		public IAsyncResult BeginGetTrustListId(
			NodeId applicationId, 
			NodeId certificateGroupId, 
			AsyncCallback callback, 
			object callbackData)
		{
			if (NodeId.IsNull(applicationId))
            {
                throw new System.ArgumentNullException(nameof(applicationId));
            }

			var activity = new GetTrustListAsyncState(callback, callbackData, DefaultTimeout)
			{
			    Session = Session,
			    ApplicationId = applicationId,
			    CertificateGroupId = NodeId.IsNull(certificateGroupId) ? NodeId.Null : certificateGroupId,
			    OnlyReturnId = true
			};

		    if (!IsConnected) {
                // try to connect to the server.
                BeginConnect(
                    OnGetTrustListConnectComplete,
                    activity);

                // save the session regardless of connect success in case its useful for diagnostic purposes.
                activity.Session = Session;
                return activity;
			}

			try 
			{
			    // initiate the call.
			    var inputArguments = new List<Variant>
			    {
			        (Variant)activity.ApplicationId,
			        (Variant)activity.CertificateGroupId
			    };

			    activity.Session.BeginCall(
			        UaGds.ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
			        UaGds.MethodIds.Directory_GetTrustList.ToNodeId(Session.NamespaceUris),
			        inputArguments,
			        null,
			        OnGetTrustListCallComplete,
			        activity);
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}

			// return the activity.
			return activity;
		}

		/// <summary>
		/// Completes the asychronous operation before the specified time expires.
		/// </summary>
		/// <param name="result">Child result.</param>
		/// <returns>The trust list ID.</returns>
		public NodeId EndGetTrustListId(IAsyncResult result)
		{
			var activity = result as GetTrustListAsyncState;

			if (!(result is GetTrustListAsyncState))
            {
                throw new System.ArgumentNullException(nameof(result));
            }

		    // wait for completion.
			AsyncResultBase.WaitForComplete(activity);
			
			// return result.
			return activity.TrustListId;
		}

		/// <summary>
		///  Fetches a trust list for an application's certificate group
		/// </summary>
		/// <param name="applicationId">The application id.</param>
		/// <param name="certificateGroupId">The certificate group id.</param>
		/// <param name="masks">The masks.</param>
		/// <returns>
		/// A trust list.
		/// </returns>
		public TrustListDataType GetTrustList(NodeId applicationId, NodeId certificateGroupId, TrustListMasks masks)
		{
			var activity = BeginGetTrustList(
				applicationId,
				certificateGroupId,
				masks,
				null,
				null);

			return EndGetTrustList(activity);
		}

		/// <summary>
		/// Begins an asynchronous operation to get a complete trust list.
		/// </summary>
		/// <param name="applicationId">The application id.</param>
		/// <param name="certificateGroupId">The certificate group id.</param>
		/// <param name="masks">The masks.</param>
		/// <param name="callback">The callback to invoke when the operation completes.</param>
		/// <param name="callbackData">A caller defined object that is passed to the callback.</param>
		/// <returns>An object that can be used to cancel the operation or wait for the results.</returns>
		public IAsyncResult BeginGetTrustList(
			NodeId applicationId, 
			NodeId certificateGroupId, 
			TrustListMasks masks, 
			AsyncCallback callback, 
			object callbackData)
		{
			if (NodeId.IsNull(applicationId))
            {
                throw new System.ArgumentNullException(nameof(applicationId));
            }

			// GetTrustList leaves OnlyReturnId false, so completion waits for the trust list read.
			var activity = new GetTrustListAsyncState(callback, callbackData, DefaultTimeout)
			{
			    Session = Session,
			    ApplicationId = applicationId,
			    CertificateGroupId = NodeId.IsNull(certificateGroupId) ? NodeId.Null : certificateGroupId,
			    Masks = masks
			};

		    if (!IsConnected) {
                // try to connect to the server.
                BeginConnect(
                    OnGetTrustListConnectComplete,
                    activity);

                // save the session regardless of connect success in case its useful for diagnostic purposes.
                activity.Session = Session;
                return activity;
			}

			try 
			{
			    // initiate the call.
			    var inputArguments = new List<Variant>
			    {
			        (Variant)activity.ApplicationId,
			        (Variant)activity.CertificateGroupId,
			    };

			    activity.Session.BeginCall(
			        UaGds.ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
			        UaGds.MethodIds.Directory_GetTrustList.ToNodeId(Session.NamespaceUris),
			        inputArguments,
			        null,
			        OnGetTrustListCallComplete,
			        activity);
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}

			// return the activity.
			return activity;
		}

		/// <summary>
		/// Completes the asychronous operation before the specified time expires.
		/// </summary>
		/// <param name="result">Child result.</param>
		/// <returns>The trust list.</returns>
		public TrustListDataType EndGetTrustList(IAsyncResult result)
		{
			var activity = result as GetTrustListAsyncState;

			if (!(result is GetTrustListAsyncState))
            {
                throw new System.ArgumentNullException(nameof(result));
            }

		    // wait for completion.
			AsyncResultBase.WaitForComplete(activity);
			
			// return result.
			return activity.TrustList;
		}

		/// <summary>
		/// Handles the BeginConnect result
		/// </summary>

		private void OnGetTrustListConnectComplete(IAsyncResult result)
		{
			// get the activity that was passed as callback data.
			var activity = (GetTrustListAsyncState)result.AsyncState;
			
			try 
			{
			    // complete the connection.
			    activity.Session.EndConnect(result);

			    // check if the current session has changed.
			    if (!ReferenceEquals(activity.Session, Session))
			    {
			        activity.Fault(StatusCodes.BadOperationAbandoned);
			        return;
			    }

			    // initiate the call.
			    var inputArguments = new List<Variant>
			    {
			        (Variant)activity.ApplicationId,
			        (Variant)activity.CertificateGroupId
			    };

			    activity.Session.BeginCall(
			        UaGds.ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
			        UaGds.MethodIds.Directory_GetTrustList.ToNodeId(Session.NamespaceUris),
			        inputArguments,
			        null,
			        OnGetTrustListCallComplete,
			        activity);
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}
		}

		/// <summary>
		/// Handles the BeginCall result.
		/// </summary>
		/// <param name="result">The result.</param>

		private void OnGetTrustListCallComplete(IAsyncResult result)
		{
			// get the activity that was passed as callback data.
			var activity = (GetTrustListAsyncState)result.AsyncState;

			try 
			{
			    // complete call.
				List<StatusCode> results;
				List<Variant> outputArguments;

				var error = activity.Session.EndCall(
					result,
					out results,
					out outputArguments);

			    // check if the current session has changed.
			    if (!ReferenceEquals(activity.Session, Session))
			    {
			        activity.Fault(StatusCodes.BadOperationAbandoned);
			        return;
			    }

			    // check for error.
			    if (error.IsBad())
			    {
			        activity.Fault(error);
			        return;
			    }

			    // validate output arguments.
			    if (outputArguments == null || outputArguments.Count < 1)
			    {
			        activity.Fault(StatusCodes.BadUnknownResponse);
			        return;
			    }

			    activity.TrustListId = outputArguments[0].GetValue<NodeId>(null);

			    // GetTrustListId and GetTrustList share this handler. Only the full fetch goes on
			    // to read the trust list object.
			    if (activity.OnlyReturnId)
			    {
			        activity.OperationCompleted();
			        return;
			    }

                // get the trust list.
                activity.InnerManager = new TrustListManagement(activity.Session);
                // The manager gets this client's endpoint URL, presumably so it can connect on its
                // own.
                activity.InnerManager.EndpointUrl = EndpointUrl;
                activity.InnerManager.TrustListId = activity.TrustListId;

                activity.InnerManager.BeginRead(
                    activity.Masks,
                    0,
                    OnTrustListReadComplete,
                    activity);
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}
		}

		/// <summary>
		/// Handles read trust list complete.
		/// </summary>

		private void OnTrustListReadComplete(IAsyncResult result)
		{
			var activity = (GetTrustListAsyncState)result.AsyncState;

			try 
			{
                // Read errors surface here through EndRead and fault the outer activity.
                var trustList = activity.InnerManager.EndRead(result);
                activity.TrustList = trustList;

                // signal that the operation is done.
                activity.OperationCompleted();
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}
		}
		#region GetTrustListAsyncState Class
		/// <summary>
		/// Stores the state of an asynchronous GetTrustList operation.
		/// </summary>

		private class GetTrustListAsyncState : AsyncResultBase
		{
			#region Public Members
			public Session Session;
			public NodeId ApplicationId;
			public NodeId CertificateGroupId;
			public TrustListMasks Masks;
			public NodeId TrustListId;
			public bool OnlyReturnId;
			/// <summary>
			/// The manager made for the read; it is kept so that EndRead can be called on the same
			/// instance.
			/// </summary>
			public TrustListManagement InnerManager;
			public TrustListDataType TrustList;
			#endregion
			
			#region Constructors
			/// <summary>
			/// Initializes the object.
			/// </summary>
			public GetTrustListAsyncState(AsyncCallback callback, object callbackData, int timeout) : 
                base(callback, callbackData, timeout)
            {
            }
			#endregion
		}
		#endregion

		/// <summary>
		///  Checks whether the certificate of an application's certificate group needs to be updated.
		/// </summary>
		/// <param name="applicationId">The application ID.</param>
		/// <param name="certificateGroupId">The certificate group ID.</param>
		/// <param name="certificateTypeId">The certificate type ID.</param>
		/// <returns>True, if the certificate needs to be updated.</returns>
		public bool GetCertificateStatus(
			NodeId applicationId, 
			NodeId certificateGroupId, 
			NodeId certificateTypeId)
		{
			var activity = BeginGetCertificateStatus(
				applicationId,
				certificateGroupId,
				certificateTypeId,
				null,
				null);

			return EndGetCertificateStatus(activity);
		}

		/// <summary>
		/// Begins an asynchronous operation to get certificate status.
		/// </summary>
		/// <param name="applicationId">The application ID.</param>
		/// <param name="certificateGroupId">The certificate group ID.</param>
		/// <param name="certificateTypeId">The certificate type ID.</param>
		/// <param name="callback">The callback to invoke when the operation completes.</param>
		/// <param name="callbackData">A caller defined object that is passed to the callback.</param>
		/// <returns>An object that can be used to cancel the operation or wait for the results.</returns>
		public IAsyncResult BeginGetCertificateStatus(
			NodeId applicationId, 
			NodeId certificateGroupId, 
			NodeId certificateTypeId, 
			AsyncCallback callback, 
			object callbackData)
		{
			if (NodeId.IsNull(applicationId))
            {
                throw new System.ArgumentNullException(nameof(applicationId));
            }

			var activity = new GetCertificateStatusAsyncState(callback, callbackData, DefaultTimeout)
			{
			    Session = Session,
			    ApplicationId = applicationId,
			    CertificateGroupId = NodeId.IsNull(certificateGroupId) ? NodeId.Null : certificateGroupId,
			    CertificateTypeId = NodeId.IsNull(certificateTypeId) ? NodeId.Null : certificateTypeId
			};

		    if (!IsConnected) {
                // try to connect to the server.
                BeginConnect(
                    OnGetCertificateStatusConnectComplete,
                    activity);

                // save the session regardless of connect success in case its useful for diagnostic purposes.
                activity.Session = Session;
                return activity;
			}

			try 
			{
			    // initiate the call.
			    var inputArguments = new List<Variant>
			    {
			        (Variant)activity.ApplicationId,
			        (Variant)activity.CertificateGroupId,
			        (Variant)activity.CertificateTypeId
			    };

			    activity.Session.BeginCall(
			        UaGds.ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
			        UaGds.MethodIds.Directory_GetCertificateStatus.ToNodeId(Session.NamespaceUris),
			        inputArguments,
			        null,
			        OnGetCertificateStatusCallComplete,
			        activity);
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}

			// return the activity.
			return activity;
		}

		/// <summary>
		/// Completes the asychronous operation before the specified time expires.
		/// </summary>
		/// <param name="result">Child result.</param>
		/// <returns>
		/// True, if the certificate needs to be updated.
		/// </returns>
		public bool EndGetCertificateStatus(IAsyncResult result)
		{
			var activity = result as GetCertificateStatusAsyncState;

			if (!(result is GetCertificateStatusAsyncState))
            {
                throw new System.ArgumentNullException(nameof(result));
            }

		    // wait for completion.
			AsyncResultBase.WaitForComplete(activity);
			
			// return result.
			return activity.UpdateRequired;
		}

		/// <summary>
		/// Handles the BeginConnect result
		/// </summary>

		private void OnGetCertificateStatusConnectComplete(IAsyncResult result)
		{
			// get the activity that was passed as callback data.
			var activity = (GetCertificateStatusAsyncState)result.AsyncState;
			
			try 
			{
			    // complete the connection.
			    activity.Session.EndConnect(result);

			    // check if the current session has changed.
			    if (!ReferenceEquals(activity.Session, Session))
			    {
			        activity.Fault(StatusCodes.BadOperationAbandoned);
			        return;
			    }

			    // initiate the call.
			    var inputArguments = new List<Variant>
			    {
			        (Variant)activity.ApplicationId,
			        (Variant)activity.CertificateGroupId,
			        (Variant)activity.CertificateTypeId
			    };

			    activity.Session.BeginCall(
			        UaGds.ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
			        UaGds.MethodIds.Directory_GetCertificateStatus.ToNodeId(Session.NamespaceUris),
			        inputArguments,
			        null,
			        OnGetCertificateStatusCallComplete,
			        activity);
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}
		}

		/// <summary>
		/// Handles the BeginCall result.
		/// </summary>
		/// <param name="result">The result.</param>

		private void OnGetCertificateStatusCallComplete(IAsyncResult result)
		{
			// get the activity that was passed as callback data.
			var activity = (GetCertificateStatusAsyncState)result.AsyncState;

			try 
			{
			    // complete call.
				List<StatusCode> results;
				List<Variant> outputArguments;

				var error = activity.Session.EndCall(
					result,
					out results,
					out outputArguments);

			    // check if the current session has changed.
			    if (!ReferenceEquals(activity.Session, Session))
			    {
			        activity.Fault(StatusCodes.BadOperationAbandoned);
			        return;
			    }

			    // check for error.
			    if (error.IsBad())
			    {
			        activity.Fault(error);
			        return;
			    }

			    // validate output arguments.
			    if (outputArguments == null || outputArguments.Count < 1)
			    {
			        activity.Fault(StatusCodes.BadUnknownResponse);
			        return;
			    }

			    // A missing or non-boolean output reads as false, meaning no update required.
			    activity.UpdateRequired = outputArguments[0].GetValue<bool>(false);

                // signal that the operation is done.
                activity.OperationCompleted();
			}
			catch (Exception e)
			{
			    // signal that the operation is done.
			    activity.Fault(e);
			}
		}
		#region GetCertificateStatusAsyncState Class
		/// <summary>
		/// Stores the state of an asynchronous GetCertificateStatus operation.
		/// </summary>

		private class GetCertificateStatusAsyncState : AsyncResultBase
		{
			#region Public Members
			public Session Session;
			public NodeId ApplicationId;
			public NodeId CertificateGroupId;
			public NodeId CertificateTypeId;
			public bool UpdateRequired;
			#endregion
			
			#region Constructors
			/// <summary>
			/// Initializes the object.
			/// </summary>
			public GetCertificateStatusAsyncState(AsyncCallback callback, object callbackData, int timeout) : base(callback, callbackData, timeout)
			{
			}
			#endregion
		}
		#endregion
	}
	#endregion
}
