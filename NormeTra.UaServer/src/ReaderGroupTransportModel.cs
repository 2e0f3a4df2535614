/*
 * Server object model for a reader group's transport settings, bound to standard type definition
 * 21090. Its template constructor defers to the base class. ToDataType yields null here, so
 * serialized reader groups carry no transport settings unless a derived class overrides it.
 */
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region ReaderGroupTransportModel Class
    /// <summary>
    /// [DocLoc.LinkId={4B1989FB-CFE3-C65C-71C2-479B992DA97F}]
    /// </summary>
    [UaTypeDefinition(NodeId = 21090, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class ReaderGroupTransportModel : BaseObjectModel
    {
        #region Constructors
        /// <summary>
        /// [LinkId("#1250479193092")]
        /// </summary>
        public ReaderGroupTransportModel() : this(null) {}

        /// <summary>
        /// [LinkId("#1250479193092")]
        /// </summary>
        public ReaderGroupTransportModel(ReaderGroupTransportModel template, DummyArgument dummy = null) : base(template) { }
        #endregion

        #region Internal Methods
        internal virtual ReaderGroupTransportDataType ToDataType()
        {
            return null;
        }
        #endregion
    }
    #endregion
}
