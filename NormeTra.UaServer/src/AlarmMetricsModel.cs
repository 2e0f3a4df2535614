using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// A type that represents a collection of statistics for an AlarmCondition.
    /// </summary>
    [UaTypeDefinition(NodeId = UaBase.ObjectTypes.AlarmMetricsType, NamespaceUri = Namespaces.OpcUa)]
    public class AlarmMetricsModel : BaseObjectModel, IMethodDispatcher
    {
        /// <summary>
        /// Backing field for AlarmCount; writes go through SetField so observers of the node see
        /// the change by property name.
        /// </summary>
        private uint m_AlarmCount;
        /// <summary>
        /// The number of times the alarm has been activated since statistics were last reset.
        /// </summary>

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint AlarmCount
        {
            get
            {
                return m_AlarmCount;
            }

            set
            {
                SetField(ref m_AlarmCount, value, "AlarmCount");
            }
        }
        /// <summary>
        /// The average rate with which an alarm has changed activation since statistics were last reset.
        /// </summary>

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public AlarmRateVariableModel AverageAlarmRate { get; set; }
        /// <summary>
        /// The current rate in activations per 10 minutes (exponentially weighted moving average).The smoothing interval is 10 minutes.
        /// </summary>

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public AlarmRateVariableModel CurrentAlarmRate { get; set; }
        private double m_MaximumActiveState;
        /// <summary>
        /// The maximum length of time that the alarm has been continually Active since statistics were last reset.
        /// </summary>

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public double MaximumActiveState
        {
            get
            {
                return m_MaximumActiveState;
            }

            set
            {
                SetField(ref m_MaximumActiveState, value, "MaximumActiveState");
            }
        }
        /// <summary>
        /// The maximum rate with which an alarm has changed activation since statistics were last reset.
        /// </summary>

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public AlarmRateVariableModel MaximumAlarmRate { get; set; }
        private uint m_MaximumReAlarmCount;
        /// <summary>
        /// The maximum number of ReAlarms without acknowledgement.
        /// </summary>

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint MaximumReAlarmCount
        {
            get
            {
                return m_MaximumReAlarmCount;
            }

            set
            {
                SetField(ref m_MaximumReAlarmCount, value, "MaximumReAlarmCount");
            }
        }
        private double m_MaximumUnAck;
        /// <summary>
        /// The maximum length of time that the alarm has not been Acknowledged since statistics were last reset.
        /// </summary>

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public double MaximumUnAck
        {
            get
            {
                return m_MaximumUnAck;
            }

            set
            {
                SetField(ref m_MaximumUnAck, value, "MaximumUnAck");
            }
        }
        private DateTime m_StartTime;
        /// <summary>
        /// The last time the statistics were reset.
        /// </summary>

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public DateTime StartTime
        {
            get
            {
                return m_StartTime;
            }

            set
            {
                SetField(ref m_StartTime, value, "StartTime");
            }
        }

        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public AlarmMetricsModel()
        :
            this(null, null)
        {
        }

        /// <summary>
        /// Initializes the object with a template.
        /// </summary>
        /// <param name="template">The template to construct this instance from. The template must have the same or a more derived type than the object itself.</param>
        /// <param name="dummy"></param>
        public AlarmMetricsModel(AlarmMetricsModel template, DummyArgument dummy = null)
        :
        base(template)
        {
            // Without a template the three rate variables must still exist, because the copy path
            // and the address space expect non-null child variables.
            if (template == null)
            {
                AverageAlarmRate = new AlarmRateVariableModel();
                CurrentAlarmRate = new AlarmRateVariableModel();
                MaximumAlarmRate = new AlarmRateVariableModel();
                // Early return leaves the scalar statistics at their zero defaults and StartTime
                // at DateTime.MinValue.
                return;
            }

            AlarmCount = template.AlarmCount;
            // Each rate variable is built as a new instance from the template's one, so this
            // object does not share the template's rate child variables.
            AverageAlarmRate = new AlarmRateVariableModel(template.AverageAlarmRate);
            CurrentAlarmRate = new AlarmRateVariableModel(template.CurrentAlarmRate);
            MaximumActiveState = template.MaximumActiveState;
            MaximumAlarmRate = new AlarmRateVariableModel(template.MaximumAlarmRate);
            MaximumReAlarmCount = template.MaximumReAlarmCount;
            MaximumUnAck = template.MaximumUnAck;
            // StartTime is copied as is, so a copy reports the same reset time as its template
            // until Reset runs.
            StartTime = template.StartTime;
        }
        #endregion

        #region IMethodDispatcher Members
        /// <summary>
        /// Gets the method dispatcher for the object
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objectId">Id of the object.</param>
        /// <param name="methodId">Id of the method.</param>
        /// <returns>The handler which handles the method.</returns>
        public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
        {
            return DispatchMethod;
        }

        /// <summary>
        /// Dispatches the method to the service implementation.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="methodHandle">The method handle.</param>
        /// <param name="inputArguments">The input arguments.</param>
        /// <param name="inputArgumentResults">Optional results for input arguments.</param>
        /// <param name="outputArguments">The output arguments.</param>
        /// <returns>A status to indicate whether the operation is good or bad.</returns>
        public virtual StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<Variant> outputArguments)
        {
            // An explicitly assigned AlarmMetricsMethods takes precedence; only if none is set
            // does a subclass implementing IAlarmMetricsMethods handle calls itself.
            IAlarmMetricsMethods methodHandler = AlarmMetricsMethods ?? this as IAlarmMetricsMethods;
            if (methodHandler == null)
            {
                // With no handler at all every method call is refused as an access failure rather
                // than an unknown method.
                return StatusCodes.BadUserAccessDenied;
            }

            // Reset is the only method this type dispatches; the comparison is against the
            // declaration id, so instances of the type all route here.
            if (methodHandle.MethodDeclarationId == MethodIds.AlarmMetricsType_Reset)
            {
                var errorCode = methodHandler.Reset(context, this);
                // The assert only fires in debug builds; in release a bad status from Reset is
                // passed back to the caller unchanged.
                Debug.Assert(errorCode.IsGood());
                return errorCode;
            }

            // Any other method id on this object is reported as invalid.
            return StatusCodes.BadMethodInvalid;
        }

        /// <summary>
        /// Gets or sets the method handling implementation.
        /// </summary>
        /// <value>The method handling implementation.</value>
        public IAlarmMetricsMethods AlarmMetricsMethods { get; set; }
        #endregion
    }
}
