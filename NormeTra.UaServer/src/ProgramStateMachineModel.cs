/*
 * Keeps a program state machine with four states and nine transitions and mirrors its current
 * position into the CurrentState and LastTransition variable models. SwitchToState reads the old
 * state, asks GetTransitions for the transition that links old and new, assigns InternalState and
 * then InternalTransition, and finally raises Switched. The two property setters do the mirroring:
 * they fill Value, Number, Name and Id from the static lookup dictionaries, or clear them on null.
 * The constructors create or copy both variable models first, because each setter skips the
 * mirroring while its target variable is null.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// A predefined state machine in an OPC UA server.
    /// </summary>
    [UaTypeDefinition(NodeId = 2391, NamespaceUri = UaBase.Namespaces.OpcUa)]
    public class ProgramStateMachineModel : FiniteStateMachineModel
    {
        #region Enums

        /// <summary>
        /// The state names.
        /// </summary>
        public enum State : uint
        {
            /// <summary>
            /// Each value is cast to uint and written to CurrentState.Number, so changing a value
            /// changes the number readers see; Halted = 11 is declared last but is the lowest.
            /// </summary>
            Ready = 12,
            Running = 13,
            Suspended = 14,
            Halted = 11
        }

        /// <summary>
        /// The transition names.
        /// </summary>
        public enum Transition : uint
        {
            /// <summary>
            /// Each value is cast to uint and written to LastTransition.Number, and GetTransitions
            /// yields exactly one of these members for each of the nine ordered state pairs named
            /// here.
            /// </summary>
            HaltedToReady = 1,
            ReadyToHalted = 9,
            ReadyToRunning = 2,
            RunningToHalted = 3,
            RunningToReady = 4,
            RunningToSuspended = 5,
            SuspendedToHalted = 7,
            SuspendedToReady = 8,
            SuspendedToRunning = 6
        }

        #endregion
        #region Private Fields

        /// <summary>
        /// Backing fields for AutoDelete, Deletable and RecycleCount; they are written only through
        /// SetField in the property setters, including when the constructor copies a template.
        /// </summary>
        private bool m_AutoDelete;
        private bool m_Deletable;
        private int m_RecycleCount;

        /// <summary>
        /// Protected, so a derived class can write these directly, but doing so bypasses the
        /// InternalState and InternalTransition setters and leaves CurrentState and LastTransition
        /// unchanged.
        /// </summary>
        protected State? m_state;
        protected Transition? m_transition;

        #endregion
        #region Event Handlers

        /// <summary>
        /// Raised when the state machine switched to a new state.
        /// </summary>
        public event EventHandler<StateMachineEventArgs<State?, Transition?>> Switched;

        /// <summary>
        /// Raises the switch event.
        /// </summary>
        public void RaiseSwitchedEvent(State? oldState, State? state, Transition? transition)
        {
            // Checked first so the event args are allocated only when someone is subscribed; the
            // null-conditional call reads the delegate again and does nothing if the last handler
            // left in between.
            if (this.Switched != null)
            {
                var eventArgs = new StateMachineEventArgs<State?, Transition?>(oldState, state, transition);
                this.Switched?.Invoke(this, eventArgs);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Move the state machine into another state.
        /// </summary>
        public virtual void SwitchToState(State? state, Transition? transition = null)
        {
            // Captured before assignment so the same value serves both as the start of the
            // transition lookup and as the oldState handed to Switched.
            var oldState = this.InternalState;

            // A transition is looked up only when both ends are known. With no current state, or
            // when clearing to null, the caller's transition is kept as given without any check,
            // e.g. a first SwitchToState(Ready, HaltedToReady) stores HaltedToReady.
            if (oldState != null && state != null)
            {
                var transitions = GetTransitions(oldState.Value, state.Value);

                if (transition != null)
                {
                    var tvalue = transition.Value;
                    // An explicit transition only filters: if it does not link the two states the
                    // sequence becomes empty. Copying it into tvalue keeps the deferred Where
                    // independent of the transition parameter, which is reassigned right after.
                    transitions = transitions.Where(t => t == tvalue);
                }

                // Casting to the nullable type makes FirstOrDefault return null, not the enum
                // default 0, when nothing matches. Example: Ready to Running gives ReadyToRunning
                // (2); Halted to Running gives nothing, so transition becomes null and
                // LastTransition is cleared.
                transition = transitions.Cast<Transition?>().FirstOrDefault();
            }

            // The state is assigned even when no transition links the two states, so any jump is
            // accepted. Both properties are set before the event, so handlers already see updated
            // CurrentState and LastTransition.
            this.InternalState = state;
            this.InternalTransition = transition;
            RaiseSwitchedEvent(oldState, state, transition);
        }
        /// <summary>
        /// Returns the transitions that link the two states.
        /// </summary>
        public static IEnumerable<Transition> GetTransitions(State oldState, State newState)
        {
            // Runs lazily as an iterator. Each case yields at most one transition, so the result
            // has zero or one element; a same-state pair such as Ready to Ready, a pair such as
            // Halted to Running, or an undeclared enum value yields an empty sequence.
            switch (oldState)
            {
                case State.Ready:
                {
                    if (newState == State.Halted)
                    {
                        yield return Transition.ReadyToHalted;
                    }
                    if (newState == State.Running)
                    {
                        yield return Transition.ReadyToRunning;
                    }
                    break;
                }
                case State.Running:
                {
                    if (newState == State.Halted)
                    {
                        yield return Transition.RunningToHalted;
                    }
                    if (newState == State.Ready)
                    {
                        yield return Transition.RunningToReady;
                    }
                    if (newState == State.Suspended)
                    {
                        yield return Transition.RunningToSuspended;
                    }
                    break;
                }
                case State.Suspended:
                {
                    if (newState == State.Halted)
                    {
                        yield return Transition.SuspendedToHalted;
                    }
                    if (newState == State.Ready)
                    {
                        yield return Transition.SuspendedToReady;
                    }
                    if (newState == State.Running)
                    {
                        yield return Transition.SuspendedToRunning;
                    }
                    break;
                }
                case State.Halted:
                {
                    if (newState == State.Ready)
                    {
                        yield return Transition.HaltedToReady;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the localized text for a state.
        /// </summary>
        public static LocalizedText GetLocalizedText(State state)
        {
            // Uses the member name, so State.Suspended gives "Suspended"; a cast value with no
            // member, such as (State)99, gives "99" because Enum.ToString falls back to the
            // number.
            string text = state.ToString();
            return new LocalizedText(text, String.Empty, text);
        }

        /// <summary>
        /// Returns the qualified name for a state.
        /// </summary>
        public static QualifiedName GetName(State state)
        {
            // Returns null instead of throwing for a value missing from s_stateNames, which can
            // only be a number outside the four declared states.
            if (s_stateNames.TryGetValue(state, out QualifiedName name))
            {
                return name;
            }

            return null;
        }

        /// <summary>
        /// Returns the node identifier for a state.
        /// </summary>
        public static NodeId GetNodeId(State state)
        {
            // Same lookup pattern as GetName, against s_stateNodeIds; an undeclared state yields a
            // null Id.
            if (s_stateNodeIds.TryGetValue(state, out NodeId nodeId))
            {
                return nodeId;
            }

            return null;
        }

        /// <summary>
        /// Returns the localized text for a transition.
        /// </summary>
        public static LocalizedText GetLocalizedText(Transition transition)
        {
            // Member name as text, e.g. Transition.ReadyToRunning gives "ReadyToRunning".
            string text = transition.ToString();
            return new LocalizedText(text, String.Empty, text);
        }

        /// <summary>
        /// Returns the qualified name for a transition.
        /// </summary>
        public static QualifiedName GetName(Transition transition)
        {
            // Null for any value outside the nine declared transitions.
            if (s_transitionNames.TryGetValue(transition, out QualifiedName name))
            {
                return name;
            }

            return null;
        }

        /// <summary>
        /// Returns the node identifier for a transition.
        /// </summary>
        public static NodeId GetNodeId(Transition transition)
        {
            // Null for any value outside the nine declared transitions, which leaves
            // LastTransition.Id null.
            if (s_transitionNodeIds.TryGetValue(transition, out NodeId nodeId))
            {
                return nodeId;
            }

            return null;
        }

        #endregion
        #region Private Fields

        /// <summary>
        /// String literals convert implicitly to QualifiedName; each entry equals the member name,
        /// so Name and the text from GetLocalizedText agree for the same state.
        /// </summary>
        private static readonly IDictionary<State,QualifiedName> s_stateNames = new Dictionary<State, QualifiedName>()
        {
            { State.Ready, "Ready" },
            { State.Running, "Running" },
            { State.Suspended, "Suspended" },
            { State.Halted, "Halted" }
        };

        /// <summary>
        /// The ids come from ObjectIds; the InternalState setter copies the looked-up id into
        /// CurrentState.Id.
        /// </summary>
        private static readonly IDictionary<State,NodeId> s_stateNodeIds = new Dictionary<State, NodeId>()
        {
            { State.Ready, ObjectIds.ProgramStateMachineType_Ready },
            { State.Running, ObjectIds.ProgramStateMachineType_Running },
            { State.Suspended, ObjectIds.ProgramStateMachineType_Suspended },
            { State.Halted, ObjectIds.ProgramStateMachineType_Halted }
        };

        /// <summary>
        /// One entry per declared transition, each equal to its member name.
        /// </summary>
        private static readonly IDictionary<Transition,QualifiedName> s_transitionNames = new Dictionary<Transition, QualifiedName>()
        {
            { Transition.HaltedToReady, "HaltedToReady" },
            { Transition.ReadyToHalted, "ReadyToHalted" },
            { Transition.ReadyToRunning, "ReadyToRunning" },
            { Transition.RunningToHalted, "RunningToHalted" },
            { Transition.RunningToReady, "RunningToReady" },
            { Transition.RunningToSuspended, "RunningToSuspended" },
            { Transition.SuspendedToHalted, "SuspendedToHalted" },
            { Transition.SuspendedToReady, "SuspendedToReady" },
            { Transition.SuspendedToRunning, "SuspendedToRunning" }
        };

        /// <summary>
        /// Looked up by GetNodeId(Transition) and written to LastTransition.Id by the
        /// InternalTransition setter.
        /// </summary>
        private static readonly IDictionary<Transition,NodeId> s_transitionNodeIds = new Dictionary<Transition, NodeId>()
        {
            { Transition.HaltedToReady, ObjectIds.ProgramStateMachineType_HaltedToReady },
            { Transition.ReadyToHalted, ObjectIds.ProgramStateMachineType_ReadyToHalted },
            { Transition.ReadyToRunning, ObjectIds.ProgramStateMachineType_ReadyToRunning },
            { Transition.RunningToHalted, ObjectIds.ProgramStateMachineType_RunningToHalted },
            { Transition.RunningToReady, ObjectIds.ProgramStateMachineType_RunningToReady },
            { Transition.RunningToSuspended, ObjectIds.ProgramStateMachineType_RunningToSuspended },
            { Transition.SuspendedToHalted, ObjectIds.ProgramStateMachineType_SuspendedToHalted },
            { Transition.SuspendedToReady, ObjectIds.ProgramStateMachineType_SuspendedToReady },
            { Transition.SuspendedToRunning, ObjectIds.ProgramStateMachineType_SuspendedToRunning }
        };

        #endregion
        #region Constructors

        /// <summary>
        /// Initializes the instance with the default values.
        /// </summary>
        public ProgramStateMachineModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes the instance from a template.
        /// </summary>
        public ProgramStateMachineModel(ProgramStateMachineModel template, DummyArgument dummy = null) : base(template)
        {
            // Without a template both variable models are created fresh so the setters have
            // objects to write into; FinalResultData and ProgramDiagnostic stay null.
            if (template == null)
            {
                this.CurrentState = new FiniteStateVariableModel();
                this.LastTransition = new FiniteTransitionVariableModel();
            }
            else
            {
                // Builds new variable model objects from the template's, so CurrentState and
                // LastTransition are not the template's instances. m_state and m_transition are
                // not copied, so InternalState and InternalTransition start as null even if the
                // copied variables carry values.
                this.AutoDelete = template.AutoDelete;
                this.CurrentState = new FiniteStateVariableModel(template.CurrentState);
                this.Deletable = template.Deletable;
                // Optional children are copied only when the template has them; otherwise they
                // stay null.
                if (template.FinalResultData != null)
                {
                    this.FinalResultData = new BaseObjectModel(template.FinalResultData);
                }
                this.LastTransition = new FiniteTransitionVariableModel(template.LastTransition);
                if (template.ProgramDiagnostic != null)
                {
                    this.ProgramDiagnostic = new ProgramDiagnostic2Model(template.ProgramDiagnostic);
                }
                this.RecycleCount = template.RecycleCount;
            }
        }

        #endregion

        #region Public Properties

        [UaInstanceDeclaration(NamespaceUri = UaBase.Namespaces.OpcUa)]
        public bool AutoDelete
        {
            get 
            {
                return this.m_AutoDelete;
            }

            set
            {
                this.SetField<bool>(ref this.m_AutoDelete, value, nameof(AutoDelete));
            }
        }

        /// <summary>
        /// Hides the base property with the narrower FiniteStateVariableModel type; getter and
        /// setter both go to base.CurrentState, so base and derived code share one object.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = UaBase.Namespaces.OpcUa)]
        public new FiniteStateVariableModel CurrentState
        {
            get 
            {
                return base.CurrentState;
            }

            set
            {
                base.CurrentState = value;
            }
        }

        [UaInstanceDeclaration(NamespaceUri = UaBase.Namespaces.OpcUa)]
        public bool Deletable
        {
            get 
            {
                return this.m_Deletable;
            }

            set
            {
                this.SetField<bool>(ref this.m_Deletable, value, nameof(Deletable));
            }
        }

        /// <summary>
        /// Plain auto-property; unlike the flag and counter properties it is not written through
        /// SetField.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = UaBase.Namespaces.OpcUa)]
        public BaseObjectModel FinalResultData { get; set; }

        /// <summary>
        /// Hides the base property with the narrower type; both accessors go to
        /// base.LastTransition, so there is only one stored object.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = UaBase.Namespaces.OpcUa)]
        public new FiniteTransitionVariableModel LastTransition
        {
            get 
            {
                return base.LastTransition;
            }

            set
            {
                base.LastTransition = value;
            }
        }

        [UaInstanceDeclaration(NamespaceUri = UaBase.Namespaces.OpcUa)]
        public ProgramDiagnostic2Model ProgramDiagnostic { get; set; }

        [UaInstanceDeclaration(NamespaceUri = UaBase.Namespaces.OpcUa)]
        public int RecycleCount
        {
            get 
            {
                return this.m_RecycleCount;
            }

            set
            {
                this.SetField<int>(ref this.m_RecycleCount, value, nameof(RecycleCount));
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The internal state value for the state machine.
        /// </summary>
        public State? InternalState
        {
            get 
            { 
                return m_state;                
            }

            // Stores the field first and then mirrors it; if CurrentState is null only the field
            // changes. Example: Suspended writes Value "Suspended", Number 14, Name "Suspended",
            // the Suspended node id, and marks Value Good.
            protected set
            {
                m_state = value;

                if (this.CurrentState != null)
                {
                    if (m_state != null)
                    {
                        State state = m_state.Value;

                        this.CurrentState.Value = GetLocalizedText(state);
                        this.CurrentState.Number = (uint)state;
                        this.CurrentState.Name = GetName(state);
                        this.CurrentState.Id = GetNodeId(state);

                        this.CurrentState.SetStatusCode(nameof(FiniteStateVariableModel.Value), StatusCodes.Good);
                    }
                    else
                    {
                        // Clearing nulls every mirrored member and marks Value BadStateNotActive,
                        // so readers can tell no state is active.
                        this.CurrentState.Value = null;
                        this.CurrentState.Name = null;
                        this.CurrentState.Number = null;
                        this.CurrentState.Id = null;

                        this.CurrentState.SetStatusCode(nameof(FiniteStateVariableModel.Value), StatusCodes.BadStateNotActive);
                    }
                }
            }
        }

        /// <summary>
        /// The internal transition value for the state machine.
        /// </summary>
        public Transition? InternalTransition
        {
            get 
            { 
                return m_transition;                
            }

            // Same pattern as InternalState, but setting a transition also stamps TransitionTime
            // with the current UTC time, so each SwitchToState call refreshes it even for a
            // repeated transition; no status code is set here.
            protected set
            {
                m_transition = value;

                if (this.LastTransition != null)
                {
                    if (m_transition != null)
                    {
                        Transition transition = m_transition.Value;

                        this.LastTransition.Value = GetLocalizedText(transition);
                        this.LastTransition.Number = (uint)transition;
                        this.LastTransition.TransitionTime = DateTime.UtcNow;
                        this.LastTransition.Name = GetName(transition);
                        this.LastTransition.Id = GetNodeId(transition);
                    }
                    else
                    {
                        // Null clears every mirrored member, TransitionTime included.
                        this.LastTransition.Value = null;
                        this.LastTransition.Name = null;
                        this.LastTransition.Number = null;
                        this.LastTransition.Id = null;
                        this.LastTransition.TransitionTime = null;
                    }
                }
            }
        }

        #endregion
    }
}
