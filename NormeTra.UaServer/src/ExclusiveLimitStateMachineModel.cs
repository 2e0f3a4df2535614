namespace NormeTra.UaServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using NormeTra.UaBase;

    /// <summary>
    /// The type model for the ExclusiveLimitStateMachineType ObjectType.
    /// </summary>
    [UaTypeDefinition(NodeId = ObjectTypes.ExclusiveLimitStateMachineType, NamespaceUri = Namespaces.OpcUa)]
    public class ExclusiveLimitStateMachineModel : FiniteStateMachineModel
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ExclusiveLimitStateMachineModel()
            : this(null)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public ExclusiveLimitStateMachineModel(
            ExclusiveLimitStateMachineModel template,
            DummyArgument dummy = null)
            : base(template)
        {
        }

        /// <summary>
        /// The list of possible states.
        /// </summary>
        public enum State : uint
        {
            /// <summary>
            /// The alarm value is in the high-high range.
            /// </summary>
            HighHigh = 1,

            /// <summary>
            /// The alarm value is in the high range.
            /// </summary>
            High = 2,

            /// <summary>
            /// The alarm value is in the low range.
            /// </summary>
            Low = 3,

            /// <summary>
            /// The alarm value is in the low-low range.
            /// </summary>
            LowLow = 4,
        }

        /// <summary>
        /// The list of possible transitions.
        /// </summary>
        public enum Transition : uint
        {
            /// <summary>
            /// The alarm value has fallen below the high-high limit but remains above the high limit.
            /// </summary>
            HighHighToHigh = 12u,

            /// <summary>
            /// The alarm value has risen above the high-high limit.
            /// </summary>
            HighToHighHigh = 21u,

            /// <summary>
            /// The alarm value has risen above the low-low limit but remains below the low limit.
            /// </summary>
            LowLowToLow = 43u,

            /// <summary>
            /// The alarm value has fallen below the low-low limit.
            /// </summary>
            LowToLowLow = 34u,
        }

        /// <summary>
        /// Gets or sets the internally managed <see cref="State"/>.
        /// The associated node <see cref="FiniteStateMachineModel.CurrentState"/> is updated on value changes.
        /// </summary>
        public State? InternalState
        {
            get => this.m_state;
            protected set
            {
                // The field is stored before the node is touched, so the getter reflects the new
                // state even when CurrentState is absent and no node is updated.
                this.m_state = value;
                // CurrentState may be missing on an instance, in which case only the field changes
                // and nothing is published.
                if (this.CurrentState is { } stateVar)
                {
                    if (this.m_state.HasValue)
                    {
                        var state = this.m_state.Value;
                        // Value, Number, Name and Id are all derived from the one enum value, so
                        // they stay consistent; for HighHigh the Number is 1 and the text is
                        // "HighHigh".
                        stateVar.Value = GetLocalizedText(state);
                        stateVar.Number = (uint)state;
                        // GetName and GetNodeId return null for a value outside the lookup tables,
                        // such as a cast integer, so Name and Id can be null while Value and
                        // Number are still set.
                        stateVar.Name = GetName(state);
                        stateVar.Id = GetNodeId(state);
                        // The status is reset to Good here because clearing the state sets it to
                        // BadStateNotActive, and it would otherwise stay bad after a later valid
                        // state.
                        stateVar.SetStatusCode("Value", StatusCodes.Good);
                    }
                    else
                    {
                        // A null state clears every field and marks the value BadStateNotActive,
                        // so clients see "no active state" rather than a stale one.
                        stateVar.Value = null;
                        stateVar.Name = null;
                        stateVar.Number = null;
                        stateVar.Id = null;
                        stateVar.SetStatusCode("Value", StatusCodes.BadStateNotActive);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the internally managed <see cref="Transition"/>.
        /// The associated node <see cref="FiniteStateMachineModel.LastTransition"/> is updated on value changes.
        /// </summary>
        public Transition? InternalTransition
        {
            get => this.m_transition;
            protected set
            {
                this.m_transition = value;
                // As with the state, a missing LastTransition node leaves only the field updated.
                if (this.LastTransition is { } transitionVar)
                {
                    if (this.m_transition.HasValue)
                    {
                        var transition = this.m_transition.Value;
                        transitionVar.Value = GetLocalizedText(transition);
                        transitionVar.Number = (uint)transition;
                        // TransitionTime is stamped in UTC at the moment the transition is
                        // assigned, not when the state change was requested.
                        transitionVar.TransitionTime = DateTime.UtcNow;
                        transitionVar.Name = GetName(transition);
                        transitionVar.Id = GetNodeId(transition);
                    }
                    else
                    {
                        transitionVar.Value = null;
                        transitionVar.Name = null;
                        transitionVar.Number = null;
                        transitionVar.Id = null;
                        // Clearing the transition also clears its time, so a null transition never
                        // carries an old timestamp.
                        transitionVar.TransitionTime = null;
                    }
                }
            }
        }

        /// <summary>
        /// Event that is raised by a constructed state machine on switching states.
        /// </summary>
        /// <code>
        /// // An example for using this event:
        /// _myStateMachine.Switched += (sender, eventArgs) =>
        /// {
        ///     // Do something on switching states, e.g. emit an event
        /// }
        /// </code>
        public event EventHandler<StateMachineEventArgs<State?, Transition?>> Switched;

        /// <summary>
        /// Raises the <see cref="Switched"/> event with the given parameters.
        /// May be used by state models that allow for custom/user-defined states and transition.
        /// </summary>
        /// <param name="oldState">The old state.</param>
        /// <param name="state">The new state.</param>
        /// <param name="transition">The transition.</param>
        public void RaiseSwitchedEvent(State? oldState, State? state, Transition? transition)
        {
            // The null check only avoids allocating event arguments when nobody listens; the
            // second null-conditional invoke still guards the call itself.
            if (this.Switched != null)
            {
                var eventData = new StateMachineEventArgs<State?, Transition?>(oldState, state, transition);
                this.Switched?.Invoke(this, eventData);
            }
        }

        /// <summary>
        /// Switch model to given state.
        /// </summary>
        /// <param name="state">The target state.</param>
        /// <param name="transition">The transition to use. If both the old and the new state are set, it is
        /// replaced by the first matching transition between them, or <c>null</c> if none matches.</param>
        public virtual void SwitchToState(State? state, Transition? transition = null)
        {
            // The old state is captured before any assignment because the setters below overwrite
            // it, and listeners receive it in the event.
            var oldState = this.InternalState;

            // Transitions are only checked when both states are set; switching from or to null
            // keeps the caller's transition unchanged, including null.
            if (oldState is State oldStateValue && state is State stateValue)
            {
                var transitions = GetTransitions(oldStateValue, stateValue);

                // Check specified transition against given state change.
                if (transition is Transition transitionValue)
                {
                    // A supplied transition that does not connect the two states is filtered out,
                    // which makes the result null rather than an error.
                    transitions = transitions.Where(t => t == transitionValue);
                }

                // The cast to the nullable type lets FirstOrDefault yield null when nothing
                // matches, instead of the enum's zero value. Example: High to Low has no
                // transition, so LastTransition is cleared.
                transition = transitions.Cast<Transition?>().FirstOrDefault();
            }

            // State is written before transition so both nodes are updated before the Switched
            // event fires.
            InternalState = state;
            InternalTransition = transition;

            // The event is raised even when the state did not change or no transition matched;
            // listeners must handle equal or null values.
            this.RaiseSwitchedEvent(oldState, state, transition);
        }

        /// <summary>
        /// Gets the possible transitions between the specified old state and new state.
        /// </summary>
        /// <param name="oldState">The old state.</param>
        /// <param name="newState">The new state.</param>
        /// <returns>A collection of transitions.</returns>
        public static IEnumerable<Transition> GetTransitions(State oldState, State newState)
        {
            // Only neighbouring states within the high pair or the low pair are connected; any
            // other pair, including the same state twice, yields an empty sequence.
            switch (oldState)
            {
                case State.HighHigh:
                    if (newState == State.High)
                    {
                        yield return Transition.HighHighToHigh;
                    }
                    break;

                case State.High:
                    if (newState == State.HighHigh)
                    {
                        yield return Transition.HighToHighHigh;
                    }
                    break;

                case State.Low:
                    if (newState == State.LowLow)
                    {
                        yield return Transition.LowToLowLow;
                    }
                    break;

                case State.LowLow:
                    if (newState == State.Low)
                    {
                        yield return Transition.LowLowToLow;
                    }
                    break;
            }
        }

        /// <summary>
        /// Encodes the state value to a localized text.
        /// </summary>
        /// <param name="state">The value.</param>
        /// <returns>The encoded localized text.</returns>
        public static LocalizedText GetLocalizedText(State state)
        {
            var text = state.ToString();
            // The enum name is used both as the locale-neutral text and as the key, with an empty
            // locale.
            return new LocalizedText(text, "", text);
        }

        /// <summary>
        /// The mapping between states and qualified names.
        /// </summary>
        private static readonly IDictionary<State, QualifiedName> s_stateNames = new Dictionary<State, QualifiedName>()
        {
            { State.HighHigh, (QualifiedName)"HighHigh" },
            { State.High, (QualifiedName)"High" },
            { State.Low, (QualifiedName)"Low" },
            { State.LowLow, (QualifiedName)"LowLow" },
        };

        /// <summary>
        /// The mapping between states and node ids.
        /// </summary>
        private static readonly IDictionary<State, NodeId> s_stateNodeIds = new Dictionary<State, NodeId>()
        {
            { State.HighHigh, ObjectIds.ExclusiveLimitStateMachineType_HighHigh },
            { State.High, ObjectIds.ExclusiveLimitStateMachineType_High },
            { State.Low, ObjectIds.ExclusiveLimitStateMachineType_Low },
            { State.LowLow, ObjectIds.ExclusiveLimitStateMachineType_LowLow },
        };

        /// <summary>
        /// Gets the qualified name of the specified state value.
        /// </summary>
        /// <param name="state">The value.</param>
        /// <returns>The qualified name.</returns>
        public static QualifiedName GetName(State state)
        {
            if (s_stateNames.TryGetValue(state, out QualifiedName name))
            {
                return name;
            }

            return null;
        }

        /// <summary>
        /// Gets the node id of the specified state value.
        /// </summary>
        /// <param name="state">The value.</param>
        /// <returns>The node id.</returns>
        public static NodeId GetNodeId(State state)
        {
            if (s_stateNodeIds.TryGetValue(state, out NodeId nodeId))
            {
                return nodeId;
            }

            return null;
        }

        /// <summary>
        /// Encodes the transition to a localized text.
        /// </summary>
        /// <param name="transition">The value.</param>
        /// <returns>The encoded localized text.</returns>
        public static LocalizedText GetLocalizedText(Transition transition)
        {
            var text = transition.ToString();
            return new LocalizedText(text, "", text);
        }

        /// <summary>
        /// The mapping between transitions and qualified names.
        /// </summary>
        private static readonly IDictionary<Transition, QualifiedName> s_transitionNames = new Dictionary<Transition, QualifiedName>()
        {
            { Transition.HighHighToHigh, (QualifiedName)"HighHighToHigh" },
            { Transition.HighToHighHigh, (QualifiedName)"HighToHighHigh" },
            { Transition.LowLowToLow, (QualifiedName)"LowLowToLow" },
            { Transition.LowToLowLow, (QualifiedName)"LowToLowLow" },
        };

        /// <summary>
        /// The mapping between transitions and node ids.
        /// </summary>
        private static readonly IDictionary<Transition, NodeId> s_transitionNodeIds = new Dictionary<Transition, NodeId>()
        {
            { Transition.HighHighToHigh, ObjectIds.ExclusiveLimitStateMachineType_HighHighToHigh },
            { Transition.HighToHighHigh, ObjectIds.ExclusiveLimitStateMachineType_HighToHighHigh },
            { Transition.LowLowToLow, ObjectIds.ExclusiveLimitStateMachineType_LowLowToLow },
            { Transition.LowToLowLow, ObjectIds.ExclusiveLimitStateMachineType_LowToLowLow },
        };

        /// <summary>
        /// Gets the qualified name of the specified transition value.
        /// </summary>
        /// <param name="transition">The value.</param>
        /// <returns>The qualified name.</returns>
        public static QualifiedName GetName(Transition transition)
        {
            if (s_transitionNames.TryGetValue(transition, out QualifiedName name))
            {
                return name;
            }

            return null;
        }

        /// <summary>
        /// Gets the node id of the specified transition value.
        /// </summary>
        /// <param name="transition">The value.</param>
        /// <returns>The node id.</returns>
        public static NodeId GetNodeId(Transition transition)
        {
            if (s_transitionNodeIds.TryGetValue(transition, out NodeId nodeId))
            {
                return nodeId;
            }

            return null;
        }

        /// <summary>
        /// The current state.
        /// </summary>
        protected State? m_state;

        /// <summary>
        /// The current transition.
        /// </summary>
        protected Transition? m_transition;
    }
}
