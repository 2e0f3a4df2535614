using System;
using NormeTra.UaBase;
using NormeTra.UaServer;
namespace NormeTra.UaServer
{
    #region ProgramDiagnostic Class
    #if ((!OPCUA_EXCLUDE_ProgramDiagnostic) && (!OPCUA_EXCLUDE_ProgramDiagnostic_9999))
    /// <summary>
    /// A variable that holds the diagnostic information of a program.
    /// </summary>
    [UaTypeDefinition(
        NodeId = 2380u,
        NamespaceUri = "http://opcfoundation.org/UA/")]
    public partial class ProgramDiagnosticModel : BaseDataVariableModel
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public ProgramDiagnosticModel()
        :
            this(null)
        {
        }
        /// <summary>
        /// Initializes a new instance of a Model Designer node.
        /// </summary>
        /// <param name="template">A model node with instance declaration information.</param>
        /// <param name="dummy">A dummy argument used to differentiate constructors.</param>
        public ProgramDiagnosticModel(ProgramDiagnosticModel template, DummyArgument dummy = null)
        :
            base(template)
        {
            if (template != null)
            {
                CreateClientName = (template.CreateClientName == null) ? null : template.CreateClientName.Clone() as string;
                CreateSessionId = (template.CreateSessionId == null) ? null : template.CreateSessionId.Clone() as NodeId;
                InvocationCreationTime = template.InvocationCreationTime;
                LastMethodCall = (template.LastMethodCall == null) ? null : template.LastMethodCall.Clone() as string;
                LastMethodCallTime = template.LastMethodCallTime;
                LastMethodInputArguments = (template.LastMethodInputArguments == null) ? null : template.LastMethodInputArguments.Clone() as Variant[];
                LastMethodOutputArguments = (template.LastMethodOutputArguments == null) ? null : template.LastMethodOutputArguments.Clone() as Variant[];
                LastMethodReturnStatus = (template.LastMethodReturnStatus == null) ? null : template.LastMethodReturnStatus.Clone() as StatusResult;
                LastMethodSessionId = (template.LastMethodSessionId == null) ? null : template.LastMethodSessionId.Clone() as NodeId;
                LastTransitionTime = template.LastTransitionTime;
            }
        }
        /// <summary>
        /// Gets or sets the data type encoded by the Value attribute
        /// of the variable.
        /// </summary>
        [UaInstanceDeclaration(
            IsValue = true,
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public new ProgramDiagnosticDataType Value
        {
            get
            {
                return (ProgramDiagnosticDataType)base.Value;
            }
        
            set
            {
                base.Value = value;
            }
        }
        #region CreateClientName Property
        private string m_CreateClientName;
        /// <summary>
        /// A description for the CreateClientName Property.
        /// </summary>
        /// <value>Type: 0:String</value>
        [UaInstanceDeclaration(
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public string CreateClientName
        {
            get
            {
                return m_CreateClientName;
            }

            set
            {
                SetField(ref m_CreateClientName, value, "CreateClientName");
            }
        }
        #endregion
        #region CreateSessionId Property
        private NodeId m_CreateSessionId;
        /// <summary>
        /// A description for the CreateSessionId Property.
        /// </summary>
        /// <value>Type: 0:NodeId</value>
        [UaInstanceDeclaration(
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public NodeId CreateSessionId
        {
            get
            {
                return m_CreateSessionId;
            }

            set
            {
                SetField(ref m_CreateSessionId, value, "CreateSessionId");
            }
        }
        #endregion
        #region InvocationCreationTime Property
        private DateTime m_InvocationCreationTime;
        /// <summary>
        /// A description for the InvocationCreationTime Property.
        /// </summary>
        /// <value>Type: 0:DateTime</value>
        [UaInstanceDeclaration(
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public DateTime InvocationCreationTime
        {
            get
            {
                return m_InvocationCreationTime;
            }

            set
            {
                SetField(ref m_InvocationCreationTime, value, "InvocationCreationTime");
            }
        }
        #endregion
        #region LastMethodCall Property
        private string m_LastMethodCall;
        /// <summary>
        /// A description for the LastMethodCall Property.
        /// </summary>
        /// <value>Type: 0:String</value>
        [UaInstanceDeclaration(
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public string LastMethodCall
        {
            get
            {
                return m_LastMethodCall;
            }

            set
            {
                SetField(ref m_LastMethodCall, value, "LastMethodCall");
            }
        }
        #endregion
        #region LastMethodCallTime Property
        private DateTime m_LastMethodCallTime;
        /// <summary>
        /// A description for the LastMethodCallTime Property.
        /// </summary>
        /// <value>Type: 0:DateTime</value>
        [UaInstanceDeclaration(
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public DateTime LastMethodCallTime
        {
            get
            {
                return m_LastMethodCallTime;
            }

            set
            {
                SetField(ref m_LastMethodCallTime, value, "LastMethodCallTime");
            }
        }
        #endregion
        #region LastMethodInputArguments Property
        private Variant[] m_LastMethodInputArguments;
        /// <summary>
        /// A description for the LastMethodInputArguments Property.
        /// </summary>
        /// <value>Type: 0:BaseDataType</value>
        [UaInstanceDeclaration(
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public Variant[] LastMethodInputArguments
        {
            get
            {
                return m_LastMethodInputArguments;
            }

            set
            {
                SetField(ref m_LastMethodInputArguments, value, "LastMethodInputArguments");
            }
        }
        #endregion
        #region LastMethodOutputArguments Property
        private Variant[] m_LastMethodOutputArguments;
        /// <summary>
        /// A description for the LastMethodOutputArguments Property.
        /// </summary>
        /// <value>Type: 0:BaseDataType</value>
        [UaInstanceDeclaration(
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public Variant[] LastMethodOutputArguments
        {
            get
            {
                return m_LastMethodOutputArguments;
            }

            set
            {
                SetField(ref m_LastMethodOutputArguments, value, "LastMethodOutputArguments");
            }
        }
        #endregion
        #region LastMethodReturnStatus Property
        private StatusResult m_LastMethodReturnStatus;
        /// <summary>
        /// A description for the LastMethodReturnStatus Property.
        /// </summary>
        /// <value>Type: 0:StatusResult</value>
        [UaInstanceDeclaration(
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public StatusResult LastMethodReturnStatus
        {
            get
            {
                return m_LastMethodReturnStatus;
            }

            set
            {
                SetField(ref m_LastMethodReturnStatus, value, "LastMethodReturnStatus");
            }
        }
        #endregion
        #region LastMethodSessionId Property
        private NodeId m_LastMethodSessionId;
        /// <summary>
        /// A description for the LastMethodSessionId Property.
        /// </summary>
        /// <value>Type: 0:NodeId</value>
        [UaInstanceDeclaration(
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public NodeId LastMethodSessionId
        {
            get
            {
                return m_LastMethodSessionId;
            }

            set
            {
                SetField(ref m_LastMethodSessionId, value, "LastMethodSessionId");
            }
        }
        #endregion
        #region LastTransitionTime Property
        private DateTime m_LastTransitionTime;
        /// <summary>
        /// A description for the LastTransitionTime Property.
        /// </summary>
        /// <value>Type: 0:DateTime</value>
        [UaInstanceDeclaration(
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public DateTime LastTransitionTime
        {
            get
            {
                return m_LastTransitionTime;
            }

            set
            {
                SetField(ref m_LastTransitionTime, value, "LastTransitionTime");
            }
        }
        #endregion
    }
    #endif
    #endregion
}
