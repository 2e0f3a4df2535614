using System;
using System.Collections;
using System.Collections.Generic;

using NormeTra.UaBase;
using NormeTra.UaServer;
using NormeTra;

namespace NormeTra.UaServer
{
	#region AlarmConditionModel Class
    [UaTypeDefinition(NodeId=2915, NamespaceUri="http://opcfoundation.org/UA/")]
    public class AlarmConditionModel : AcknowledgeableConditionModel, IMethodDispatcher
    {
        #region Private Fields
        private AutoAcknowledgeMode m_autoAcknowledgeMode;
        private System.Nullable<bool> m_AudibleEnabled;
        private byte[] m_AudibleSound;
        private System.Nullable<bool> m_FirstInGroupFlag;
        private NormeTra.UaBase.NodeId m_InputNode;
        private System.Nullable<double> m_MaxTimeShelved;
        private System.Nullable<double> m_OffDelay;
        private System.Nullable<double> m_OnDelay;
        private System.Nullable<short> m_ReAlarmRepeatCount;
        private System.Nullable<double> m_ReAlarmTime;
        private bool m_SuppressedOrShelved;
        private FieldHandle m_FieldHandles;
        #endregion

        #region Public methods
        /// <summary>
        /// Gets or sets when the alarm is acknowledged automatically.
        /// </summary>
        public AutoAcknowledgeMode AutoAcknowledgeMode
        {
            get
            {
                return m_autoAcknowledgeMode;
            }

            set
            {
                SetField<AutoAcknowledgeMode>(ref m_autoAcknowledgeMode, value, "AutoAcknowledgeMode");
            }
        }

        /// <summary>		
        /// Puts the alarm into the OneShotShelved state.
        /// </summary>
        public StatusCode OneShotShelve(LocalizedText comment, string clientUserId)
        {
              #if (!OPCUA_EXCLUDE_ShelvingState)
                if (ShelvingState == null)
                {
                    return StatusCodes.BadNotSupported;
                }
                
                if (ShelvingState.InternalState == ShelvedStateMachineModel.State.OneShotShelved)
                {
                    return StatusCodes.BadConditionAlreadyShelved;
                }
                
                using (NewTransition())
                {
					// change the state of teh shelving state machine.
					ShelvingState.SwitchToState(ShelvedStateMachineModel.State.OneShotShelved);
					
					// update transition time to be same as the event time.
					if (ShelvingState.LastTransition != null)
					{
						ShelvingState.LastTransition.TransitionTime = this.Time;
					}

                    // report the shelved value.
                    UpdateSuppressedOrShelved();
                    
                    // update comment.
                    if (comment != null)
                    {
                        Comment.Value = comment;
                        Comment.SourceTimestamp = this.Time;
                        ClientUserId = clientUserId;
                    }

                    UpdateEnabledEffectiveDisplayName();
                }
              #endif
            
            return StatusCodes.Good;
        }

        /// <summary>		
        /// Puts the alarm into the OneShotShelved state.
        /// </summary>
        public StatusCode OneShotShelve()
        {
            return OneShotShelve(null, null);
        }

        /// <summary>		
        /// Puts the alarm into the TimedShelved state.
        /// </summary>
        public StatusCode TimedShelve(LocalizedText comment, string clientUserId)
        {
              #if (!OPCUA_EXCLUDE_ShelvingState)
                if (ShelvingState == null)
                {
                    return StatusCodes.BadNotSupported;
                }
                
                if (ShelvingState.InternalState == ShelvedStateMachineModel.State.TimedShelved)
                {
                    return StatusCodes.BadConditionAlreadyShelved;
                }
                
                using (NewTransition())
                {
					// change the state of teh shelving state machine.
					ShelvingState.SwitchToState(ShelvedStateMachineModel.State.TimedShelved);
					
					// update transition time to be same as the event time.
					if (ShelvingState.LastTransition != null)
					{
						ShelvingState.LastTransition.TransitionTime = this.Time;
					}
					
                    // report the shelved value.
                    UpdateSuppressedOrShelved();
                    
                    // update comment.
                    if (comment != null)
                    {
                        Comment.Value = comment;
                        Comment.SourceTimestamp = this.Time;
                        ClientUserId = clientUserId;
                    }

                    UpdateEnabledEffectiveDisplayName();
                }
              #endif
            
            return StatusCodes.Good;
        }

        /// <summary>		
        /// Puts the alarm into the TimedShelved state.
        /// </summary>
        public StatusCode TimedShelve()
        {
            return TimedShelve(null, null);
        }

        /// <summary>		
        /// Removes the alarm from the shelved state.
        /// </summary>
        public StatusCode Unshelve(LocalizedText comment, string clientUserId)
        {
              #if (!OPCUA_EXCLUDE_ShelvingState)
                if (ShelvingState == null)
                {
                    return StatusCodes.BadNotSupported;
                }
                
                if (ShelvingState.InternalState == ShelvedStateMachineModel.State.Unshelved)
                {
                    return StatusCodes.BadConditionNotShelved;
                }
                
                using (NewTransition())
                {
					// change the state of teh shelving state machine.
					ShelvingState.SwitchToState(ShelvedStateMachineModel.State.Unshelved);
					
					// update transition time to be same as the event time.
					if (ShelvingState.LastTransition != null)
					{
						ShelvingState.LastTransition.TransitionTime = this.Time;
					}
					
                    // report the state change.
                    UpdateSuppressedOrShelved();

                    // update comment.
                    if (comment != null)
                    {
                        Comment.Value = comment;
                        Comment.SourceTimestamp = this.Time;
                        ClientUserId = clientUserId;
                    }

                    UpdateEnabledEffectiveDisplayName();
                }
              #endif
            
            return StatusCodes.Good;
        }

        /// <summary>		
        /// Removes the alarm from the shelved state.
        /// </summary>
        public StatusCode Unshelve()
        {
            return Unshelve(null, null);
        }

        /// <summary>		
        /// Suppresses the alarm.
        /// </summary>
        public virtual StatusCode Suppress(LocalizedText comment, string clientUserId)
        {
              #if (!OPCUA_EXCLUDE_SuppressedState)
                if (SuppressedState == null)
                {
                    return StatusCodes.BadNotSupported;
                }
                
                if (SuppressedState.Id)
                {
                    return StatusCodes.BadInvalidState;
                }
                
                using (NewTransition())
                {
                    SuppressedState.Value      = "Suppressed";
                    SuppressedState.Id         = true;
                    SuppressedState.TransitionTime = this.Time;
                    
                    // report the shelved value.
                    UpdateSuppressedOrShelved();

                    // update comment.
                    if (comment != null)
                    {
                        Comment.Value = comment;
                        Comment.SourceTimestamp = this.Time;
                        ClientUserId = clientUserId;
                    }
                    
                    UpdateEnabledEffectiveDisplayName();
                }
              #endif
            
            return StatusCodes.Good;
        }

        /// <summary>		
        /// Suppresses the alarm.
        /// </summary>
        public virtual StatusCode Suppress()
        {
            return Suppress(null, null);
        }

        /// <summary>		
        /// Unsuppresses the alarm.
        /// </summary>
        public virtual StatusCode Unsuppress(LocalizedText comment, string clientUserId)
        {
              #if (!OPCUA_EXCLUDE_SuppressedState)
                if (SuppressedState == null)
                {
                    return StatusCodes.BadNotSupported;
                }
                
                if (!SuppressedState.Id)
                {
                    return StatusCodes.BadInvalidState;
                }
                
                using (NewTransition())
                {
                    SuppressedState.Value      = "Unsuppressed";
                    SuppressedState.Id         = false;
                    SuppressedState.TransitionTime = this.Time;
                    
                    // report the shelved value.
                    UpdateSuppressedOrShelved();

                    // update comment.
                    if (comment != null)
                    {
                        Comment.Value = comment;
                        Comment.SourceTimestamp = this.Time;
                        ClientUserId = clientUserId;
                    }

                    UpdateEnabledEffectiveDisplayName();
                }
              #endif
            
            return StatusCodes.Good;
        }

        /// <summary>		
        /// Unsuppresses the alarm.
        /// </summary>
        public virtual StatusCode Unsuppress()
        {
            return Unsuppress(null, null);
        }

        /// <summary>		
        /// Takes the alarm out of service.
        /// </summary>
        public virtual StatusCode RemoveFromService(LocalizedText comment, string clientUserId)
        {
              #if (!OPCUA_EXCLUDE_OutOfServiceState)
                if (OutOfServiceState == null)
                {
                    return StatusCodes.BadNotSupported;
                }
                
                if (OutOfServiceState.Id)
                {
                    return StatusCodes.BadInvalidState;
                }
                
                using (NewTransition())
                {
                    OutOfServiceState.Value      = "Out Of Service";
                    OutOfServiceState.Id         = true;
                    OutOfServiceState.TransitionTime = this.Time;
                    
                    // report the shelved value.
                    UpdateSuppressedOrShelved();
                    
                    // update comment.
                    if (comment != null)
                    {
                        Comment.Value = comment;
                        Comment.SourceTimestamp = this.Time;
                        ClientUserId = clientUserId;
                    }

                    UpdateEnabledEffectiveDisplayName();
                }
              #endif
            
            return StatusCodes.Good;
        }

        /// <summary>		
        /// Takes the alarm out of service.
        /// </summary>
        public virtual StatusCode RemoveFromService()
        {
            return RemoveFromService(null, null);
        }

        /// <summary>		
        /// Takes the alarm in service.
        /// </summary>
        public virtual StatusCode PlaceInService(LocalizedText comment, string clientUserId)
        {
              #if (!OPCUA_EXCLUDE_OutOfServiceState)
                if (OutOfServiceState == null)
                {
                    return StatusCodes.BadNotSupported;
                }
                
                if (!OutOfServiceState.Id)
                {
                    return StatusCodes.BadInvalidState;
                }
                
                using (NewTransition())
                {
                    OutOfServiceState.Value      = "In Service";
                    OutOfServiceState.Id         = false;
                    OutOfServiceState.TransitionTime = this.Time;
                    
                    // report the shelved value.
                    UpdateSuppressedOrShelved();
                    
                    // update comment.
                    if (comment != null)
                    {
                        Comment.Value = comment;
                        Comment.SourceTimestamp = this.Time;
                        ClientUserId = clientUserId;
                    }

                    UpdateEnabledEffectiveDisplayName();
                }
              #endif
            
            return StatusCodes.Good;
        }

        /// <summary>		
        /// Takes the alarm in service.
        /// </summary>
        public virtual StatusCode PlaceInService()
        {
            return PlaceInService(null, null);
        }

        /// <summary>		
        /// Resets the alarm.
        /// </summary>
        public virtual StatusCode Reset(LocalizedText comment, string clientUserId)
        {
              #if (!OPCUA_EXCLUDE_LatchedState)
                if (LatchedState == null || ActiveState == null)
                {
                    return StatusCodes.BadNotSupported;
                }
                
                if (!LatchedState.Id || ActiveState.Id)
                {
                    return StatusCodes.BadInvalidState;
                }
                
                using (NewTransition())
                {
                    LatchedState.Value      = "Unlatched";
                    LatchedState.Id         = false;
                    LatchedState.TransitionTime = this.Time;

                    // update comment.
                    if (comment != null)
                    {
                        Comment.Value = comment;
                        Comment.SourceTimestamp = this.Time;
                        ClientUserId = clientUserId;
                    }
                    
                    UpdateEnabledEffectiveDisplayName();
                }
              #endif
            
            return StatusCodes.Good;
        }

        /// <summary>		
        /// Resets the alarm.
        /// </summary>
        public virtual StatusCode Reset()
        {
            return Reset(null, null);
        }

        /// <summary>		
        /// Silences the alarm.
        /// </summary>
        public virtual StatusCode Silence()
        {
              #if (!OPCUA_EXCLUDE_SilenceState)
                if (SilenceState == null)
                {
                    return StatusCodes.BadNotSupported;
                }
                
                if (SilenceState.Id)
                {
                    return StatusCodes.BadInvalidState;
                }
                
                using (NewTransition())
                {
                    SilenceState.Value      = "Silenced";
                    SilenceState.Id         = true;
                    SilenceState.TransitionTime = this.Time;
                }
              #endif
            
            return StatusCodes.Good;
        }

        /// <summary>		
        /// Activates the alarm.
        /// </summary>
        public virtual StatusCode Activate()
        {
            if (ActiveState == null)
            {
                return StatusCodes.BadNotSupported;
            }
            
            if (ActiveState.Id)
            {
                return StatusCodes.BadInvalidState;
            }
            
            using (NewTransition())
            {
                ActiveState.Value          = "Active";
                ActiveState.Id             = true;
                ActiveState.TransitionTime = this.Time;

                if (this.AutoAcknowledgeMode == AutoAcknowledgeMode.OnActivate)
                {
                    Acknowledge(this.EventId, null, null);
                }
                else
                {
                    ResetAcked();
                }
                        
                  #if (!OPCUA_EXCLUDE_LatchedState)
                    if (LatchedState != null)
                    {
                        LatchedState.Value      = "Latched";
                        LatchedState.Id         = true;
                        LatchedState.TransitionTime = this.Time;
                    }
                  #endif
                   
                  #if (!OPCUA_EXCLUDE_SilenceState)
                    if (SilenceState != null)
                    {
                        SilenceState.Value      = "Not Silenced";
                        SilenceState.Id         = false;
                        SilenceState.TransitionTime = this.Time;
                    }
                  #endif
                
                UpdateActiveEffectiveDisplayName();
                UpdateEnabledEffectiveDisplayName();
            }
            
            return StatusCodes.Good;
        }

        /// <summary>		
        /// Inactivates the alarm.
        /// </summary>
        public virtual StatusCode Inactivate()
        {
            if (ActiveState == null)
            {
                return StatusCodes.BadNotSupported;
            }
            
            if (!ActiveState.Id)
            {
                return StatusCodes.BadInvalidState;
            }
            
            using (NewTransition())
            {
                ActiveState.Value          = "Inactive";
                ActiveState.Id             = false;
                ActiveState.TransitionTime = this.Time;
                
                  #if (!OPCUA_EXCLUDE_ShelvingState)
                if (ShelvingState != null && ShelvingState.CurrentState.Id == ObjectIds.ShelvedStateMachineType_OneShotShelved)
                {
                    Unshelve();
                }
                  #endif // OPCUA_EXCLUDE_ShelvingState
                
                if (this.AutoAcknowledgeMode == AutoAcknowledgeMode.OnInactivate)
                {
                    Acknowledge(this.EventId, null, null);
                }
                
                UpdateActiveEffectiveDisplayName();
                UpdateEnabledEffectiveDisplayName();
            }
            
            return StatusCodes.Good;
        }

        /// <summary>		
        /// Acknowledge and silence on acknowledge
        /// </summary>
        public override StatusCode Acknowledge(byte[] eventId, LocalizedText comment, string clientUserId)
        {
            using (MergeTransitions())
            {
                var statusCode = base.Acknowledge(eventId, comment, clientUserId);
                
                if (statusCode.IsGood())
                {
                    Silence();
                }
                
                return statusCode;
            }
        }

        /// <summary>		
        /// Updates the effective display name and transition time of the EnabledState.
        /// </summary>
        public override void UpdateEnabledEffectiveDisplayName()
        {
            EnabledState.EffectiveTransitionTime = this.Time;
            
              #if (!OPCUA_EXCLUDE_SuppressedState)
            if (SuppressedState != null && SuppressedState.Id)
            {
                EnabledState.EffectiveDisplayName = SuppressedState.EffectiveDisplayName ?? SuppressedState.Value ?? "Suppressed";
                return;
            }   
              #endif
            
              #if (!OPCUA_EXCLUDE_ShelvingState)
            if (ShelvingState != null && ShelvingState.CurrentState.Id != ObjectIds.ShelvedStateMachineType_Unshelved)
            {
                EnabledState.EffectiveDisplayName = ShelvingState.CurrentState.EffectiveDisplayName ?? ShelvingState.CurrentState.Value ?? "Shelved";
                return;
            }
              #endif
            
              #if (!OPCUA_EXCLUDE_OutOfServiceState)
            if (OutOfServiceState != null && OutOfServiceState.Id)
            {
                EnabledState.EffectiveDisplayName = OutOfServiceState.EffectiveDisplayName ?? OutOfServiceState.Value ?? "Out Of Service";
                return;
            }
              #endif
            
            if (AckedState != null && !AckedState.Id)
            {
                EnabledState.EffectiveDisplayName = AckedState.EffectiveDisplayName ?? AckedState.Value ?? "Unacknowledged";
                return;
            }
            
              #if (!OPCUA_EXCLUDE_ConfirmedState)
            if (ConfirmedState != null && !ConfirmedState.Id)
            {
                EnabledState.EffectiveDisplayName = ConfirmedState.EffectiveDisplayName ?? ConfirmedState.Value ?? "Unconfirmed";
                return;
            }
              #endif
            
              #if (!OPCUA_EXCLUDE_ActiveState)
            if (ActiveState != null && ActiveState.Id)
            {
                EnabledState.EffectiveDisplayName = ActiveState.EffectiveDisplayName ?? ActiveState.Value ?? "Active";
                return;
            }
              #endif
            
            if (LatchedState != null && LatchedState.Id)
            {
                EnabledState.EffectiveDisplayName = LatchedState.EffectiveDisplayName ?? LatchedState.Value ?? "Latched";
                return;
            }

            EnabledState.EffectiveDisplayName = EnabledState.Value;
        }

        /// <summary>		
        /// Updates the effective display name and transition time of the ActiveState.
        /// </summary>
        public virtual void UpdateActiveEffectiveDisplayName()
        {
            ActiveState.EffectiveTransitionTime = this.Time;
            ActiveState.EffectiveDisplayName = ActiveState.Value;
        }

        /// <summary>
        /// Updates the retain property based on the current alarm state.
        /// </summary>
        public override void UpdateRetain()
        {
              #if OPCUA_EXCLUDE_Retain
            // nothing to do.
              #else
            if (EnabledState.Id)
            {
                // ack is ignored if it is set.
                if (!IsAckedStateIgnored && !AckedState.Id)
                {
                    Retain = true;
                    return;
                }
                
                  #if (!OPCUA_EXCLUDE_ConfirmedState)
                if (ConfirmedState != null && !ConfirmedState.Id)
                {
                    Retain = true;
                    return;
                }
                  #endif
                
                  #if (!OPCUA_EXCLUDE_ActiveState)
                if (ActiveState.Id)
                {
                    Retain = true;
                    return;
                }
                  #endif

                  #if (!OPCUA_EXCLUDE_LatchedState)
                if (LatchedState != null && LatchedState.Id)
                {
                    Retain = true;
                    return;
                }
                  #endif
                Retain = false;
                return;
            }

            Retain = false;
              #endif // OPCUA_EXCLUDE_Retain
        }

        private void UpdateSuppressedOrShelved()
        {
              #if (!OPCUA_EXCLUDE_SuppressedOrShelved)
            if (ShelvingState != null && ShelvingState.CurrentState.Id != ObjectIds.ShelvedStateMachineType_Unshelved)
            {
                SuppressedOrShelved = true;
                return;
            }
              #endif
            
              #if (!OPCUA_EXCLUDE_SuppressedState)
            if (SuppressedState != null && SuppressedState.Id)
            {
                SuppressedOrShelved = true;
                return;
            }
              #endif
            
              #if (!OPCUA_EXCLUDE_OutOfServiceState)
            if (OutOfServiceState != null && OutOfServiceState.Id)
            {
                SuppressedOrShelved = true;
            }
            else
            {
                SuppressedOrShelved = false;
            }
              #endif  
        }
        #endregion

        #region Overridden Methods

        /// <summary>
        /// Performs any actions after the model is activated. 
        /// </summary>
        public override void ActivateModel(RequestContext context)
        {
            if (ShelvingState != null)
            {
                ShelvingState.ParentAlarm = this;
            }

            base.ActivateModel(context);
        }
        
        
        
    	/// <summary>
    	/// Sets the default values of the component variables.
    	/// </summary>
    	protected override void Initialize()
    	{
    		base.Initialize();
    
      #if (!OPCUA_EXCLUDE_ActiveState)
              ActiveState.Value = "Inactive";
              ActiveState.Id    = false;
      #endif
      #if (!OPCUA_EXCLUDE_ShelvingState)
              if (ShelvingState != null)
              {
                  ShelvingState.SwitchToState(ShelvedStateMachineModel.State.Unshelved);
              }
      #endif
      #if (!OPCUA_EXCLUDE_LatchedState)
              if (LatchedState != null)
              {
                  LatchedState.Value = "Unlatched";
                  LatchedState.Id    = false;
              }
      #endif
      #if (!OPCUA_EXCLUDE_OutOfServiceState)
              if (OutOfServiceState != null)
              {
                  OutOfServiceState.Value = "In Service";
                  OutOfServiceState.Id    = false;
              }
      #endif
      #if (!OPCUA_EXCLUDE_SilenceState)
              if (SilenceState != null)
              {
                  SilenceState.Value = "Not Silenced";
                  SilenceState.Id    = false;
              }
      #endif
      #if (!OPCUA_EXCLUDE_SuppressedState)
              if (SuppressedState != null)
              {
                  SuppressedState.Value = "Unsuppressed";
                  SuppressedState.Id    = false;
              }
      #endif
        }        
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the object with default values.
        /// </summary>
        public AlarmConditionModel() : 
            this(null)
        {
        }

        /// <summary>
        /// Initializes the object with the specified template.
        /// </summary>
        public AlarmConditionModel(AlarmConditionModel template) : 
            base(template)
        {
            m_FieldHandles = (template != null) ? template.m_FieldHandles : null;

            if (template == null)
            {
                ActiveState = new TwoStateVariableModel();
                EnabledState = new TwoStateVariableModel();
            }

            else
            {
                ActiveState = new TwoStateVariableModel(template.ActiveState);
                if (template.AudibleEnabled != null)
                {
                    AudibleEnabled = template.AudibleEnabled;
                }

                if (template.AudibleSound != null)
                {
                    AudibleSound = (byte[])template.AudibleSound.Clone();
                }

                EnabledState = new TwoStateVariableModel(template.EnabledState);
                if (template.FirstInGroup != null)
                {
                    FirstInGroup = new AlarmGroupModel(template.FirstInGroup);
                }

                if (template.FirstInGroupFlag != null)
                {
                    FirstInGroupFlag = template.FirstInGroupFlag;
                }

                InputNode = (template.InputNode == null) ? (NodeId)null : (NodeId)template.InputNode.Clone();
                if (template.LatchedState != null)
                {
                    LatchedState = new TwoStateVariableModel(template.LatchedState);
                }

                if (template.MaxTimeShelved != null)
                {
                    MaxTimeShelved = template.MaxTimeShelved;
                }

                if (template.OffDelay != null)
                {
                    OffDelay = template.OffDelay;
                }

                if (template.OnDelay != null)
                {
                    OnDelay = template.OnDelay;
                }

                if (template.OutOfServiceState != null)
                {
                    OutOfServiceState = new TwoStateVariableModel(template.OutOfServiceState);
                }

                if (template.ReAlarmRepeatCount != null)
                {
                    ReAlarmRepeatCount = template.ReAlarmRepeatCount;
                }

                if (template.ReAlarmTime != null)
                {
                    ReAlarmTime = template.ReAlarmTime;
                }

                if (template.ShelvingState != null)
                {
                    ShelvingState = new ShelvedStateMachineModel(template.ShelvingState);
                }

                if (template.SilenceState != null)
                {
                    SilenceState = new TwoStateVariableModel(template.SilenceState);
                }

                SuppressedOrShelved = template.SuppressedOrShelved;
                if (template.SuppressedState != null)
                {
                    SuppressedState = new TwoStateVariableModel(template.SuppressedState);
                }
            }
        }
        #endregion

        #region Public Properties

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public TwoStateVariableModel ActiveState { get; set; }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public System.Nullable<bool> AudibleEnabled
        {
            get
            {
                return m_AudibleEnabled;
            }

            set
            {
                SetField<global::System.Nullable<bool>>(ref m_AudibleEnabled, value, "AudibleEnabled");
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public byte[] AudibleSound
        {
            get
            {
                return m_AudibleSound;
            }

            set
            {
                SetField<byte[]>(ref m_AudibleSound, value, "AudibleSound");
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public new TwoStateVariableModel EnabledState
        {
            get
            {
                return base.EnabledState;
            }

            set
            {
                base.EnabledState = value;
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public AlarmGroupModel FirstInGroup { get; set; }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public System.Nullable<bool> FirstInGroupFlag
        {
            get
            {
                return m_FirstInGroupFlag;
            }

            set
            {
                SetField<global::System.Nullable<bool>>(ref m_FirstInGroupFlag, value, "FirstInGroupFlag");
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public NormeTra.UaBase.NodeId InputNode
        {
            get
            {
                return m_InputNode;
            }

            set
            {
                SetField<NormeTra.UaBase.NodeId>(ref m_InputNode, value, "InputNode");
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public TwoStateVariableModel LatchedState { get; set; }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public System.Nullable<double> MaxTimeShelved
        {
            get
            {
                return m_MaxTimeShelved;
            }

            set
            {
                SetField<global::System.Nullable<double>>(ref m_MaxTimeShelved, value, "MaxTimeShelved");
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public System.Nullable<double> OffDelay
        {
            get
            {
                return m_OffDelay;
            }

            set
            {
                SetField<global::System.Nullable<double>>(ref m_OffDelay, value, "OffDelay");
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public System.Nullable<double> OnDelay
        {
            get
            {
                return m_OnDelay;
            }

            set
            {
                SetField<global::System.Nullable<double>>(ref m_OnDelay, value, "OnDelay");
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public TwoStateVariableModel OutOfServiceState { get; set; }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public System.Nullable<short> ReAlarmRepeatCount
        {
            get
            {
                return m_ReAlarmRepeatCount;
            }

            set
            {
                SetField<global::System.Nullable<short>>(ref m_ReAlarmRepeatCount, value, "ReAlarmRepeatCount");
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public System.Nullable<double> ReAlarmTime
        {
            get
            {
                return m_ReAlarmTime;
            }

            set
            {
                SetField<global::System.Nullable<double>>(ref m_ReAlarmTime, value, "ReAlarmTime");
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ShelvedStateMachineModel ShelvingState { get; set; }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public TwoStateVariableModel SilenceState { get; set; }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public bool SuppressedOrShelved
        {
            get
            {
                return m_SuppressedOrShelved;
            }

            set
            {
                SetField<bool>(ref m_SuppressedOrShelved, value, "SuppressedOrShelved");
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public TwoStateVariableModel SuppressedState { get; set; }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Updates the fields in the event with the current state.
        /// </summary>
        public override void UpdateEvent(GenericEvent e)
        {
            base.UpdateEvent(e);
            
            if (m_FieldHandles == null)
            {
                m_FieldHandles = new FieldHandle();
            }
            
            if (m_FieldHandles.ActiveState == 0)
            {
                m_FieldHandles.ActiveState = e.Manager.CreateFieldHandle("ActiveState");
            }
            
            if (e.Manager.IsSubscribed(m_FieldHandles.ActiveState))
            {
                e.Set(m_FieldHandles.ActiveState, ActiveState.Value);
            }
            
            if (!LocalizedText.IsNullOrEmpty(ActiveState.EffectiveDisplayName))
            {

                if (m_FieldHandles.ActiveState_EffectiveDisplayName == 0)
                {
                    m_FieldHandles.ActiveState_EffectiveDisplayName = e.Manager.CreateFieldHandle(e.ToPath("ActiveState", "EffectiveDisplayName"));
                }
                
                if (e.Manager.IsSubscribed(m_FieldHandles.ActiveState_EffectiveDisplayName))
                {
                    e.Set(m_FieldHandles.ActiveState_EffectiveDisplayName, ActiveState.EffectiveDisplayName);
                }
            }
            
            if (ActiveState.EffectiveTransitionTime != null)
            {

                if (m_FieldHandles.ActiveState_EffectiveTransitionTime == 0)
                {
                    m_FieldHandles.ActiveState_EffectiveTransitionTime = e.Manager.CreateFieldHandle(e.ToPath("ActiveState", "EffectiveTransitionTime"));
                }
                
                if (e.Manager.IsSubscribed(m_FieldHandles.ActiveState_EffectiveTransitionTime))
                {
                    e.Set(m_FieldHandles.ActiveState_EffectiveTransitionTime, (DateTime)ActiveState.EffectiveTransitionTime);
                }
            }
            
            if (!LocalizedText.IsNullOrEmpty(ActiveState.FalseState))
            {

                if (m_FieldHandles.ActiveState_FalseState == 0)
                {
                    m_FieldHandles.ActiveState_FalseState = e.Manager.CreateFieldHandle(e.ToPath("ActiveState", "FalseState"));
                }
                
                if (e.Manager.IsSubscribed(m_FieldHandles.ActiveState_FalseState))
                {
                    e.Set(m_FieldHandles.ActiveState_FalseState, ActiveState.FalseState);
                }
            }
            
            if (m_FieldHandles.ActiveState_Id == 0)
            {
                m_FieldHandles.ActiveState_Id = e.Manager.CreateFieldHandle(e.ToPath("ActiveState", "Id"));
            }
            
            if (e.Manager.IsSubscribed(m_FieldHandles.ActiveState_Id))
            {
                e.Set(m_FieldHandles.ActiveState_Id, ActiveState.Id);
            }
            
            if (ActiveState.TransitionTime != null)
            {

                if (m_FieldHandles.ActiveState_TransitionTime == 0)
                {
                    m_FieldHandles.ActiveState_TransitionTime = e.Manager.CreateFieldHandle(e.ToPath("ActiveState", "TransitionTime"));
                }
                
                if (e.Manager.IsSubscribed(m_FieldHandles.ActiveState_TransitionTime))
                {
                    e.Set(m_FieldHandles.ActiveState_TransitionTime, (DateTime)ActiveState.TransitionTime);
                }
            }
            
            if (!LocalizedText.IsNullOrEmpty(ActiveState.TrueState))
            {

                if (m_FieldHandles.ActiveState_TrueState == 0)
                {
                    m_FieldHandles.ActiveState_TrueState = e.Manager.CreateFieldHandle(e.ToPath("ActiveState", "TrueState"));
                }
                
                if (e.Manager.IsSubscribed(m_FieldHandles.ActiveState_TrueState))
                {
                    e.Set(m_FieldHandles.ActiveState_TrueState, ActiveState.TrueState);
                }
            }
            
            if (AudibleEnabled != null)
            {

                if (m_FieldHandles.AudibleEnabled == 0)
                {
                    m_FieldHandles.AudibleEnabled = e.Manager.CreateFieldHandle("AudibleEnabled");
                }
                
                if (e.Manager.IsSubscribed(m_FieldHandles.AudibleEnabled))
                {
                    e.Set(m_FieldHandles.AudibleEnabled, (bool)AudibleEnabled);
                }
            }
            
            if (AudibleSound != null)
            {

                if (m_FieldHandles.AudibleSound == 0)
                {
                    m_FieldHandles.AudibleSound = e.Manager.CreateFieldHandle("AudibleSound");
                }
                
                if (e.Manager.IsSubscribed(m_FieldHandles.AudibleSound))
                {
                    e.Set(m_FieldHandles.AudibleSound, AudibleSound);
                }
            }

            if (FirstInGroupFlag != null)
            {

                if (m_FieldHandles.FirstInGroupFlag == 0)
                {
                    m_FieldHandles.FirstInGroupFlag = e.Manager.CreateFieldHandle("FirstInGroupFlag");
                }
                
                if (e.Manager.IsSubscribed(m_FieldHandles.FirstInGroupFlag))
                {
                    e.Set(m_FieldHandles.FirstInGroupFlag, (bool)FirstInGroupFlag);
                }
            }
            
            if (m_FieldHandles.InputNode == 0)
            {
                m_FieldHandles.InputNode = e.Manager.CreateFieldHandle("InputNode");
            }
            
            if (e.Manager.IsSubscribed(m_FieldHandles.InputNode))
            {
                e.Set(m_FieldHandles.InputNode, InputNode);
            }
            
            if (LatchedState != null)
            {

                if (m_FieldHandles.LatchedState == 0)
                {
                    m_FieldHandles.LatchedState = e.Manager.CreateFieldHandle("LatchedState");
                }
                
                if (e.Manager.IsSubscribed(m_FieldHandles.LatchedState))
                {
                    e.Set(m_FieldHandles.LatchedState, LatchedState.Value);
                }
                
                if (!LocalizedText.IsNullOrEmpty(LatchedState.FalseState))
                {

                    if (m_FieldHandles.LatchedState_FalseState == 0)
                    {
                        m_FieldHandles.LatchedState_FalseState = e.Manager.CreateFieldHandle(e.ToPath("LatchedState", "FalseState"));
                    }
                    
                    if (e.Manager.IsSubscribed(m_FieldHandles.LatchedState_FalseState))
                    {
                        e.Set(m_FieldHandles.LatchedState_FalseState, LatchedState.FalseState);
                    }
                }
                
                if (m_FieldHandles.LatchedState_Id == 0)
                {
                    m_FieldHandles.LatchedState_Id = e.Manager.CreateFieldHandle(e.ToPath("LatchedState", "Id"));
                }
                
                if (e.Manager.IsSubscribed(m_FieldHandles.LatchedState_Id))
                {
                    e.Set(m_FieldHandles.LatchedState_Id, LatchedState.Id);
                }
                
                if (LatchedState.TransitionTime != null)
                {

                    if (m_FieldHandles.LatchedState_TransitionTime == 0)
                    {
                        m_FieldHandles.LatchedState_TransitionTime = e.Manager.CreateFieldHandle(e.ToPath("LatchedState", "TransitionTime"));
                    }
                    
                    if (e.Manager.IsSubscribed(m_FieldHandles.LatchedState_TransitionTime))
                    {
                        e.Set(m_FieldHandles.LatchedState_TransitionTime, (DateTime)LatchedState.TransitionTime);
                    }
                }
                
                if (!LocalizedText.IsNullOrEmpty(LatchedState.TrueState))
                {

                    if (m_FieldHandles.LatchedState_TrueState == 0)
                    {
                        m_FieldHandles.LatchedState_TrueState = e.Manager.CreateFieldHandle(e.ToPath("LatchedState", "TrueState"));
                    }
                    
                    if (e.Manager.IsSubscribed(m_FieldHandles.LatchedState_TrueState))
                    {
                        e.Set(m_FieldHandles.LatchedState_TrueState, LatchedState.TrueState);
                    }
                }
            }
            
            if (MaxTimeShelved != null)
            {

                if (m_FieldHandles.MaxTimeShelved == 0)
                {
                    m_FieldHandles.MaxTimeShelved = e.Manager.CreateFieldHandle("MaxTimeShelved");
                }
                
                if (e.Manager.IsSubscribed(m_FieldHandles.MaxTimeShelved))
                {
                    e.Set(m_FieldHandles.MaxTimeShelved, (double)MaxTimeShelved);
                }
            }
            
            if (OffDelay != null)
            {

                if (m_FieldHandles.OffDelay == 0)
                {
                    m_FieldHandles.OffDelay = e.Manager.CreateFieldHandle("OffDelay");
                }
                
                if (e.Manager.IsSubscribed(m_FieldHandles.OffDelay))
                {
                    e.Set(m_FieldHandles.OffDelay, (double)OffDelay);
                }
            }
            
            if (OnDelay != null)
            {

                if (m_FieldHandles.OnDelay == 0)
                {
                    m_FieldHandles.OnDelay = e.Manager.CreateFieldHandle("OnDelay");
                }
                
                if (e.Manager.IsSubscribed(m_FieldHandles.OnDelay))
                {
                    e.Set(m_FieldHandles.OnDelay, (double)OnDelay);
                }
            }
            
            if (OutOfServiceState != null)
            {

                if (m_FieldHandles.OutOfServiceState == 0)
                {
                    m_FieldHandles.OutOfServiceState = e.Manager.CreateFieldHandle("OutOfServiceState");
                }
                
                if (e.Manager.IsSubscribed(m_FieldHandles.OutOfServiceState))
                {
                    e.Set(m_FieldHandles.OutOfServiceState, OutOfServiceState.Value);
                }
                
                if (!LocalizedText.IsNullOrEmpty(OutOfServiceState.FalseState))
                {

                    if (m_FieldHandles.OutOfServiceState_FalseState == 0)
                    {
                        m_FieldHandles.OutOfServiceState_FalseState = e.Manager.CreateFieldHandle(e.ToPath("OutOfServiceState", "FalseState"));
                    }
                    
                    if (e.Manager.IsSubscribed(m_FieldHandles.OutOfServiceState_FalseState))
                    {
                        e.Set(m_FieldHandles.OutOfServiceState_FalseState, OutOfServiceState.FalseState);
                    }
                }
                
                if (m_FieldHandles.OutOfServiceState_Id == 0)
                {
                    m_FieldHandles.OutOfServiceState_Id = e.Manager.CreateFieldHandle(e.ToPath("OutOfServiceState", "Id"));
                }
                
                if (e.Manager.IsSubscribed(m_FieldHandles.OutOfServiceState_Id))
                {
                    e.Set(m_FieldHandles.OutOfServiceState_Id, OutOfServiceState.Id);
                }
                
                if (OutOfServiceState.TransitionTime != null)
                {

                    if (m_FieldHandles.OutOfServiceState_TransitionTime == 0)
                    {
                        m_FieldHandles.OutOfServiceState_TransitionTime = e.Manager.CreateFieldHandle(e.ToPath("OutOfServiceState", "TransitionTime"));
                    }
                    
                    if (e.Manager.IsSubscribed(m_FieldHandles.OutOfServiceState_TransitionTime))
                    {
                        e.Set(m_FieldHandles.OutOfServiceState_TransitionTime, (DateTime)OutOfServiceState.TransitionTime);
                    }
                }
                
                if (!LocalizedText.IsNullOrEmpty(OutOfServiceState.TrueState))
                {

                    if (m_FieldHandles.OutOfServiceState_TrueState == 0)
                    {
                        m_FieldHandles.OutOfServiceState_TrueState = e.Manager.CreateFieldHandle(e.ToPath("OutOfServiceState", "TrueState"));
                    }
                    
                    if (e.Manager.IsSubscribed(m_FieldHandles.OutOfServiceState_TrueState))
                    {
                        e.Set(m_FieldHandles.OutOfServiceState_TrueState, OutOfServiceState.TrueState);
                    }
                }
            }
            
            if (ReAlarmRepeatCount != null)
            {

                if (m_FieldHandles.ReAlarmRepeatCount == 0)
                {
                    m_FieldHandles.ReAlarmRepeatCount = e.Manager.CreateFieldHandle("ReAlarmRepeatCount");
                }
                
                if (e.Manager.IsSubscribed(m_FieldHandles.ReAlarmRepeatCount))
                {
                    e.Set(m_FieldHandles.ReAlarmRepeatCount, (short)ReAlarmRepeatCount);
                }
            }
            
            if (ReAlarmTime != null)
            {

                if (m_FieldHandles.ReAlarmTime == 0)
                {
                    m_FieldHandles.ReAlarmTime = e.Manager.CreateFieldHandle("ReAlarmTime");
                }
                
                if (e.Manager.IsSubscribed(m_FieldHandles.ReAlarmTime))
                {
                    e.Set(m_FieldHandles.ReAlarmTime, (double)ReAlarmTime);
                }
            }
            
            if (ShelvingState != null)
            {

                
                if (m_FieldHandles.ShelvingState_CurrentState == 0)
                {
                    m_FieldHandles.ShelvingState_CurrentState = e.Manager.CreateFieldHandle(e.ToPath("ShelvingState", "CurrentState"));
                }
                
                if (e.Manager.IsSubscribed(m_FieldHandles.ShelvingState_CurrentState))
                {
                    e.Set(m_FieldHandles.ShelvingState_CurrentState, ShelvingState.CurrentState.Value);
                }
                

                if (m_FieldHandles.ShelvingState_CurrentState_Id == 0)
                {
                    m_FieldHandles.ShelvingState_CurrentState_Id = e.Manager.CreateFieldHandle(e.ToPath("ShelvingState", "CurrentState", "Id"));
                }
                
                if (e.Manager.IsSubscribed(m_FieldHandles.ShelvingState_CurrentState_Id))
                {
                    e.Set(m_FieldHandles.ShelvingState_CurrentState_Id, ShelvingState.CurrentState.Id);
                }
                if (ShelvingState.LastTransition != null)
                {

                    
                    if (m_FieldHandles.ShelvingState_LastTransition == 0)
                    {
                        m_FieldHandles.ShelvingState_LastTransition = e.Manager.CreateFieldHandle(e.ToPath("ShelvingState", "LastTransition"));
                    }
                    
                    if (e.Manager.IsSubscribed(m_FieldHandles.ShelvingState_LastTransition))
                    {
                        e.Set(m_FieldHandles.ShelvingState_LastTransition, ShelvingState.LastTransition.Value);
                    }
                    

                    if (m_FieldHandles.ShelvingState_LastTransition_Id == 0)
                    {
                        m_FieldHandles.ShelvingState_LastTransition_Id = e.Manager.CreateFieldHandle(e.ToPath("ShelvingState", "LastTransition", "Id"));
                    }
                    
                    if (e.Manager.IsSubscribed(m_FieldHandles.ShelvingState_LastTransition_Id))
                    {
                        e.Set(m_FieldHandles.ShelvingState_LastTransition_Id, ShelvingState.LastTransition.Id);
                    }
                    if (ShelvingState.LastTransition.TransitionTime != null)
                    {

                        if (m_FieldHandles.ShelvingState_LastTransition_TransitionTime == 0)
                        {
                            m_FieldHandles.ShelvingState_LastTransition_TransitionTime = e.Manager.CreateFieldHandle(e.ToPath("ShelvingState", "LastTransition", "TransitionTime"));
                        }
                        
                        if (e.Manager.IsSubscribed(m_FieldHandles.ShelvingState_LastTransition_TransitionTime))
                        {
                            e.Set(m_FieldHandles.ShelvingState_LastTransition_TransitionTime, (DateTime)ShelvingState.LastTransition.TransitionTime);
                        }
                    }
                }
                

                if (m_FieldHandles.ShelvingState_UnshelveTime == 0)
                {
                    m_FieldHandles.ShelvingState_UnshelveTime = e.Manager.CreateFieldHandle(e.ToPath("ShelvingState", "UnshelveTime"));
                }
                
                if (e.Manager.IsSubscribed(m_FieldHandles.ShelvingState_UnshelveTime))
                {
                    e.Set(m_FieldHandles.ShelvingState_UnshelveTime, (double)ShelvingState.UnshelveTime);
                }
            }
            
            if (SilenceState != null)
            {

                if (m_FieldHandles.SilenceState == 0)
                {
                    m_FieldHandles.SilenceState = e.Manager.CreateFieldHandle("SilenceState");
                }
                
                if (e.Manager.IsSubscribed(m_FieldHandles.SilenceState))
                {
                    e.Set(m_FieldHandles.SilenceState, SilenceState.Value);
                }
                
                if (!LocalizedText.IsNullOrEmpty(SilenceState.FalseState))
                {

                    if (m_FieldHandles.SilenceState_FalseState == 0)
                    {
                        m_FieldHandles.SilenceState_FalseState = e.Manager.CreateFieldHandle(e.ToPath("SilenceState", "FalseState"));
                    }
                    
                    if (e.Manager.IsSubscribed(m_FieldHandles.SilenceState_FalseState))
                    {
                        e.Set(m_FieldHandles.SilenceState_FalseState, SilenceState.FalseState);
                    }
                }
                
                if (m_FieldHandles.SilenceState_Id == 0)
                {
                    m_FieldHandles.SilenceState_Id = e.Manager.CreateFieldHandle(e.ToPath("SilenceState", "Id"));
                }
                
                if (e.Manager.IsSubscribed(m_FieldHandles.SilenceState_Id))
                {
                    e.Set(m_FieldHandles.SilenceState_Id, SilenceState.Id);
                }
                
                if (SilenceState.TransitionTime != null)
                {

                    if (m_FieldHandles.SilenceState_TransitionTime == 0)
                    {
                        m_FieldHandles.SilenceState_TransitionTime = e.Manager.CreateFieldHandle(e.ToPath("SilenceState", "TransitionTime"));
                    }
                    
                    if (e.Manager.IsSubscribed(m_FieldHandles.SilenceState_TransitionTime))
                    {
                        e.Set(m_FieldHandles.SilenceState_TransitionTime, (DateTime)SilenceState.TransitionTime);
                    }
                }
                
                if (!LocalizedText.IsNullOrEmpty(SilenceState.TrueState))
                {

                    if (m_FieldHandles.SilenceState_TrueState == 0)
                    {
                        m_FieldHandles.SilenceState_TrueState = e.Manager.CreateFieldHandle(e.ToPath("SilenceState", "TrueState"));
                    }
                    
                    if (e.Manager.IsSubscribed(m_FieldHandles.SilenceState_TrueState))
                    {
                        e.Set(m_FieldHandles.SilenceState_TrueState, SilenceState.TrueState);
                    }
                }
            }

            if (m_FieldHandles.SuppressedOrShelved == 0)
            {
                m_FieldHandles.SuppressedOrShelved = e.Manager.CreateFieldHandle("SuppressedOrShelved");
            }
            
            if (e.Manager.IsSubscribed(m_FieldHandles.SuppressedOrShelved))
            {
                e.Set(m_FieldHandles.SuppressedOrShelved, SuppressedOrShelved);
            }
            
            if (SuppressedState != null)
            {

                if (m_FieldHandles.SuppressedState == 0)
                {
                    m_FieldHandles.SuppressedState = e.Manager.CreateFieldHandle("SuppressedState");
                }
                
                if (e.Manager.IsSubscribed(m_FieldHandles.SuppressedState))
                {
                    e.Set(m_FieldHandles.SuppressedState, SuppressedState.Value);
                }
                
                if (!LocalizedText.IsNullOrEmpty(SuppressedState.FalseState))
                {

                    if (m_FieldHandles.SuppressedState_FalseState == 0)
                    {
                        m_FieldHandles.SuppressedState_FalseState = e.Manager.CreateFieldHandle(e.ToPath("SuppressedState", "FalseState"));
                    }
                    
                    if (e.Manager.IsSubscribed(m_FieldHandles.SuppressedState_FalseState))
                    {
                        e.Set(m_FieldHandles.SuppressedState_FalseState, SuppressedState.FalseState);
                    }
                }
                
                if (m_FieldHandles.SuppressedState_Id == 0)
                {
                    m_FieldHandles.SuppressedState_Id = e.Manager.CreateFieldHandle(e.ToPath("SuppressedState", "Id"));
                }
                
                if (e.Manager.IsSubscribed(m_FieldHandles.SuppressedState_Id))
                {
                    e.Set(m_FieldHandles.SuppressedState_Id, SuppressedState.Id);
                }
                
                if (SuppressedState.TransitionTime != null)
                {

                    if (m_FieldHandles.SuppressedState_TransitionTime == 0)
                    {
                        m_FieldHandles.SuppressedState_TransitionTime = e.Manager.CreateFieldHandle(e.ToPath("SuppressedState", "TransitionTime"));
                    }
                    
                    if (e.Manager.IsSubscribed(m_FieldHandles.SuppressedState_TransitionTime))
                    {
                        e.Set(m_FieldHandles.SuppressedState_TransitionTime, (DateTime)SuppressedState.TransitionTime);
                    }
                }
                
                if (!LocalizedText.IsNullOrEmpty(SuppressedState.TrueState))
                {

                    if (m_FieldHandles.SuppressedState_TrueState == 0)
                    {
                        m_FieldHandles.SuppressedState_TrueState = e.Manager.CreateFieldHandle(e.ToPath("SuppressedState", "TrueState"));
                    }
                    
                    if (e.Manager.IsSubscribed(m_FieldHandles.SuppressedState_TrueState))
                    {
                        e.Set(m_FieldHandles.SuppressedState_TrueState, SuppressedState.TrueState);
                    }
                }
            }
        }
        #endregion
        
        #region Handle Management
        private class FieldHandle
		{
            public int ActiveState;
            
            public int ActiveState_EffectiveDisplayName;
            
            public int ActiveState_EffectiveTransitionTime;
            
            public int ActiveState_FalseState;
            
            public int ActiveState_Id;
            
            public int ActiveState_TransitionTime;
            
            public int ActiveState_TrueState;
            
            public int AudibleEnabled;
            
            public int AudibleSound;
            
            public int FirstInGroupFlag;
            
            public int InputNode;
            
            public int LatchedState;
            
            public int LatchedState_FalseState;
            
            public int LatchedState_Id;
            
            public int LatchedState_TransitionTime;
            
            public int LatchedState_TrueState;
            
            public int MaxTimeShelved;
            
            public int OffDelay;
            
            public int OnDelay;
            
            public int OutOfServiceState;
            
            public int OutOfServiceState_FalseState;
            
            public int OutOfServiceState_Id;
            
            public int OutOfServiceState_TransitionTime;
            
            public int OutOfServiceState_TrueState;
            
            public int ReAlarmRepeatCount;
            
            public int ReAlarmTime;
            
            public int ShelvingState_CurrentState;
            
            public int ShelvingState_CurrentState_Id;
            
            public int ShelvingState_LastTransition;
            
            public int ShelvingState_LastTransition_Id;
            
            public int ShelvingState_LastTransition_TransitionTime;
            
            public int ShelvingState_UnshelveTime;
            
            public int SilenceState;
            
            public int SilenceState_FalseState;
            
            public int SilenceState_Id;
            
            public int SilenceState_TransitionTime;
            
            public int SilenceState_TrueState;
            
            public int SuppressedOrShelved;
            
            public int SuppressedState;
            
            public int SuppressedState_FalseState;
            
            public int SuppressedState_Id;
            
            public int SuppressedState_TransitionTime;
            
            public int SuppressedState_TrueState;
        }
        #endregion
        
        #region IMethodDispatcher Members
        /// <summary>
        /// Returns the method dispatcher for the specified method.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="methodId">The method id.</param>
        /// <returns>The method dispatcher.</returns>
        public override CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
        {
            return new CallMethodEventHandler(DispatchMethod);
        }

        /// <summary>
        /// Dispatches a Call request.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="methodHandle">The method being called.</param>
        /// <param name="inputArguments">The input arguments.</param>
        /// <param name="inputArgumentResults">The results for the arguments.</param>
        /// <param name="outputArguments">The output arguments.</param>
        /// <returns>Any error.</returns>
        public override StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<Variant> outputArguments)
        {
            IAlarmConditionMethods  target = this.ConditionMethods as IAlarmConditionMethods;
            
            if (target == null) 
            {
                target = this as IAlarmConditionMethods;
            }
            
            // Without an alarm handler the alarm methods are refused, while the inherited condition
            // methods still go to the base dispatcher.
            if (target == null &&
                methodHandle.MethodDeclarationId != MethodIds.ConditionType_AddComment &&
                methodHandle.MethodDeclarationId != MethodIds.ConditionType_Disable &&
                methodHandle.MethodDeclarationId != MethodIds.ConditionType_Enable &&
                methodHandle.MethodDeclarationId != MethodIds.AcknowledgeableConditionType_Acknowledge &&
                methodHandle.MethodDeclarationId != MethodIds.AcknowledgeableConditionType_Confirm)
            {
                return StatusCodes.BadUserAccessDenied;
            }
                        
            if (methodHandle.MethodDeclarationId == MethodIds.AlarmConditionType_GetGroupMemberships)
            {
                NodeId[] groups;
                StatusCode result = target.GetGroupMemberships(
                            context,
                            this,
                            out groups);
                            
                if (result.IsGood())
                {
                    outputArguments[0] = new Variant((IEnumerable<NodeId>)groups);
                }
                
                return result;
            }            



            if (methodHandle.MethodDeclarationId == MethodIds.AlarmConditionType_PlaceInService)
            {
                StatusCode result = target.PlaceInService(
                            context,
                            this);
                
                return result;
            }            


            if (methodHandle.MethodDeclarationId == MethodIds.AlarmConditionType_PlaceInService2)
            {
                StatusCode result = target.PlaceInService2(
                            context,
                            this,
                            inputArguments[0].ToLocalizedText());
                
                return result;
            }            


            if (methodHandle.MethodDeclarationId == MethodIds.AlarmConditionType_RemoveFromService)
            {
                StatusCode result = target.RemoveFromService(
                            context,
                            this);
                
                return result;
            }            


            if (methodHandle.MethodDeclarationId == MethodIds.AlarmConditionType_RemoveFromService2)
            {
                StatusCode result = target.RemoveFromService2(
                            context,
                            this,
                            inputArguments[0].ToLocalizedText());
                
                return result;
            }            


            if (methodHandle.MethodDeclarationId == MethodIds.AlarmConditionType_Reset)
            {
                StatusCode result = target.Reset(
                            context,
                            this);
                
                return result;
            }            


            if (methodHandle.MethodDeclarationId == MethodIds.AlarmConditionType_Reset2)
            {
                StatusCode result = target.Reset2(
                            context,
                            this,
                            inputArguments[0].ToLocalizedText());
                
                return result;
            }            


            if (methodHandle.MethodDeclarationId == MethodIds.AlarmConditionType_Silence)
            {
                StatusCode result = target.Silence(
                            context,
                            this);
                
                return result;
            }            


            if (methodHandle.MethodDeclarationId == MethodIds.AlarmConditionType_Suppress)
            {
                StatusCode result = target.Suppress(
                            context,
                            this);
                
                return result;
            }            


            if (methodHandle.MethodDeclarationId == MethodIds.AlarmConditionType_Suppress2)
            {
                StatusCode result = target.Suppress2(
                            context,
                            this,
                            inputArguments[0].ToLocalizedText());
                
                return result;
            }            


            if (methodHandle.MethodDeclarationId == MethodIds.AlarmConditionType_Unsuppress)
            {
                StatusCode result = target.Unsuppress(
                            context,
                            this);
                
                return result;
            }            


            if (methodHandle.MethodDeclarationId == MethodIds.AlarmConditionType_Unsuppress2)
            {
                StatusCode result = target.Unsuppress2(
                            context,
                            this,
                            inputArguments[0].ToLocalizedText());
                
                return result;
            }            


            return base.DispatchMethod(
                context,
                methodHandle,
                inputArguments,
                inputArgumentResults,
                outputArguments);
        }
        #endregion
    }
    #endregion
}
