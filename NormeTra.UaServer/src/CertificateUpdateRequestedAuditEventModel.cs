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
	/// An audit event which is raised when UpdateCertificate is called.
	/// </summary>
	[UaTypeDefinition(NodeId = 32306, NamespaceUri = "http://opcfoundation.org/UA/")] 
	public partial class CertificateUpdateRequestedAuditEventModel : AuditUpdateMethodEventModel
	{
		/// <summary>
		/// Constructs an instance of the model.
		/// </summary>
		public CertificateUpdateRequestedAuditEventModel() : this(null)
		{
		}

		/// <summary>
		/// Constructs an instance based on a template.
		/// </summary>
		public CertificateUpdateRequestedAuditEventModel(CertificateUpdateRequestedAuditEventModel template) : base(template)
		{
            // The handle cache is shared with the template; this type adds no fields, so the base
            // constructor does all copying.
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
			// Only inherited fields are published; the handle object is created to keep the common
			// pattern.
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
