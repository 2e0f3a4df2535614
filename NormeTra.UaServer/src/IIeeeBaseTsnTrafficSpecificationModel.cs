using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// An interface that exposes IEEE 802.1Qcc configuration for traffic specification.
    /// </summary>
    [UaTypeDefinition(NodeId = UaBase.ObjectTypes.IIeeeBaseTsnTrafficSpecificationType, NamespaceUri = Namespaces.OpcUa)]
    public class IIeeeBaseTsnTrafficSpecificationModel : BaseInterfaceModel
    {
        /// <summary>
        /// A rational value; its denominator is the part that must not be zero, so a zero
        /// denominator cannot describe a valid interval.
        /// </summary>
        private UnsignedRationalNumber m_Interval;
        /// <summary>
        /// The time per MaxFramesPerInterval.
        /// </summary>
        /// <remarks>
        /// For OPC UA the component of the fraction not allowed to be 0 is the denominator.
        /// </remarks>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public UnsignedRationalNumber Interval
        {
            get
            {
                return m_Interval;
            }

            set
            {
                SetField(ref m_Interval, value, "Interval");
            }
        }
        private uint m_MaxFrameSize;
        /// <summary>
        /// The maximum allowed frame (payload) size for the stream.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint MaxFrameSize
        {
            get
            {
                return m_MaxFrameSize;
            }

            set
            {
                SetField(ref m_MaxFrameSize, value, "MaxFrameSize");
            }
        }
        private ushort m_MaxIntervalFrames;
        /// <summary>
        /// The maximum number of frames allowed in a class measurement interval.
        /// </summary>
        /// <remarks>
        /// Normally is 1.
        /// </remarks>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public ushort MaxIntervalFrames
        {
            get
            {
                return m_MaxIntervalFrames;
            }

            set
            {
                SetField(ref m_MaxIntervalFrames, value, "MaxIntervalFrames");
            }
        }

        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public IIeeeBaseTsnTrafficSpecificationModel()
        :
            this(null, null)
        {
        }

        /// <summary>
        /// Initializes the object with a template.
        /// </summary>
        /// <param name="template">The template to construct this instance from. The template must have the same or a more derived type than the object itself.</param>
        /// <param name="dummy"></param>
        public IIeeeBaseTsnTrafficSpecificationModel(IIeeeBaseTsnTrafficSpecificationModel template, DummyArgument dummy = null)
        :
        base(template)
        {
            if (template != null)
            {
                // The rational number is cloned so that changing the template's interval later
                // does not alter this one.
                Interval = template.Interval == null ? null : template.Interval.Clone() as UnsignedRationalNumber;
                MaxFrameSize = template.MaxFrameSize;
                // Both frame limits are value types and are copied by assignment.
                MaxIntervalFrames = template.MaxIntervalFrames;
            }
        }
        #endregion
    }
}
