using System;
using NormeTra.UaBase;
using NormeTra.UaServer;
namespace NormeTra.UaServer
{
    #region SamplingIntervalDiagnostics Class
    #if ((!OPCUA_EXCLUDE_SamplingIntervalDiagnostics) && (!OPCUA_EXCLUDE_SamplingIntervalDiagnostics_9999))
    /// <summary>
    /// Diagnostics for a sampling interval.
    /// </summary>
    [UaTypeDefinition(
        NodeId = 2165u,
        NamespaceUri = "http://opcfoundation.org/UA/")]
    public partial class SamplingIntervalDiagnosticsModel : BaseDataVariableModel
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public SamplingIntervalDiagnosticsModel()
        :
            this(null)
        {
        }
        /// <summary>
        /// Initializes a new instance of a Model Designer node.
        /// </summary>
        /// <param name="template">A model node with instance declaration information.</param>
        /// <param name="dummy">A dummy argument used to differentiate constructors.</param>
        public SamplingIntervalDiagnosticsModel(SamplingIntervalDiagnosticsModel template, DummyArgument dummy = null)
        :
            base(template)
        {
            if (template != null)
            {
                DisabledMonitoredItemsSamplingCount = template.DisabledMonitoredItemsSamplingCount;
                MaxSampledMonitoredItemsCount = template.MaxSampledMonitoredItemsCount;
                SampledMonitoredItemsCount = template.SampledMonitoredItemsCount;
                SamplingInterval = template.SamplingInterval;
            }
        }
        /// <summary>
        /// Gets or sets the data type encoded by the Value attribute
        /// of the variable.
        /// </summary>
        [UaInstanceDeclaration(
            IsValue = true,
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public new SamplingIntervalDiagnosticsDataType Value
        {
            get
            {
                return (SamplingIntervalDiagnosticsDataType)base.Value;
            }
        
            set
            {
                base.Value = value;
            }
        }
        #region DisabledMonitoredItemsSamplingCount Property
        private uint m_DisabledMonitoredItemsSamplingCount;
        /// <summary>
        /// A description for the DisabledMonitoredItemsSamplingCount Property.
        /// </summary>
        /// <value>Type: 0:UInt32</value>
        [UaInstanceDeclaration(
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint DisabledMonitoredItemsSamplingCount
        {
            get
            {
                return m_DisabledMonitoredItemsSamplingCount;
            }

            set
            {
                SetField(ref m_DisabledMonitoredItemsSamplingCount, value, "DisabledMonitoredItemsSamplingCount");
            }
        }
        #endregion
        #region MaxSampledMonitoredItemsCount Property
        private uint m_MaxSampledMonitoredItemsCount;
        /// <summary>
        /// A description for the MaxSampledMonitoredItemsCount Property.
        /// </summary>
        /// <value>Type: 0:UInt32</value>
        [UaInstanceDeclaration(
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint MaxSampledMonitoredItemsCount
        {
            get
            {
                return m_MaxSampledMonitoredItemsCount;
            }

            set
            {
                SetField(ref m_MaxSampledMonitoredItemsCount, value, "MaxSampledMonitoredItemsCount");
            }
        }
        #endregion
        #region SampledMonitoredItemsCount Property
        private uint m_SampledMonitoredItemsCount;
        /// <summary>
        /// A description for the SampledMonitoredItemsCount Property.
        /// </summary>
        /// <value>Type: 0:UInt32</value>
        [UaInstanceDeclaration(
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint SampledMonitoredItemsCount
        {
            get
            {
                return m_SampledMonitoredItemsCount;
            }

            set
            {
                SetField(ref m_SampledMonitoredItemsCount, value, "SampledMonitoredItemsCount");
            }
        }
        #endregion
        #region SamplingInterval Property
        private double m_SamplingInterval;
        /// <summary>
        /// A description for the SamplingInterval Property.
        /// </summary>
        /// <value>Type: 0:Duration</value>
        [UaInstanceDeclaration(
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public double SamplingInterval
        {
            get
            {
                return m_SamplingInterval;
            }

            set
            {
                SetField(ref m_SamplingInterval, value, "SamplingInterval");
            }
        }
        #endregion
    }
    #endif
    #endregion
}
