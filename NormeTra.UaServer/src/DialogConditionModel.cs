/*
 * Models a dialog condition with a prompt, a set of response options, the ok, cancel, default and
 * last response integers, and a two-state dialog state next to the inherited enabled state. The
 * copy constructor either creates fresh two-state variables or copies them and the other values
 * from a template. UpdateEvent writes each subscribed field into an outgoing event, including
 * single DialogState sub-fields addressed by path. Method calls reach DispatchMethod, which sends
 * Respond and Respond2 to a dialog method handler when one is found and passes every other method
 * to the inherited condition dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <summary>
	/// A class that implements the DialogConditionType Object Type.
	/// </summary>
	[UaTypeDefinition(NodeId = 2830, NamespaceUri = Namespaces.OpcUa)]
	public class DialogConditionModel : ConditionModel, IMethodDispatcher
	{
		#region Fields
		/// <summary>
		/// The four response fields are plain integers that this class only stores and publishes;
		/// any link to positions in ResponseOptionSet is left to the code that sets them.
		/// </summary>
		private int m_CancelResponse;
		private int m_DefaultResponse;
		private int m_LastResponse;
		private int m_OkResponse;
		private LocalizedText m_Prompt;
		private LocalizedText[] m_ResponseOptionSet;
		/// <summary>
		/// Handle cache for event fields, created on the first UpdateEvent and shared by reference
		/// with copies made from this instance.
		/// </summary>
		private FieldHandle m_FieldHandles;
		#endregion

		#region Constructors
		public DialogConditionModel()
		:
			this(null)
		{}
		
		public DialogConditionModel(DialogConditionModel template)
		:
			base(template)
		{
			m_FieldHandles = template != null ? template.m_FieldHandles : null;

			// Without a template both two-state variables are created fresh, so UpdateEvent can
			// read the members of DialogState without a null check.
			if (template == null)
			{
				DialogState = new TwoStateVariableModel();
				
				EnabledState = new TwoStateVariableModel();
			}
			else
			{
				this.CancelResponse = template.CancelResponse;
				this.DefaultResponse = template.DefaultResponse;
				// New TwoStateVariableModel instances are built from the template's variables, so
				// the copy does not hold the template's state objects.
				this.DialogState = new TwoStateVariableModel(template.DialogState);
				this.EnabledState = new TwoStateVariableModel(template.EnabledState);
				this.LastResponse = template.LastResponse;
				this.OkResponse = template.OkResponse;
				this.Prompt = (template.Prompt == null) ? null : (LocalizedText)template.Prompt.Clone();
				// Array Clone gives a new array, but it holds the same LocalizedText elements as
				// the template's array.
				this.ResponseOptionSet = (template.ResponseOptionSet == null) ? null : (LocalizedText[])template.ResponseOptionSet.Clone();
			}
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The CancelResponse for the alarm.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public int CancelResponse
		{
			get
			{
				return m_CancelResponse;
			}

			set
			{
				SetField(ref m_CancelResponse, value, "CancelResponse");
			}
		}

		/// <summary>
		/// The DefaultResponse for the alarm.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public int DefaultResponse
		{
			get
			{
				return m_DefaultResponse;
			}

			set
			{
				SetField(ref m_DefaultResponse, value, "DefaultResponse");
			}
		}

		/// <summary>
		/// The DialogState for the alarm.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public TwoStateVariableModel DialogState { get; set; }

		/// <summary>
		/// The EnabledState for the alarm.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public new TwoStateVariableModel EnabledState { get { return base.EnabledState; } set { base.EnabledState = value; } }

		/// <summary>
		/// The LastResponse for the alarm.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public int LastResponse
		{
			get
			{
				return m_LastResponse;
			}

			set
			{
				SetField(ref m_LastResponse, value, "LastResponse");
			}
		}

		/// <summary>
		/// The OkResponse for the alarm.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public int OkResponse
		{
			get
			{
				return m_OkResponse;
			}

			set
			{
				SetField(ref m_OkResponse, value, "OkResponse");
			}
		}

		/// <summary>
		/// The Prompt for the alarm.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public LocalizedText Prompt
		{
			get
			{
				return m_Prompt;
			}

			set
			{
				SetField(ref m_Prompt, value, "Prompt");
			}
		}

		/// <summary>
		/// The ResponseOptionSet for the alarm.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public LocalizedText[] ResponseOptionSet
		{
			get
			{
				return m_ResponseOptionSet;
			}

			set
			{
				SetField(ref m_ResponseOptionSet, value, "ResponseOptionSet");
			}
		}
		#endregion

		#region Overridden Methods
		/// <summary>
		/// After the base fields, this writes the plain values, then DialogState and its
		/// sub-fields. Sub-field handles come from a path built by e.ToPath, so DialogState and Id
		/// form a field separate from DialogState itself, with its own handle.
		/// </summary>
		public override void UpdateEvent(GenericEvent e)
		{
			base.UpdateEvent(e);

			if (m_FieldHandles == null)
			{
				m_FieldHandles = new FieldHandle();
			}

			if (m_FieldHandles.CancelResponse == 0)
			{
				m_FieldHandles.CancelResponse = e.Manager.CreateFieldHandle("CancelResponse");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.CancelResponse))
			{
				e.Set(m_FieldHandles.CancelResponse, CancelResponse);
			}

			if (m_FieldHandles.DefaultResponse == 0)
			{
				m_FieldHandles.DefaultResponse = e.Manager.CreateFieldHandle("DefaultResponse");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.DefaultResponse))
			{
				e.Set(m_FieldHandles.DefaultResponse, DefaultResponse);
			}

			if (m_FieldHandles.DialogState == 0)
			{
				m_FieldHandles.DialogState = e.Manager.CreateFieldHandle("DialogState");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.DialogState))
			{
				// The variable's Value, not the model object, becomes the event field.
				e.Set(m_FieldHandles.DialogState, DialogState.Value);
			}

			// FalseState and TrueState are published only when they have text, so a null or empty
			// label leaves that sub-field out of the event.
			if (!LocalizedText.IsNullOrEmpty(DialogState.FalseState))
			{
				if (m_FieldHandles.DialogState_FalseState == 0)
				{
					m_FieldHandles.DialogState_FalseState = e.Manager.CreateFieldHandle(e.ToPath("DialogState", "FalseState"));
				}

				if (e.Manager.IsSubscribed(m_FieldHandles.DialogState_FalseState))
				{
					e.Set(m_FieldHandles.DialogState_FalseState, DialogState.FalseState);
				}
			}

			// Id has no guard and is set whenever it is subscribed.
			if (m_FieldHandles.DialogState_Id == 0)
			{
				m_FieldHandles.DialogState_Id = e.Manager.CreateFieldHandle(e.ToPath("DialogState", "Id"));
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.DialogState_Id))
			{
				e.Set(m_FieldHandles.DialogState_Id, DialogState.Id);
			}

			// TransitionTime is nullable, and only a recorded time is published, as its underlying
			// value.
			if (DialogState.TransitionTime != null)
			{
				if (m_FieldHandles.DialogState_TransitionTime == 0)
				{
					m_FieldHandles.DialogState_TransitionTime = e.Manager.CreateFieldHandle(e.ToPath("DialogState", "TransitionTime"));
				}

				if (e.Manager.IsSubscribed(m_FieldHandles.DialogState_TransitionTime))
				{
					e.Set(m_FieldHandles.DialogState_TransitionTime, DialogState.TransitionTime.Value);
				}
			}

			if (!LocalizedText.IsNullOrEmpty(DialogState.TrueState))
			{
				if (m_FieldHandles.DialogState_TrueState == 0)
				{
					m_FieldHandles.DialogState_TrueState = e.Manager.CreateFieldHandle(e.ToPath("DialogState", "TrueState"));
				}

				if (e.Manager.IsSubscribed(m_FieldHandles.DialogState_TrueState))
				{
					e.Set(m_FieldHandles.DialogState_TrueState, DialogState.TrueState);
				}
			}

			if (m_FieldHandles.LastResponse == 0)
			{
				m_FieldHandles.LastResponse = e.Manager.CreateFieldHandle("LastResponse");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.LastResponse))
			{
				e.Set(m_FieldHandles.LastResponse, LastResponse);
			}

			if (m_FieldHandles.OkResponse == 0)
			{
				m_FieldHandles.OkResponse = e.Manager.CreateFieldHandle("OkResponse");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.OkResponse))
			{
				e.Set(m_FieldHandles.OkResponse, OkResponse);
			}

			if (m_FieldHandles.Prompt == 0)
			{
				m_FieldHandles.Prompt = e.Manager.CreateFieldHandle("Prompt");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.Prompt))
			{
				e.Set(m_FieldHandles.Prompt, Prompt);
			}

			if (m_FieldHandles.ResponseOptionSet == 0)
			{
				m_FieldHandles.ResponseOptionSet = e.Manager.CreateFieldHandle("ResponseOptionSet");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.ResponseOptionSet))
			{
				// The array is wrapped in a Variant before it is set, unlike the scalar fields,
				// which are passed directly.
				e.Set(m_FieldHandles.ResponseOptionSet, new Variant(ResponseOptionSet));
			}


			
		}
		
		#region IMethodDispatcher Members

		/// <summary>
		/// Every object and method id gets the same dispatcher, so the choice of action happens
		/// inside DispatchMethod by the method declaration id.
		/// </summary>
		public override CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
		{   
			return DispatchMethod;
		}

		/// <summary>
		/// Looks for a handler first in ConditionMethods, then in this instance itself when a
		/// subclass implements IDialogConditionMethods. The status code the handler returns becomes
		/// the call result.
		/// </summary>
		public override StatusCode DispatchMethod(
			RequestContext context, 
			MethodHandle methodHandle, 
			IList<Variant> inputArguments, 
			List<StatusCode> inputArgumentResults, 
			List<Variant> outputArguments)
		{
			// A ConditionMethods object that does not implement the dialog interface gives null
			// here, and the lookup falls through to this instance.
			var m = ConditionMethods as IDialogConditionMethods;

			if (m == null)
			{
				m = this as IDialogConditionMethods;
			}

			if (m == null)
			{
				// When neither source handles dialog methods, the dialog calls are refused and the
				// inherited condition methods go to the base dispatcher.
				if (methodHandle.MethodDeclarationId == MethodIds.DialogConditionType_Respond ||
					methodHandle.MethodDeclarationId == MethodIds.DialogConditionType_Respond2)
				{
					return StatusCodes.BadUserAccessDenied;
				}

				return base.DispatchMethod(
					context,
					methodHandle,
					inputArguments,
					inputArgumentResults,
					outputArguments);
			}

			// Respond
			if (methodHandle.MethodDeclarationId == MethodIds.DialogConditionType_Respond)
			{
				// Respond passes one input, the first argument converted to an int, as the chosen
				// response.
				StatusCode error = m.Respond(
					context,
					this,
					inputArguments[0].ToInt32());
				
				return error;
			}

			// Respond2
			if (methodHandle.MethodDeclarationId == MethodIds.DialogConditionType_Respond2)
			{
				// Respond2 passes the response int plus the second argument converted to
				// LocalizedText.
				StatusCode error = m.Respond2(
					context,
					this,
					inputArguments[0].ToInt32(),
					inputArguments[1].ToLocalizedText());
				
				return error;
			}
			
			// ConditionType
			return base.DispatchMethod(
				context,
				methodHandle,
				inputArguments,
				inputArgumentResults,
				outputArguments);
		}
		#endregion  

		
		#endregion

		#region Private Methods
		/// <summary>
		/// Holds one handle per published field, with a separate entry for each DialogState
		/// sub-field path.
		/// </summary>
		private class FieldHandle
		{
			public int CancelResponse;
			public int DefaultResponse;
			public int DialogState;
			public int DialogState_FalseState;
			public int DialogState_Id;
			public int DialogState_TransitionTime;
			public int DialogState_TrueState;
			public int LastResponse;
			public int OkResponse;
			public int Prompt;
			public int ResponseOptionSet;
		}
		#endregion
	} //End Of Class
} //End Of Namespace
