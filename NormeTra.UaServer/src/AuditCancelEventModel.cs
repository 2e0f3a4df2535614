namespace NormeTra.UaServer
{
	using System.Xml.Serialization;
	using NormeTra.UaBase;

	/// <summary>
	/// Generated type model for the node: AuditCancelEventType.
	/// </summary>
	[UaTypeDefinition(NodeId = 2078U, NamespaceUri = Namespaces.OpcUa)]
	public class AuditCancelEventModel : AuditSessionEventModel
	{
		/// <summary>
		/// Initializes the instance.
		/// </summary>
		public AuditCancelEventModel() : this(null)
		{
		}

		/// <summary>
		/// Copies the specified template.
		/// </summary>
		/// <param name="template">The template.</param>
		public AuditCancelEventModel(AuditCancelEventModel template) : base(template)
		{
			// The handle cache is shared with the template by reference.
			m_FieldHandles = template != null ? template.m_FieldHandles : null;

			if (template != null)
			{
				// The uint is copied by value.
				this.RequestHandle = template.RequestHandle;
			}
		}

		/// <summary>
		/// Gets or sets the request handle for the request being cancelled.
		/// </summary>
		/// <value>The request handle.</value>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public uint RequestHandle
		{
			get
			{
				return m_RequestHandle;
			}

			set 	
			{
				SetField(ref m_RequestHandle, value, "RequestHandle");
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

			// Zero means unresolved; the handle value, not the request handle, is tested.
			if (m_FieldHandles.RequestHandle == 0)
			{
				m_FieldHandles.RequestHandle = e.Manager.CreateFieldHandle("RequestHandle");
			}

			// A request handle of 0 is still written when subscribed.
			if (e.Manager.IsSubscribed(m_FieldHandles.RequestHandle))
			{
				e.Set(m_FieldHandles.RequestHandle, this.RequestHandle);
			}

		}

		#region Private Fields
		private class FieldHandle
		{
			public int RequestHandle;
		}

		private uint m_RequestHandle;
		private FieldHandle m_FieldHandles;
		#endregion
	}
}
