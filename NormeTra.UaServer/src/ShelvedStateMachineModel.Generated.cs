// ReSharper disable All

using System;
using System.Collections.Generic;
using System.Linq;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <remarks/>
	[UaTypeDefinition(NodeId = 2929u, NamespaceUri = Namespaces.OpcUa)]
	public class ShelvedStateMachineModel : FiniteStateMachineModel, IMethodDispatcher
	{
		#region #region Private State Variables
		/// <summary>
		/// Set only through ParentAlarm; neither constructor assigns it and the template
		/// constructor does not copy it, so a copied model starts with no parent alarm.
		/// </summary>
		private AlarmConditionModel m_parentAlarm;
		/// <summary>
		/// The only field this class copies from a template; otherwise it starts at 0.0.
		/// </summary>
		private double m_UnshelveTime;
		/// <summary>
		/// Null means no active state; the InternalState setter keeps CurrentState in step, so code
		/// writing this field directly leaves CurrentState unchanged.
		/// </summary>
		protected ShelvedStateMachineModel.State? m_state;
		/// <summary>
		/// Null means no recorded transition; the InternalTransition setter mirrors it into
		/// LastTransition.
		/// </summary>
		protected ShelvedStateMachineModel.Transition? m_transition;
		#endregion
		
		#region Public Properties
		/// <summary>
		/// Provides access to the ParentAlarm linked to the Shelved Machine.
		/// </summary>
		public AlarmConditionModel ParentAlarm
		{
			get { return m_parentAlarm; }
			set { SetField(ref m_parentAlarm, value, nameof(ParentAlarm)); }
		}
		#endregion
		
		#region Constructors
		/// <remarks />
		public ShelvedStateMachineModel() : this(null, null)
		{
		}
		
		/// <remarks />
		public ShelvedStateMachineModel(ShelvedStateMachineModel template, DummyArgument dummy = null) : base(template)
		{
			// Only UnshelveTime is taken from the template; the current state, transition, parent
			// alarm and method handler declared in this class are not copied.
			if (template != null)
			{
				UnshelveTime = template.UnshelveTime;
			}
		}
		#endregion
		
		#region Public Properties

		/// <remarks />
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public double UnshelveTime
		{
			get { return m_UnshelveTime; }
			set { SetField(ref m_UnshelveTime, value, nameof(UnshelveTime)); }
		}
		#endregion
		#region #region Public Enums Mapping To Identifiers

		/// <summary>
		/// Contains all values for the <see cref="ShelvedStateMachineModel.State"/> NumericId enumeration type.
		/// </summary>
		public enum State : uint
		{
			/// <summary>
			/// These numbers are what CurrentState.Number publishes and the digits that make up the
			/// Transition values below.
			/// </summary>
			Unshelved = 1,
			TimedShelved = 2,
			OneShotShelved = 3
		}

		/// <summary>
		/// Contains all values for the <see cref="ShelvedStateMachineModel.Transition"/> NumericId enumeration type.
		/// </summary>
		public enum Transition : uint
		{
			/// <summary>
			/// Each value is the source state number followed by the target state number, e.g. 13
			/// is Unshelved (1) to OneShotShelved (3); no transition leads from a state to itself.
			/// </summary>
			UnshelvedToOneShotShelved = 13,
			UnshelvedToTimedShelved = 12,
			TimedShelvedToOneShotShelved = 23,
			TimedShelvedToUnshelved = 21,
			OneShotShelvedToTimedShelved = 32,
			OneShotShelvedToUnshelved = 31
		}
		#endregion
		#region #region Public Properties Mapping To Strongly Typed Enumeration Values
		/// <summary>
		/// Setting this also refreshes CurrentState when that variable exists; the field itself is
		/// updated either way.
		/// </summary>
		public State? InternalState
		{
			get { return m_state; }

			protected set
			{
				m_state = value;

				if (CurrentState != null)
				{
					if (m_state != null)
					{
						// e.g. TimedShelved gives Value "TimedShelved", Number 2, the browse name
						// "TimedShelved" and the TimedShelved state node id, and the value's
						// status becomes Good.
						var stateValue = m_state.Value;
						CurrentState.Value = ShelvedStateMachineModel.GetLocalizedText(stateValue);
						CurrentState.Number = (uint)stateValue;
						CurrentState.Name = ShelvedStateMachineModel.GetName(stateValue);
						CurrentState.Id = ShelvedStateMachineModel.GetNodeId(stateValue);
						CurrentState.SetStatusCode(nameof(FiniteStateVariableModel.Value), StatusCodes.Good);
					}
					else
					{
						// Clearing the state empties all four parts and marks the value
						// BadStateNotActive.
						CurrentState.Value = null;
						CurrentState.Name = null;
						CurrentState.Number = null;
						CurrentState.Id = null;
						CurrentState.SetStatusCode(nameof(FiniteStateVariableModel.Value), StatusCodes.BadStateNotActive);
					}
				}
			}
		}

		public Transition? InternalTransition
		{
			get { return m_transition; }

			protected set
			{
				m_transition = value;

				// As with CurrentState, LastTransition is only written when present, while the
				// field is always updated.
				if (LastTransition != null)
				{
					if (m_transition != null)
					{
						var transitionValue = m_transition.Value;
						LastTransition.Value = ShelvedStateMachineModel.GetLocalizedText(transitionValue);
						LastTransition.Number = (uint)transitionValue;
						// TransitionTime is read from the clock on every non-null assignment, so
						// setting the same transition again still moves the time forward.
						LastTransition.TransitionTime = DateTime.UtcNow;
						LastTransition.Name = ShelvedStateMachineModel.GetName(transitionValue);
						LastTransition.Id = ShelvedStateMachineModel.GetNodeId(transitionValue);
					}
					else
					{
						// Clearing also sets TransitionTime to null; unlike the state setter, no
						// status code is changed here.
						LastTransition.Value = null;
						LastTransition.Name = null;
						LastTransition.Number = null;
						LastTransition.Id = null;
						LastTransition.TransitionTime = null;
					}
				}
			}
		}
		#endregion
		
		#region #region Public Events

		/// <summary>
		/// Raised by SwitchToState after both the state and the transition have been applied.
		/// </summary>
		public event EventHandler<StateMachineEventArgs<State?, Transition?>> Switched;

		public void RaiseSwitchedEvent(State? oldState, State? state, Transition? transition)
		{
			// The event args are only allocated when there is a subscriber; the null-conditional
			// invoke checks again before calling.
			if (Switched != null)
			{
				var e = new StateMachineEventArgs<State?, Transition?>(oldState, state, transition);
				Switched?.Invoke(this, e);
			}
		}
		#endregion
		#region #region State Switch Helpers

		/// <summary>
		/// Works out the transition from the old and new states, then sets state, transition and
		/// raises the event in that order. No pair is rejected: an unreachable target still becomes
		/// the state, with a null transition.
		/// </summary>
		public virtual void SwitchToState(State? state, Transition? transition = null)
		{
			var oldState = InternalState;

			// If either state is null, the caller's transition is kept exactly as given, without
			// any check.
			if ((oldState != null) && (state != null))
			{
				// e.g. TimedShelved to Unshelved yields TimedShelvedToUnshelved (21), while
				// Unshelved to Unshelved yields nothing.
				var transitions = ShelvedStateMachineModel.GetTransitions(oldState.Value, state.Value);

				if (transition != null)
				{
					var tvalue = transition.Value;

					// A supplied transition that differs from the computed one filters the
					// sequence to empty, e.g. passing UnshelvedToTimedShelved for a switch from
					// TimedShelved to Unshelved.
					transitions = from t in transitions
						where (t == tvalue)
						select t;
				}

				// FirstOrDefault over nullable values gives null when no transition fits, which
				// then clears LastTransition.
				transition = (from t in transitions select (Transition?)t).FirstOrDefault();
			}

			// The state is set before the transition, so event handlers see both CurrentState and
			// LastTransition already updated.
			InternalState = state;
			InternalTransition = transition;
			RaiseSwitchedEvent(oldState, state, transition);
		}

		/// <summary>
		/// A lazy iterator that yields at most one transition, since the target matches at most one
		/// branch; equal states or a value outside the enum yield an empty sequence.
		/// </summary>
		public static IEnumerable<Transition> GetTransitions(State oldState, State newState)
		{
			switch (oldState)
			{
				case State.Unshelved:
				{
					if (newState == State.OneShotShelved)
					{
						yield return Transition.UnshelvedToOneShotShelved;
					}

					if (newState == State.TimedShelved)
					{
						yield return Transition.UnshelvedToTimedShelved;
					}

					yield break;
				}

				case State.TimedShelved:
				{
					if (newState == State.OneShotShelved)
					{
						yield return Transition.TimedShelvedToOneShotShelved;
					}

					if (newState == State.Unshelved)
					{
						yield return Transition.TimedShelvedToUnshelved;
					}

					yield break;
				}

				case State.OneShotShelved:
				{
					if (newState == State.TimedShelved)
					{
						yield return Transition.OneShotShelvedToTimedShelved;
					}

					if (newState == State.Unshelved)
					{
						yield return Transition.OneShotShelvedToUnshelved;
					}

					yield break;
				}
			}
		}
		#endregion

		#region #region Public Static Methods

		/// <summary>
		/// Converts a <see cref="ShelvedStateMachineModel.State"/> valueState into a localized text.
		/// </summary>
		public static LocalizedText GetLocalizedText(State state)
		{
			// Built from the enum member name, e.g. State.OneShotShelved gives "OneShotShelved"; a
			// value not defined in the enum gives its number as text.
			string text = state.ToString();
			return new LocalizedText(text, "", text);
		}

		// Index Map for converting from state index to identifier.
		private static readonly IDictionary<State, QualifiedName> s_stateNames = new Dictionary<State, QualifiedName>()
			{
				{ State.Unshelved, "Unshelved" },
				{ State.TimedShelved, "TimedShelved" },
				{ State.OneShotShelved, "OneShotShelved" }
			};

		/// <summary>
		/// Converts a <see cref="ShelvedStateMachineModel.State"/> valueState into a browse name.
		/// </summary>
		public static QualifiedName GetName(State state)
		{
			QualifiedName value;

			// Returns null for values outside the map, e.g. a State cast from 0.
			if (s_stateNames.TryGetValue(state, out value))
			{
				return value;
			}

			return null;
		}

		/// <summary>
		/// Maps each of the three states to its predefined node id; GetNodeId returns null for
		/// anything else.
		/// </summary>
		private static readonly IDictionary<State, NodeId> s_stateNodeIds = new Dictionary<State, NodeId>()
			{
				{ State.Unshelved, ObjectIds.ShelvedStateMachineType_Unshelved },
				{ State.TimedShelved, ObjectIds.ShelvedStateMachineType_TimedShelved },
				{ State.OneShotShelved, ObjectIds.ShelvedStateMachineType_OneShotShelved }
			};


		/// <summary>
		/// Converts a <see cref="ShelvedStateMachineModel.State"/> valueState into a NodeId.
		/// </summary>
		public static NodeId GetNodeId(State state)
		{
			NodeId value;

			if (s_stateNodeIds.TryGetValue(state, out value))
			{
				return value;
			}

			return null;
		}

		/// <summary>
		/// Converts a <see cref="ShelvedStateMachineModel.Transition"/> valueTransition into a localized text.
		/// </summary>
		public static LocalizedText GetLocalizedText(Transition transition)
		{
			// Named the same way as states, e.g. Transition.TimedShelvedToUnshelved gives
			// "TimedShelvedToUnshelved".
			string text = transition.ToString();
			return new LocalizedText(text, "", text);
		}

		// Index Map for converting from transition index to identifier.
		private static readonly IDictionary<Transition, QualifiedName> s_transitionNames = new Dictionary<Transition, QualifiedName>()
			{
				{ Transition.OneShotShelvedToTimedShelved, "OneShotShelvedToTimedShelved" },
				{ Transition.OneShotShelvedToUnshelved, "OneShotShelvedToUnshelved" },
				{ Transition.TimedShelvedToOneShotShelved, "TimedShelvedToOneShotShelved" },
				{ Transition.TimedShelvedToUnshelved, "TimedShelvedToUnshelved" },
				{ Transition.UnshelvedToOneShotShelved, "UnshelvedToOneShotShelved" },
				{ Transition.UnshelvedToTimedShelved, "UnshelvedToTimedShelved" }
			};

		/// <summary>
		/// Converts a <see cref="ShelvedStateMachineModel.Transition"/> valueTransition into a browse name.
		/// </summary>
		public static QualifiedName GetName(Transition transition)
		{
			QualifiedName value;

			// Returns null for any value other than the six mapped transitions.
			if (s_transitionNames.TryGetValue(transition, out value))
			{
				return value;
			}

			return null;
		}

		/// <summary>
		/// Covers all six transitions; a lookup of any other value makes GetNodeId return null.
		/// </summary>
		private static readonly IDictionary<Transition, NodeId> s_transitionNodeIds = new Dictionary<Transition, NodeId>()
			{
				{ Transition.OneShotShelvedToTimedShelved, ObjectIds.ShelvedStateMachineType_OneShotShelvedToTimedShelved },
				{ Transition.OneShotShelvedToUnshelved, ObjectIds.ShelvedStateMachineType_OneShotShelvedToUnshelved },
				{ Transition.TimedShelvedToOneShotShelved, ObjectIds.ShelvedStateMachineType_TimedShelvedToOneShotShelved },
				{ Transition.TimedShelvedToUnshelved, ObjectIds.ShelvedStateMachineType_TimedShelvedToUnshelved },
				{ Transition.UnshelvedToOneShotShelved, ObjectIds.ShelvedStateMachineType_UnshelvedToOneShotShelved },
				{ Transition.UnshelvedToTimedShelved, ObjectIds.ShelvedStateMachineType_UnshelvedToTimedShelved }
			};

		/// <summary>
		/// Converts a <see cref="ShelvedStateMachineModel.Transition"/> valueTransition into a NodeId.
		/// </summary>
		public static NodeId GetNodeId(Transition transition)
		{
			NodeId value;

			if (s_transitionNodeIds.TryGetValue(transition, out value))
			{
				return value;
			}

			return null;
		}
        #endregion

		#region IMethodDispatcher Members
		/// <summary>
		/// The same dispatcher is returned for every object and method id; the choice of method
		/// happens in DispatchMethod.
		/// </summary>
		public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
		{
			return DispatchMethod;
		}

		public virtual StatusCode DispatchMethod(
			RequestContext context,
			MethodHandle methodHandle,
			IList<Variant> inputArguments,
			List<StatusCode> inputArgumentResults,
			List<Variant> outputArguments)
		{
			// A handler assigned to ShelvedStateMachineMethods takes precedence; otherwise the
			// model itself is used if a subclass implements the interface.
			IShelvedStateMachineMethods methods = ShelvedStateMachineMethods;

			if (methods == null)
			{
				methods = this as IShelvedStateMachineMethods;
			}

			if (methods == null)
			{
				// Without any handler every call is refused with this code, before the method id
				// is looked at.
				return StatusCodes.BadUserAccessDenied;
			}

			// Methods are matched by declaration id; the input argument count is not checked, so
			// callers must supply every argument a branch reads by index.
			if (methodHandle.MethodDeclarationId == MethodIds.ShelvedStateMachineType_OneShotShelve)
			{
				StatusCode error = methods.OneShotShelve(context, this);
				return error;
			}

			if (methodHandle.MethodDeclarationId == MethodIds.ShelvedStateMachineType_OneShotShelve2)
			{
				// One argument, read as localized text.
				StatusCode error = methods.OneShotShelve2(context, this, inputArguments[0].ToLocalizedText());
				return error;
			}

			if (methodHandle.MethodDeclarationId == MethodIds.ShelvedStateMachineType_TimedShelve)
			{
				// One argument, read as a double.
				StatusCode error = methods.TimedShelve(context, this, inputArguments[0].ToDouble());
				return error;
			}

			if (methodHandle.MethodDeclarationId == MethodIds.ShelvedStateMachineType_TimedShelve2)
			{
				// Two arguments: a double first, then localized text.
				StatusCode error = methods.TimedShelve2(context, this, inputArguments[0].ToDouble(), inputArguments[1].ToLocalizedText());
				return error;
			}

			if (methodHandle.MethodDeclarationId == MethodIds.ShelvedStateMachineType_Unshelve)
			{
				StatusCode error = methods.Unshelve(context, this);
				return error;
			}

			if (methodHandle.MethodDeclarationId == MethodIds.ShelvedStateMachineType_Unshelve2)
			{
				// One argument, read as localized text.
				StatusCode error = methods.Unshelve2(context, this, inputArguments[0].ToLocalizedText());
				return error;
			}

			// Any other method id ends here; this method never fills inputArgumentResults or
			// outputArguments.
			return StatusCodes.BadMethodInvalid;
		}

		/// <summary>
		/// When set, it replaces the model's own interface implementation for every dispatched
		/// call.
		/// </summary>
		public IShelvedStateMachineMethods ShelvedStateMachineMethods { get; set; }
		#endregion
	}
}
