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
	/// An audit event which is raised when a certificate was updated.
	/// </summary>
	[UaTypeDefinition(NodeId = 12620, NamespaceUri = "http://opcfoundation.org/UA/")] 
	public partial class CertificateUpdatedAuditEventModel : AuditEventModel
	{
		/// <summary>
		/// Constructs an instance of the model.
		/// </summary>
		public CertificateUpdatedAuditEventModel() : this(null)
		{
		}

		/// <summary>
		/// Constructs an instance based on a template.
		/// </summary>
		public CertificateUpdatedAuditEventModel(CertificateUpdatedAuditEventModel template) : base(template)
		{
            // The handle cache is shared with the template, so handles created by any copy are
            // reused by all.
            m_FieldHandles = (template!=null)?template.m_FieldHandles:null;
			if(template!=null)
			{
				// NodeIds are cloned so the copy owns separate instances; null stays null.
				CertificateGroup = (template.CertificateGroup == null) ? null : (NodeId)template.CertificateGroup.Clone();
				CertificateType = (template.CertificateType == null) ? null : (NodeId)template.CertificateType.Clone();
			}
		}

		/// <summary>
		/// Provides access to the CertificateGroup property.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public NodeId CertificateGroup
		{
			get
			{
				return m_CertificateGroup;
			}

			set
			{
				SetField(ref m_CertificateGroup, value, nameof(CertificateGroup));
			}
		}

		/// <summary>
		/// Provides access to the CertificateType property.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public NodeId CertificateType
		{
			get
			{
				return m_CertificateType;
			}

			set
			{
				SetField(ref m_CertificateType, value, nameof(CertificateType));
			}
		}

		/// <summary>
		/// Assigns a value to an event.
		/// </summary>
		public override void UpdateEvent(GenericEvent e)
		{		
			// Base fields are written first, then CertificateGroup and CertificateType.
			base.UpdateEvent(e);
			if (m_FieldHandles == null)
			{
				m_FieldHandles = new FieldHandle();
			}

			// Zero marks a handle not yet created; each field gets its handle once and keeps it.
			if (m_FieldHandles.CertificateGroup == 0)
			{
				m_FieldHandles.CertificateGroup = e.Manager.CreateFieldHandle("CertificateGroup");
			}

			// Each field is written only if subscribed; a null NodeId is still passed to Set when
			// subscribed.
			if (e.Manager.IsSubscribed(m_FieldHandles.CertificateGroup))
			{
				e.Set(m_FieldHandles.CertificateGroup, CertificateGroup);
			}

			// CertificateType is handled apart from CertificateGroup, so a client may subscribe to
			// either alone.
			if (m_FieldHandles.CertificateType == 0)
			{
				m_FieldHandles.CertificateType = e.Manager.CreateFieldHandle("CertificateType");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.CertificateType))
			{
				e.Set(m_FieldHandles.CertificateType, CertificateType);
			}
		}
        private class FieldHandle
        {
            public int CertificateGroup;
            public int CertificateType;
        }
        private NodeId m_CertificateGroup;
        private NodeId m_CertificateType;
		private FieldHandle m_FieldHandles;
	}
}
#pragma warning restore 1591
