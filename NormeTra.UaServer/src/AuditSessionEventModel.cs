namespace NormeTra.UaServer
{
	using System.Xml.Serialization;
	using NormeTra.UaBase;

	/// <summary>
	/// Generated type model for the node: AuditSessionEventType.
	/// </summary>
	[UaTypeDefinition(NodeId = 2069U, NamespaceUri = Namespaces.OpcUa)]
	public class AuditSessionEventModel : AuditSecurityEventModel
	{
		/// <summary>
		/// Initializes the instance.
		/// </summary>
		public AuditSessionEventModel() : this(null)
		{
		}

		/// <summary>
		/// Copies the specified template.
		/// </summary>
		/// <param name="template">The template.</param>
		public AuditSessionEventModel(AuditSessionEventModel template) : base(template)
		{
			// Shares the template's handle cache by reference, so a resolved handle is reused by
			// both models.
			m_FieldHandles = template != null ? template.m_FieldHandles : null;

			if (template != null)
			{
				// The session id is cloned so this event does not share a mutable node id with the
				// template.
				this.SessionId = (NodeId)(template.SessionId == null ? null : template.SessionId.Clone());
			}
		}

		/// <summary>
		/// Gets or sets the session identifier associated with the event.
		/// </summary>
		/// <value>The session id.</value>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public NodeId SessionId
		{
			get
			{
				return m_SessionId;
			}

			set 	
			{
				SetField(ref m_SessionId, value, "SessionId");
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

			// Zero marks the handle as not yet resolved.
			if (m_FieldHandles.SessionId == 0)
			{
				m_FieldHandles.SessionId = e.Manager.CreateFieldHandle("SessionId");
			}

			// Written only when subscribed; a null session id is passed on unchanged.
			if (e.Manager.IsSubscribed(m_FieldHandles.SessionId))
			{
				e.Set(m_FieldHandles.SessionId, this.SessionId);
			}

		}

		#region Private Fields
		private class FieldHandle
		{
			public int SessionId;
		}

		private NodeId m_SessionId;
		private FieldHandle m_FieldHandles;
		#endregion
	}
}
