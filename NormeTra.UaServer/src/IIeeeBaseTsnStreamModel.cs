using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// An interface that exposes the configuration of a TSN stream.
    /// </summary>
    [UaTypeDefinition(NodeId = UaBase.ObjectTypes.IIeeeBaseTsnStreamType, NamespaceUri = Namespaces.OpcUa)]
    public class IIeeeBaseTsnStreamModel : BaseInterfaceModel
    {
        /// <summary>
        /// Null means the latency is not provided, as for a stream that is not on a Talker
        /// interface.
        /// </summary>
        private uint? m_AccumulatedLatency;
        /// <summary>
        /// The entire accumulated latency across the network as seen by the Talker.
        /// </summary>
        /// <remarks>
        /// Only for Talker interfaces.
        /// </remarks>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint? AccumulatedLatency
        {
            get
            {
                return m_AccumulatedLatency;
            }

            set
            {
                SetField(ref m_AccumulatedLatency, value, "AccumulatedLatency");
            }
        }
        private byte? m_SrClassId;
        /// <summary>
        /// Identifies the class for which the stream was configured (either A or B).
        /// </summary>
        /// <remarks>
        /// Normally this node is optional, but is required if the corresponding information model is used to expose TSN streams.
        /// </remarks>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public byte? SrClassId
        {
            get
            {
                return m_SrClassId;
            }

            set
            {
                SetField(ref m_SrClassId, value, "SrClassId");
            }
        }
        private TsnStreamState m_State;
        /// <summary>
        /// Indicates whether or not the stream is advertising/listening and will (try to) send/receive messages of the stream on the network.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public TsnStreamState State
        {
            get
            {
                return m_State;
            }

            set
            {
                SetField(ref m_State, value, "State");
            }
        }
        private byte[] m_StreamId;
        /// <summary>
        /// Unique identifier for the stream.
        /// </summary>

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public byte[] StreamId
        {
            get
            {
                return m_StreamId;
            }

            set
            {
                SetField(ref m_StreamId, value, "StreamId");
            }
        }
        private string m_StreamName;
        /// <summary>
        /// The name of the stream.
        /// </summary>

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public string StreamName
        {
            get
            {
                return m_StreamName;
            }

            set
            {
                SetField(ref m_StreamName, value, "StreamName");
            }
        }

        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public IIeeeBaseTsnStreamModel()
        :
            this(null, null)
        {
        }

        /// <summary>
        /// Initializes the object with a template.
        /// </summary>
        /// <param name="template">The template to construct this instance from. The template must have the same or a more derived type than the object itself.</param>
        /// <param name="dummy"></param>
        public IIeeeBaseTsnStreamModel(IIeeeBaseTsnStreamModel template, DummyArgument dummy = null)
        :
        base(template)
        {
            if (template != null)
            {
                // Optional values are only set when present, so a null in the template never
                // triggers a SetField call.
                if (template.AccumulatedLatency != null)
                {
                    AccumulatedLatency = template.AccumulatedLatency;
                }
                if (template.SrClassId != null)
                {
                    SrClassId = template.SrClassId;
                }
                State = template.State;
                // The stream id bytes are cloned so the two models never share one array.
                StreamId = template.StreamId == null ? null : template.StreamId.Clone() as byte[];
                StreamName = template.StreamName == null ? null : template.StreamName.Clone() as string;
            }
        }
        #endregion
    }
}
