namespace NormeTra.UaServer
{
	using System.Xml.Serialization;
	using NormeTra.UaBase;

	/// <summary>
	/// Generated type model for the node: AuditCertificateDataMismatchEventType.
	/// </summary>
	[UaTypeDefinition(NodeId = 2082U, NamespaceUri = Namespaces.OpcUa)]
	public class AuditCertificateDataMismatchEventModel : AuditCertificateEventModel
	{
		/// <summary>
		/// Initializes the instance.
		/// </summary>
		public AuditCertificateDataMismatchEventModel() : this(null)
		{
		}

		/// <summary>
		/// Copies the specified template.
		/// </summary>
		/// <param name="template">The template.</param>
		public AuditCertificateDataMismatchEventModel(AuditCertificateDataMismatchEventModel template) : base(template)
		{
			// The cache reference is shared with the template; only the handles declared here live
			// in it.
			m_FieldHandles = template != null ? template.m_FieldHandles : null;

			if (template != null)
			{
				// Strings are immutable, so the clone yields the same text; null stays null.
				this.InvalidHostname = (string)(template.InvalidHostname == null ? null : template.InvalidHostname.Clone());
				this.InvalidUri = (string)(template.InvalidUri == null ? null : template.InvalidUri.Clone());
			}
		}

		/// <summary>
		/// The invalid hostname found in the application instance certificate.
		/// </summary>
		/// <value>The invalid hostname.</value>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string InvalidHostname
		{
			get
			{
				return m_InvalidHostname;
			}

			set 	
			{
				SetField(ref m_InvalidHostname, value, "InvalidHostname");
			}
		}
	
		/// <summary>
		/// The invalid URI found in the application instance certificate.
		/// </summary>
		/// <value>The invalid URI.</value>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string InvalidUri
		{
			get
			{
				return m_InvalidUri;
			}

			set 	
			{
				SetField(ref m_InvalidUri, value, "InvalidUri");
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

			// Each field is resolved and checked on its own, so a client may subscribe to just one
			// of the two.
			if (m_FieldHandles.InvalidHostname == 0)
			{
				m_FieldHandles.InvalidHostname = e.Manager.CreateFieldHandle("InvalidHostname");
			}

			// A null hostname is written as is when subscribed; there is no null check here,
			// unlike the status code.
			if (e.Manager.IsSubscribed(m_FieldHandles.InvalidHostname))
			{
				e.Set(m_FieldHandles.InvalidHostname, this.InvalidHostname);
			}

			// Zero marks the URI handle as not yet resolved.
			if (m_FieldHandles.InvalidUri == 0)
			{
				m_FieldHandles.InvalidUri = e.Manager.CreateFieldHandle("InvalidUri");
			}

			// Skipped unless a client subscribed to this field.
			if (e.Manager.IsSubscribed(m_FieldHandles.InvalidUri))
			{
				e.Set(m_FieldHandles.InvalidUri, this.InvalidUri);
			}

		}

		#region Private Fields
		private class FieldHandle
		{
			public int InvalidHostname;
			public int InvalidUri;
		}

		private string m_InvalidHostname;
		private string m_InvalidUri;
		private FieldHandle m_FieldHandles;
		#endregion
	}
}
