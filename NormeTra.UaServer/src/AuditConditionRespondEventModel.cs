#pragma warning disable 1591
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Xml.Serialization;
using SLNS = System;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <summary>
	/// Event generated when a Condition is Responded.
	/// </summary>
	[UaTypeDefinition(NodeId = 8927, NamespaceUri = "http://opcfoundation.org/UA/")] 
	public partial class AuditConditionRespondEventModel : AuditConditionEventModel
	{
		/// <summary>
		/// Constructs an instance of the model.
		/// </summary>
		public AuditConditionRespondEventModel() : this(null)
		{
		}

		/// <summary>
		/// Constructs an instance based on a template.
		/// </summary>
		public AuditConditionRespondEventModel(AuditConditionRespondEventModel template) : base(template)
		{
            // The handle cache object is shared with the template, not copied, so handles created
            // by one instance are reused by every instance built from it.
            m_FieldHandles = (template!=null)?template.m_FieldHandles:null;
			if(template!=null)
			{
				// The base constructor copies the inherited fields; only this type's own field is
				// copied here.
				SelectedResponse = template.SelectedResponse;
			}
		}

		/// <summary>
		/// Provides access to the SelectedResponse property.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public UInt32 SelectedResponse
		{
			get
			{
				return m_SelectedResponse;
			}

			set
			{
				SetField(ref m_SelectedResponse, value, nameof(SelectedResponse));
			}
		}

		/// <summary>
		/// Assigns a value to an event.
		/// </summary>
		public override void UpdateEvent(GenericEvent e)
		{		
			base.UpdateEvent(e);
			// Handles are created lazily on the first update because creating one needs the
			// event's manager.
			if (m_FieldHandles == null)
			{
				m_FieldHandles = new FieldHandle();
			}

			// Zero marks a handle not yet created; once set it is reused for later events.
			if (m_FieldHandles.SelectedResponse == 0)
			{
				m_FieldHandles.SelectedResponse = e.Manager.CreateFieldHandle("SelectedResponse");
			}

			// The field is written only when a client has subscribed to it, so unsubscribed fields
			// cost nothing per event.
			if (e.Manager.IsSubscribed(m_FieldHandles.SelectedResponse))
			{
				e.Set(m_FieldHandles.SelectedResponse, SelectedResponse);
			}
		}
        private class FieldHandle
        {
            public int SelectedResponse;
        }

        private UInt32 m_SelectedResponse;
		private FieldHandle m_FieldHandles;
	}
}
#pragma warning restore 1591
