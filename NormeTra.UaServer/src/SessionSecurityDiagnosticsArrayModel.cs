/*
 * Typed variable model whose value is a SessionSecurityDiagnosticsDataTypeCollection. It declares
 * no fields of its own, so a template goes only to the base constructor.
 */
#region Using Directives


using NormeTra.UaBase;
using NormeTra.UaServer;

#endregion

namespace NormeTra.UaServer
{
    //============================================================================
    // SessionSecurityDiagnosticsArrayModel

    [UaTypeDefinition(NodeId=2243, NamespaceUri="http://opcfoundation.org/UA/")]
    public class SessionSecurityDiagnosticsArrayModel : BaseDataVariableModel
    {
        #region Constructors
        public SessionSecurityDiagnosticsArrayModel() : this(null, null)
        {
        }

        public SessionSecurityDiagnosticsArrayModel(SessionSecurityDiagnosticsArrayModel template, DummyArgument dummy = null) : base(template, null)
        {
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the Value variable.
        /// </summary>
        [UaInstanceDeclaration(IsValue=true, NamespaceUri="http://opcfoundation.org/UA/")]
        public new SessionSecurityDiagnosticsDataTypeCollection Value
        {
            // The explicit cast throws InvalidCastException when base.Value holds another type.
            get { return (SessionSecurityDiagnosticsDataTypeCollection)base.Value; }
            set { base.Value = value; }
        }
        #endregion
    }
}
