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
	/// An audit event which is raised by the methods in the KeyCredential Service Set.
	/// </summary>
	[UaTypeDefinition(NodeId = 18011, NamespaceUri = "http://opcfoundation.org/UA/")] 
	public partial class KeyCredentialAuditEventModel : AuditUpdateMethodEventModel
	{
		/// <summary>
		/// Constructs an instance of the model.
		/// </summary>
		public KeyCredentialAuditEventModel() : this(null)
		{
		}

		/// <summary>
		/// Constructs an instance based on a template.
		/// </summary>
		public KeyCredentialAuditEventModel(KeyCredentialAuditEventModel template) : base(template)
		{
            // The handle cache is shared with the template, so handles created by either instance
            // serve both.
            m_FieldHandles = (template!=null)?template.m_FieldHandles:null;
			if(template!=null)
			{
				// Strings are immutable, so copying the reference gives the copy its own value in
				// effect.
				ResourceUri = template.ResourceUri;
			}
		}

		/// <summary>
		/// Provides access to the ResourceUri property.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public String ResourceUri
		{
			get
			{
				return m_ResourceUri;
			}

			set
			{
				SetField(ref m_ResourceUri, value, nameof(ResourceUri));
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
			if (m_FieldHandles.ResourceUri == 0)
			{
				m_FieldHandles.ResourceUri = e.Manager.CreateFieldHandle("ResourceUri");
			}

			// A null ResourceUri is still written when subscribed; there is no HasValue check as
			// for optional numbers.
			if (e.Manager.IsSubscribed(m_FieldHandles.ResourceUri))
			{
				e.Set(m_FieldHandles.ResourceUri, ResourceUri);
			}
		}
        private class FieldHandle
        {
            public int ResourceUri;
        }

        private String m_ResourceUri;
		private FieldHandle m_FieldHandles;
	}
}
#pragma warning restore 1591
