#region Using Directives

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// Stores an instance of the ServerRedundancyType ObjectType.
    /// </summary>
    [UaTypeDefinition(NodeId = 2034, NamespaceUri = Namespaces.OpcUa)]
    public partial class ServerRedundancyModel : BaseObjectModel
    {
        #region Private Fields
        private RedundancySupport m_RedundancySupport;
        private RedundantServerDataType[] m_RedundantServerArray;
        #endregion

        /// <summary>
        /// Initializes this <see cref="ServerRedundancyModel"/> instance with
        /// default values.
        /// </summary>
        public ServerRedundancyModel()
        :
            this(null)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public ServerRedundancyModel(ServerRedundancyModel template, DummyArgument dummy = null)
        :
            base(template)
        {
            // With a null template the defaults stay: RedundancySupport at the enum default and
            // RedundantServerArray null.
            if (template != null)
            {
                this.RedundancySupport = template.RedundancySupport;
                if (template.RedundantServerArray != null)
                {
                    // The clone is shallow: the copy has its own array but shares the
                    // RedundantServerDataType elements with the template.
                    this.RedundantServerArray = (RedundantServerDataType[])template.RedundantServerArray.Clone();
                }
            }
        }

        #region Public Properties

        /// <summary>
        /// Stores the value of the RedundancySupport property.
        ///
        /// Specifies the redundancy support of the Server.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public RedundancySupport RedundancySupport
        {
            get
            {
                return this.m_RedundancySupport;
            }

            set
            {
                this.SetField(ref this.m_RedundancySupport, value, nameof(this.RedundancySupport));
            }
        }

        /// <summary>
        /// Stores the value of the RedundantServerArray property.
        ///
        /// Lists the redundant servers.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public RedundantServerDataType[] RedundantServerArray
        {
            get
            {
                return this.m_RedundantServerArray;
            }

            set
            {
                this.SetField(ref this.m_RedundantServerArray, value, nameof(this.RedundantServerArray));
            }
        }
        #endregion
    }
}
