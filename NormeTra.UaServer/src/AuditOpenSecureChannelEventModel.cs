/*
 * Maps the open-secure-channel audit data onto a generic event for the event manager. The copy
 * constructor copies each value from a template model and shares the template's field-handle
 * cache. Each setter sends its value through the inherited SetField together with the property
 * name. UpdateEvent first lets the ancestor models write their fields, then writes this type's
 * fields. For each field it looks up a manager handle once and writes the value only when the
 * manager reports that field as subscribed.
 */
namespace NormeTra.UaServer
{
	using System.Xml.Serialization;
	using NormeTra.UaBase;

	/// <summary>
	/// Generated type model for the node: AuditOpenSecureChannelEventType.
	/// </summary>
	[UaTypeDefinition(NodeId = 2060U, NamespaceUri = Namespaces.OpcUa)]
	public class AuditOpenSecureChannelEventModel : AuditChannelEventModel
	{
		/// <summary>
		/// Initializes the instance.
		/// </summary>
		public AuditOpenSecureChannelEventModel() : this(null)
		{
		}

		/// <summary>
		/// Copies the specified template.
		/// </summary>
		/// <param name="template">The template.</param>
		public AuditOpenSecureChannelEventModel(AuditOpenSecureChannelEventModel template) : base(template)
		{
			// The template's FieldHandle object is shared rather than copied, so a handle created
			// by either instance's UpdateEvent is reused by the other; with no template it stays
			// null until the first UpdateEvent.
			m_FieldHandles = template != null ? template.m_FieldHandles : null;

			if (template != null)
			{
				// When the template's error id is null nothing is assigned, and this instance
				// keeps its own default of null.
				if (template.CertificateErrorEventId != null)
				{
					// Array.Clone gives a new byte array with the same bytes, so later changes to
					// the template's array do not reach this copy.
					this.CertificateErrorEventId = (byte[])template.CertificateErrorEventId.Clone();
				}

				this.ClientCertificate = (byte[])(template.ClientCertificate == null ? null : template.ClientCertificate.Clone());
				// String.Clone returns the same immutable string, so the guard here only avoids
				// calling a method on null.
				this.ClientCertificateThumbprint = (string)(template.ClientCertificateThumbprint == null ? null : template.ClientCertificateThumbprint.Clone());
				// Value and enum members are copied by plain assignment, which still runs through
				// the property setters and SetField.
				this.RequestedLifetime = template.RequestedLifetime;
				this.RequestType = template.RequestType;
				this.SecurityMode = template.SecurityMode;
				this.SecurityPolicyUri = (string)(template.SecurityPolicyUri == null ? null : template.SecurityPolicyUri.Clone());
			}
		}

		/// <summary>
		/// The unique identifier for the Certificate error.
		/// </summary>
		/// <value>The certificate error event id.</value>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public byte[] CertificateErrorEventId
		{
			get
			{
				return m_CertificateErrorEventId;
			}

			set 	
			{
				// Every setter passes its own property name as a literal, so that string has to
				// match when a member is renamed or added.
				SetField(ref m_CertificateErrorEventId, value, "CertificateErrorEventId");
			}
		}
	
		/// <summary>
		/// The application instance certificate provided by the client.
		/// </summary>
		/// <value>The client certificate.</value>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public byte[] ClientCertificate
		{
			get
			{
				return m_ClientCertificate;
			}

			set 	
			{
				SetField(ref m_ClientCertificate, value, "ClientCertificate");
			}
		}
	
		/// <summary>
		/// The thumbprint of the certificate provided by the client.
		/// </summary>
		/// <value>The client certificate thumbprint.</value>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string ClientCertificateThumbprint
		{
			get
			{
				return m_ClientCertificateThumbprint;
			}

			set 	
			{
				SetField(ref m_ClientCertificateThumbprint, value, "ClientCertificateThumbprint");
			}
		}
	
		/// <summary>
		/// The requested lifetime of the new security token.
		/// </summary>
		/// <value>The requested lifetime.</value>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public double RequestedLifetime
		{
			get
			{
				return m_RequestedLifetime;
			}

			set 	
			{
				SetField(ref m_RequestedLifetime, value, "RequestedLifetime");
			}
		}
	
		/// <summary>
		/// The type of request.
		/// </summary>
		/// <value>The request type.</value>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public SecurityTokenRequestType RequestType
		{
			get
			{
				return m_RequestType;
			}

			set 	
			{
				SetField(ref m_RequestType, value, "RequestType");
			}
		}
	
		/// <summary>
		/// The security mode for the channel.
		/// </summary>
		/// <value>The security mode.</value>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public MessageSecurityMode SecurityMode
		{
			get
			{
				return m_SecurityMode;
			}

			set 	
			{
				SetField(ref m_SecurityMode, value, "SecurityMode");
			}
		}
	
		/// <summary>
		/// The URI of the security policy.
		/// </summary>
		/// <value>The security policy URI.</value>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string SecurityPolicyUri
		{
			get
			{
				return m_SecurityPolicyUri;
			}

			set 	
			{
				SetField(ref m_SecurityPolicyUri, value, "SecurityPolicyUri");
			}
		}
	
		/// <summary>
		/// Updates the specified event with the field values stored in the model. 
		/// </summary>
		/// <param name="e">The event.</param>
		public override void UpdateEvent(GenericEvent e) {
			// The ancestor models write their fields before this type's fields; each ancestor
			// keeps its own private m_FieldHandles under the same name.
			base.UpdateEvent(e);

			if (m_FieldHandles == null)
			{
				// Only models built without a template reach this; a new FieldHandle starts with
				// every field at 0, meaning no handle yet.
				m_FieldHandles = new FieldHandle();
			}

			// When the error id is null it is skipped entirely: no handle is created and the event
			// field is not set. The other members are passed to Set even when they are null.
			if (this.CertificateErrorEventId != null)
			{
				// A value of 0 marks a handle that has not been requested yet, so
				// CreateFieldHandle runs once per field for each FieldHandle object, unless it
				// returns 0.
				if (m_FieldHandles.CertificateErrorEventId == 0)
				{
					m_FieldHandles.CertificateErrorEventId = e.Manager.CreateFieldHandle("CertificateErrorEventId");
				}

				// The value is written only when the manager reports the field as subscribed;
				// otherwise the event's field is left as it was.
				if (e.Manager.IsSubscribed(m_FieldHandles.CertificateErrorEventId))
				{
					e.Set(m_FieldHandles.CertificateErrorEventId, this.CertificateErrorEventId);
				}
			}


			if (m_FieldHandles.ClientCertificate == 0)
			{
				m_FieldHandles.ClientCertificate = e.Manager.CreateFieldHandle("ClientCertificate");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.ClientCertificate))
			{
				e.Set(m_FieldHandles.ClientCertificate, this.ClientCertificate);
			}

			if (m_FieldHandles.ClientCertificateThumbprint == 0)
			{
				m_FieldHandles.ClientCertificateThumbprint = e.Manager.CreateFieldHandle("ClientCertificateThumbprint");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.ClientCertificateThumbprint))
			{
				e.Set(m_FieldHandles.ClientCertificateThumbprint, this.ClientCertificateThumbprint);
			}

			if (m_FieldHandles.RequestedLifetime == 0)
			{
				m_FieldHandles.RequestedLifetime = e.Manager.CreateFieldHandle("RequestedLifetime");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.RequestedLifetime))
			{
				// RequestedLifetime is a double and is written on every call where it is
				// subscribed, including when it is 0.
				e.Set(m_FieldHandles.RequestedLifetime, this.RequestedLifetime);
			}

			if (m_FieldHandles.RequestType == 0)
			{
				m_FieldHandles.RequestType = e.Manager.CreateFieldHandle("RequestType");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.RequestType))
			{
				// Enums are passed to Set as their underlying int value rather than as the enum
				// type.
				e.Set(m_FieldHandles.RequestType, (int)this.RequestType);
			}

			if (m_FieldHandles.SecurityMode == 0)
			{
				m_FieldHandles.SecurityMode = e.Manager.CreateFieldHandle("SecurityMode");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.SecurityMode))
			{
				e.Set(m_FieldHandles.SecurityMode, (int)this.SecurityMode);
			}

			if (m_FieldHandles.SecurityPolicyUri == 0)
			{
				m_FieldHandles.SecurityPolicyUri = e.Manager.CreateFieldHandle("SecurityPolicyUri");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.SecurityPolicyUri))
			{
				e.Set(m_FieldHandles.SecurityPolicyUri, this.SecurityPolicyUri);
			}

		}

		#region Private Fields
		/// <summary>
		/// Caches one manager-issued handle per field of this type, where 0 means the handle has
		/// not been created yet.
		/// </summary>
		private class FieldHandle
		{
			public int CertificateErrorEventId;
			public int ClientCertificate;
			public int ClientCertificateThumbprint;
			public int RequestedLifetime;
			public int RequestType;
			public int SecurityMode;
			public int SecurityPolicyUri;
		}

		private byte[] m_CertificateErrorEventId;
		private byte[] m_ClientCertificate;
		private string m_ClientCertificateThumbprint;
		private double m_RequestedLifetime;
		private SecurityTokenRequestType m_RequestType;
		private MessageSecurityMode m_SecurityMode;
		private string m_SecurityPolicyUri;
		private FieldHandle m_FieldHandles;
		#endregion
	}
}
