#region Using Directives

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// Stores an instance of the SessionsDiagnosticsSummaryType ObjectType.
    /// </summary>
    [UaTypeDefinition(NodeId = 2026, NamespaceUri = Namespaces.OpcUa)]
    public partial class SessionsDiagnosticsSummaryModel : BaseObjectModel
    {
        #region Private Fields
        private SessionDiagnosticsDataType[] m_SessionDiagnosticsArray;
        private SessionSecurityDiagnosticsDataType[] m_SessionSecurityDiagnosticsArray;
        #endregion

        /// <summary>
        /// Initializes this <see cref="SessionsDiagnosticsSummaryModel"/> instance with
        /// default values.
        /// </summary>
        public SessionsDiagnosticsSummaryModel()
        :
            this(null)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public SessionsDiagnosticsSummaryModel(SessionsDiagnosticsSummaryModel template, DummyArgument dummy = null)
        :
            base(template)
        {
            if (template != null)
            {
                // Shallow clones: each copy owns its array, but the diagnostics elements are
                // shared with the template, so changing an element changes it in both.
                this.SessionDiagnosticsArray = (template.SessionDiagnosticsArray != null) ? (SessionDiagnosticsDataType[])template.SessionDiagnosticsArray.Clone() : null;
                this.SessionSecurityDiagnosticsArray = (template.SessionSecurityDiagnosticsArray != null) ? (SessionSecurityDiagnosticsDataType[])template.SessionSecurityDiagnosticsArray.Clone() : null;
            }
        }

        #region Public Properties

        /// <summary>
        /// Stores the value of the SessionDiagnosticsArray property.
        ///
        /// Contains the diagnostics of each session on the Server.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public SessionDiagnosticsDataType[] SessionDiagnosticsArray
        {
            get
            {
                return this.m_SessionDiagnosticsArray;
            }

            set
            {
                this.SetField(ref this.m_SessionDiagnosticsArray, value, nameof(this.SessionDiagnosticsArray));
            }
        }

        /// <summary>
        /// Stores the value of the SessionSecurityDiagnosticsArray property.
        ///
        /// Contains the security diagnostics of each session on the Server.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public SessionSecurityDiagnosticsDataType[] SessionSecurityDiagnosticsArray
        {
            get
            {
                return this.m_SessionSecurityDiagnosticsArray;
            }

            set
            {
                this.SetField(ref this.m_SessionSecurityDiagnosticsArray, value, nameof(this.SessionSecurityDiagnosticsArray));
            }
        }
        #endregion
    }
}
