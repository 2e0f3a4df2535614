/*
 * Holds the UADP-specific message settings of a dataset reader as nine properties and converts
 * them to and from UadpDataSetReaderMessageDataType. The internal constructor and Update copy the
 * same nine values in from a configuration, and ToDataType copies them back out. The copy
 * constructor takes them from another model. A setting added to one of these four places must be
 * added to all of them to round-trip. Every property setter goes through SetField.
 */
namespace NormeTra.UaServer
{
    using System.CodeDom.Compiler;
    using NormeTra.UaBase;

    #region UadpDataSetReaderMessageModel Class
    [UaTypeDefinition(NodeId = 21116, NamespaceUri = Namespaces.OpcUa)]
    public class UadpDataSetReaderMessageModel : DataSetReaderMessageModel
    {
        #region Constructors
        /// <summary>
        /// Creates a new instance of the type.
        /// </summary>
        internal UadpDataSetReaderMessageModel(UadpDataSetReaderMessageDataType configuration)
        {
            // configuration is dereferenced without a check, so it must not be null. Each value is
            // assigned through its property setter, not the backing field.
            DataSetClassId = configuration.DataSetClassId;
            DataSetMessageContentMask = configuration.DataSetMessageContentMask;
            DataSetOffset = configuration.DataSetOffset;
            GroupVersion = configuration.GroupVersion;
            NetworkMessageContentMask = configuration.NetworkMessageContentMask;
            NetworkMessageNumber = configuration.NetworkMessageNumber;
            ProcessingOffset = configuration.ProcessingOffset;
            PublishingInterval = configuration.PublishingInterval;
            ReceiveOffset = configuration.ReceiveOffset;
        }

        internal override StatusCode Update(DataSetReaderMessageDataType messageSettings)
        {
            // Only UADP reader settings are accepted. Any other message settings type returns
            // BadRequestNotAllowed and leaves every property unchanged.
            if (messageSettings is UadpDataSetReaderMessageDataType configuration)
            {
                // All nine values are taken as given, with no range checks, before Good is
                // returned.
                DataSetClassId = configuration.DataSetClassId;
                DataSetMessageContentMask = configuration.DataSetMessageContentMask;
                DataSetOffset = configuration.DataSetOffset;
                GroupVersion = configuration.GroupVersion;
                NetworkMessageContentMask = configuration.NetworkMessageContentMask;
                NetworkMessageNumber = configuration.NetworkMessageNumber;
                ProcessingOffset = configuration.ProcessingOffset;
                PublishingInterval = configuration.PublishingInterval;
                ReceiveOffset = configuration.ReceiveOffset;
                return StatusCodes.Good;
            }

            return StatusCodes.BadRequestNotAllowed;
        }

        internal override DataSetReaderMessageDataType ToDataType()
        {
            // Builds a new data type object from the current property values on each call.
            return new UadpDataSetReaderMessageDataType()
            {
                DataSetClassId = DataSetClassId,
                DataSetMessageContentMask = DataSetMessageContentMask,
                DataSetOffset = DataSetOffset,
                GroupVersion = GroupVersion,
                NetworkMessageContentMask = NetworkMessageContentMask,
                NetworkMessageNumber = NetworkMessageNumber,
                ProcessingOffset = ProcessingOffset,
                PublishingInterval = PublishingInterval,
                ReceiveOffset = ReceiveOffset
            };
        }

        #region Public Methods
        /// <summary>
        /// Creates a new instance of the type.
        /// </summary>
        public UadpDataSetReaderMessageModel()
            : this(null, null)
        {
        }

        /// <summary>
        /// Creates a copy of the type.
        /// </summary>
        public UadpDataSetReaderMessageModel(UadpDataSetReaderMessageModel template, DummyArgument dummy = null)
            : base(template)
        {
            // A null template leaves every setting at its default.
            if (template != null)
            {
                DataSetClassId = template.DataSetClassId;
                DataSetMessageContentMask = template.DataSetMessageContentMask;
                DataSetOffset = template.DataSetOffset;
                GroupVersion = template.GroupVersion;
                NetworkMessageContentMask = template.NetworkMessageContentMask;
                NetworkMessageNumber = template.NetworkMessageNumber;
                ProcessingOffset = template.ProcessingOffset;
                PublishingInterval = template.PublishingInterval;
                ReceiveOffset = template.ReceiveOffset;
            }
        }
        #endregion

        #region Public Properties
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public Uuid DataSetClassId
        {
            get => m_DataSetClassId;
            // As with every property here, the setter passes the backing field and property name
            // to SetField.
            set => SetField(ref m_DataSetClassId, value, "DataSetClassId");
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
        public uint GroupVersion
        {
            get => m_GroupVersion;
            set => SetField(ref m_GroupVersion, value, "GroupVersion");
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public UadpNetworkMessageContentMask NetworkMessageContentMask
        {
            get => m_NetworkMessageContentMask;
            set => SetField(ref m_NetworkMessageContentMask, value, "NetworkMessageContentMask");
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public ushort NetworkMessageNumber
        {
            get => m_NetworkMessageNumber;
            set => SetField(ref m_NetworkMessageNumber, value, "NetworkMessageNumber");
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public double ProcessingOffset
        {
            get => m_ProcessingOffset;
            set => SetField(ref m_ProcessingOffset, value, "ProcessingOffset");
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public double PublishingInterval
        {
            get => m_PublishingInterval;
            set => SetField(ref m_PublishingInterval, value, "PublishingInterval");
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public double ReceiveOffset
        {
            get => m_ReceiveOffset;
            set => SetField(ref m_ReceiveOffset, value, "ReceiveOffset");
        }
        #endregion
        #endregion

        #region Private Fields
        /// <summary>
        /// Backing fields for the nine properties, written only through SetField.
        /// </summary>
        private Uuid m_DataSetClassId;
        private UadpDataSetMessageContentMask m_DataSetMessageContentMask;
        private ushort m_DataSetOffset;
        private uint m_GroupVersion;
        private UadpNetworkMessageContentMask m_NetworkMessageContentMask;
        private ushort m_NetworkMessageNumber;
        private double m_ProcessingOffset;
        private double m_PublishingInterval;
        private double m_ReceiveOffset;
        #endregion
    }
    #endregion
}
