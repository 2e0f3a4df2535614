using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Provides access to a WriterGroupMessageType.
    /// </summary>
    [UaTypeDefinition(NodeId = NormeTra.UaBase.ObjectTypes.WriterGroupMessageType, NamespaceUri = NormeTra.UaBase.Namespaces.OpcUa)]
    public class WriterGroupMessageModel : BaseObjectModel
    {
        #region Internal Methods

        /// <summary>
        /// Converts the object to a DataType.
        /// </summary>
        internal virtual NormeTra.UaBase.WriterGroupMessageDataType ToDataType()
        {
            // A plain message model has no encoding, so it converts to null. WriterGroupModel
            // passes that null on as the group's message settings.
            return null;
        }

        /// <summary>
        /// Updates the object.
        /// </summary>
        internal virtual NormeTra.UaBase.StatusCode Update(NormeTra.UaBase.WriterGroupMessageDataType messageSettings)
        {
            // Accepts any settings, changes nothing and reports Good. The UADP override calls this
            // after copying its own fields.
            return StatusCodes.Good;
        }
        #endregion
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public WriterGroupMessageModel()
        :
            this(null)
        {

        }

        /// <summary>
        /// Initializes the object with the specified Template
        /// </summary>
        public WriterGroupMessageModel(WriterGroupMessageModel template, NormeTra.UaBase.DummyArgument dummy = null)
        :
            base(template)
        {
        }
        #endregion
    }
}
