/*
 * Models a condition event whose state changes are grouped into transitions. Enable, Disable and
 * AddComment each change state inside a NewTransition scope. Disposing the returned
 * TransitionRaiser decrements a shared depth counter, and only when the outermost scope closes is
 * Retain recomputed; if the condition was or now is retained, TransitionCount goes up and
 * ConditionChanged is raised. MergeTransitions opens an outer scope so that several changes yield
 * one event. UpdateEvent copies the condition fields into a GenericEvent, and DispatchMethod
 * routes incoming method calls to an IConditionMethods implementation.
 */
namespace NormeTra.UaServer
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    using NormeTra.UaBase;
    #endregion

    /// <summary>
	/// <para lang="en">The base type for all condition types.</para>
	/// </summary>
    [DebuggerDisplay("{EnabledState.EffectiveDisplayName}")]
    [UaTypeDefinition(NodeId = 2782, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class ConditionModel : BaseEventModel, ICondition, IActivatableModel, IMethodDispatcher
    {
        #region Private Fields
        /// <summary>
        /// Depth of open NewTransition and MergeTransitions scopes. Each TransitionRaiser disposal
        /// decrements it, and the closing work happens only when it returns to 0.
        /// </summary>
        private int m_mergedTransitionCounter;
        /// <summary>
        /// Retain as captured when the outermost scope opened. It lets RaiseTransition still report
        /// a batch that drops Retain from true to false.
        /// </summary>
        private bool m_lastRetain;
        /// <summary>
        /// Set by the first NewTransition of a batch and cleared when the batch ends. It keeps
        /// NewId to one call per batch, and lets a scope opened only by MergeTransitions close
        /// without raising anything.
        /// </summary>
        private bool m_newTransition;
        #endregion

        #region Events
        /// <summary>
        /// Notifies when the <see cref="ConditionChanged"/> updates.
        /// </summary>
        [UaEvent]
        public event EventHandler<ConditionModel> ConditionChanged;
        #endregion

        #region Public Properties
        /// <summary>
        /// Guards ActivateModel so that Initialize runs once. It is public and settable, so setting
        /// it back to false makes the next activation initialize again.
        /// </summary>
        public bool IsInitialized { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Raises ConditionChanged with this instance as sender and the given model as argument;
        /// with no handler attached it does nothing. RaiseTransition passes this instance for both.
        /// </summary>
        public void RaiseConditionChangedEvent(ConditionModel model)
        {
            if (ConditionChanged != null)
            {
                ConditionChanged(this, model);
            }
        }
        #endregion

        #region Public Types
        /// <summary>
        /// Handle returned by NewTransition and MergeTransitions. Disposing it in a using block
        /// pairs each counter increment with the decrement in RaiseTransition, so each instance
        /// must be disposed exactly once.
        /// </summary>
        public readonly struct TransitionRaiser : IDisposable
        {
            private readonly ConditionModel m_model;
            public TransitionRaiser(ConditionModel model)
            {
                m_model = model;
            }
            public void Dispose()
            {
                m_model.RaiseTransition();
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns BadNotSupported when there is no EnabledState and BadConditionAlreadyEnabled
        /// when Id is already true. Otherwise the state change runs as one transition, and the
        /// closing UpdateRetain sets Retain to true, so a successful enable always raises an event
        /// once the outermost scope closes.
        /// </summary>
        public virtual StatusCode Enable()
        {
            if (EnabledState == null)
            {
                return StatusCodes.BadNotSupported;
            }
            if (EnabledState.Id)
            {
                return StatusCodes.BadConditionAlreadyEnabled;
            }
            using (NewTransition())
            {
                EnabledState.Value = "Enabled";
                EnabledState.Id = true;
                EnabledState.TransitionTime = Time;
                UpdateEnabledEffectiveDisplayName();
            }
            return StatusCodes.Good;
        }
        /// <summary>
        /// Mirror of Enable. Retain is cleared here and the closing UpdateRetain keeps it false.
        /// The event still fires when the condition was retained as the scope opened, so clients
        /// see it leave the retained set; disabling a condition that was not retained raises
        /// nothing.
        /// </summary>
        public virtual StatusCode Disable()
        {
            if (EnabledState == null)
            {
                return StatusCodes.BadNotSupported;
            }
            if (!EnabledState.Id)
            {
                return StatusCodes.BadConditionAlreadyDisabled;
            }
            using (NewTransition())
            {
                EnabledState.Value = "Disabled";
                EnabledState.Id = false;
                EnabledState.TransitionTime = Time;
                Retain = false;
                UpdateEnabledEffectiveDisplayName();
            }
            return StatusCodes.Good;
        }
        /// <summary>
        /// Accepts the comment only when eventId equals the current EventId, compared as a
        /// ByteString. The check runs before NewTransition, so a mismatch changes no state. On
        /// success, Comment, its timestamp and ClientUserId are updated within one transition.
        /// </summary>
        public virtual StatusCode AddComment(byte[] eventId, LocalizedText comment, string clientUserId)
        {
            if ((ByteString)EventId != eventId)
            {
                return StatusCodes.BadEventIdUnknown;
            }
            using (NewTransition())
            {
                Comment.Value = comment;
                Comment.SourceTimestamp = Time;
                ClientUserId = clientUserId;
            }
            return StatusCodes.Good;
        }
        /// <summary>
        /// Copies EnabledState.Value into EffectiveDisplayName and stamps EffectiveTransitionTime
        /// with Time. Enable and Disable call it after changing the state; it is virtual, so an
        /// override changes what both of them report.
        /// </summary>
        public virtual void UpdateEnabledEffectiveDisplayName()
        {
            EnabledState.EffectiveTransitionTime = Time;
            EnabledState.EffectiveDisplayName = EnabledState.Value;
        }
        /// <summary>
        /// RaiseTransition calls this when the outermost scope closes, so any Retain assigned
        /// inside a transition is overwritten here. In this type an enabled condition is retained
        /// and a disabled one is not.
        /// </summary>
        public virtual void UpdateRetain()
        {
            Retain = EnabledState.Id;
        }
        #endregion

        #region Public Declarations
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NodeId BranchId
        {
            get { return m_BranchId; }
            set { SetField(ref m_BranchId, value, "BranchId"); }
        }
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string ClientUserId
        {
            get { return m_ClientUserId; }
            set { SetField(ref m_ClientUserId, value, "ClientUserId"); }
        }
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public ConditionVariableModel<LocalizedText> Comment { get; set; }
        /// <summary>
        /// Re-declares the base property so that it carries the instance declaration attribute,
        /// while the value is still stored by the base type. ConditionClassName,
        /// ConditionSubClassId and ConditionSubClassName follow the same pattern.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NodeId ConditionClassId
        {
            get
            {
                return base.ConditionClassId;
            }
            set
            {
                base.ConditionClassId = value;
            }
        }
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public LocalizedText ConditionClassName
        {
            get
            {
                return base.ConditionClassName;
            }
            set
            {
                base.ConditionClassName = value;
            }
        }
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string ConditionName
        {
            get { return m_ConditionName; }
            set { SetField(ref m_ConditionName, value, "ConditionName"); }
        }
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NodeId[] ConditionSubClassId
        {
            get
            {
                return base.ConditionSubClassId;
            }
            set
            {
                base.ConditionSubClassId = value;
            }
        }
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public LocalizedText[] ConditionSubClassName
        {
            get
            {
                return base.ConditionSubClassName;
            }
            set
            {
                base.ConditionSubClassName = value;
            }
        }
        /// <summary>
        /// A null value makes Enable and Disable return BadNotSupported. UpdateRetain,
        /// UpdateEnabledEffectiveDisplayName and UpdateEvent assume it is set.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public TwoStateVariableModel EnabledState { get; set; }
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public ConditionVariableModel<ushort> LastSeverity { get; set; }
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public ConditionVariableModel<StatusCode> Quality { get; set; }
        /// <summary>
        /// Recomputed by UpdateRetain at the end of every batch that contained a NewTransition. A
        /// value assigned directly between transitions therefore lasts only until the next one.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public bool Retain
        {
            get { return m_Retain; }
            set { SetField(ref m_Retain, value, "Retain"); }
        }
        #endregion

        #region Private Fields
        private NodeId m_BranchId;
        private string m_ClientUserId;
        private string m_ConditionName;
        private bool m_Retain;
        #endregion

        #region Protected Methods
        /// <summary>
        /// Closes one scope. Only when the depth returns to 0 and the batch contained a
        /// NewTransition does it recompute Retain. The event goes out when Retain was true before
        /// the batch or is true after it. Example: Retain is true and Disable sets it false;
        /// m_lastRetain is still true, so TransitionCount goes up and ConditionChanged fires.
        /// </summary>
        protected void RaiseTransition()
        {
            m_mergedTransitionCounter--;
            if (m_mergedTransitionCounter == 0 && m_newTransition)
            {
                UpdateRetain();
                if (m_lastRetain || Retain)
                {
                    TransitionCount++;
                    RaiseConditionChangedEvent(this);
                }
                // Cleared even when no event was raised, so the next batch starts fresh and calls
                // NewId again.
                m_newTransition = false;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Opens an outer scope that defers events; at depth 0 it captures Retain and clears the
        /// pending flag. Example: inside MergeTransitions, Enable then AddComment move the depth
        /// 0→1→2→1→2→1→0. Only the final disposal raises a single ConditionChanged, and a merge
        /// with no NewTransition inside raises nothing.
        /// </summary>
        public TransitionRaiser MergeTransitions()
        {
            if (m_mergedTransitionCounter == 0)
            {
                m_lastRetain = Retain;
                m_newTransition = false;
            }
            m_mergedTransitionCounter++;
            return new TransitionRaiser(this);
        }
        /// <summary>
        /// Marks the batch as a new transition and calls NewId only on the first call in a batch;
        /// later nested calls just deepen the scope. Retain is captured only at depth 0, so
        /// m_lastRetain reflects the state before the whole batch.
        /// </summary>
        public TransitionRaiser NewTransition()
        {
            if (!m_newTransition)
            {
                m_newTransition = true;
                NewId();
            }
            if (m_mergedTransitionCounter == 0)
            {
                m_lastRetain = Retain;
            }
            m_mergedTransitionCounter++;
            return new TransitionRaiser(this);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Counts raised transition events, not calls. Batches that raise nothing add zero, and
        /// merged changes add one in total.
        /// </summary>
        public uint TransitionCount { get; private set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Runs Initialize on the first activation only; the context is not used here.
        /// </summary>
        public virtual void ActivateModel(RequestContext context)
        {
            if (!IsInitialized)
            {
                Initialize();
                IsInitialized = true;
            }
        }
        public virtual void DeactivateModel()
        {
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Hook for subclasses, called from ActivateModel while IsInitialized is false; it is empty
        /// in this type.
        /// </summary>
        protected virtual void Initialize()
        {
        }
        #endregion

        #region Public Methods
        public ConditionModel()
        :
            this(null)
        {
        }
        /// <summary>
        /// Copy constructor. When the template already has field handles, they are shared by
        /// reference, so handles created by one instance are reused by the other. Without a
        /// template, only the four child variable models are created and other fields keep their
        /// defaults, with Retain false. With a template, reference values are cloned and the child
        /// models are built from the template's.
        /// </summary>
        public ConditionModel(ConditionModel template)
        :
            base(template)
        {
            m_FieldHandles = (template != null) ? template.m_FieldHandles : null;
            if (template == null)
            {
                Comment = new ConditionVariableModel<LocalizedText>();
                EnabledState = new TwoStateVariableModel();
                LastSeverity = new ConditionVariableModel<ushort>();
                Quality = new ConditionVariableModel<StatusCode>();
                return;
            }
            BranchId = (template.BranchId == null) ? null : template.BranchId.Clone() as NodeId;
            ClientUserId = (template.ClientUserId == null) ? null : template.ClientUserId.Clone() as string;
            Comment = new ConditionVariableModel<LocalizedText>(template.Comment);
            ConditionClassId = (template.ConditionClassId == null) ? null : template.ConditionClassId.Clone() as NodeId;
            ConditionClassName = (template.ConditionClassName == null) ? null : template.ConditionClassName.Clone() as LocalizedText;
            ConditionName = (template.ConditionName == null) ? null : template.ConditionName.Clone() as string;
            ConditionSubClassId = (template.ConditionSubClassId == null) ? null : template.ConditionSubClassId.Clone() as NodeId[];
            ConditionSubClassName = (template.ConditionSubClassName == null) ? null : template.ConditionSubClassName.Clone() as LocalizedText[];
            EnabledState = new TwoStateVariableModel(template.EnabledState, null);
            LastSeverity = new ConditionVariableModel<ushort>(template.LastSeverity);
            Quality = new ConditionVariableModel<StatusCode>(template.Quality);
            Retain = template.Retain;
        }
        /// <summary>
        /// Writes the condition fields into e after the base type's fields. A handle of 0 means it
        /// has not been created yet: each handle is requested from e.Manager on first use and
        /// cached. A value is written only when IsSubscribed reports that field, and nested members
        /// are addressed by paths built with e.ToPath.
        /// </summary>
        public override void UpdateEvent(GenericEvent e)
        {
            base.UpdateEvent(e);

            if (m_FieldHandles == null)
            {
                m_FieldHandles = new FieldHandle();
            }

            if (m_FieldHandles.BranchId == 0)
            {
                m_FieldHandles.BranchId = e.Manager.CreateFieldHandle("BranchId");
            }
            if (e.Manager.IsSubscribed(m_FieldHandles.BranchId))
            {
                e.Set(m_FieldHandles.BranchId, BranchId);
            }

            if (m_FieldHandles.ClientUserId == 0)
            {
                m_FieldHandles.ClientUserId = e.Manager.CreateFieldHandle("ClientUserId");
            }
            if (e.Manager.IsSubscribed(m_FieldHandles.ClientUserId))
            {
                e.Set(m_FieldHandles.ClientUserId, ClientUserId);
            }

            if (m_FieldHandles.Comment == 0)
            {
                m_FieldHandles.Comment = e.Manager.CreateFieldHandle("Comment");
            }
            if (e.Manager.IsSubscribed(m_FieldHandles.Comment))
            {
                e.Set(m_FieldHandles.Comment, Comment.Value);
            }

            if (m_FieldHandles.Comment_SourceTimestamp == 0)
            {
                m_FieldHandles.Comment_SourceTimestamp = e.Manager.CreateFieldHandle(e.ToPath("Comment", "SourceTimestamp"));
            }
            if (e.Manager.IsSubscribed(m_FieldHandles.Comment_SourceTimestamp))
            {
                e.Set(m_FieldHandles.Comment_SourceTimestamp, Comment.SourceTimestamp);
            }

            if (m_FieldHandles.ConditionName == 0)
            {
                m_FieldHandles.ConditionName = e.Manager.CreateFieldHandle("ConditionName");
            }
            if (e.Manager.IsSubscribed(m_FieldHandles.ConditionName))
            {
                e.Set(m_FieldHandles.ConditionName, ConditionName);
            }

            if (m_FieldHandles.EnabledState == 0)
            {
                m_FieldHandles.EnabledState = e.Manager.CreateFieldHandle("EnabledState");
            }
            if (e.Manager.IsSubscribed(m_FieldHandles.EnabledState))
            {
                e.Set(m_FieldHandles.EnabledState, EnabledState.Value);
            }

            // Optional EnabledState members are skipped entirely, handle creation included, when
            // empty or without a value. This applies to EffectiveDisplayName,
            // EffectiveTransitionTime, FalseState, TransitionTime and TrueState, while Id is
            // always offered.
            if (!LocalizedText.IsNullOrEmpty(EnabledState.EffectiveDisplayName))
            {
                if (m_FieldHandles.EnabledState_EffectiveDisplayName == 0)
                {
                    m_FieldHandles.EnabledState_EffectiveDisplayName = e.Manager.CreateFieldHandle(e.ToPath("EnabledState", "EffectiveDisplayName"));
                }
                if (e.Manager.IsSubscribed(m_FieldHandles.EnabledState_EffectiveDisplayName))
                {
                    e.Set(m_FieldHandles.EnabledState_EffectiveDisplayName, EnabledState.EffectiveDisplayName);
                }
            }

            if (EnabledState.EffectiveTransitionTime.HasValue)
            {
                if (m_FieldHandles.EnabledState_EffectiveTransitionTime == 0)
                {
                    m_FieldHandles.EnabledState_EffectiveTransitionTime = e.Manager.CreateFieldHandle(e.ToPath("EnabledState", "EffectiveTransitionTime"));
                }
                if (e.Manager.IsSubscribed(m_FieldHandles.EnabledState_EffectiveTransitionTime))
                {
                    e.Set(m_FieldHandles.EnabledState_EffectiveTransitionTime, EnabledState.EffectiveTransitionTime.Value);
                }
            }

            if (!LocalizedText.IsNullOrEmpty(EnabledState.FalseState))
            {
                if (m_FieldHandles.EnabledState_FalseState == 0)
                {
                    m_FieldHandles.EnabledState_FalseState = e.Manager.CreateFieldHandle(e.ToPath("EnabledState", "FalseState"));
                }
                if (e.Manager.IsSubscribed(m_FieldHandles.EnabledState_FalseState))
                {
                    e.Set(m_FieldHandles.EnabledState_FalseState, EnabledState.FalseState);
                }
            }

            if (m_FieldHandles.EnabledState_Id == 0)
            {
                m_FieldHandles.EnabledState_Id = e.Manager.CreateFieldHandle(e.ToPath("EnabledState", "Id"));
            }
            if (e.Manager.IsSubscribed(m_FieldHandles.EnabledState_Id))
            {
                e.Set(m_FieldHandles.EnabledState_Id, EnabledState.Id);
            }

            if (EnabledState.TransitionTime.HasValue)
            {
                if (m_FieldHandles.EnabledState_TransitionTime == 0)
                {
                    m_FieldHandles.EnabledState_TransitionTime = e.Manager.CreateFieldHandle(e.ToPath("EnabledState", "TransitionTime"));
                }
                if (e.Manager.IsSubscribed(m_FieldHandles.EnabledState_TransitionTime))
                {
                    e.Set(m_FieldHandles.EnabledState_TransitionTime, EnabledState.TransitionTime.Value);
                }
            }

            if (!LocalizedText.IsNullOrEmpty(EnabledState.TrueState))
            {
                if (m_FieldHandles.EnabledState_TrueState == 0)
                {
                    m_FieldHandles.EnabledState_TrueState = e.Manager.CreateFieldHandle(e.ToPath("EnabledState", "TrueState"));
                }
                if (e.Manager.IsSubscribed(m_FieldHandles.EnabledState_TrueState))
                {
                    e.Set(m_FieldHandles.EnabledState_TrueState, EnabledState.TrueState);
                }
            }

            if (m_FieldHandles.LastSeverity == 0)
            {
                m_FieldHandles.LastSeverity = e.Manager.CreateFieldHandle("LastSeverity");
            }
            if (e.Manager.IsSubscribed(m_FieldHandles.LastSeverity))
            {
                e.Set(m_FieldHandles.LastSeverity, LastSeverity.Value);
            }

            if (m_FieldHandles.LastSeverity_SourceTimestamp == 0)
            {
                m_FieldHandles.LastSeverity_SourceTimestamp = e.Manager.CreateFieldHandle(e.ToPath("LastSeverity", "SourceTimestamp"));
            }
            if (e.Manager.IsSubscribed(m_FieldHandles.LastSeverity_SourceTimestamp))
            {
                e.Set(m_FieldHandles.LastSeverity_SourceTimestamp, LastSeverity.SourceTimestamp);
            }

            if (m_FieldHandles.Quality == 0)
            {
                m_FieldHandles.Quality = e.Manager.CreateFieldHandle("Quality");
            }
            if (e.Manager.IsSubscribed(m_FieldHandles.Quality))
            {
                e.Set(m_FieldHandles.Quality, Quality.Value);
            }

            if (m_FieldHandles.Quality_SourceTimestamp == 0)
            {
                m_FieldHandles.Quality_SourceTimestamp = e.Manager.CreateFieldHandle(e.ToPath("Quality", "SourceTimestamp"));
            }
            if (e.Manager.IsSubscribed(m_FieldHandles.Quality_SourceTimestamp))
            {
                e.Set(m_FieldHandles.Quality_SourceTimestamp, Quality.SourceTimestamp);
            }

            if (m_FieldHandles.Retain == 0)
            {
                m_FieldHandles.Retain = e.Manager.CreateFieldHandle("Retain");
            }
            if (e.Manager.IsSubscribed(m_FieldHandles.Retain))
            {
                e.Set(m_FieldHandles.Retain, Retain);
            }
        }
        #endregion

        #region IMethodDispatcher Members
        /// <summary>
        /// Returns the interface used to dispatch method calls.
        /// </summary>
        public virtual CallMethodEventHandler GetMethodDispatcher(
            RequestContext context, 
            NodeId objectId, 
            NodeId methodId)
        {
            // Returns the same dispatcher whatever the object and method ids are.
            return DispatchMethod;       
        }
        /// <summary>
        /// The interface which must be implemented to call and add or remove object specific methods.
        /// </summary>
        public virtual StatusCode DispatchMethod(
            RequestContext context, 
            MethodHandle methodHandle, 
            IList<Variant> inputArguments, 
            List<StatusCode> inputArgumentResults, 
            List<Variant> outputArguments)
        {
            // An assigned ConditionMethods takes priority. Otherwise this instance is used if its
            // type implements IConditionMethods, and BadNotImplemented is returned when neither
            // applies.
            var methodCalled = ConditionMethods ?? this as IConditionMethods;
            if (methodCalled == null)
            {
                return StatusCodes.BadNotImplemented;
            }  
            if (methodHandle.MethodDeclarationId == MethodIds.ConditionType_AddComment)
            {
                // Expects at least two input arguments, the event id then the comment. No branch
                // writes to inputArgumentResults or outputArguments.
                var result = methodCalled.AddComment(context, this, inputArguments[0].ToByteString(), inputArguments[1].ToLocalizedText());
                return result;
            } 
            if (methodHandle.MethodDeclarationId == MethodIds.ConditionType_Disable)
            {
                var result = methodCalled.Disable(context, this);
                return result;
            } 
            if (methodHandle.MethodDeclarationId == MethodIds.ConditionType_Enable)
            {
                var result = methodCalled.Enable(context, this);
                return result;
            } 
            // Any other method declaration id falls through to BadMethodInvalid, unless an
            // override handles it first.
            return StatusCodes.BadMethodInvalid;
        }

        /// <summary>
        /// The methods implementation (if any).
        /// </summary>
        public IConditionMethods ConditionMethods { get; set; }
        #endregion

        #region Private Fields
        /// <summary>
        /// Created lazily by UpdateEvent, or taken by reference from a template in the copy
        /// constructor.
        /// </summary>
        private FieldHandle m_FieldHandles;
        /// <summary>
        /// One cached event field handle per condition field, where 0 means the handle has not been
        /// created yet.
        /// </summary>
        private class FieldHandle
        {
            public int BranchId;
            public int ClientUserId;
            public int Comment;
            public int Comment_SourceTimestamp;
            public int ConditionName;
            public int EnabledState;
            public int EnabledState_EffectiveDisplayName;
            public int EnabledState_EffectiveTransitionTime;
            public int EnabledState_FalseState;
            public int EnabledState_Id;
            public int EnabledState_TransitionTime;
            public int EnabledState_TrueState;
            public int LastSeverity;
            public int LastSeverity_SourceTimestamp;
            public int Quality;
            public int Quality_SourceTimestamp;
            public int Retain;
        }
        #endregion
    }
}
