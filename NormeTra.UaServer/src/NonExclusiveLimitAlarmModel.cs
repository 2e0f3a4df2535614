/*
 * Evaluates a measured value against up to four optional limit states (HighHigh, LowLow, High,
 * Low), each of which is set true or false on its own, so several can be active together. Evaluate
 * works out each present state's new value with deadband hysteresis and takes the highest severity
 * among them. It returns early when no state flips, and otherwise applies the changes inside a
 * transition before activating or inactivating the alarm. UpdateEvent copies each present state
 * and its subfields into an event, creating field handles lazily in a FieldHandle object that
 * copies made from a template share.
 */
#region Using directives
using System;
using NormeTra.UaBase;
using NormeTra.UaServer;
#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// A type that represents limit alarms where the exclusivity of the Limit States is not required.
    /// </summary>
    [UaTypeDefinition(NodeId = ObjectTypes.NonExclusiveLimitAlarmType, NamespaceUri = Namespaces.OpcUa)]
    public class NonExclusiveLimitAlarmModel : LimitAlarmModel
    {
        #region Overridden Methods
        /// <summary>
        /// Evaluate the state of the node after the value changes.
        /// </summary>
        public override void Evaluate(double value)
        {
            // check if the alarm is disabled.
            bool enabled = EnabledState.Id;

            // the severity for the new state.
            ushort severity = 0;

            // check the limits.
            bool? highHighOutput = default;
            // A limit state that is absent leaves its output null, so the change check below
            // compares null with null and finds no difference for it.
            bool? lowLowOutput = default;
            bool? highOutput = default;
            bool? lowOutput = default;

            // A missing HighHighState means this limit is not configured at all, so it adds
            // nothing to the severity and takes no part in the transition.
            if (HighHighState != null)
            {
                // The state becomes or stays active once the value reaches the limit. An already
                // active state is held until the value drops below limit minus deadband. Example:
                // limit 100 and deadband 5 with the state active: 97 keeps it active and 94 clears
                // it. With the state inactive, 97 does not activate it. The deadband branch runs
                // only when both the deadband and the limit are non-null. A disabled alarm forces
                // the output to false.
                if (enabled && ((value >= HighHighLimit) || (HighHighState.Id && ((HighHighDeadband != null && HighHighLimit != null) && value >= HighHighLimit - HighHighDeadband))))
                {
                    highHighOutput = true;
                    // An active state adds its configured severity to the running maximum, or 900
                    // when none is set.
                    severity = Math.Max(severity, SeverityHighHigh ?? (ushort)900);
                }
                else
                {
                    highHighOutput = false;
                    // A present but inactive state still raises the severity to at least 100. As a
                    // result, a disabled alarm with any configured limit ends up at 100, and one
                    // with no limits configured ends up at 0.
                    severity = Math.Max(severity, (ushort)100);
                }
            }

            if (LowLowState != null)
            {
                // This is the mirror of the HighHigh test. Example: LowLowLimit 10 and deadband 2
                // with the state active: 11.5 keeps it active (11.5 <= 12) and 12.5 clears it.
                if (enabled && ((value <= LowLowLimit) || (LowLowState.Id && ((LowLowDeadband != null && LowLowLimit != null) && value <= LowLowLimit + LowLowDeadband))))
                {
                    lowLowOutput = true;
                    // Severities combine by maximum, not by the order of the checks. For example,
                    // LowLow active at the default 900 together with High active at 700 gives 900.
                    severity = Math.Max(severity, SeverityLowLow ?? (ushort)900);
                }
                else
                {
                    lowLowOutput = false;
                    severity = Math.Max(severity, (ushort)100);
                }
            }

            if (HighState != null)
            {
                if (enabled && ((value >= HighLimit) || (HighState.Id && ((HighDeadband != null && HighLimit != null) && value >= HighLimit - HighDeadband))))
                {
                    highOutput = true;
                    // High and Low default to 700 when no severity is configured, which is below
                    // the HighHigh and LowLow default of 900.
                    severity = Math.Max(severity, SeverityHigh ?? (ushort)700);
                }
                else
                {
                    highOutput = false;
                    severity = Math.Max(severity, (ushort)100);
                }
            }

            if (LowState != null)
            {
                // Low uses the same hysteresis as LowLow, with LowLimit plus LowDeadband as the
                // release point.
                if (enabled && ((value <= LowLimit) || (LowState.Id && ((LowDeadband != null && LowLimit != null) && value <= LowLimit + LowDeadband))))
                {
                    lowOutput = true;
                    severity = Math.Max(severity, SeverityLow ?? (ushort)700);
                }
                else
                {
                    lowOutput = false;
                    // After all four checks, severity holds the maximum contribution from the
                    // states that are present.
                    severity = Math.Max(severity, (ushort)100);
                }
            }

            // see if anything has changed.
            if (highHighOutput == HighHighState?.Id &&
                lowLowOutput == LowLowState?.Id &&
                highOutput == HighState?.Id &&
                lowOutput == LowState?.Id)
            {
                // When no limit state flips, nothing is written: Severity, LastSeverity and every
                // TransitionTime keep their previous values, even if the severity computed above
                // is different.
                return;
            }

            // implement state management.
            using (var transition = NewTransition())
            {
                // This branch is entered only when HighHighState exists, because a null state
                // makes both sides null and therefore equal.
                if (highHighOutput != HighHighState?.Id)
                {
                    if (highHighOutput == true)
                    {
                        HighHighState.Id = true;
                        // Value carries the display text that UpdateEvent later sends as the
                        // HighHighState field.
                        HighHighState.Value = "HighHigh active";
                    }
                    else
                    {
                        HighHighState.Id = false;
                        HighHighState.Value = "HighHigh inactive";
                    }

                    // TransitionTime is stamped only for states that actually flipped, so states
                    // left unchanged keep their earlier time.
                    HighHighState.TransitionTime = Time;
                }

                // The LowLow update follows the same pattern as HighHigh and is likewise skipped
                // when LowLowState is absent.
                if (lowLowOutput != LowLowState?.Id)
                {
                    if (lowLowOutput == true)
                    {
                        LowLowState.Id = true;
                        LowLowState.Value = "LowLow active";
                    }
                    else
                    {
                        LowLowState.Id = false;
                        LowLowState.Value = "LowLow inactive";
                    }

                    // This uses the same Time value as every other state change in this
                    // transition, so all flips in one evaluation share a single timestamp.
                    LowLowState.TransitionTime = Time;
                }

                // The High update changes only HighState, and never touches HighHigh; this is what
                // lets both be active together.
                if (highOutput != HighState?.Id)
                {
                    if (highOutput == true)
                    {
                        HighState.Id = true;
                        HighState.Value = "High active";
                    }
                    else
                    {
                        HighState.Id = false;
                        HighState.Value = "High inactive";
                    }

                    // As with the other states, the time is stamped only on a flip.
                    HighState.TransitionTime = Time;
                }

                // The Low update is the last of the four independent flips, and it is skipped when
                // LowState is absent.
                if (lowOutput != LowState?.Id)
                {
                    if (lowOutput == true)
                    {
                        LowState.Id = true;
                        LowState.Value = "Low active";
                    }
                    else
                    {
                        LowState.Id = false;
                        LowState.Value = "Low inactive";
                    }

                    // This is the last per-limit update before the overall severity and active
                    // state are handled.
                    LowState.TransitionTime = Time;
                }

                // The previous Severity must be captured into LastSeverity before it is
                // overwritten, otherwise LastSeverity would repeat the new value.
                LastSeverity.Value = Severity;
                LastSeverity.SourceTimestamp = Time;
                // Severity changes here only when at least one limit state flipped.
                Severity = severity;

                // transition to acitve state
                if (highHighOutput == true || lowLowOutput == true || highOutput == true || lowOutput == true)
                {
                    // The alarm moves to active only when at least one limit is active and the
                    // alarm was not active before. The return still disposes the transition,
                    // because it sits inside the using block.
                    if (!ActiveState.Id)
                    {
                        // In this path the display-name updates at the end of the block are
                        // skipped.
                        Activate();
                        return;
                    }
                }
                // transition to inacitve state
                else
                {
                    // The alarm becomes inactive only when every present limit is false and it was
                    // active before.
                    if (ActiveState.Id)
                    {
                        Inactivate();
                        return;
                    }
                }

                // This line is reached when the overall active state does not change but some
                // limit flipped. Example: High was already active and HighHigh now becomes active
                // as well.
                UpdateActiveEffectiveDisplayName();
                UpdateEnabledEffectiveDisplayName();
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public NonExclusiveLimitAlarmModel() : this(null)
        {
            /* intentionally empty */
        }

        /// <summary>
        /// Initializes a new instance from a template.
        /// </summary>
        public NonExclusiveLimitAlarmModel(NonExclusiveLimitAlarmModel template) : base(template)
        {
            // Without a template, a fresh ActiveState is created and all four limit states stay
            // null, so Evaluate ignores them until they are assigned.
            if (template == null)
            {
                ActiveState = new TwoStateVariableModel();
            }
            else
            {
                // ActiveState is built through the TwoStateVariableModel template constructor
                // instead of sharing the template's instance.
                ActiveState = new TwoStateVariableModel(template.ActiveState);

                // This copies a reference to the same FieldHandle object, so handles created
                // through any copy are also seen by the template and by the other copies.
                m_FieldHandles = template.m_FieldHandles;

                // Only the limit states the template has are carried over; the rest stay null and
                // are therefore unconfigured in the new instance.
                if (template.HighHighState != null)
                {
                    HighHighState = new TwoStateVariableModel(template.HighHighState);
                }

                if (template.HighState != null)
                {
                    // HighState gets its own TwoStateVariableModel, built from the template's,
                    // like the other states.
                    HighState = new TwoStateVariableModel(template.HighState);
                }

                if (template.LowLowState != null)
                {
                    // LowLowState is copied only when the template has one.
                    LowLowState = new TwoStateVariableModel(template.LowLowState);
                }

                if (template.LowState != null)
                {
                    // LowState is copied only when the template has one.
                    LowState = new TwoStateVariableModel(template.LowState);
                }
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The current active state of this Alarm.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public new TwoStateVariableModel ActiveState { get => base.ActiveState; set => base.ActiveState = value; }

        /// <summary>
        /// The state of the HighHigh limit.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public TwoStateVariableModel HighHighState { get; set; }

        /// <summary>
        /// The state of the High limit.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public TwoStateVariableModel HighState { get; set; }

        /// <summary>
        /// The state of the LowLow limit.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public TwoStateVariableModel LowLowState { get; set; }

        /// <summary>
        /// The state of the Low limit.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public TwoStateVariableModel LowState { get; set; }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Updates its event.
        /// </summary>
        public override void UpdateEvent(GenericEvent e)
        {
            // The base call fills the inherited event fields before the limit-state fields are
            // added.
            base.UpdateEvent(e);

            // A model built without a template, or from a template that had no handles, creates
            // the handle holder on first use. Copies made after that point share it.
            if (m_FieldHandles == null)
            {
                m_FieldHandles = new FieldHandle();
            }

            // update field [HighHighState]
            if (HighHighState != null)
            {
                // A handle of 0 means it has not been created yet. It is created from the field
                // name once and reused on every later call.
                if (m_FieldHandles.HighHighState == 0)
                {
                    m_FieldHandles.HighHighState = e.Manager.CreateFieldHandle("HighHighState");
                }

                // The field is written only when the event manager reports a subscription for it,
                // so unsubscribed fields cost only this check.
                if (e.Manager.IsSubscribed(m_FieldHandles.HighHighState))
                {
                    // The top-level field carries the state's Value text, such as the active or
                    // inactive string set by Evaluate.
                    e.Set(m_FieldHandles.HighHighState, HighHighState.Value);
                }

                // update subfield [FalseState]
                if (!LocalizedText.IsNullOrEmpty(HighHighState.FalseState))
                {
                    // FalseState is emitted only when it has text, and its handle is created only
                    // at that point.
                    if (m_FieldHandles.HighHighState_FalseState == 0)
                    {
                        // ToPath combines the state name and the subfield name into the path used
                        // to register the subfield handle.
                        m_FieldHandles.HighHighState_FalseState = e.Manager.CreateFieldHandle(e.ToPath("HighHighState", "FalseState"));
                    }

                    if (e.Manager.IsSubscribed(m_FieldHandles.HighHighState_FalseState))
                    {
                        e.Set(m_FieldHandles.HighHighState_FalseState, HighHighState.FalseState);
                    }
                }

                // update subfield [Id]
                if (m_FieldHandles.HighHighState_Id == 0)
                {
                    // Unlike the text subfields, Id is emitted whenever the state exists,
                    // including when it is false.
                    m_FieldHandles.HighHighState_Id = e.Manager.CreateFieldHandle(e.ToPath("HighHighState", "Id"));
                }

                if (e.Manager.IsSubscribed(m_FieldHandles.HighHighState_Id))
                {
                    e.Set(m_FieldHandles.HighHighState_Id, HighHighState.Id);
                }

                // update subfield [TransitionTime]
                if (HighHighState.TransitionTime != null)
                {
                    // TransitionTime stays null until Evaluate flips the state, so it is left out
                    // of events before the first flip.
                    if (m_FieldHandles.HighHighState_TransitionTime == 0)
                    {
                        m_FieldHandles.HighHighState_TransitionTime = e.Manager.CreateFieldHandle(e.ToPath("HighHighState", "TransitionTime"));
                    }

                    if (e.Manager.IsSubscribed(m_FieldHandles.HighHighState_TransitionTime))
                    {
                        // Value unwraps the nullable time, which is known to be set because of the
                        // check above.
                        e.Set(m_FieldHandles.HighHighState_TransitionTime, HighHighState.TransitionTime.Value);
                    }
                }

                // update subfield [TrueState]
                if (!LocalizedText.IsNullOrEmpty(HighHighState.TrueState))
                {
                    if (m_FieldHandles.HighHighState_TrueState == 0)
                    {
                        m_FieldHandles.HighHighState_TrueState = e.Manager.CreateFieldHandle(e.ToPath("HighHighState", "TrueState"));
                    }

                    if (e.Manager.IsSubscribed(m_FieldHandles.HighHighState_TrueState))
                    {
                        // TrueState follows the same rule as FalseState: it is emitted only when
                        // its text is non-empty.
                        e.Set(m_FieldHandles.HighHighState_TrueState, HighHighState.TrueState);
                    }
                }
            }

            // update field [HighState]
            if (HighState != null)
            {
                // HighState repeats the HighHigh block with its own handles. None of its fields
                // appear when HighState is null.
                if (m_FieldHandles.HighState == 0)
                {
                    m_FieldHandles.HighState = e.Manager.CreateFieldHandle("HighState");
                }

                if (e.Manager.IsSubscribed(m_FieldHandles.HighState))
                {
                    e.Set(m_FieldHandles.HighState, HighState.Value);
                }

                // update subfield [FalseState]
                if (!LocalizedText.IsNullOrEmpty(HighState.FalseState))
                {
                    if (m_FieldHandles.HighState_FalseState == 0)
                    {
                        m_FieldHandles.HighState_FalseState = e.Manager.CreateFieldHandle(e.ToPath("HighState", "FalseState"));
                    }

                    if (e.Manager.IsSubscribed(m_FieldHandles.HighState_FalseState))
                    {
                        e.Set(m_FieldHandles.HighState_FalseState, HighState.FalseState);
                    }
                }

                // update subfield [Id]
                if (m_FieldHandles.HighState_Id == 0)
                {
                    m_FieldHandles.HighState_Id = e.Manager.CreateFieldHandle(e.ToPath("HighState", "Id"));
                }

                if (e.Manager.IsSubscribed(m_FieldHandles.HighState_Id))
                {
                    // The High Id is sent as a boolean subfield alongside the text Value.
                    e.Set(m_FieldHandles.HighState_Id, HighState.Id);
                }

                // update subfield [TransitionTime]
                if (HighState.TransitionTime != null)
                {
                    if (m_FieldHandles.HighState_TransitionTime == 0)
                    {
                        m_FieldHandles.HighState_TransitionTime = e.Manager.CreateFieldHandle(e.ToPath("HighState", "TransitionTime"));
                    }

                    if (e.Manager.IsSubscribed(m_FieldHandles.HighState_TransitionTime))
                    {
                        e.Set(m_FieldHandles.HighState_TransitionTime, HighState.TransitionTime.Value);
                    }
                }

                // update subfield [TrueState]
                if (!LocalizedText.IsNullOrEmpty(HighState.TrueState))
                {
                    if (m_FieldHandles.HighState_TrueState == 0)
                    {
                        m_FieldHandles.HighState_TrueState = e.Manager.CreateFieldHandle(e.ToPath("HighState", "TrueState"));
                    }

                    if (e.Manager.IsSubscribed(m_FieldHandles.HighState_TrueState))
                    {
                        e.Set(m_FieldHandles.HighState_TrueState, HighState.TrueState);
                    }
                }
            }

            // update field [LowLowState]
            if (LowLowState != null)
            {
                // The LowLowState fields follow the same lazy handle and subscription pattern.
                if (m_FieldHandles.LowLowState == 0)
                {
                    m_FieldHandles.LowLowState = e.Manager.CreateFieldHandle("LowLowState");
                }

                if (e.Manager.IsSubscribed(m_FieldHandles.LowLowState))
                {
                    e.Set(m_FieldHandles.LowLowState, LowLowState.Value);
                }

                // update subfield [FalseState]
                if (!LocalizedText.IsNullOrEmpty(LowLowState.FalseState))
                {
                    if (m_FieldHandles.LowLowState_FalseState == 0)
                    {
                        m_FieldHandles.LowLowState_FalseState = e.Manager.CreateFieldHandle(e.ToPath("LowLowState", "FalseState"));
                    }

                    if (e.Manager.IsSubscribed(m_FieldHandles.LowLowState_FalseState))
                    {
                        e.Set(m_FieldHandles.LowLowState_FalseState, LowLowState.FalseState);
                    }
                }

                // update subfield [Id]
                if (m_FieldHandles.LowLowState_Id == 0)
                {
                    m_FieldHandles.LowLowState_Id = e.Manager.CreateFieldHandle(e.ToPath("LowLowState", "Id"));
                }

                if (e.Manager.IsSubscribed(m_FieldHandles.LowLowState_Id))
                {
                    // The LowLow Id is sent whenever LowLowState exists.
                    e.Set(m_FieldHandles.LowLowState_Id, LowLowState.Id);
                }

                // update subfield [TransitionTime]
                if (LowLowState.TransitionTime != null)
                {
                    if (m_FieldHandles.LowLowState_TransitionTime == 0)
                    {
                        m_FieldHandles.LowLowState_TransitionTime = e.Manager.CreateFieldHandle(e.ToPath("LowLowState", "TransitionTime"));
                    }

                    if (e.Manager.IsSubscribed(m_FieldHandles.LowLowState_TransitionTime))
                    {
                        // The LowLow transition time is written only after its first flip.
                        e.Set(m_FieldHandles.LowLowState_TransitionTime, LowLowState.TransitionTime.Value);
                    }
                }

                // update subfield [TrueState]
                if (!LocalizedText.IsNullOrEmpty(LowLowState.TrueState))
                {
                    if (m_FieldHandles.LowLowState_TrueState == 0)
                    {
                        m_FieldHandles.LowLowState_TrueState = e.Manager.CreateFieldHandle(e.ToPath("LowLowState", "TrueState"));
                    }

                    if (e.Manager.IsSubscribed(m_FieldHandles.LowLowState_TrueState))
                    {
                        e.Set(m_FieldHandles.LowLowState_TrueState, LowLowState.TrueState);
                    }
                }
            }

            // update field [LowState]
            if (LowState != null)
            {
                // LowState is the last block. Each of its handles is created independently, on the
                // first event in which that field applies.
                if (m_FieldHandles.LowState == 0)
                {
                    m_FieldHandles.LowState = e.Manager.CreateFieldHandle("LowState");
                }

                if (e.Manager.IsSubscribed(m_FieldHandles.LowState))
                {
                    e.Set(m_FieldHandles.LowState, LowState.Value);
                }

                // update subfield [FalseState]
                if (!LocalizedText.IsNullOrEmpty(LowState.FalseState))
                {
                    if (m_FieldHandles.LowState_FalseState == 0)
                    {
                        m_FieldHandles.LowState_FalseState = e.Manager.CreateFieldHandle(e.ToPath("LowState", "FalseState"));
                    }

                    if (e.Manager.IsSubscribed(m_FieldHandles.LowState_FalseState))
                    {
                        e.Set(m_FieldHandles.LowState_FalseState, LowState.FalseState);
                    }
                }

                // update subfield [Id]
                if (m_FieldHandles.LowState_Id == 0)
                {
                    m_FieldHandles.LowState_Id = e.Manager.CreateFieldHandle(e.ToPath("LowState", "Id"));
                }

                if (e.Manager.IsSubscribed(m_FieldHandles.LowState_Id))
                {
                    // The Low Id is emitted here whenever LowState exists.
                    e.Set(m_FieldHandles.LowState_Id, LowState.Id);
                }

                // update subfield [TransitionTime]
                if (LowState.TransitionTime != null)
                {
                    if (m_FieldHandles.LowState_TransitionTime == 0)
                    {
                        m_FieldHandles.LowState_TransitionTime = e.Manager.CreateFieldHandle(e.ToPath("LowState", "TransitionTime"));
                    }

                    if (e.Manager.IsSubscribed(m_FieldHandles.LowState_TransitionTime))
                    {
                        e.Set(m_FieldHandles.LowState_TransitionTime, LowState.TransitionTime.Value);
                    }
                }

                // update subfield [TrueState]
                if (!LocalizedText.IsNullOrEmpty(LowState.TrueState))
                {
                    if (m_FieldHandles.LowState_TrueState == 0)
                    {
                        m_FieldHandles.LowState_TrueState = e.Manager.CreateFieldHandle(e.ToPath("LowState", "TrueState"));
                    }

                    if (e.Manager.IsSubscribed(m_FieldHandles.LowState_TrueState))
                    {
                        // The Low TrueState text is written only when both non-empty and
                        // subscribed.
                        e.Set(m_FieldHandles.LowState_TrueState, LowState.TrueState);
                    }
                }
            }
        }
        #endregion

        #region Event Fields
        /// <summary>
        /// Stores the handles for fields in the event.
        /// </summary>
        private class FieldHandle
        {
            /// <summary>
            /// Each field holds an event-manager handle for one state or subfield, and 0 means the
            /// handle has not been created. The names match those passed to CreateFieldHandle and
            /// ToPath.
            /// </summary>
            public int HighHighState;
            public int HighHighState_FalseState;
            public int HighHighState_Id;
            public int HighHighState_TransitionTime;
            public int HighHighState_TrueState;
            public int HighState;
            public int HighState_FalseState;
            public int HighState_Id;
            public int HighState_TransitionTime;
            public int HighState_TrueState;
            public int LowLowState;
            public int LowLowState_FalseState;
            public int LowLowState_Id;
            public int LowLowState_TransitionTime;
            public int LowLowState_TrueState;
            public int LowState;
            public int LowState_FalseState;
            public int LowState_Id;
            public int LowState_TransitionTime;
            public int LowState_TrueState;
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// This holder is created lazily in UpdateEvent or taken from a template, so it may be
        /// shared by several instances.
        /// </summary>
        private FieldHandle m_FieldHandles;
        #endregion
    }
}
