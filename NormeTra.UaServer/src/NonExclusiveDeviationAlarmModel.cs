#region Using directives
using NormeTra.UaBase;
using NormeTra.UaServer;
#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// A type that represents deviation alarms where the exclusivity of the Limit States is not required.
    /// </summary>
    [UaTypeDefinition(NodeId = ObjectTypes.NonExclusiveDeviationAlarmType, NamespaceUri = Namespaces.OpcUa)]
    public class NonExclusiveDeviationAlarmModel : NonExclusiveLimitAlarmModel
    {
        #region Public Methods
        /// <summary>
        /// Evaluates the deviation alarm.
        /// </summary>
        public void Evaluate(double value, double setpoint)
        {
            // The deviation is value minus setpoint, so the inherited limits apply to the offset:
            // value 105 with setpoint 100 is evaluated as 5, and value 95 as -5.
            Evaluate(value - setpoint);
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public NonExclusiveDeviationAlarmModel() : this(null)
        {
            /* intentionally empty */
        }

        /// <summary>
        /// Initializes a new instance from a template.
        /// </summary>
        public NonExclusiveDeviationAlarmModel(NonExclusiveDeviationAlarmModel template) : base(template)
        {
            if (template == null)
            {
                return;
            }

            // The field handle object is shared with the template, not copied, so handles created
            // by either instance are seen by both.
            m_FieldHandles = template.m_FieldHandles;

            if (template.BaseSetpointNode != null)
            {
                // Setpoint node ids are cloned so that changing the copy's ids leaves the
                // template's untouched.
                BaseSetpointNode = template.BaseSetpointNode.Clone() as NodeId;
            }

            if (template.SetpointNode != null)
            {
                SetpointNode = template.SetpointNode.Clone() as NodeId;
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Identifies the reference node for the deviation source.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public NodeId BaseSetpointNode { get => m_BaseSetpointNode; set => SetField(ref m_BaseSetpointNode, value); }

        /// <summary>
        /// Identifies the Property which contains the currently active setpoint.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public NodeId SetpointNode { get => m_SetpointNode; set => SetField(ref m_SetpointNode, value); }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Updates its event.
        /// </summary>
        public override void UpdateEvent(GenericEvent e)
        {
            base.UpdateEvent(e);

            if (m_FieldHandles == null)
            {
                m_FieldHandles = new FieldHandle();
            }

            // update field [BaseSetpointNode]
            if (BaseSetpointNode != null)
            {
                // A handle of zero means not yet created; it is created on first use and reused on
                // later events.
                if (m_FieldHandles.BaseSetpointNode == 0)
                {
                    m_FieldHandles.BaseSetpointNode = e.Manager.CreateFieldHandle("BaseSetpointNode");
                }

                if (e.Manager.IsSubscribed(m_FieldHandles.BaseSetpointNode))
                {
                    e.Set(m_FieldHandles.BaseSetpointNode, BaseSetpointNode);
                }
            }

            // update field [SetpointNode]
            if (m_FieldHandles.SetpointNode == 0)
            {
                m_FieldHandles.SetpointNode = e.Manager.CreateFieldHandle("SetpointNode");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.SetpointNode))
            {
                e.Set(m_FieldHandles.SetpointNode, SetpointNode);
            }
        }
        #endregion

        #region Event Fields
        /// <summary>
        /// Stores the handles for fields in the event.
        /// </summary>
        private class FieldHandle
        {
            public int BaseSetpointNode;
            public int SetpointNode;
        }
        #endregion

        #region Private Fields
        private NodeId m_BaseSetpointNode;
        private NodeId m_SetpointNode;

        private FieldHandle m_FieldHandles;
        #endregion
    }
}
