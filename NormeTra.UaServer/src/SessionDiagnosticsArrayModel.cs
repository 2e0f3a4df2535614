/*
 * Models the session diagnostics array variable, whose value is a
 * SessionDiagnosticsDataTypeCollection kept in the base class's storage. It adds no fields; its
 * constructors forward to the base, the parameterless one with a null template.
 */
#region Using Directives


using NormeTra.UaBase;

#endregion
namespace NormeTra.UaServer
{
    #region SessionDiagnosticsArrayModel Class

    /// <summary>
    /// An collection with diagnostocs informations for all sessions.
    /// </summary>
    [UaTypeDefinition(NodeId = 2196, NamespaceUri = Namespaces.OpcUa)]
    public class SessionDiagnosticsArrayModel : BaseDataVariableModel
    {
        #region Constructors

        public SessionDiagnosticsArrayModel()
            : this(null)
        {
        }

        /// <summary>
        /// The dummy parameter defaults to null and is not read; copying is left entirely to the
        /// base constructor.
        /// </summary>
        public SessionDiagnosticsArrayModel(
            SessionDiagnosticsArrayModel template, 
            DummyArgument dummy = null)
            : base(template)
        {
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The value of the variable.
        /// </summary>
        [UaInstanceDeclaration(IsValue = true, NamespaceUri = Namespaces.OpcUa)]
        public new SessionDiagnosticsDataTypeCollection Value
        {
            // Casts the inherited untyped value to the collection type, so a stored value of
            // another type throws here instead of when the collection is used.
            get { return (SessionDiagnosticsDataTypeCollection)base.Value; }
            set { base.Value = value; }
        }
        #endregion
    }
    #endregion
}
