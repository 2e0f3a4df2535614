using System;
using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// An interface that exposes the basic configuration options of an 802.3 physical port (such as 10 BaseT, 100 BaseTX or 1000 BaseT, etc.).
    /// </summary>
    [UaTypeDefinition(NodeId = UaBase.ObjectTypes.IIeeeBaseEthernetPortType, NamespaceUri = Namespaces.OpcUa)]
    public class IIeeeBaseEthernetPortModel : BaseInterfaceModel
    {
        private Duplex m_Duplex;
        /// <summary>
        /// The duplex mode of the interface in the current operational mode.
        /// </summary>

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public Duplex Duplex
        {
            get
            {
                return m_Duplex;
            }

            set
            {
                SetField(ref m_Duplex, value, "Duplex");
            }
        }
        /// <summary>
        /// Zero until set; a value above 65535 cannot be stored in this ushort.
        /// </summary>
        private ushort m_MaxFrameLength;
        /// <summary>
        /// The maximum supported frame size.
        /// </summary>
        /// <remarks>
        /// The maximum value for the frame length is an UInt16 to accommodate the MTU value of the most common L2/L3 protocols.
		/// <br />Encoding to one of the integer types with larger range is allowed, if technically required.
        /// </remarks>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public ushort MaxFrameLength
        {
            get
            {
                return m_MaxFrameLength;
            }

            set
            {
                SetField(ref m_MaxFrameLength, value, "MaxFrameLength");
            }
        }
        /// <summary>
        /// The 'operational' speed of the interface.
        /// </summary>

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public AnalogUnitModel<ulong> Speed { get; set; }

        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public IIeeeBaseEthernetPortModel()
        :
            this(null, null)
        {
        }

        /// <summary>
        /// Initializes the object with a template.
        /// </summary>
        /// <param name="template">The template to construct this instance from. The template must have the same or a more derived type than the object itself.</param>
        /// <param name="dummy"></param>
        public IIeeeBaseEthernetPortModel(IIeeeBaseEthernetPortModel template, DummyArgument dummy = null)
        :
        base(template)
        {
            // Speed must exist even for an empty model, so it is created here before the early
            // return; Duplex and MaxFrameLength keep their defaults.
            if (template == null)
            {
                Speed = new AnalogUnitModel<ulong>();
                return;
            }

            Duplex = template.Duplex;
            MaxFrameLength = template.MaxFrameLength;
            // Speed is built as a new analog variable from the template's one, so the two models
            // do not share the variable.
            Speed = new AnalogUnitModel<ulong>(template.Speed);
        }
        #endregion
    }
}
