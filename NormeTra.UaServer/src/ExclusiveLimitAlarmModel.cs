/*
 * Decides which of four mutually exclusive limit states a value falls into and drives the alarm
 * through it. Evaluate compares the value with the limits, deadbands and severities inherited from
 * LimitAlarmModel, picks a state and severity, and on a change saves the old severity before
 * calling SetLimitState. SetLimitState moves LimitState, stamps the transition time and keeps
 * ActiveState in step: a limit state means active, and no state means inactive. UpdateEvent adds
 * the LimitState fields to outgoing events through field handles that are created once and shared
 * with any template.
 */
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
  /// <summary>
  /// The type for objects that represent a mutually exclusive Alarm condition.
  /// </summary>
  [UaTypeDefinition(NodeId = 9341u, NamespaceUri = "http://opcfoundation.org/UA/")]
  public class ExclusiveLimitAlarmModel : LimitAlarmModel
  {
    /// <summary>
    /// Checks run in the order HighHigh, LowLow, High, Low, so a value past both HighHighLimit and
    /// HighLimit lands in HighHigh. A null limit never matches. A deadband only widens the band the
    /// alarm is already in: with HighHighLimit 90 and HighHighDeadband 5, a value of 87 keeps a
    /// HighHigh alarm in HighHigh but does not lift a High alarm into it.
    /// </summary>
    public override void Evaluate(double value)
    {
      var priorState = LimitState.InternalState;
      ushort newPriority;
      ExclusiveLimitStateMachineModel.State? newState;
      // A disabled alarm always falls back to no limit state and severity 100, whatever the value.
      if (!EnabledState.Id)
      {
        newState = null;
        newPriority = 100;
      }
      else if ((value >= HighHighLimit.GetValueOrDefault() && HighHighLimit != null ||
                (priorState == ExclusiveLimitStateMachineModel.State.HighHigh && HighHighDeadband != null && HighHighLimit != null && value >= HighHighLimit - HighHighDeadband)))
      {
        newState = ExclusiveLimitStateMachineModel.State.HighHigh;
        // With no configured severity, the outer bands default to 900 and the inner bands to 700.
        newPriority = SeverityHighHigh ?? 900;
      }
      else if ((value <= LowLowLimit.GetValueOrDefault() && LowLowLimit != null ||
                (priorState == ExclusiveLimitStateMachineModel.State.LowLow && LowLowDeadband != null && LowLowLimit != null && value <= LowLowLimit + LowLowDeadband)))
      {
        newState = ExclusiveLimitStateMachineModel.State.LowLow;
        newPriority = SeverityLowLow ?? 900;
      }
      else if ((value >= HighLimit.GetValueOrDefault() && HighLimit != null ||
                (priorState == ExclusiveLimitStateMachineModel.State.High && HighDeadband != null && HighLimit != null && value >= HighLimit - HighDeadband)))
      {
        newState = ExclusiveLimitStateMachineModel.State.High;
        newPriority = SeverityHigh ?? 700;
      }
      else if ((value <= LowLimit.GetValueOrDefault() && LowLimit != null ||
                (priorState == ExclusiveLimitStateMachineModel.State.Low && LowDeadband != null && LowLimit != null && value <= LowLimit + LowDeadband)))
      {
        newState = ExclusiveLimitStateMachineModel.State.Low;
        newPriority = SeverityLow ?? 700;
      }
      else
      {
        newState = null;
        newPriority = 100;
      }

      //if transition did occur
      if (priorState != newState)
      {
        using (var transition = NewTransition())
        {
          // The old Severity is copied to LastSeverity and stamped with Time before the new value
          // overwrites it; if these steps were swapped, LastSeverity would receive the new value.
          LastSeverity.Value = Severity;
          LastSeverity.SourceTimestamp = Time;
          Severity = newPriority;
          // The returned status is not checked; because newState differs from priorState, the
          // same-state rejection does not apply here.
          SetLimitState(newState);
        }
      }
    }

    /// <summary>
    /// This sets the LimitState value.
    /// </summary>
    /// <param name="state">The state (must be a <see cref="ExclusiveLimitStateMachineModel.State"/>)</param>
    /// <returns>SetState result codes as per Part 9. (Also Bad_NotSupported if LimitState was null, but this shouldn't occur).</returns>
    public StatusCode SetLimitState(ExclusiveLimitStateMachineModel.State? state)
    {
      if (LimitState == null)
      {
        return StatusCodes.BadNotSupported;
      }
      // A request for the current state again is refused, so no transition is recorded without a
      // change.
      if (LimitState.InternalState == state)
      {
        return StatusCodes.BadInvalidState;
      }

      using (var transition = NewTransition())
      {
        LimitState.SwitchToState(state);

        // If last transition, set the transition time
        if (LimitState.LastTransition != null)
        {
          LimitState.LastTransition.TransitionTime = Time;
        }

        // check if still active
        if (state == null && ActiveState.Id)
        {
          Inactivate();
        }
        else if (state != null && !ActiveState.Id)
        {
          Activate();
        }
        else
        {
          UpdateActiveEffectiveDisplayName();
          UpdateEnabledEffectiveDisplayName();
        }
      }

      return StatusCodes.Good;
    }

    /// <summary>
    /// Uses the current limit state's name as ActiveState's effective display name, stamped with
    /// Time. With no LimitState, or a null current state id, it defers to the base class.
    /// </summary>
    public override void UpdateActiveEffectiveDisplayName()
    {
      if (LimitState != null && !NodeId.IsNull(LimitState.CurrentState.Id))
      {
        ActiveState.EffectiveTransitionTime = Time;
        ActiveState.EffectiveDisplayName = LimitState.CurrentState.Value;
      }
      else
      {
        base.UpdateActiveEffectiveDisplayName();
      }
    }

    public ExclusiveLimitAlarmModel() : this(null) { }

    public ExclusiveLimitAlarmModel(ExclusiveLimitAlarmModel template) : base(template)
    {
      // The FieldHandle object is shared by reference with the template, so handles created by
      // either instance are reused by both.
      m_FieldHandles = template != null ? template.m_FieldHandles : null;

      // New ActiveState and LimitState objects are built from the template's ones, so each
      // instance owns its own state objects.
      if (template != null)
      {
        ActiveState = new TwoStateVariableModel(template.ActiveState);
        LimitState = new ExclusiveLimitStateMachineModel(template.LimitState);
      }
      else
      {
        ActiveState = new TwoStateVariableModel();
        LimitState = new ExclusiveLimitStateMachineModel();
      }
    }

    /// <summary>
    /// Holds one event field handle per LimitState path; zero means the handle has not been created
    /// yet.
    /// </summary>
    private class FieldHandle
    {
      public int LimitState_CurrentState;
      public int LimitState_CurrentState_Id;
      public int LimitState_LastTransition;
      public int LimitState_LastTransition_Id;
      public int LimitState_LastTransition_TransitionTime;
    }

    private FieldHandle m_FieldHandles;

    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public new TwoStateVariableModel ActiveState
    {
      get { return base.ActiveState; }
      set { base.ActiveState = value; }
    }

    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public ExclusiveLimitStateMachineModel LimitState { get; set; }

    /// <summary>
    /// Base fields are set first. Each handle is created on the first event that reaches it, and a
    /// value is written only when the manager reports that field as subscribed. LastTransition
    /// fields, and its TransitionTime, are handled only when present, so their handles stay zero
    /// until then.
    /// </summary>
    public override void UpdateEvent(GenericEvent e)
    {
      base.UpdateEvent(e);

      if (m_FieldHandles == null)
      {
        m_FieldHandles = new FieldHandle();
      }
      if (m_FieldHandles.LimitState_CurrentState == 0)
      {
        m_FieldHandles.LimitState_CurrentState = e.Manager.CreateFieldHandle(e.ToPath("LimitState", "CurrentState"));
      }
      if (e.Manager.IsSubscribed(m_FieldHandles.LimitState_CurrentState))
      {
        e.Set(m_FieldHandles.LimitState_CurrentState, LimitState.CurrentState.Value);
      }
      if (m_FieldHandles.LimitState_CurrentState_Id == 0)
      {
        m_FieldHandles.LimitState_CurrentState_Id = e.Manager.CreateFieldHandle(e.ToPath("LimitState", "CurrentState", "Id"));
      }
      if (e.Manager.IsSubscribed(m_FieldHandles.LimitState_CurrentState_Id))
      {
        e.Set(m_FieldHandles.LimitState_CurrentState_Id, LimitState.CurrentState.Id);
      }
      if (LimitState.LastTransition != null)
      {
        if (m_FieldHandles.LimitState_LastTransition == 0)
        {
          m_FieldHandles.LimitState_LastTransition = e.Manager.CreateFieldHandle(e.ToPath("LimitState", "LastTransition"));
        }
        if (e.Manager.IsSubscribed(m_FieldHandles.LimitState_LastTransition))
        {
          e.Set(m_FieldHandles.LimitState_LastTransition, LimitState.LastTransition.Value);
        }
        if (m_FieldHandles.LimitState_LastTransition_Id == 0)
        {
          m_FieldHandles.LimitState_LastTransition_Id = e.Manager.CreateFieldHandle(e.ToPath("LimitState", "LastTransition", "Id"));
        }
        if (e.Manager.IsSubscribed(m_FieldHandles.LimitState_LastTransition_Id))
        {
          e.Set(m_FieldHandles.LimitState_LastTransition_Id, LimitState.LastTransition.Id);
        }
        if (LimitState.LastTransition.TransitionTime != null)
        {
          if (m_FieldHandles.LimitState_LastTransition_TransitionTime == 0)
          {
            m_FieldHandles.LimitState_LastTransition_TransitionTime = e.Manager.CreateFieldHandle(e.ToPath("LimitState", "LastTransition", "TransitionTime"));
          }
          if (e.Manager.IsSubscribed(m_FieldHandles.LimitState_LastTransition_TransitionTime))
          {
            e.Set(m_FieldHandles.LimitState_LastTransition_TransitionTime, LimitState.LastTransition.TransitionTime.Value);
          }
        }
      }
    }
  }
}
