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
	/// An audit event which is raised when a Key Credential is updated.
	/// </summary>
	[UaTypeDefinition(NodeId = 18029, NamespaceUri = "http://opcfoundation.org/UA/")] 
	public partial class KeyCredentialUpdatedAuditEventModel : KeyCredentialAuditEventModel
	{
		/// <summary>
		/// Constructs an instance of the model.
		/// </summary>
		public KeyCredentialUpdatedAuditEventModel() : this(null)
		{
		}

		/// <summary>
		/// Constructs an instance based on a template.
		/// </summary>
		public KeyCredentialUpdatedAuditEventModel(KeyCredentialUpdatedAuditEventModel template) : base(template)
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
			// Only the inherited fields, including ResourceUri, are published, all by the base
			// update.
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
