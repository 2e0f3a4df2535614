#region Using Directives

using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using NormeTra.UaBase;
using System.Collections.Concurrent;
using System.Collections.Generic;

#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// Parameter comparisons where 0 or an unset value is a wildcard that matches anything.
    /// </summary>
    internal static class PubSubParameter
    {
        internal static bool EqualOrDefault(ConfigurationVersionDataType a, ConfigurationVersionDataType b)
        {
            // Versions are compared only when both are present and neither is all zero. Otherwise
            // they count as equal; for example, (0,0) matches (3,7).
            if (a!=null && b!=null && ((a.MajorVersion!=0 ||  a.MinorVersion!=0) && (b.MajorVersion!=0 || b.MinorVersion!=0)))
            {
                // A zero major version on either side still matches, but minor versions must be
                // equal; for example, (0,2) matches (5,2) but not (5,3).
                return EqualOrDefault(a.MajorVersion, b.MajorVersion) && a.MinorVersion == b.MinorVersion;
            }
            return true;
        }

        internal static bool EqualOrDefault(uint a, uint b)
        {
            // Zero is a wildcard: (0,7) is true, (3,3) is true, (3,7) is false.
            return a == 0 || b == 0 || a == b;
        }
    }

    /// <summary>
    /// Model class allowing clients to determine the status of an associated PubSub element.
    /// </summary>
    [UaTypeDefinition(NodeId = 14643, NamespaceUri = Namespaces.OpcUa)]
    public class PubSubStatusModel : BaseObjectModel, IPubSubStatusMethods, IDisposable, IMethodDispatcher
    {
        private readonly CancellationTokenSource m_cts;
        private readonly SynchronizationContextPoster m_synchronizationContext;

        /// <summary>
        /// Configuring starts as true, so a new status is Disabled until its element is set and
        /// configuring ends.
        /// </summary>
        private bool m_isConfiguring = true;

        public bool IsParentEnabled
        {
            get
            {
                return this.m_isParentEnabled;
            }
            set
            {
                this.SetField(ref this.m_isParentEnabled, value);
            }
        }

        public bool IsDisabled
        {
            get
            {
                return this.m_isDisabled;
            }
            private set
            {
                this.SetField(ref this.m_isDisabled, value);
            }
        }
        
        public bool IsConfiguring
        {
            get
            {
                return this.m_isConfiguring;
            }
            set
            {
                // Leaving the configuring state can enable the element and start it, which needs a
                // PubSubElement to call.
                if (PubSubElement == null && !value)
                {
                    throw new InvalidOperationException("The PubSubElement may not be null, when leaving the configuring state.");
                }

                this.SetField(ref this.m_isConfiguring, value);
            }
        }

        /// <summary>
        /// The state calculated based on the current state of the <see cref="IPubSubElement"/>.
        /// </summary>
        public ReducedPubSubState ReducedState
        {
            get
            {
                return this.m_reducedState;
            }
            private set
            {
                this.SetField(ref this.m_reducedState, value);
            }
        }

        /// <summary>
        /// Denotes, whether the element is currently experiencing an operational error.
        /// </summary>
        public bool HasOperationalError
        {
            get
            {
                return this.m_hasOperationalError;
            }
            private set
            {
                this.SetField(ref this.m_hasOperationalError, value);
            }
        }

        /// <summary>
        /// The current state of the <see cref="IPubSubElement"/>
        /// </summary>
        public PubSubElementState ElementState
        {
            get
            {
                return this.m_elementState;
            }
            private set
            {
                this.SetField(ref this.m_elementState, value);
            }
        }

        /// <summary>
        /// The <see cref="IPubSubElement"/> associated with this status.
        /// <para>
        /// May only be set, when the current <see cref="ReducedPubSubState"/> is either not <see cref="ReducedPubSubState.Enabled"/>.
        /// </para>
        /// </summary>
        /// <exception cref="InvalidOperationException"></exception>
        public IPubSubElement PubSubElement
        {
            get
            {
                return this.m_pubSubElement;
            }
            set
            {
                // Swapping the element while enabled would leave the running element unmanaged, so
                // this is refused.
                if (this.ReducedState == ReducedPubSubState.Enabled)
                {
                    throw new InvalidOperationException("The PubSubElement may only be changed when paused or disabled.");
                }

                // The old element's handler is detached first, so diagnostics from a replaced
                // element no longer change HasOperationalError.
                if (this.m_pubSubElement != null)
                {
                    this.m_pubSubElement.DiagnosticsUpdated -= OnDiagnosticsUpdated;
                }
                
                // The handler is attached only when the value actually changed and is not null.
                // The value is then read from the field after SetField.
                if (this.SetField(ref this.m_pubSubElement, value) && this.m_pubSubElement != null)
                {
                    this.m_pubSubElement.DiagnosticsUpdated += OnDiagnosticsUpdated;
                }
            }
        }

        /// <summary>
        /// An optional reference to the diagnostics node for recording state changes.
        /// </summary>
        public PubSubDiagnosticsModel Diagnostics { get; set; }

        /// <summary>
        /// Constructor for a new instance with an optional template to copy values from.
        /// </summary>
        public PubSubStatusModel(
            PubSubStatusModel template)
        {
            this.m_cts = new CancellationTokenSource();
            // The poster captures the current synchronization context. State changes from async
            // continuations and element events are marshalled back through it.
            this.m_synchronizationContext = SynchronizationContextPoster.Create();

            if (template == null)
            {
                this.IsParentEnabled = false;
                this.IsDisabled = true;
                // State is set before ReducedState and ElementState. The handler is attached only
                // after these assignments, so none of them fires the state machine during
                // construction.
                this.State = PubSubState.Disabled;
                this.ReducedState = ReducedPubSubState.Disabled;
                this.ElementState = PubSubElementState.Paused;
            }
            else
            {
                this.IsParentEnabled = template.IsParentEnabled;
                this.State = template.State;
                this.IsDisabled = template.IsDisabled;
                this.ReducedState = template.ReducedState;
                this.ElementState = template.ElementState;
            }
            
            // The handler is attached last, so the initial assignments above do not start the
            // element or increment counters.
            this.PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// There are two passes. The first derives State from ReducedState, ElementState and the
        /// error flag. The second drives the transitions. The setters raise this handler again
        /// re-entrantly.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Compute state based on other variables.
                case nameof(this.ReducedState):
                case nameof(this.ElementState):
                case nameof(this.HasOperationalError):
                    this.State = CalcState(this.ReducedState, this.ElementState, this.HasOperationalError);
                    break;
            }

            switch (e.PropertyName)
            {
                // Compute trigger for state machine.
                case nameof(this.IsParentEnabled):
                case nameof(this.IsDisabled):
                case nameof(this.IsConfiguring):
                    // The old value is kept to tell whether the parent change really moved
                    // ReducedState, so by-parent counters do not count no-op changes.
                    var oldReducedState = this.ReducedState;
                    this.ReducedState = CalcReducedState(this.IsDisabled, this.IsConfiguring, this.IsParentEnabled);
                    // Only transitions caused by the parent count as by-parent. Enabling or
                    // disabling by method is counted elsewhere.
                    if (this.Diagnostics != null && oldReducedState != this.ReducedState && e.PropertyName == nameof(this.IsParentEnabled))
                    {
                        if (this.ReducedState == ReducedPubSubState.Enabled)
                        {
                            this.Diagnostics.Counters.StateOperationalByParent.Increment();
                        }
                        if (this.ReducedState == ReducedPubSubState.Paused)
                        {
                            this.Diagnostics.Counters.StatePausedByParent.Increment();
                        }
                    }
                    break;
                    // Update state machine
                case nameof(this.ElementState):
                    OnElementStateChanged(this.ElementState);
                    break;
                case nameof(this.ReducedState):
                    // Any loss of Enabled pauses the element. Regaining Enabled starts it only
                    // from Paused, so an element in StartError or Restarting keeps its retry
                    // cycle.
                    if (this.ReducedState != ReducedPubSubState.Enabled)
                    {
                        this.ElementState = PubSubElementState.Paused;
                    }
                    else if (this.ElementState == PubSubElementState.Paused)
                    {
                        this.ElementState = PubSubElementState.Starting;
                    }
                    break;
                case nameof(this.State):
                    // Every entry into Error counts, including each failed retry, because
                    // Restarting and StartError both map to Error.
                    if (this.Diagnostics != null && this.State == PubSubState.Error)
                    {
                        this.Diagnostics.Counters.StateError.Increment();
                    }

                    break;
            }
        }

        /// <summary>
        /// Disabled and configuring take priority over the parent. The parent decides only between
        /// Paused and Enabled.
        /// </summary>
        private static ReducedPubSubState CalcReducedState(bool isDisabled, bool isConfiguring, bool isParentEnabled)
        {
            if (isDisabled || isConfiguring)
            {
                return ReducedPubSubState.Disabled;
            }

            if (!isParentEnabled)
            {
                return ReducedPubSubState.Paused;
            }

            return ReducedPubSubState.Enabled;
        }

        /// <summary>
        /// This is async void because it runs from a property handler. Exceptions from Pause or
        /// StartAsync outside the try escape to the synchronization context.
        /// </summary>
        private async void OnElementStateChanged(PubSubElementState elementState)
        {
            var token = this.m_cts.Token;

            // Enter state machine
            switch (elementState)
            {
                case PubSubElementState.Starting:
                case PubSubElementState.Restarting:
                    PubSubElementState nextState;
                    try
                    {
                        // ConfigureAwait(false) leaves the captured context, so the result is
                        // posted back before ElementState is set.
                        await this.PubSubElement.StartAsync().ConfigureAwait(false);
                        // nextState is set from the outcome: a completed start gives Started, and
                        // any exception gives StartError.
                        nextState = PubSubElementState.Started;
                    }
                    catch
                    {
                        nextState = PubSubElementState.StartError;
                    }

                    this.m_synchronizationContext.Post(() =>
                    {
                        // A pause or disable during the start already moved the element on; the
                        // late result must not overwrite that state.
                        if (this.ElementState != elementState)
                        {
                            return;
                        }
                        this.ElementState = nextState;
                        // Only a successful restart after an error counts as operational from
                        // error; a first start does not.
                        if (this.Diagnostics != null && elementState == PubSubElementState.Restarting && nextState == PubSubElementState.Started)
                        {
                            this.Diagnostics.Counters.StateOperationalFromError.Increment();
                        }
                    });

                    break;
                case PubSubElementState.Paused:
                    this.PubSubElement.Pause();
                    break;
                case PubSubElementState.StartError:
                    try
                    {
                        // Retries wait 2 seconds after each failed start. Disposal cancels the
                        // wait and stops the loop, with no restart posted.
                        await Task.Delay(TimeSpan.FromSeconds(2), token).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }
                    // Setting Restarting fires the handler again, which calls StartAsync. So
                    // retries repeat every 2 seconds until a start succeeds or the model is
                    // disposed.
                    this.m_synchronizationContext.Post(() =>
                    {
                        // A pause or disable during the delay ends the retry cycle.
                        if (this.ElementState == PubSubElementState.StartError)
                        {
                            this.ElementState = PubSubElementState.Restarting;
                        }
                    });
                    break;
            }

            // Leave state machine
        }

        public void Disable()
        {
            this.IsDisabled = true;
        }

        /// <summary>
        /// This is the remote method. It returns BadInvalidState when already Disabled, including
        /// when Disabled only because of configuring.
        /// </summary>
        public StatusCode Disable(RequestContext context, PubSubStatusModel model)
        {
            if (this.ReducedState == ReducedPubSubState.Disabled)
            {
                return StatusCodes.BadInvalidState;
            }

            this.Disable();

            if (this.Diagnostics != null)
            {
                this.Diagnostics.Counters.StateDisabledByMethod.Increment();
            }

            return StatusCodes.Good;
        }

        public void Enable()
        {
            this.IsDisabled = false;
        }

        public void SetEnabled(bool enabled)
        {
            this.IsDisabled = !enabled;
        }

        /// <summary>
        /// This is the remote method. It returns BadInvalidState only when already Enabled;
        /// enabling while the parent is disabled succeeds but leaves the state Paused.
        /// </summary>
        public StatusCode Enable(RequestContext context, PubSubStatusModel model)
        {
            if (this.ReducedState == ReducedPubSubState.Enabled)
            {
                return StatusCodes.BadInvalidState;
            }

            this.Enable();

            // The counter rises only if enabling really made the element Enabled, not if it
            // remains Paused under a disabled parent.
            if (this.Diagnostics != null && this.ReducedState == ReducedPubSubState.Enabled)
            {
                this.Diagnostics.Counters.StateOperationalByMethod.Increment();
            }

            return StatusCodes.Good;
        }

        private void OnDiagnosticsUpdated(object sender, PubSubElementDiagnosticsEventArgs e)
        {
            // Once disposed, late events from the element are ignored instead of being posted.
            if (this.m_cts.IsCancellationRequested) // Skip, although model may not be unreachable.
            {
                return;
            }

            m_synchronizationContext.Post(() =>
            {
                // Any non-Good status from the element marks an operational error, which turns a
                // Started element's State into Error.
                this.HasOperationalError = !e.Status.IsGood();
            });
        }

        /// <summary>
        /// Calculates the model state depending on the element's state.
        /// </summary>
        private static PubSubState CalcState(ReducedPubSubState reducedState, PubSubElementState internalState, bool hasOperationalError)
        {
            // Outer state machine
            if (reducedState == ReducedPubSubState.Disabled)
            {
                return PubSubState.Disabled;
            }

            if (reducedState == ReducedPubSubState.Paused)
            {
                return PubSubState.Paused;
            }

            // Inner state machine
            switch (internalState)
            {
                // Paused can appear here only briefly, before the ReducedState handler moves the
                // element to Starting; it is reported as PreOperational.
                case PubSubElementState.Paused:
                case PubSubElementState.Starting:
                    return PubSubState.PreOperational;
                case PubSubElementState.Started:
                    return hasOperationalError ? PubSubState.Error : PubSubState.Operational;
                case PubSubElementState.Restarting:
                    return PubSubState.Error;
                case PubSubElementState.StartError:
                    return PubSubState.Error;
                default:
                    // Reaching the default case means a value outside the handled enum members.
                    throw new InvalidOperationException($"Impossible internal state {internalState}");
            }
        }

        /// <summary>
        /// The order matters. The poster is disposed and the token cancelled first, so pending work
        /// cannot post changes back. Setting configuring then pauses the element. Clearing the
        /// element runs only after that, because the element setter throws while Enabled.
        /// </summary>
        public void Dispose()
        {
            this.m_synchronizationContext.Dispose();
            this.m_cts.Cancel();
            // Setting configuring forces ReducedState to Disabled, so the element setter on the
            // next line does not throw.
            this.IsConfiguring = true;
            this.PubSubElement = null;
            this.PropertyChanged -= OnPropertyChanged;
        }

        /// <summary>
        /// Constructor for a new, uninitialized instance.
        /// </summary>
        public PubSubStatusModel()
        : this(null)
        {
        }

        /// <summary>
        /// Constructor for a new instance with an optinal template for initialization.
        /// </summary>
        public PubSubStatusModel(
            PubSubStatusModel template,
            DummyArgument dummy = default(DummyArgument))
        :
            base(template)
        {
            if (template != null)
            {
                this.State = template.State;
            }
        }

        /// <summary>
        /// The publisher or subscriber state.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public PubSubState State
        {
            get
            {
                return this.m_State;
            }
            set
            {
                this.SetField(ref this.m_State, value);
            }
        }
        /// <summary>
        /// Tries to get the method dispatcher.
        /// </summary>
        /// <remarks>
        /// This method must be quick because objects may have a large number of methods and this method will be called frequently.
        /// Any lengthy initialization should be done in the constructor.
        /// </remarks>
        /// <param name="context">The context.</param>
        /// <param name="objectId">The object id for which the method dispatcher is being requested.</param>
        /// <param name="methodId">The method id for which the method dispatcher is being requested.</param>
        /// <returns>
        /// A new method dispatcher if a dispatcher is not already assigned to the method; otherwise <c>null</c>.
        /// </returns>
        public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
        {
            return DispatchMethod;
        }

        /// <summary>
        /// Start a Method call to UA conform application
        /// </summary>
        /// <param name="context">The context. <see cref="T:NormeTra.UaBase.RequestContext" /></param>
        /// <param name="methodHandle">The method handle. <see cref="T:NormeTra.UaServer.MethodHandle" /></param>
        /// <param name="inputArguments"> The input arguments array. </param>
        /// <param name="inputArgumentResults"> The input argument results array. </param>
        /// <param name="outputArguments"> The output arguments array. </param>
        public virtual StatusCode DispatchMethod(RequestContext context, MethodHandle methodHandle, IList<Variant> inputArguments, List<StatusCode> inputArgumentResults, List<Variant> outputArguments)
        {
            // A replacement PubSubStatusMethods object, when set, handles Enable and Disable
            // instead of this model; without one, this model handles them itself.
            IPubSubStatusMethods methods = this.PubSubStatusMethods ?? this;

            if (methods != null)
            {
                // Check for interface methods
                if (methodHandle.MethodDeclarationId == MethodIds.PubSubStatusType_Disable)
                {
                    // The status from the handler is returned as is. Its IsGood result is not
                    // used.
                    StatusCode status = methods.Disable(context, this);
                    status.IsGood();
                    return status;
                }
                if (methodHandle.MethodDeclarationId == MethodIds.PubSubStatusType_Enable)
                {
                    StatusCode status = methods.Enable(context, this);
                    status.IsGood();
                    return status;
                }
            }

            // No other methods that have been generated so far.
            return StatusCodes.BadMethodInvalid;
        }

        /// <summary>
        /// An object which implements the methods of the interface type instead of this object.
        /// </summary>
        public IPubSubStatusMethods PubSubStatusMethods { get; set; }
        private bool m_isParentEnabled;
        private bool m_isDisabled;
        private ReducedPubSubState m_reducedState;
        private bool m_hasOperationalError;
        private PubSubElementState m_elementState;
        private IPubSubElement m_pubSubElement;
        private PubSubState m_State;
    }
}
