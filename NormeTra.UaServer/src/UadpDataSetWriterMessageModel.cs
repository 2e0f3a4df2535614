/*
 * Holds the UADP-specific message settings of a dataset writer as four properties and converts
 * them to and from UadpDataSetWriterMessageDataType. The internal constructor, Update, ToDataType
 * and the copy constructor all move the same four values, so a new setting must be added to each
 * of them. Setters go through SetField.
 */
namespace NormeTra.UaServer
{
    using System.CodeDom.Compiler;
    using NormeTra.UaBase;

    #region UadpDataSetWriterMessageModel Class
    [UaTypeDefinition(NodeId = 21111, NamespaceUri = Namespaces.OpcUa)]
    public class UadpDataSetWriterMessageModel : DataSetWriterMessageModel
    {
        #region Constructors
        /// <summary>
        /// Creates a new instance of the type.
        /// </summary>
        internal UadpDataSetWriterMessageModel(UadpDataSetWriterMessageDataType configuration)
        {
            // configuration is dereferenced without a check, so it must not be null.
            ConfiguredSize = configuration.ConfiguredSize;
            DataSetMessageContentMask = configuration.DataSetMessageContentMask;
            DataSetOffset = configuration.DataSetOffset;
            NetworkMessageNumber = configuration.NetworkMessageNumber;
        }

        internal override StatusCode Update(DataSetWriterMessageDataType messageSettings)
        {
            // Only UADP writer settings are applied; any other type returns BadRequestNotAllowed
            // and changes nothing.
            if (messageSettings is UadpDataSetWriterMessageDataType configuration)
            {
                ConfiguredSize = configuration.ConfiguredSize;
                DataSetMessageContentMask = configuration.DataSetMessageContentMask;
                DataSetOffset = configuration.DataSetOffset;
                NetworkMessageNumber = configuration.NetworkMessageNumber;
                return StatusCodes.Good;
            }

            return StatusCodes.BadRequestNotAllowed;
        }

        internal override DataSetWriterMessageDataType ToDataType()
        {
            // Builds a new data type object from the current property values on each call.
            return new UadpDataSetWriterMessageDataType()
            {
                ConfiguredSize = ConfiguredSize,
                DataSetMessageContentMask = DataSetMessageContentMask,
                DataSetOffset = DataSetOffset,
                NetworkMessageNumber = NetworkMessageNumber
            };
        }

        #region Public Methods
        /// <summary>
        /// Creates a new instance of the type.
        /// </summary>
        public UadpDataSetWriterMessageModel()
            : this(null, null)
        {
        }

        /// <summary>
        /// Creates a copy of the type.
        /// </summary>
        public UadpDataSetWriterMessageModel(UadpDataSetWriterMessageModel template, DummyArgument dummy = null)
            : base(template)
        {
            // A null template leaves the four settings at their defaults.
            if (template != null)
            {
                ConfiguredSize = template.ConfiguredSize;
                DataSetMessageContentMask = template.DataSetMessageContentMask;
                DataSetOffset = template.DataSetOffset;
                NetworkMessageNumber = template.NetworkMessageNumber;
            }
        }
        #endregion

        #region Public Properties
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public ushort ConfiguredSize
        {
            get => m_ConfiguredSize;
            set => SetField(ref m_ConfiguredSize, value, "ConfiguredSize");
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public UadpDataSetMessageContentMask DataSetMessageContentMask
        {
            get => m_DataSetMessageContentMask;
            set => SetField(ref m_DataSetMessageContentMask, value, "DataSetMessageContentMask");
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public ushort DataSetOffset
        {
            get => m_DataSetOffset;
            set => SetField(ref m_DataSetOffset, value, "DataSetOffset");
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public ushort NetworkMessageNumber
        {
            get => m_NetworkMessageNumber;
            set => SetField(ref m_NetworkMessageNumber, value, "NetworkMessageNumber");
        }
        #endregion
        #endregion

        #region Private Fields
        /// <summary>
        /// Backing fields for the four properties, written only through SetField.
        /// </summary>
        private ushort m_ConfiguredSize;
        private UadpDataSetMessageContentMask m_DataSetMessageContentMask;
        private ushort m_DataSetOffset;
        private ushort m_NetworkMessageNumber;
        #endregion
    }
    #endregion
}
