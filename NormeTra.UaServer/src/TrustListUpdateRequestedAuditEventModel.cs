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
	/// An audit event which is raised when the OpenWithMasks, CloseAndUpdate or Write method are called.
	/// </summary>
	[UaTypeDefinition(NodeId = 32260, NamespaceUri = "http://opcfoundation.org/UA/")] 
	public partial class TrustListUpdateRequestedAuditEventModel : AuditUpdateMethodEventModel
	{
		/// <summary>
		/// Constructs an instance of the model.
		/// </summary>
		public TrustListUpdateRequestedAuditEventModel() : this(null)
		{
		}

		/// <summary>
		/// Constructs an instance based on a template.
		/// </summary>
		public TrustListUpdateRequestedAuditEventModel(TrustListUpdateRequestedAuditEventModel template) : base(template)
		{
            // The handle cache is shared with the template; this type adds no fields, so the base
            // constructor copies everything.
            m_FieldHandles = (template!=null)?template.m_FieldHandles:null;
			if(template!=null)
			{
			}
		}

		/// <summary>
		/// Assigns a value to an event.
		/// </summary>
		public override void UpdateEvent(GenericEvent e)
		{		
			// Only inherited fields are published; the empty handle object keeps the pattern used
			// by types with fields.
			base.UpdateEvent(e);
			if (m_FieldHandles == null)
			{
				m_FieldHandles = new FieldHandle();
			}
		}
        private class FieldHandle
        {
        }

		private FieldHandle m_FieldHandles;
	}
}
#pragma warning restore 1591
