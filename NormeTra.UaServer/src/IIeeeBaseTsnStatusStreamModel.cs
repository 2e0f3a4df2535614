using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// An interface that exposes the status of a TSN stream that was configured for a Talker or Listener.
    /// </summary>
    [UaTypeDefinition(NodeId = UaBase.ObjectTypes.IIeeeBaseTsnStatusStreamType, NamespaceUri = Namespaces.OpcUa)]
    public class IIeeeBaseTsnStatusStreamModel : BaseInterfaceModel
    {
        private TsnFailureCode m_FailureCode;
        /// <summary>
        /// The failure code received for this stream from the network.
        /// </summary>
        /// <remarks>
        /// If the status code is not good (<see cref="StatusCode.IsNotGood" />) and the TSN standard does not support a more detailed failure code, this failure code shall be used to inform the subscriber.
        /// </remarks>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public TsnFailureCode FailureCode
        {
            get
            {
                return m_FailureCode;
            }

            set
            {
                SetField(ref m_FailureCode, value, "FailureCode");
            }
        }
        private Matrix m_FailureSystemIdentifier;
        /// <summary>
        /// Identifies the source of a failure.
        /// </summary>
        /// <remarks>
        /// This used to indicate which bridge or end station(s) has had problems making forwarding decisions for the stream.
        /// </remarks>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public Matrix FailureSystemIdentifier
        {
            get
            {
                return m_FailureSystemIdentifier;
            }

            set
            {
                SetField(ref m_FailureSystemIdentifier, value, "FailureSystemIdentifier");
            }
        }
        /// <summary>
        /// Nullable so an absent optional value can be told apart from a real status.
        /// </summary>
        private TsnListenerStatus? m_ListenerStatus;
        /// <summary>
        /// The listener status index and notification.
        /// </summary>

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public TsnListenerStatus? ListenerStatus
        {
            get
            {
                return m_ListenerStatus;
            }

            set
            {
                SetField(ref m_ListenerStatus, value, "ListenerStatus");
            }
        }
        private TsnTalkerStatus? m_TalkerStatus;
        /// <summary>
        /// The talker status index and notification.
        /// </summary>

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public TsnTalkerStatus? TalkerStatus
        {
            get
            {
                return m_TalkerStatus;
            }

            set
            {
                SetField(ref m_TalkerStatus, value, "TalkerStatus");
            }
        }

        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public IIeeeBaseTsnStatusStreamModel()
        :
            this(null, null)
        {
        }

        /// <summary>
        /// Initializes the object with a template.
        /// </summary>
        /// <param name="template">The template to construct this instance from. The template must have the same or a more derived type than the object itself.</param>
        /// <param name="dummy"></param>
        public IIeeeBaseTsnStatusStreamModel(IIeeeBaseTsnStatusStreamModel template, DummyArgument dummy = null)
        :
        base(template)
        {
            if (template != null)
            {
                FailureCode = template.FailureCode;
                // The matrix is cloned so that later edits to the template's matrix do not reach
                // this object.
                FailureSystemIdentifier = template.FailureSystemIdentifier == null ? null : template.FailureSystemIdentifier.Clone() as Matrix;
                // The status is only assigned when the template has one, so a null status in the
                // template causes no SetField call here.
                if (template.ListenerStatus != null)
                {
                    ListenerStatus = template.ListenerStatus;
                }
                if (template.TalkerStatus != null)
                {
                    TalkerStatus = template.TalkerStatus;
                }
            }
        }
        #endregion
    }
}
