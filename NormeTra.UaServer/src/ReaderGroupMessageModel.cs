/*
 * Server object model for a reader group's message settings, bound to standard type definition
 * 21091. Its template constructor defers to the base class. ToDataType yields null here, so
 * serialized reader groups carry no message settings unless a derived class overrides it.
 */
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region ReaderGroupMessageModel Class
    /// <summary>
    /// [DocLoc.LinkId={4FA6F072-A355-CEF4-26B4-F44E1A63ACA9}]
    /// </summary>
    [UaTypeDefinition(NodeId = 21091, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class ReaderGroupMessageModel : BaseObjectModel
    {
        #region Constructors
        /// <summary>
        /// [LinkId("#282645093422")]
        /// </summary>
        public ReaderGroupMessageModel() : this(null) {}

        /// <summary>
        /// [LinkId("#282645093422")]
        /// </summary>
        public ReaderGroupMessageModel(ReaderGroupMessageModel template, DummyArgument dummy = null) : base(template) { }
        #endregion

        #region Internal Methods
        internal virtual ReaderGroupMessageDataType ToDataType()
        {
            return null;
        }
        #endregion
    }
    #endregion
}
