namespace NormeTra.UaServer
{
	using System.Xml.Serialization;
	using NormeTra.UaBase;

	/// <summary>
	/// Generated type model for the node: AuditActivateSessionEventType.
	/// </summary>
	[UaTypeDefinition(NodeId = 2075U, NamespaceUri = Namespaces.OpcUa)]
	public class AuditActivateSessionEventModel : AuditSessionEventModel
	{
		/// <summary>
		/// Initializes the instance.
		/// </summary>
		public AuditActivateSessionEventModel() : this(null)
		{
		}

		/// <summary>
		/// Copies the specified template.
		/// </summary>
		/// <param name="template">The template.</param>
		public AuditActivateSessionEventModel(AuditActivateSessionEventModel template) : base(template)
		{
			// Shares the cache with the template; these three handles are separate from the
			// session id handle kept by the base class.
			m_FieldHandles = template != null ? template.m_FieldHandles : null;

			if (template != null)
			{
				// Clone on the array copies only the array itself; the certificate objects in it
				// remain shared with the template.
				this.ClientSoftwareCertificates = (SignedSoftwareCertificate[])(template.ClientSoftwareCertificates == null ? null : template.ClientSoftwareCertificates.Clone());
				this.SecureChannelId = (string)(template.SecureChannelId == null ? null : template.SecureChannelId.Clone());
				// The token is cloned so the event does not hold the template's instance.
				this.UserIdentityToken = (UserIdentityToken)(template.UserIdentityToken == null ? null : template.UserIdentityToken.Clone());
			}
		}

		/// <summary>
		/// A list of signed software certificates provided by the client.
		/// </summary>
		/// <value>The client software certificates.</value>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public SignedSoftwareCertificate[] ClientSoftwareCertificates
		{
			get
			{
				return m_ClientSoftwareCertificates;
			}

			set 	
			{
				SetField(ref m_ClientSoftwareCertificates, value, "ClientSoftwareCertificates");
			}
		}
	
		/// <summary>
		/// The identifier for the secure channel used to activate the session.
		/// </summary>
		/// <value>The secure channel id.</value>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string SecureChannelId
		{
			get
			{
				return m_SecureChannelId;
			}

			set 	
			{
				SetField(ref m_SecureChannelId, value, "SecureChannelId");
			}
		}
	
		/// <summary>
		/// The user identity for the session.
		/// </summary>
		/// <value>The user identity token.</value>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public UserIdentityToken UserIdentityToken
		{
			get
			{
				return m_UserIdentityToken;
			}

			set 	
			{
				SetField(ref m_UserIdentityToken, value, "UserIdentityToken");
			}
		}
	
		/// <summary>
		/// Updates the specified event with the field values stored in the model. 
		/// </summary>
		/// <param name="e">The event.</param>
		public override void UpdateEvent(GenericEvent e) {
			base.UpdateEvent(e);

			if (m_FieldHandles == null)
			{
				m_FieldHandles = new FieldHandle();
			}

			if (m_FieldHandles.ClientSoftwareCertificates == 0)
			{
				m_FieldHandles.ClientSoftwareCertificates = e.Manager.CreateFieldHandle("ClientSoftwareCertificates");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.ClientSoftwareCertificates))
			{
				// The array is wrapped in a Variant before it is set, unlike the string fields,
				// which are passed directly.
				e.Set(m_FieldHandles.ClientSoftwareCertificates, new Variant(this.ClientSoftwareCertificates));
			}


			// This field has the same name as the channel field in the channel models, but this
			// class derives from the session branch and declares it separately.
			if (m_FieldHandles.SecureChannelId == 0)
			{
				m_FieldHandles.SecureChannelId = e.Manager.CreateFieldHandle("SecureChannelId");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.SecureChannelId))
			{
				e.Set(m_FieldHandles.SecureChannelId, this.SecureChannelId);
			}


			if (m_FieldHandles.UserIdentityToken == 0)
			{
				m_FieldHandles.UserIdentityToken = e.Manager.CreateFieldHandle("UserIdentityToken");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.UserIdentityToken))
			{
				// The token is wrapped in a Variant in the same way as the certificate array.
				e.Set(m_FieldHandles.UserIdentityToken, new Variant(this.UserIdentityToken));
			}

		}

		#region Private Fields
		private class FieldHandle
		{
			public int ClientSoftwareCertificates;
			public int SecureChannelId;
			public int UserIdentityToken;
		}

		private SignedSoftwareCertificate[] m_ClientSoftwareCertificates;
		private string m_SecureChannelId;
		private UserIdentityToken m_UserIdentityToken;
		private FieldHandle m_FieldHandles;
		#endregion
	}
}
