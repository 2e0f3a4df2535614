#region Using Directives

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// Stores an instance of the NonTransparentRedundancyType ObjectType.
    /// </summary>
    [UaTypeDefinition(NodeId = 2039, NamespaceUri = Namespaces.OpcUa)]
    public partial class NonTransparentRedundancyModel : ServerRedundancyModel
    {
        #region Private Fields
        private string[] m_ServerUriArray;
        #endregion

        /// <summary>
        /// Initializes this <see cref="NonTransparentRedundancyModel"/> instance with
        /// default values.
        /// </summary>
        public NonTransparentRedundancyModel()
        :
            this(null)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public NonTransparentRedundancyModel(NonTransparentRedundancyModel template, DummyArgument dummy = null)
        :
            base(template)
        {
            if (template != null)
            {
                // A shallow clone of the URI array; a null array in the template stays null in the
                // copy.
                this.ServerUriArray = (template.ServerUriArray != null) ? (string[])template.ServerUriArray.Clone() : null;
            }
        }

        #region Public Properties

        /// <summary>
        /// Stores the value of the ServerUriArray property.
        ///
        /// Provides a list of server URIs of redundant Servers.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public string[] ServerUriArray
        {
            get
            {
                return this.m_ServerUriArray;
            }

            set
            {
                this.SetField(ref this.m_ServerUriArray, value, nameof(this.ServerUriArray));
            }
        }
        #endregion
    }
}
