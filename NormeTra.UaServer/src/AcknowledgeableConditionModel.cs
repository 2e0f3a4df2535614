/*
 * Models an acknowledgeable condition on the server: it keeps an acknowledged state and an
 * optional confirmed two-state variable beside the inherited enabled state, and copies their
 * values into outgoing events. Client method calls come in through GetMethodDispatcher and
 * DispatchMethod, which send Acknowledge and Confirm to a handler object and pass every other
 * method to the base condition. The public Acknowledge, Confirm, ResetAcked and ResetConfirmed
 * methods change the states inside NewTransition scopes and then refresh the enabled state's
 * effective display name, which puts an unacknowledged state ahead of an unconfirmed one.
 * UpdateRetain derives Retain from the same three states, and Initialize starts a new instance as
 * acknowledged and, when present, confirmed.
 */
#region Using Directives

using System.Collections.Generic;

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region AcknowledgeableConditionModel Class

    /// <summary>
    /// A local handler for the AcknowledgeableConditionType ObjectType.
    /// </summary>
    /// <exclude/>
    [UaTypeDefinition(NodeId = ObjectTypes.AcknowledgeableConditionType, NamespaceUri = Namespaces.OpcUa)]
    public class AcknowledgeableConditionModel : ConditionModel, IMethodDispatcher
    {
        #region Public Properties

        /// <summary>
        /// InstanceDeclaration AckedState.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public TwoStateVariableModel AckedState { get; set; }

        /// <summary>
        /// InstanceDeclaration ConfirmedState.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public TwoStateVariableModel ConfirmedState { get; set; }

        /// <summary>
        /// InstanceDeclaration EnabledState.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public new TwoStateVariableModel EnabledState
        {
            // Redeclared with new so the inherited EnabledState is exposed as a
            // TwoStateVariableModel; both accessors read and write the base property, so there is
            // only one stored value behind the two names.
            get { return base.EnabledState; }
            set { base.EnabledState = value; }
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Read through IsAckedStateIgnored by UpdateRetain; while it is false, an unacknowledged
        /// state alone is enough to keep the condition retained.
        /// </summary>
        private bool m_ignoreAckedState;
        /// <summary>
        /// Chooses when ConfirmedState is reset: Acknowledge checks for OnAcknowledge and
        /// ResetAcked checks for OnUnacknowledged.
        /// </summary>
        private ConfirmedStateResetMode m_confirmedStateResetMode;
        /// <summary>
        /// Created on the first UpdateEvent, and shared by reference with instances constructed
        /// from this one as a template if it already exists at that point.
        /// </summary>
        private FieldHandle m_FieldHandles;

        /// <remarks/>
        private class FieldHandle
        {
            /// <summary>
            /// Each field holds a handle from the event manager; zero means the handle has not been
            /// created yet, which is how UpdateEvent decides to call CreateFieldHandle.
            /// </summary>
            public int AckedState;
            public int AckedState_FalseState;
            public int AckedState_Id;
            public int AckedState_TransitionTime;
            public int AckedState_TrueState;
            public int ConfirmedState;
            public int ConfirmedState_FalseState;
            public int ConfirmedState_Id;
            public int ConfirmedState_TransitionTime;
            public int ConfirmedState_TrueState;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the fields for an event.
        /// </summary>
        public override void UpdateEvent(GenericEvent e)
        {
            // Base fields are filled first; then each field here goes through three steps: create
            // its handle once, ask the manager whether any subscriber wants it, and only then set
            // the value.
            base.UpdateEvent(e);

            #region AckedState
            if (this.m_FieldHandles == null) { this.m_FieldHandles = new FieldHandle(); }

            // The top-level field is registered under its plain name, while each subfield below
            // goes through e.ToPath with a two-name array such as AckedState followed by
            // FalseState.
            if (this.m_FieldHandles.AckedState == 0) { this.m_FieldHandles.AckedState = e.Manager.CreateFieldHandle("AckedState"); }

            if (e.Manager.IsSubscribed(this.m_FieldHandles.AckedState))
            {
                e.Set(this.m_FieldHandles.AckedState, this.AckedState.Value);
            }

            // Optional parts are skipped entirely when empty: an empty FalseState or TrueState, or
            // a null TransitionTime, gets neither a handle nor a value on the event.
            if (!LocalizedText.IsNullOrEmpty(this.AckedState.FalseState))
            {
                if (this.m_FieldHandles.AckedState_FalseState == 0) { this.m_FieldHandles.AckedState_FalseState = e.Manager.CreateFieldHandle(e.ToPath(new string[] { "AckedState", "FalseState" })); }

                if (e.Manager.IsSubscribed(this.m_FieldHandles.AckedState_FalseState))
                {
                    e.Set(this.m_FieldHandles.AckedState_FalseState, this.AckedState.FalseState);
                }
            }

            // Id has no emptiness check and is set whenever it is subscribed; it is the boolean
            // that the rest of the class tests.
            if (this.m_FieldHandles.AckedState_Id == 0) { this.m_FieldHandles.AckedState_Id = e.Manager.CreateFieldHandle(e.ToPath(new string[] { "AckedState", "Id" })); }

            if (e.Manager.IsSubscribed(this.m_FieldHandles.AckedState_Id))
            {
                e.Set(this.m_FieldHandles.AckedState_Id, this.AckedState.Id);
            }

            if (this.AckedState.TransitionTime != null)
            {
                if (this.m_FieldHandles.AckedState_TransitionTime == 0) { this.m_FieldHandles.AckedState_TransitionTime = e.Manager.CreateFieldHandle(e.ToPath(new string[] { "AckedState", "TransitionTime" })); }

                if (e.Manager.IsSubscribed(this.m_FieldHandles.AckedState_TransitionTime))
                {
                    e.Set(this.m_FieldHandles.AckedState_TransitionTime, this.AckedState.TransitionTime.Value);
                }
            }

            if (!LocalizedText.IsNullOrEmpty(this.AckedState.TrueState))
            {
                if (this.m_FieldHandles.AckedState_TrueState == 0) { this.m_FieldHandles.AckedState_TrueState = e.Manager.CreateFieldHandle(e.ToPath(new string[] { "AckedState", "TrueState" })); }

                if (e.Manager.IsSubscribed(this.m_FieldHandles.AckedState_TrueState))
                {
                    e.Set(this.m_FieldHandles.AckedState_TrueState, this.AckedState.TrueState);
                }
            }
            #endregion

            // ConfirmedState is optional, and a model built without a template never creates it;
            // when it is null, none of the confirmed fields are touched.
            if (this.ConfirmedState != null)
            {
                #region ConfirmedState
                if (this.m_FieldHandles.ConfirmedState == 0) { this.m_FieldHandles.ConfirmedState = e.Manager.CreateFieldHandle("ConfirmedState"); }

                if (e.Manager.IsSubscribed(this.m_FieldHandles.ConfirmedState))
                {
                    e.Set(this.m_FieldHandles.ConfirmedState, this.ConfirmedState.Value);
                }

                if (!LocalizedText.IsNullOrEmpty(this.ConfirmedState.FalseState))
                {
                    if (this.m_FieldHandles.ConfirmedState_FalseState == 0) { this.m_FieldHandles.ConfirmedState_FalseState = e.Manager.CreateFieldHandle(e.ToPath(new string[] { "ConfirmedState", "FalseState" })); }

                    if (e.Manager.IsSubscribed(this.m_FieldHandles.ConfirmedState_FalseState))
                    {
                        e.Set(this.m_FieldHandles.ConfirmedState_FalseState, this.ConfirmedState.FalseState);
                    }
                }

                if (this.m_FieldHandles.ConfirmedState_Id == 0) { this.m_FieldHandles.ConfirmedState_Id = e.Manager.CreateFieldHandle(e.ToPath(new string[] { "ConfirmedState", "Id" })); }

                if (e.Manager.IsSubscribed(this.m_FieldHandles.ConfirmedState_Id))
                {
                    e.Set(this.m_FieldHandles.ConfirmedState_Id, this.ConfirmedState.Id);
                }

                if (this.ConfirmedState.TransitionTime != null)
                {
                    if (this.m_FieldHandles.ConfirmedState_TransitionTime == 0) { this.m_FieldHandles.ConfirmedState_TransitionTime = e.Manager.CreateFieldHandle(e.ToPath(new string[] { "ConfirmedState", "TransitionTime" })); }

                    if (e.Manager.IsSubscribed(this.m_FieldHandles.ConfirmedState_TransitionTime))
                    {
                        e.Set(this.m_FieldHandles.ConfirmedState_TransitionTime, this.ConfirmedState.TransitionTime.Value);
                    }
                }

                if (!LocalizedText.IsNullOrEmpty(this.ConfirmedState.TrueState))
                {
                    if (this.m_FieldHandles.ConfirmedState_TrueState == 0) { this.m_FieldHandles.ConfirmedState_TrueState = e.Manager.CreateFieldHandle(e.ToPath(new string[] { "ConfirmedState", "TrueState" })); }

                    if (e.Manager.IsSubscribed(this.m_FieldHandles.ConfirmedState_TrueState))
                    {
                        e.Set(this.m_FieldHandles.ConfirmedState_TrueState, this.ConfirmedState.TrueState);
                    }
                }
                #endregion
            }
        }
        #endregion

        #region Dispatcher Methods
        /// <summary cref="M:NormeTra.UaServer.Model.GetMethodDispatcher(NormeTra.UaBase.NodeId,NormeTra.UaBase.NodeId)" />
        public override CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
        {
            // Every method on this object, whatever its ids, is routed to the same DispatchMethod,
            // which picks the branch from methodHandle.MethodDeclarationId.
            return DispatchMethod;
        }

        /// <summary cref="M:NormeTra.UaServer.LocalMethodNode.DispatchMethod(NormeTra.UaServer.RequestContext,NormeTra.UaServer.IServiceRequest,NormeTra.UaServer.MethodState,NormeTra.UaBase.NodeId,System.Collections.Generic.IList{NormeTra.UaBase.Variant},System.Collections.Generic.List{NormeTra.UaBase.ServiceResult})" />
        public override StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<Variant> outputArguments)
        {
            // A handler attached as ConditionMethods is used first; only if that one does not
            // implement the interface is the model itself tried.
            IAcknowledgeableConditionMethods handler = this.ConditionMethods as IAcknowledgeableConditionMethods;

            if (handler == null)
            {
                handler = this as IAcknowledgeableConditionMethods;
            }

            if (handler == null && (methodHandle.MethodDeclarationId == MethodIds.AcknowledgeableConditionType_Acknowledge || methodHandle.MethodDeclarationId == MethodIds.AcknowledgeableConditionType_Confirm))
            {
                // With no handler from either source, both Acknowledge and Confirm are refused,
                // while other methods still reach the base dispatcher.
                return StatusCodes.BadUserAccessDenied;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.AcknowledgeableConditionType_Acknowledge)
            {
                // Inputs are read by position: index 0 is the event id and index 1 is the comment.
                // The handler receives this model and its status is returned to the caller
                // unchanged.
                var result = handler.Acknowledge(context, this, inputArguments[0].ToByteString(), inputArguments[1].ToLocalizedText());
                result.IsGood();
                return result;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.AcknowledgeableConditionType_Confirm)
            {
                var result = handler.Confirm(context, this, inputArguments[0].ToByteString(), inputArguments[1].ToLocalizedText());
                result.IsGood();
                return result;
            }

            // Any other method id, such as one belonging to the base condition type, is handed on
            // with all arguments untouched.
            return base.DispatchMethod(context, methodHandle, inputArguments, inputArgumentResults, outputArguments);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Whether the AckedState should be ignored when determining whether a condition should be retained.
        /// </summary>
        public bool IsAckedStateIgnored
        {
            get { return m_ignoreAckedState; }
            // Assigned through SetField with the property name, as ConfirmedStateResetMode is
            // below, rather than by plain assignment.
            set { SetField(ref m_ignoreAckedState, value, "IsAckedStateIgnored"); }
        }

        /// <summary>
        /// When the ConfirmedState should be changed to Unconfirmed.
        /// </summary>
        public ConfirmedStateResetMode ConfirmedStateResetMode
        {
            get { return m_confirmedStateResetMode; }
            set { SetField(ref m_confirmedStateResetMode, value, "ConfirmedStateResetMode"); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the AckedState to Acknowledged.
        /// </summary>
        public virtual StatusCode Acknowledge(byte[] eventId, LocalizedText comment, string clientUserId)
        {
            // The checks run in a fixed order: a wrong or stale event id is refused first, then a
            // missing AckedState, then a branch that is already acknowledged. A repeated
            // Acknowledge with the current id therefore returns BadConditionBranchAlreadyAcked and
            // changes nothing.
            if ((ByteString)EventId != eventId)
            {
                return StatusCodes.BadEventIdUnknown;
            }

            if (AckedState == null)
            {
                return StatusCodes.BadNotSupported;
            }

            if (AckedState.Id)
            {
                return StatusCodes.BadConditionBranchAlreadyAcked;
            }

            // All changes share one NewTransition scope; the comment, its timestamp and
            // ClientUserId are replaced only when a comment is given, so a null comment keeps the
            // previous ones.
            using (NewTransition())
            {
                if (comment != null)
                {
                    Comment.Value = comment;
                    Comment.SourceTimestamp = Time;
                    ClientUserId = clientUserId;
                }

                // Value holds the display text, while Id is the boolean that UpdateRetain and
                // UpdateEnabledEffectiveDisplayName test; both are set together with the
                // transition time taken from Time.
                AckedState.Value = "Acknowledged";
                AckedState.Id = true;
                AckedState.TransitionTime = Time;

                // With OnAcknowledge, acknowledging marks the condition Unconfirmed again, so a
                // Confirm is then expected; ResetConfirmed opens its own NewTransition inside this
                // one.
                if (ConfirmedStateResetMode == ConfirmedStateResetMode.OnAcknowledge)
                {
                    ResetConfirmed();
                }

                UpdateEnabledEffectiveDisplayName();
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// Sets the ConfirmedState to Confirmed.
        /// </summary>
        public virtual StatusCode Confirm(byte[] eventId, LocalizedText comment, string clientUserId)
        {
            // Mirrors Acknowledge with the same order of checks, but there is no reset mode to
            // consult, so confirming never touches AckedState.
            if ((ByteString)EventId != eventId)
            {
                return StatusCodes.BadEventIdUnknown;
            }

            if (ConfirmedState == null)
            {
                return StatusCodes.BadNotSupported;
            }

            if (ConfirmedState.Id)
            {
                return StatusCodes.BadConditionBranchAlreadyConfirmed;
            }

            using (NewTransition())
            {
                if (comment != null)
                {
                    Comment.Value = comment;
                    Comment.SourceTimestamp = Time;
                    ClientUserId = clientUserId;
                }

                ConfirmedState.Value = "Confirmed";
                ConfirmedState.Id = true;
                ConfirmedState.TransitionTime = Time;

                UpdateEnabledEffectiveDisplayName();
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// Sets the AckedState back to its default value of Unacknowledged.
        /// </summary>
        public virtual void ResetAcked()
        {
            // Resets the state without any event id or comment checks; with OnUnacknowledged the
            // confirmed state is reset in the same scope, so the condition then needs both
            // Acknowledge and Confirm.
            using (NewTransition())
            {
                AckedState.Value = "Unacknowledged";
                AckedState.Id = false;
                AckedState.TransitionTime = Time;

                if (ConfirmedStateResetMode == ConfirmedStateResetMode.OnUnacknowledged)
                {
                    ResetConfirmed();
                }
            }

            // The display name is refreshed here after the scope has closed, whereas Acknowledge
            // and Confirm refresh it inside their scopes.
            UpdateEnabledEffectiveDisplayName();
        }

        /// <summary>
        /// Sets the ConfirmedState back to its default value of Unconfirmed.
        /// </summary>
        public virtual void ResetConfirmed()
        {
            using (NewTransition())
            {
                // A missing ConfirmedState is tolerated: the scope still opens and the display
                // name is still refreshed, but no state changes.
                if (ConfirmedState != null)
                {
                    ConfirmedState.Value = "Unconfirmed";
                    ConfirmedState.Id = false;
                    ConfirmedState.TransitionTime = Time;
                }
            }

            UpdateEnabledEffectiveDisplayName();
        }

        /// <summary>
        /// Overwritten to allow the acknowledged state to supercede the enabled state.
        /// </summary>
        public override void UpdateEnabledEffectiveDisplayName()
        {
            // The order of priority is an unacknowledged state first, then an unconfirmed one,
            // otherwise the enabled value. Example: AckedState.Id true and ConfirmedState.Id false
            // gives ConfirmedState's effective display name, falling back to its Value and then to
            // Unconfirmed.
            EnabledState.EffectiveTransitionTime = Time;

            if (AckedState != null && !AckedState.Id)
            {
                EnabledState.EffectiveDisplayName = AckedState.EffectiveDisplayName ?? AckedState.Value ?? "Unacknowledged";
                return;
            }

            if (ConfirmedState != null && !ConfirmedState.Id)
            {
                EnabledState.EffectiveDisplayName = ConfirmedState.EffectiveDisplayName ?? ConfirmedState.Value ?? "Unconfirmed";
                return;
            }

            EnabledState.EffectiveDisplayName = EnabledState.Value;
        }

        /// <summary>
        /// Updates the Retain property when the state changes.
        /// </summary>
        public override void UpdateRetain()
        {
            // Retain needs the condition to be enabled and some action still outstanding. Example:
            // enabled, IsAckedStateIgnored true, AckedState.Id false and no ConfirmedState gives
            // false; the same case with IsAckedStateIgnored false gives true.
            Retain = EnabledState.Id && ((!IsAckedStateIgnored && !AckedState.Id) || (ConfirmedState != null && !ConfirmedState.Id));
        }
        #endregion

        #region Framework Methods.
        /// <summary>
        /// Called when a new instance is created.
        /// </summary>
        protected override void Initialize()
        {
            // After the base setup, both states start in their resolved position, so by the
            // UpdateRetain formula a fresh instance is not retained until ResetAcked or
            // ResetConfirmed is called.
            base.Initialize();

            AckedState.Value = "Acknowledged";
            AckedState.Id = true;

            if (ConfirmedState != null)
            {
                ConfirmedState.Value = "Confirmed";
                ConfirmedState.Id = true;
            }
        }
        #endregion

        /// <summary cref="Node()">
        /// Initializes the node with default values.
        /// </summary>
        public AcknowledgeableConditionModel() : this(null)
        {
        }

        /// <summary cref="Node(Node)">
        /// Initializes the node from a template.
        /// </summary>
        public AcknowledgeableConditionModel(AcknowledgeableConditionModel template) : base(template)
        {
            // When the template has one, the FieldHandle object is shared by reference, not
            // copied, so handles created later by either instance are visible to both.
            m_FieldHandles = (template != null) ? template.m_FieldHandles : null;

            if (template != null)
            {
                // Each state is built from the template's matching variable; ConfirmedState is
                // copied only when the template has one, and otherwise stays null.
                AckedState = new TwoStateVariableModel(template.AckedState, null);

                if (template.ConfirmedState != null)
                {
                    ConfirmedState = new TwoStateVariableModel(template.ConfirmedState, null);
                }

                EnabledState = new TwoStateVariableModel(template.EnabledState, null);
            }
            else
            {
                // Without a template no ConfirmedState is created, so such a model can be
                // acknowledged, but Confirm returns BadNotSupported.
                AckedState = new TwoStateVariableModel();
                EnabledState = new TwoStateVariableModel();
            }
        }
    }
    #endregion
}
