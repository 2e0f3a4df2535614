namespace NormeTra.UaServer
{
	using System.Xml.Serialization;
	using NormeTra.UaBase;

	/// <summary>
	/// Generated type model for the node: AuditSecurityEventType.
	/// </summary>
	[UaTypeDefinition(NodeId = 2058U, NamespaceUri = Namespaces.OpcUa)]
	public class AuditSecurityEventModel : AuditEventModel
	{
		/// <summary>
		/// Initializes the instance.
		/// </summary>
		public AuditSecurityEventModel() : this(null)
		{
		}

		/// <summary>
		/// Copies the specified template.
		/// </summary>
		/// <param name="template">The template.</param>
		public AuditSecurityEventModel(AuditSecurityEventModel template) : base(template)
		{
			// The handle cache object is shared with the template, not copied, so handles resolved
			// through either model are seen by both.
			m_FieldHandles = template != null ? template.m_FieldHandles : null;

			if (template != null)
			{
				// A null status code is left unset so the value from the base template path is not
				// overwritten.
				if (template.StatusCodeId != null)
				{
					this.StatusCodeId = template.StatusCodeId;
				}
			}
		}

		/// <summary>
		/// Gets or sets the unique identifier for the error describing why the event was generated.
		/// </summary>
		/// <value>The status code id.</value>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public StatusCode? StatusCodeId
		{
			get
			{
				return m_StatusCodeId;
			}

			set 	
			{
				SetField(ref m_StatusCodeId, value, "StatusCodeId");
			}
		}
	
		/// <summary>
		/// Updates the specified event with the field values stored in the model. 
		/// </summary>
		/// <param name="e">The event.</param>
		public override void UpdateEvent(GenericEvent e) {
			base.UpdateEvent(e);

			// Created lazily because the default constructor passes a null template and so starts
			// without a cache.
			if (m_FieldHandles == null)
			{
				m_FieldHandles = new FieldHandle();
			}

			// A null status code is never written, so subscribers keep whatever the event already
			// holds for this field.
			if (this.StatusCodeId != null)
			{
				// Zero marks a handle not yet resolved; the name lookup runs once per shared
				// cache.
				if (m_FieldHandles.StatusCodeId == 0)
				{
					m_FieldHandles.StatusCodeId = e.Manager.CreateFieldHandle("StatusCodeId");
				}

				// The value is written only when some client subscribed to this field.
				if (e.Manager.IsSubscribed(m_FieldHandles.StatusCodeId))
				{
					// The nullable is unwrapped here; the null check above guarantees a value.
					e.Set(m_FieldHandles.StatusCodeId, this.StatusCodeId.Value);
				}
			}

		}

		#region Private Fields
		/// <summary>
		/// Each class in the hierarchy keeps its own cache type holding only the handles of the
		/// fields it declares.
		/// </summary>
		private class FieldHandle
		{
			public int StatusCodeId;
		}

		private StatusCode? m_StatusCodeId;
		private FieldHandle m_FieldHandles;
		#endregion
	}
}
