/*
 * Holds the UADP-specific message settings of a writer group and converts them to and from
 * UadpWriterGroupMessageDataType. The internal constructor loads a configuration, Update
 * overwrites the same five values from a new configuration, and ToDataType builds a data type from
 * the current values. The template constructor copies another model's values. Update refuses any
 * settings object of another concrete type, so a group's message settings cannot switch to a
 * different encoding through Update.
 */
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Provides access to a UadpWriterGroupMessageType.
    /// </summary>
    [UaTypeDefinition(NodeId = NormeTra.UaBase.ObjectTypes.UadpWriterGroupMessageType, NamespaceUri = NormeTra.UaBase.Namespaces.OpcUa)]
    public class UadpWriterGroupMessageModel : WriterGroupMessageModel
    {
        #region Private Members
        private NormeTra.UaBase.DataSetOrderingType m_DataSetOrdering;
        private uint m_GroupVersion;
        private NormeTra.UaBase.UadpNetworkMessageContentMask m_NetworkMessageContentMask;
        private double[] m_PublishingOffset;
        /// <summary>
        /// Nullable so that a template without a value leaves it unset; ToDataType still writes 0
        /// when it is null.
        /// </summary>
        private double? m_SamplingOffset;

        #endregion

        #region Internal Methods

        /// <summary>
        /// Initializes the object.
        /// </summary>
        internal UadpWriterGroupMessageModel(NormeTra.UaBase.UadpWriterGroupMessageDataType configuration)
        {
            DataSetOrdering = configuration.DataSetOrdering;
            GroupVersion = configuration.GroupVersion;
            NetworkMessageContentMask = configuration.NetworkMessageContentMask;
            // The null-conditional keeps a missing offset list as null instead of throwing.
            PublishingOffset = configuration.PublishingOffset?.ToArray();
            SamplingOffset = configuration.SamplingOffset;

        }

        /// <summary>
        /// Updates the object.
        /// </summary>
        internal override NormeTra.UaBase.StatusCode Update(NormeTra.UaBase.WriterGroupMessageDataType messageSettings)
        {
            // Using 'as' makes a null argument and any other WriterGroupMessageDataType subtype
            // (for example JSON settings) both fall through to the rejection below.
            var uadpWriterGroupMessageDataType = messageSettings as NormeTra.UaBase.UadpWriterGroupMessageDataType;

            if (uadpWriterGroupMessageDataType != null)
            {
                DataSetOrdering = uadpWriterGroupMessageDataType.DataSetOrdering;
                GroupVersion = uadpWriterGroupMessageDataType.GroupVersion;
                NetworkMessageContentMask = uadpWriterGroupMessageDataType.NetworkMessageContentMask;
                PublishingOffset = uadpWriterGroupMessageDataType.PublishingOffset?.ToArray();
                SamplingOffset = uadpWriterGroupMessageDataType.SamplingOffset;

                // Runs only after all five values are assigned; the base implementation returns
                // Good.
                return base.Update(messageSettings);
            }

            // Reached without changing any value, which lets the caller stop its own update before
            // it touches anything else.
            return StatusCodes.BadRequestNotAllowed;
        }

        /// <summary>
        /// Converts the object to a DataType.
        /// </summary>
        internal override NormeTra.UaBase.WriterGroupMessageDataType ToDataType()
        {
            // GetValueOrDefault turns an unset SamplingOffset into 0, so a null and an explicit 0
            // give the same data type.
            return new NormeTra.UaBase.UadpWriterGroupMessageDataType {  DataSetOrdering = DataSetOrdering, GroupVersion = GroupVersion, NetworkMessageContentMask = NetworkMessageContentMask, PublishingOffset = PublishingOffset, SamplingOffset = SamplingOffset.GetValueOrDefault() };
        }
        #endregion
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public UadpWriterGroupMessageModel()
        :
            this(null, null)
        {

        }

        /// <summary>
        /// Initializes the object with the specified Template
        /// </summary>
        public UadpWriterGroupMessageModel(UadpWriterGroupMessageModel template, NormeTra.UaBase.DummyArgument dummy = null)
        :
            base(template)
        {
            // A null template, as passed by the default constructor, leaves every value at its
            // type default.
            if (template != null)
            {
                DataSetOrdering = template.DataSetOrdering;
                GroupVersion = template.GroupVersion;
                NetworkMessageContentMask = template.NetworkMessageContentMask;
                // Clone gives this model its own array, so later changes to the template's array
                // elements do not show up here.
                PublishingOffset = (double[])template.PublishingOffset?.Clone();
                // Assigned only when the template has a value, so SamplingOffset stays null
                // otherwise.
                if (template.SamplingOffset.HasValue)
                {
                    SamplingOffset = template.SamplingOffset;
                }
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Provides access to the DataSetOrdering property.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = NormeTra.UaBase.Namespaces.OpcUa)]
        public NormeTra.UaBase.DataSetOrderingType DataSetOrdering
        {
            get { return m_DataSetOrdering;  }
            set { this.SetField(ref m_DataSetOrdering, value, "DataSetOrdering"); }
        }

        /// <summary>
        /// Provides access to the GroupVersion property.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = NormeTra.UaBase.Namespaces.OpcUa)]
        public uint GroupVersion
        {
            get { return m_GroupVersion;  }
            set { this.SetField(ref m_GroupVersion, value, "GroupVersion"); }
        }

        /// <summary>
        /// Provides access to the NetworkMessageContentMask property.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = NormeTra.UaBase.Namespaces.OpcUa)]
        public NormeTra.UaBase.UadpNetworkMessageContentMask NetworkMessageContentMask
        {
            get { return m_NetworkMessageContentMask;  }
            set { this.SetField(ref m_NetworkMessageContentMask, value, "NetworkMessageContentMask"); }
        }

        /// <summary>
        /// Provides access to the PublishingOffset property.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = NormeTra.UaBase.Namespaces.OpcUa)]
        public double[] PublishingOffset
        {
            get { return m_PublishingOffset;  }
            set { this.SetField(ref m_PublishingOffset, value, "PublishingOffset"); }
        }

        /// <summary>
        /// Provides access to the SamplingOffset property.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = NormeTra.UaBase.Namespaces.OpcUa)]
        public double? SamplingOffset
        {
            get { return m_SamplingOffset;  }
            set { this.SetField(ref m_SamplingOffset, value, "SamplingOffset"); }
        }

        #endregion
    }
}
