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
	/// An audit event which is raised when a Key Credential is deleted.
	/// </summary>
	[UaTypeDefinition(NodeId = 18047, NamespaceUri = "http://opcfoundation.org/UA/")] 
	public partial class KeyCredentialDeletedAuditEventModel : KeyCredentialAuditEventModel
	{
		/// <summary>
		/// Constructs an instance of the model.
		/// </summary>
		public KeyCredentialDeletedAuditEventModel() : this(null)
		{
		}

		/// <summary>
		/// Constructs an instance based on a template.
		/// </summary>
		public KeyCredentialDeletedAuditEventModel(KeyCredentialDeletedAuditEventModel template) : base(template)
		{
            // The handle cache is shared with the template; this type has its own empty cache
            // apart from the base one.
            m_FieldHandles = (template!=null)?template.m_FieldHandles:null;
			if(template!=null)
			{
				// The base constructor already copied ResourceUri; this sets the same stored value
				// again through the base property.
				ResourceUri = template.ResourceUri;
			}
		}

		/// <summary>
		/// Provides access to the ResourceUri property.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public new String ResourceUri
		{
			// The hiding property reads and writes the base field, so both views always hold one
			// value.
			get
			{
				return base.ResourceUri;
			}

			set
			{
				base.ResourceUri = value;
			}
		}

		/// <summary>
		/// Assigns a value to an event.
		/// </summary>
		public override void UpdateEvent(GenericEvent e)
		{		
			// ResourceUri is published by the base update; this type adds no fields of its own.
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
