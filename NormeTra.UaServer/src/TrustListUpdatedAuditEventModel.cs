#pragma warning disable 1591
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Xml.Serialization;
using SLNS = System;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <summary>
	/// An audit event which is raised when an individual or all trust list(s) were updated.
	/// </summary>
	[UaTypeDefinition(NodeId = 12561, NamespaceUri = "http://opcfoundation.org/UA/")] 
	public partial class TrustListUpdatedAuditEventModel : AuditEventModel
	{
		/// <summary>
		/// Constructs an instance of the model.
		/// </summary>
		public TrustListUpdatedAuditEventModel() : this(null)
		{
		}

		/// <summary>
		/// Constructs an instance based on a template.
		/// </summary>
		public TrustListUpdatedAuditEventModel(TrustListUpdatedAuditEventModel template) : base(template)
		{
            // The handle cache is shared with the template, so handles created by either are
            // reused by both.
            m_FieldHandles = (template!=null)?template.m_FieldHandles:null;
			if(template!=null)
			{
				// The NodeId is cloned so the copy has its own instance; null stays null.
				TrustListId = (template.TrustListId == null) ? null : (NodeId)template.TrustListId.Clone();
			}
		}

		/// <summary>
		/// Provides access to the TrustListId property.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public NodeId TrustListId
		{
			get
			{
				return m_TrustListId;
			}

			set
			{
				SetField(ref m_TrustListId, value, nameof(TrustListId));
			}
		}

		/// <summary>
		/// Assigns a value to an event.
		/// </summary>
		public override void UpdateEvent(GenericEvent e)
		{		
			base.UpdateEvent(e);
			if (m_FieldHandles == null)
			{
				m_FieldHandles = new FieldHandle();
			}

			// Zero marks a handle not yet created; it is created once per shared cache.
			if (m_FieldHandles.TrustListId == 0)
			{
				m_FieldHandles.TrustListId = e.Manager.CreateFieldHandle("TrustListId");
			}

			// TrustListId is written only when subscribed, and a null NodeId is passed as is.
			if (e.Manager.IsSubscribed(m_FieldHandles.TrustListId))
			{
				e.Set(m_FieldHandles.TrustListId, TrustListId);
			}
		}
        private class FieldHandle
        {
            public int TrustListId;
        }
        private NodeId m_TrustListId;
		private FieldHandle m_FieldHandles;
	}
}
#pragma warning restore 1591
