namespace NormeTra.UaServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using NormeTra.UaBase;

    /// <summary>
    /// The type model for the FileTransferStateMachineType ObjectType.
    /// </summary>
    [UaTypeDefinition(NodeId = ObjectTypes.FileTransferStateMachineType, NamespaceUri = Namespaces.OpcUa)]
    public class FileTransferStateMachineModel : FiniteStateMachineModel, IMethodDispatcher
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public FileTransferStateMachineModel()
            : this(null)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public FileTransferStateMachineModel(
            FileTransferStateMachineModel template,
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
            /// No file is opened.
            /// </summary>
            Idle = 1U,

            /// <summary>
            /// A file is opened in read mode and the copy preparation is in progress.
            /// </summary>
            ReadPrepare = 2U,

            /// <summary>
            /// The file is opened in read mode and the transfer is in progress.
            /// </summary>
            ReadTransfer = 3U,

            /// <summary>
            /// All write operations are performed and writing the data is in progress.
            /// </summary>
            ApplyWrite = 4U,

            /// <summary>
            /// An error has occurred.
            /// </summary>
            Error = 5U,
        }

        /// <summary>
        /// The list of possible transitions.
        /// </summary>
        public enum Transition : uint
        {
            /// <summary>
            /// Transition occurs if the apply write has failed.
            /// </summary>
            ApplyWriteToError = 45U,

            /// <summary>
            /// Transition occurs after completed apply write or when the file is closed without completing
            /// the current action.
            /// </summary>
            ApplyWriteToIdle = 41U,

            /// <summary>
            /// Transition occurs if the file is closed.
            /// </summary>
            ErrorToIdle = 51U,

            /// <summary>
            /// Transition occurs if a method that invokes a write operation is executed.
            /// </summary>
            IdleToApplyWrite = 14U,

            /// <summary>
            /// Transition occurs if a method that invokes a read operation is executed.
            /// </summary>
            IdleToReadPrepare = 12U,

            /// <summary>
            /// Transition occurs if a read error occurs.
            /// </summary>
            ReadPrepareToError = 25U,

            /// <summary>
            /// Transition occurs after completing copy preparation.
            /// </summary>
            ReadPrepareToReadTransfer = 23U,

            /// <summary>
            /// Transition occurs if an error occurs during the transfer.
            /// </summary>
            ReadTransferToError = 35U,

            /// <summary>
            /// Transition occurs after completing the file transfer or when the file is closed without completing
            /// the current action.
            /// </summary>
            ReadTransferToIdle = 31U,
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
                // state even when CurrentState is absent.
                this.m_state = value;
                if (this.CurrentState is { } stateVar)
                {
                    if (this.m_state.HasValue)
                    {
                        var state = this.m_state.Value;
                        // All published fields come from the one enum value; for ReadTransfer the
                        // Number is 3 and the text is "ReadTransfer".
                        stateVar.Value = GetLocalizedText(state);
                        stateVar.Number = (uint)state;
                        stateVar.Name = GetName(state);
                        stateVar.Id = GetNodeId(state);
                        // The status is reset to Good because a cleared state leaves it
                        // BadStateNotActive.
                        stateVar.SetStatusCode("Value", StatusCodes.Good);
                    }
                    else
                    {
                        // A null state clears every field and marks the value BadStateNotActive.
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
                if (this.LastTransition is { } transitionVar)
                {
                    if (this.m_transition.HasValue)
                    {
                        var transition = this.m_transition.Value;
                        transitionVar.Value = GetLocalizedText(transition);
                        transitionVar.Number = (uint)transition;
                        // TransitionTime is stamped in UTC when the transition is assigned.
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
                        // Clearing the transition also clears its time.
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
            // The null check only skips creating event arguments when there are no listeners.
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
            // The old state is read before the setters overwrite it, so it can be passed to
            // listeners.
            var oldState = this.InternalState;

            // A transition is only validated when both states are set; from or to null the
            // caller's value is kept as given.
            if (oldState is State oldStateValue && state is State stateValue)
            {
                var transitions = GetTransitions(oldStateValue, stateValue);

                // Check specified transition against given state change.
                if (transition is Transition transitionValue)
                {
                    // A supplied transition that does not connect the two states is filtered out,
                    // so the recorded transition becomes null.
                    transitions = transitions.Where(t => t == transitionValue);
                }

                // The nullable cast makes FirstOrDefault return null when nothing matches.
                // Example: Idle to Error has no transition, so LastTransition is cleared.
                transition = transitions.Cast<Transition?>().FirstOrDefault();
            }

            // State is written before transition so both nodes are current when Switched is
            // raised.
            InternalState = state;
            InternalTransition = transition;

            // The event fires even for an unchanged state or a null transition.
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
            // Each state has at most two exits and every pair yields at most one transition, so
            // the first match is the only one; staying in the same state yields nothing.
            switch (oldState)
            {
                case State.Idle:
                    if (newState == State.ApplyWrite)
                    {
                        yield return Transition.IdleToApplyWrite;
                    }

                    if (newState == State.ReadPrepare)
                    {
                        yield return Transition.IdleToReadPrepare;
                    }

                    break;

                case State.ReadPrepare:
                    if (newState == State.Error)
                    {
                        yield return Transition.ReadPrepareToError;
                    }

                    if (newState == State.ReadTransfer)
                    {
                        yield return Transition.ReadPrepareToReadTransfer;
                    }

                    break;

                case State.ReadTransfer:
                    if (newState == State.Error)
                    {
                        yield return Transition.ReadTransferToError;
                    }

                    if (newState == State.Idle)
                    {
                        yield return Transition.ReadTransferToIdle;
                    }

                    break;

                case State.ApplyWrite:
                    if (newState == State.Error)
                    {
                        yield return Transition.ApplyWriteToError;
                    }

                    if (newState == State.Idle)
                    {
                        yield return Transition.ApplyWriteToIdle;
                    }

                    break;

                // Error can only be left towards Idle.
                case State.Error:
                    if (newState == State.Idle)
                    {
                        yield return Transition.ErrorToIdle;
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
            return new LocalizedText(text, "", text);
        }

        /// <summary>
        /// The mapping between states and qualified names.
        /// </summary>
        private static readonly IDictionary<State, QualifiedName> s_stateNames = new Dictionary<State, QualifiedName>()
        {
            { State.Idle, (QualifiedName)"Idle" },
            { State.ReadPrepare, (QualifiedName)"ReadPrepare" },
            { State.ReadTransfer, (QualifiedName)"ReadTransfer" },
            { State.ApplyWrite, (QualifiedName)"ApplyWrite" },
            { State.Error, (QualifiedName)"Error" },
        };

        /// <summary>
        /// The mapping between states and node ids.
        /// </summary>
        private static readonly IDictionary<State, NodeId> s_stateNodeIds = new Dictionary<State, NodeId>()
        {
            { State.Idle, ObjectIds.FileTransferStateMachineType_Idle },
            { State.ReadPrepare, ObjectIds.FileTransferStateMachineType_ReadPrepare },
            { State.ReadTransfer, ObjectIds.FileTransferStateMachineType_ReadTransfer },
            { State.ApplyWrite, ObjectIds.FileTransferStateMachineType_ApplyWrite },
            { State.Error, ObjectIds.FileTransferStateMachineType_Error },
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
            { Transition.ApplyWriteToError, (QualifiedName)"ApplyWriteToError" },
            { Transition.ApplyWriteToIdle, (QualifiedName)"ApplyWriteToIdle" },
            { Transition.ErrorToIdle, (QualifiedName)"ErrorToIdle" },
            { Transition.IdleToApplyWrite, (QualifiedName)"IdleToApplyWrite" },
            { Transition.IdleToReadPrepare, (QualifiedName)"IdleToReadPrepare" },
            { Transition.ReadPrepareToError, (QualifiedName)"ReadPrepareToError" },
            { Transition.ReadPrepareToReadTransfer, (QualifiedName)"ReadPrepareToReadTransfer" },
            { Transition.ReadTransferToError, (QualifiedName)"ReadTransferToError" },
            { Transition.ReadTransferToIdle, (QualifiedName)"ReadTransferToIdle" },
        };

        /// <summary>
        /// The mapping between transitions and node ids.
        /// </summary>
        private static readonly IDictionary<Transition, NodeId> s_transitionNodeIds = new Dictionary<Transition, NodeId>()
        {
            { Transition.ApplyWriteToError, ObjectIds.FileTransferStateMachineType_ApplyWriteToError },
            { Transition.ApplyWriteToIdle, ObjectIds.FileTransferStateMachineType_ApplyWriteToIdle },
            { Transition.ErrorToIdle, ObjectIds.FileTransferStateMachineType_ErrorToIdle },
            { Transition.IdleToApplyWrite, ObjectIds.FileTransferStateMachineType_IdleToApplyWrite },
            { Transition.IdleToReadPrepare, ObjectIds.FileTransferStateMachineType_IdleToReadPrepare },
            { Transition.ReadPrepareToError, ObjectIds.FileTransferStateMachineType_ReadPrepareToError },
            { Transition.ReadPrepareToReadTransfer, ObjectIds.FileTransferStateMachineType_ReadPrepareToReadTransfer },
            { Transition.ReadTransferToError, ObjectIds.FileTransferStateMachineType_ReadTransferToError },
            { Transition.ReadTransferToIdle, ObjectIds.FileTransferStateMachineType_ReadTransferToIdle },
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

        /// <inheritdoc />
        public virtual CallMethodEventHandler GetMethodDispatcher(
            RequestContext context,
            NodeId objectId,
            NodeId methodId)
        {
            // Every method on this object is routed to the same dispatcher, whatever object or
            // method id is passed.
            return this.DispatchMethod;
        }

        /// <summary>
        /// The method dispatcher used by the generated code.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="methodHandle">The method handle providing the associated nodes.</param>
        /// <param name="inputArguments">The input arguments.</param>
        /// <param name="inputArgumentResults">The input argument results.</param>
        /// <param name="outputArguments">The output arguments.</param>
        /// <returns>The result status code.</returns>
        public virtual StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<Variant> outputArguments)
        {
            // Check for method override.
            var fileTransferStateMachineMethods =
                this.FileTransferStateMachineMethods ?? this as IFileTransferStateMachineMethods;

            // Without a handler, either assigned or implemented by a subclass, every call is
            // refused with BadUserAccessDenied rather than BadMethodInvalid.
            if (fileTransferStateMachineMethods == null)
            {
                return StatusCodes.BadUserAccessDenied;
            }

            // The match is on the method's declaration id, so Reset is recognised on any instance
            // of the type.
            if (methodHandle.MethodDeclarationId == MethodIds.FileTransferStateMachineType_Reset)
            {
                var result = fileTransferStateMachineMethods.Reset(context, this);
                result.IsGood();
                return result;
            }

            // Any method other than Reset is reported as invalid even when a handler exists.
            return StatusCodes.BadMethodInvalid;
        }

        /// <summary>
        /// Accessor for a method override implementation.
        /// </summary>
        public IFileTransferStateMachineMethods FileTransferStateMachineMethods { get; set; }
    }
}
