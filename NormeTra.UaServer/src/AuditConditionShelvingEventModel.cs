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
	/// Event generated when a Condition is Shelved.
	/// </summary>
	[UaTypeDefinition(NodeId = 11093, NamespaceUri = "http://opcfoundation.org/UA/")] 
	public partial class AuditConditionShelvingEventModel : AuditConditionEventModel
	{
		/// <summary>
		/// Constructs an instance of the model.
		/// </summary>
		public AuditConditionShelvingEventModel() : this(null)
		{
		}

		/// <summary>
		/// Constructs an instance based on a template.
		/// </summary>
		public AuditConditionShelvingEventModel(AuditConditionShelvingEventModel template) : base(template)
		{
            // The handle cache object is shared with the template, so handles created through
            // either instance serve both.
            m_FieldHandles = (template!=null)?template.m_FieldHandles:null;
			if(template!=null)
			{
				// ShelvingTime is optional; a template without a value leaves this one null rather
				// than zero.
				if(template.ShelvingTime.HasValue) ShelvingTime = (Double)template.ShelvingTime;
			}
		}

		/// <summary>
		/// Provides access to the ShelvingTime property.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public Double? ShelvingTime
		{
			get
			{
				return m_ShelvingTime;
			}

			set
			{
				SetField(ref m_ShelvingTime, value, nameof(ShelvingTime));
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

			// A null ShelvingTime is never written and its handle is never created, so subscribers
			// see the field as absent.
			if(ShelvingTime.HasValue)
			{
				// Zero means the handle has not been created yet.
				if (m_FieldHandles.ShelvingTime == 0)
				{
					m_FieldHandles.ShelvingTime = e.Manager.CreateFieldHandle("ShelvingTime");
				}

				if (e.Manager.IsSubscribed(m_FieldHandles.ShelvingTime))
				{
					e.Set(m_FieldHandles.ShelvingTime, ShelvingTime.Value);
				}
			}
		}
        private class FieldHandle
        {
            public int ShelvingTime;
        }

        private Double? m_ShelvingTime;
		private FieldHandle m_FieldHandles;
	}
}
#pragma warning restore 1591
