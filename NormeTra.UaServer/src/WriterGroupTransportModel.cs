using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Provides access to a WriterGroupTransportType.
    /// </summary>
    [UaTypeDefinition(NodeId = NormeTra.UaBase.ObjectTypes.WriterGroupTransportType, NamespaceUri = NormeTra.UaBase.Namespaces.OpcUa)]
    public class WriterGroupTransportModel : BaseObjectModel
    {
        #region Internal Methods

        /// <summary>
        /// Converts the object to a DataType.
        /// </summary>
        internal virtual NormeTra.UaBase.WriterGroupTransportDataType ToDataType()
        {
            // A plain transport model has no transport-specific data, so it converts to null.
            return null;
        }

        /// <summary>
        /// Updates the object.
        /// </summary>
        internal virtual NormeTra.UaBase.StatusCode Update(NormeTra.UaBase.WriterGroupTransportDataType transportSettings)
        {
            // Accepts any transport settings, changes nothing and reports Good.
            return StatusCodes.Good;
        }
        #endregion
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public WriterGroupTransportModel()
        :
            this(null)
        {

        }

        /// <summary>
        /// Initializes the object with the specified Template
        /// </summary>
        public WriterGroupTransportModel(WriterGroupTransportModel template, NormeTra.UaBase.DummyArgument dummy = null)
        :
            base(template)
        {
        }
        #endregion
    }
}
