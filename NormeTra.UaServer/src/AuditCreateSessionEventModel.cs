using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region AuditCreateSessionEventModel Class
    #if (!OPCUA_EXCLUDE_AuditCreateSessionEventModel)
    /// <summary>
    /// The type model for the AuditCreateSessionEventType ObjectType.
    /// </summary>
    /// <exclude />
    [UaTypeDefinition(NamespaceUri = "http://opcfoundation.org/UA/", NodeId = 2071)]
    public class AuditCreateSessionEventModel : AuditSessionEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AuditCreateSessionEventModel"/> class.
        /// </summary>
        public AuditCreateSessionEventModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditCreateSessionEventModel"/> class.
        /// </summary>
        /// <param name="template">The template.</param>
        public AuditCreateSessionEventModel(AuditCreateSessionEventModel template) : base(template)
        {
            m_FieldHandles = (template != null) ? template.m_FieldHandles : null;
            
            if (template != null)
            {
                ClientCertificate = (byte[])((template.ClientCertificate != null) ? template.ClientCertificate.Clone() : null);
                ClientCertificateThumbprint = (string)((template.ClientCertificateThumbprint != null) ? template.ClientCertificateThumbprint.Clone() : null);
                RevisedSessionTimeout = template.RevisedSessionTimeout;
                SecureChannelId = (string)((template.SecureChannelId != null) ? template.SecureChannelId.Clone() : null);
            }
        }
        #endregion

        #region Nested Types

        #region FieldHandle Class
        /// <exclude />
        private class FieldHandle
        {
            #region Constructors
            public FieldHandle()
            {
            }
            #endregion

            #region Public Fields
            public int ClientCertificate;
            public int ClientCertificateThumbprint;
            public int RevisedSessionTimeout;
            public int SecureChannelId;
            #endregion
        }
        #endregion
        #endregion

        #region Public Properties

        /// <summary>
        /// A field containing the byte[] value.
        /// </summary>
        /// <exclude />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public byte[] ClientCertificate
        {
            get { return m_ClientCertificate; }

            set
            {
                SetField<byte[]>(ref m_ClientCertificate, value, "ClientCertificate");
            }
        }

        /// <summary>
        /// A field containing the string value.
        /// </summary>
        /// <exclude />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string ClientCertificateThumbprint
        {
            get { return m_ClientCertificateThumbprint; }

            set
            {
                SetField<string>(ref m_ClientCertificateThumbprint, value, "ClientCertificateThumbprint");
            }
        }

        /// <summary>
        /// A field containing the double value.
        /// </summary>
        /// <exclude />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public double RevisedSessionTimeout
        {
            get { return m_RevisedSessionTimeout; }

            set
            {
                SetField<double>(ref m_RevisedSessionTimeout, value, "RevisedSessionTimeout");
            }
        }

        /// <summary>
        /// A field containing the string value.
        /// </summary>
        /// <exclude />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string SecureChannelId
        {
            get { return m_SecureChannelId; }

            set
            {
                SetField<string>(ref m_SecureChannelId, value, "SecureChannelId");
            }
        }
        #endregion

        #region Public Methods
        /// <exclude />
        public override void UpdateEvent(GenericEvent e)
        {
            base.UpdateEvent(e);

            if (m_FieldHandles == null)
            {
                m_FieldHandles = new FieldHandle();
            }

            if (m_FieldHandles.ClientCertificate == 0)
            {
                m_FieldHandles.ClientCertificate = e.Manager.CreateFieldHandle("ClientCertificate");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.ClientCertificate))
            {
                e.Set(m_FieldHandles.ClientCertificate, ClientCertificate);
            }

            if (m_FieldHandles.ClientCertificateThumbprint == 0)
            {
                m_FieldHandles.ClientCertificateThumbprint = e.Manager.CreateFieldHandle("ClientCertificateThumbprint");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.ClientCertificateThumbprint))
            {
                e.Set(m_FieldHandles.ClientCertificateThumbprint, ClientCertificateThumbprint);
            }

            if (m_FieldHandles.RevisedSessionTimeout == 0)
            {
                m_FieldHandles.RevisedSessionTimeout = e.Manager.CreateFieldHandle("RevisedSessionTimeout");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.RevisedSessionTimeout))
            {
                e.Set(m_FieldHandles.RevisedSessionTimeout, RevisedSessionTimeout);
            }

            if (m_FieldHandles.SecureChannelId == 0)
            {
                m_FieldHandles.SecureChannelId = e.Manager.CreateFieldHandle("SecureChannelId");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.SecureChannelId))
            {
                e.Set(m_FieldHandles.SecureChannelId, SecureChannelId);
            }
        }
        #endregion

        #region Private Fields
        private byte[] m_ClientCertificate;
        private string m_ClientCertificateThumbprint;
        private double m_RevisedSessionTimeout;
        private string m_SecureChannelId;
        private FieldHandle m_FieldHandles;
        #endregion
    }
    #endif
    #endregion
}
