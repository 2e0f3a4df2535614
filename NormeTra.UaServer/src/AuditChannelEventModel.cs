namespace NormeTra.UaServer
{
	using System.Xml.Serialization;
	using NormeTra.UaBase;

	/// <summary>
	/// Generated type model for the node: AuditChannelEventType.
	/// </summary>
	[UaTypeDefinition(NodeId = 2059U, NamespaceUri = Namespaces.OpcUa)]
	public class AuditChannelEventModel : AuditSecurityEventModel
	{
		/// <summary>
		/// Initializes the instance.
		/// </summary>
		public AuditChannelEventModel() : this(null)
		{
		}

		/// <summary>
		/// Copies the specified template.
		/// </summary>
		/// <param name="template">The template.</param>
		public AuditChannelEventModel(AuditChannelEventModel template) : base(template)
		{
			// The handle cache is shared with the template by reference, so a handle resolved
			// through either model is reused by both.
			m_FieldHandles = template != null ? template.m_FieldHandles : null;

			if (template != null)
			{
				// The string is cloned the same way as the other reference fields; null stays
				// null.
				this.SecureChannelId = (string)(template.SecureChannelId == null ? null : template.SecureChannelId.Clone());
			}
		}

		/// <summary>
		/// Gets or sets the secure channel identifier associated with the event.
		/// </summary>
		/// <value>The secure channel identifier.</value>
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
		/// Updates the specified event with the field values stored in the model. 
		/// </summary>
		/// <param name="e">The event.</param>
		public override void UpdateEvent(GenericEvent e) {
			base.UpdateEvent(e);

			if (m_FieldHandles == null)
			{
				m_FieldHandles = new FieldHandle();
			}

			// Zero means unresolved, so the name lookup runs only once per shared cache.
			if (m_FieldHandles.SecureChannelId == 0)
			{
				m_FieldHandles.SecureChannelId = e.Manager.CreateFieldHandle("SecureChannelId");
			}

			// Written only when subscribed; a null channel id is passed on as is.
			if (e.Manager.IsSubscribed(m_FieldHandles.SecureChannelId))
			{
				e.Set(m_FieldHandles.SecureChannelId, this.SecureChannelId);
			}

		}

		#region Private Fields
		private class FieldHandle
		{
			public int SecureChannelId;
		}

		private string m_SecureChannelId;
		private FieldHandle m_FieldHandles;
		#endregion
	}
}
