/*
 * Models the server status variable, holding a ServerStatusDataType value plus build info, current
 * and start times, seconds till shutdown, a shutdown reason and a server state. Except for
 * BuildInfo, which is a plain auto-property, each property is backed by a private field and set
 * through SetField with its name. The copy constructor makes its own copies of the build info and
 * the shutdown reason, so a copy shares neither object with its template.
 */
#region Using Directives

using System;

using NormeTra.UaBase;

#endregion
namespace NormeTra.UaServer
{
    #region ServerStatusModel Class

    /// <summary>
    /// Statusobjekt des Servers.
    /// </summary>
    [UaTypeDefinition(NodeId = 2138, NamespaceUri = Namespaces.OpcUa)]
    public class ServerStatusModel : BaseDataVariableModel
    {
        #region Constructors

        public ServerStatusModel()
            : this(null)
        {
        }

        public ServerStatusModel(
            ServerStatusModel template, 
            DummyArgument dummy = null)
            : base(template)
        {
            // A null template still gets a fresh BuildInfoModel, so BuildInfo is not null after
            // construction; the early return leaves the times at DateTime.MinValue,
            // SecondsTillShutdown at 0, ShutdownReason null and State at its enum default.
            if (template == null)
            {
                BuildInfo = new BuildInfoModel();
                return;
            }
            // Uses BuildInfoModel's copy constructor, giving the copy its own build info object
            // instead of a shared reference.
            BuildInfo = new BuildInfoModel(template.BuildInfo);
            CurrentTime = template.CurrentTime;
            SecondsTillShutdown = template.SecondsTillShutdown;
            // The null check avoids calling Clone on null; the "as" cast also yields null if Clone
            // returns something that is not a LocalizedText.
            ShutdownReason = (template.ShutdownReason == null) ? 
                null : template.ShutdownReason.Clone() as LocalizedText;
            // DateTime and the enum State are value types, so plain assignment already copies
            // them.
            StartTime = template.StartTime;
            State = template.State;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The value of the variable.
        /// </summary>
        [UaInstanceDeclaration(IsValue = true, NamespaceUri = Namespaces.OpcUa)]
        public new ServerStatusDataType Value
        {
            // Explicit cast over the inherited untyped value; a stored value of another type makes
            // the getter throw.
            get { return (ServerStatusDataType)base.Value; }
            set { base.Value = value; }
        }

        /// <summary>
        /// Build information of the server.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public BuildInfoModel BuildInfo { get; set; }

        /// <summary>
        /// Current system time on the server.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public DateTime CurrentTime
        {
            get { return m_CurrentTime; }
            set { SetField<DateTime>(ref m_CurrentTime, value, "CurrentTime"); }
        }

        /// <summary>
        /// Remaining time before the server shuts down.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint SecondsTillShutdown
        {
            get { return m_SecondsTillShutdown; }
            set { SetField<uint>(ref m_SecondsTillShutdown, value, "SecondsTillShutdown"); }
        }

        /// <summary>
        /// Reason for the server shutdown.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public LocalizedText ShutdownReason
        {
            get { return m_ShutdownReason; }
            set { SetField<LocalizedText>(ref m_ShutdownReason, value, "ShutdownReason"); }
        }

        /// <summary>
        /// Time when the server was last started.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public DateTime StartTime
        {
            get { return m_StartTime; }
            set { SetField<DateTime>(ref m_StartTime, value, "StartTime"); }
        }

        /// <summary>
        /// State of the server.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public ServerState State
        {
            get { return m_State; }
            set { SetField<ServerState>(ref m_State, value, "State"); }
        }
        #endregion

        #region Private Fields
        private DateTime m_CurrentTime;
        private uint m_SecondsTillShutdown;
        private LocalizedText m_ShutdownReason;
        private DateTime m_StartTime;
        private ServerState m_State;
        #endregion
    }
    #endregion
}
