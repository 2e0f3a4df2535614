#region Using Directives

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// Stores an instance of the TransparentRedundancyType ObjectType.
    /// </summary>
    [UaTypeDefinition(NodeId = 2036, NamespaceUri = Namespaces.OpcUa)]
    public partial class TransparentRedundancyModel : ServerRedundancyModel
    {
        #region Private Fields
        private string m_CurrentServerId;
        #endregion

        /// <summary>
        /// Initializes this <see cref="TransparentRedundancyModel"/> instance with
        /// default values.
        /// </summary>
        public TransparentRedundancyModel()
        :
            this(null)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public TransparentRedundancyModel(TransparentRedundancyModel template, DummyArgument dummy = null)
        :
            base(template)
        {
            if (template != null)
            {
                // The base constructor has already copied RedundantServerArray; it is copied again
                // here as another shallow clone.
                this.CurrentServerId = (template.CurrentServerId != null) ? (string)template.CurrentServerId.Clone() : null;
                this.RedundantServerArray = (template.RedundantServerArray != null) ? (RedundantServerDataType[])template.RedundantServerArray.Clone() : null;
            }
        }

        #region Public Properties

        /// <summary>
        /// Stores the value of the CurrentServerId property.
        ///
        /// Specifies the current server ID.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public string CurrentServerId
        {
            get
            {
                return this.m_CurrentServerId;
            }

            set
            {
                this.SetField(ref this.m_CurrentServerId, value, nameof(this.CurrentServerId));
            }
        }

        /// <summary>
        /// Stores the value of the RedundantServerArray property.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public new RedundantServerDataType[] RedundantServerArray
        {
            get
            {
                return base.RedundantServerArray;
            }

            set
            {
                base.RedundantServerArray = value;
            }
        }
        #endregion
    }
}
