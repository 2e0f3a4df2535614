/*
 * Models a certificate expiration alarm: it holds the certificate bytes, the certificate type, an
 * expiration date and an optional expiration limit, on top of the inherited system off-normal
 * alarm state. The copy constructor deep-copies the reference-typed values from a template. Every
 * property setter goes through the inherited SetField. UpdateEvent first lets the base class fill
 * its own fields. It then resolves each field handle once and writes a value into the event only
 * when the event manager reports that field as subscribed.
 */
using System;
using System.Xml.Serialization;

using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <summary>
	/// A class that implements the CertificateExpirationAlarmType Object Type.
	/// </summary>
	[UaTypeDefinition(NodeId = 13225, NamespaceUri = Namespaces.OpcUa)]
	public class CertificateExpirationAlarmModel : SystemOffNormalAlarmModel
	{
		#region Fields
		private byte[] m_Certificate;
		private NodeId m_CertificateType;
		private DateTime m_ExpirationDate;
		/// <summary>
		/// A null value means no limit is set, and UpdateEvent then leaves ExpirationLimit out of
		/// the event entirely.
		/// </summary>
		private double? m_ExpirationLimit;
		/// <summary>
		/// Cache of event field handles, filled lazily, where a handle of 0 means it has not been
		/// created yet.
		/// </summary>
		private FieldHandle m_FieldHandles;
		#endregion

		#region Constructors
		public CertificateExpirationAlarmModel()
		:
			this(null)
		{}
		
		public CertificateExpirationAlarmModel(CertificateExpirationAlarmModel template)
		:
			base(template)
		{
			// The handle cache is taken by reference, not copied, so the copy and the template
			// fill and reuse the same handles.
			m_FieldHandles = template != null ? template.m_FieldHandles : null;

			if (template != null)
			{
				// The array and the node id are cloned so that later changes to the template's
				// objects do not reach this copy, and null values stay null.
				this.Certificate = (template.Certificate == null) ? null : (byte[])template.Certificate.Clone();
				this.CertificateType = (template.CertificateType == null) ? null : (NodeId)template.CertificateType.Clone();
				this.ExpirationDate = template.ExpirationDate;
				// Only a present limit is copied, because without a template limit the field
				// already holds its default null.
				if (template.ExpirationLimit.HasValue)
					this.ExpirationLimit = template.ExpirationLimit;
			}
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Certificate for the alarm.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public byte[] Certificate
		{
			get
			{
				return m_Certificate;
			}

			set
			{
				SetField(ref m_Certificate, value, "Certificate");
			}
		}

		/// <summary>
		/// The CertificateType for the alarm.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public NodeId CertificateType
		{
			get
			{
				return m_CertificateType;
			}

			set
			{
				SetField(ref m_CertificateType, value, "CertificateType");
			}
		}

		/// <summary>
		/// The ExpirationDate for the alarm.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public DateTime ExpirationDate
		{
			get
			{
				return m_ExpirationDate;
			}

			set
			{
				SetField(ref m_ExpirationDate, value, "ExpirationDate");
			}
		}

		/// <summary>
		/// The ExpirationLimit for the alarm.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public double? ExpirationLimit
		{
			get
			{
				return m_ExpirationLimit;
			}

			set
			{
				SetField(ref m_ExpirationLimit, value, "ExpirationLimit");
			}
		}
		#endregion

		#region Overridden Methods
		/// <summary>
		/// The base call runs first so inherited fields are set before this type's fields. Each
		/// field then follows the same steps: create its handle on first use, and set the value
		/// only if a client subscribed to that field.
		/// </summary>
		public override void UpdateEvent(GenericEvent e)
		{
			base.UpdateEvent(e);

			if (m_FieldHandles == null)
			{
				m_FieldHandles = new FieldHandle();
			}

			if (m_FieldHandles.Certificate == 0)
			{
				m_FieldHandles.Certificate = e.Manager.CreateFieldHandle("Certificate");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.Certificate))
			{
				e.Set(m_FieldHandles.Certificate, Certificate);
			}

			if (m_FieldHandles.CertificateType == 0)
			{
				m_FieldHandles.CertificateType = e.Manager.CreateFieldHandle("CertificateType");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.CertificateType))
			{
				e.Set(m_FieldHandles.CertificateType, CertificateType);
			}

			if (m_FieldHandles.ExpirationDate == 0)
			{
				m_FieldHandles.ExpirationDate = e.Manager.CreateFieldHandle("ExpirationDate");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.ExpirationDate))
			{
				e.Set(m_FieldHandles.ExpirationDate, ExpirationDate);
			}

			// Without a limit no handle is created and nothing is set, so subscribers get no
			// ExpirationLimit value rather than a default number.
			if (ExpirationLimit.HasValue)
			{
				if (m_FieldHandles.ExpirationLimit == 0)
				{
					m_FieldHandles.ExpirationLimit = e.Manager.CreateFieldHandle("ExpirationLimit");
				}

				if (e.Manager.IsSubscribed(m_FieldHandles.ExpirationLimit))
				{
					e.Set(m_FieldHandles.ExpirationLimit, ExpirationLimit.Value);
				}
			}
		}

		
		#endregion
		#region Private Methods
		private class FieldHandle
		{
			public int Certificate;
			public int CertificateType;
			public int ExpirationDate;
			public int ExpirationLimit;
		}
		#endregion
	} //End Of Class
} //End Of Namespace
