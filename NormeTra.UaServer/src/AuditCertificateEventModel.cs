namespace NormeTra.UaServer
{
	using System.Xml.Serialization;
	using NormeTra.UaBase;

	/// <summary>
	/// Generated type model for the node: AuditCertificateEventType.
	/// </summary>
	[UaTypeDefinition(NodeId = 2080U, NamespaceUri = Namespaces.OpcUa)]
	public class AuditCertificateEventModel : AuditSecurityEventModel
	{
		/// <summary>
		/// Initializes the instance.
		/// </summary>
		public AuditCertificateEventModel() : this(null)
		{
		}

		/// <summary>
		/// Copies the specified template.
		/// </summary>
		/// <param name="template">The template.</param>
		public AuditCertificateEventModel(AuditCertificateEventModel template) : base(template)
		{
			// Shares the template's handle cache by reference, so models built from one template
			// resolve each handle only once.
			m_FieldHandles = template != null ? template.m_FieldHandles : null;

			if (template != null)
			{
				// The array is cloned so that changing the template's bytes later does not change
				// this event.
				this.Certificate = (byte[])(template.Certificate == null ? null : template.Certificate.Clone());
			}
		}

		/// <summary>
		/// Gets or sets the certificate whose validation resulted in this event.
		/// </summary>
		/// <value>The certificate.</value>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public byte[] Certificate
		{
			get
			{
				return m_Certificate;
			}

			set 	
			{
				SetField(ref m_Certificate, value, "Certificate");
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

			// Zero means unresolved; the lookup happens once per shared cache.
			if (m_FieldHandles.Certificate == 0)
			{
				m_FieldHandles.Certificate = e.Manager.CreateFieldHandle("Certificate");
			}

			// Unlike the status code in the base class, a null certificate is still written when
			// subscribed.
			if (e.Manager.IsSubscribed(m_FieldHandles.Certificate))
			{
				e.Set(m_FieldHandles.Certificate, this.Certificate);
			}

		}

		#region Private Fields
		private class FieldHandle
		{
			public int Certificate;
		}

		private byte[] m_Certificate;
		private FieldHandle m_FieldHandles;
		#endregion
	}
}
