namespace NormeTra.UaServer
{
	using System.Xml.Serialization;
	using NormeTra.UaBase;

	/// <summary>
	/// Generated type model for the node: AuditCertificateUntrustedEventType.
	/// </summary>
	[UaTypeDefinition(NodeId = 2087U, NamespaceUri = Namespaces.OpcUa)]
	public class AuditCertificateUntrustedEventModel : AuditCertificateEventModel
	{
		/// <summary>
		/// Initializes the instance.
		/// </summary>
		public AuditCertificateUntrustedEventModel() : this(null)
		{
		}

		/// <summary>
		/// Copies the specified template.
		/// </summary>
		/// <param name="template">The template.</param>
		public AuditCertificateUntrustedEventModel(AuditCertificateUntrustedEventModel template) : base(template)
		{
			// Declares no fields of its own; it shares the template's empty cache only to follow
			// the same copy pattern as its base classes.
			m_FieldHandles = template != null ? template.m_FieldHandles : null;
		}

		/// <summary>
		/// Updates the specified event with the field values stored in the model. 
		/// </summary>
		/// <param name="e">The event.</param>
		public override void UpdateEvent(GenericEvent e) {
			// All field values come from the base classes; this type only fixes the event type
			// definition.
			base.UpdateEvent(e);

			if (m_FieldHandles == null)
			{
				m_FieldHandles = new FieldHandle();
			}


		}

		#region Private Fields
		private class FieldHandle
		{
		}

		private FieldHandle m_FieldHandles;
		#endregion
	}
}
