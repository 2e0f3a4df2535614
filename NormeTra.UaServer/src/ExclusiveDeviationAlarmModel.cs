/*
 * Extends the exclusive limit alarm to deviations. Evaluate turns a value and a setpoint into
 * their difference and passes it to the inherited single-argument Evaluate, so the limits apply to
 * the deviation rather than the raw value. The two setpoint node ids are copied from a template
 * and added to events by UpdateEvent after the inherited fields.
 */
namespace NormeTra.UaServer
{
    #region Using Directives

    using NormeTra.UaBase;
    #endregion

    /// <summary>
	/// <para lang="en">A DeviationAlarm with a single exclusive value.</para>
	/// </summary>
    [UaTypeDefinition(NodeId = 9764, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class ExclusiveDeviationAlarmModel : ExclusiveLimitAlarmModel
    {
        #region Public Methods
        public void Evaluate(double value, double setpoint)
        {
            // Example: value 105 with setpoint 100 is evaluated as 5, and value 95 as -5.
            Evaluate(value - setpoint);
        }
        #endregion

        #region Public Declarations
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NodeId BaseSetpointNode
        {
            get { return m_BaseSetpointNode; }
            set { SetField(ref m_BaseSetpointNode, value, "BaseSetpointNode"); }
        }
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NodeId SetpointNode
        {
            get { return m_SetpointNode; }
            set { SetField(ref m_SetpointNode, value, "SetpointNode"); }
        }
        #endregion

        #region Private Fields
        private NodeId m_BaseSetpointNode;
        private NodeId m_SetpointNode;
        #endregion

        #region Public Methods
        public ExclusiveDeviationAlarmModel()
        :
            this(null)
        {
        }
        /// <summary>
        /// Shares the template's field handles by reference. BaseSetpointNode is cloned only when
        /// present and stays null otherwise, the same result SetpointNode gets through its
        /// conditional.
        /// </summary>
        public ExclusiveDeviationAlarmModel(ExclusiveDeviationAlarmModel template)
        :
            base(template)
        {
            m_FieldHandles = (template != null) ? template.m_FieldHandles : null;
            if (template != null)
            {
                if (template.BaseSetpointNode != null)
                {
                    BaseSetpointNode = template.BaseSetpointNode.Clone() as NodeId;
                }
                SetpointNode = (template.SetpointNode == null) ? null : template.SetpointNode.Clone() as NodeId;
            }
        }
        /// <summary>
        /// Uses its own handle cache. BaseSetpointNode is optional and gets no handle or value
        /// while null, whereas SetpointNode is offered even when null.
        /// </summary>
        public override void UpdateEvent(GenericEvent e)
        {
            base.UpdateEvent(e);

            if (m_FieldHandles == null)
            {
                m_FieldHandles = new FieldHandle();
            }

            if (BaseSetpointNode != null)
            {
                if (m_FieldHandles.BaseSetpointNode == 0)
                {
                    m_FieldHandles.BaseSetpointNode = e.Manager.CreateFieldHandle("BaseSetpointNode");
                }
                if (e.Manager.IsSubscribed(m_FieldHandles.BaseSetpointNode))
                {
                    e.Set(m_FieldHandles.BaseSetpointNode, BaseSetpointNode);
                }
            }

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

        #region Private Fields
        /// <summary>
        /// Cache of the two setpoint handles, where 0 means not yet created.
        /// </summary>
        private FieldHandle m_FieldHandles;
        private class FieldHandle
        {
            public int BaseSetpointNode;
            public int SetpointNode;
        }
        #endregion
    }
}
