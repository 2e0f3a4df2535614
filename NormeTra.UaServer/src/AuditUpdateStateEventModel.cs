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
	/// Event generated when a StateMachine changes state through it's Update Method.
	/// </summary>
	[UaTypeDefinition(NodeId = 2315, NamespaceUri = "http://opcfoundation.org/UA/")] 
	public partial class AuditUpdateStateEventModel : AuditUpdateMethodEventModel
	{
		/// <summary>
		/// Constructs an instance of the model.
		/// </summary>
		public AuditUpdateStateEventModel() : this(null)
		{
		}

		/// <summary>
		/// Constructs an instance based on a template.
		/// </summary>
		public AuditUpdateStateEventModel(AuditUpdateStateEventModel template) : base(template)
		{
            // The handle cache is shared with the template, so handles created by any copy are
            // reused by all of them.
            m_FieldHandles = (template!=null)?template.m_FieldHandles:null;
			if(template!=null)
			{
				// The state ids are typed as Object and are copied by reference, so template and
				// copy hold the same instance.
				NewStateId = template.NewStateId;
				OldStateId = template.OldStateId;
			}
		}

		/// <summary>
		/// Provides access to the NewStateId property.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public Object NewStateId
		{
			get
			{
				return m_NewStateId;
			}

			set
			{
				SetField(ref m_NewStateId, value, nameof(NewStateId));
			}
		}

		/// <summary>
		/// Provides access to the OldStateId property.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public Object OldStateId
		{
			get
			{
				return m_OldStateId;
			}

			set
			{
				SetField(ref m_OldStateId, value, nameof(OldStateId));
			}
		}

		/// <summary>
		/// Assigns a value to an event.
		/// </summary>
		public override void UpdateEvent(GenericEvent e)
		{		
			// The base fields are filled first, then this type's own fields.
			base.UpdateEvent(e);
			if (m_FieldHandles == null)
			{
				m_FieldHandles = new FieldHandle();
			}

			// Zero means the handle has not been created yet; it is created once and then reused.
			if (m_FieldHandles.NewStateId == 0)
			{
				m_FieldHandles.NewStateId = e.Manager.CreateFieldHandle("NewStateId");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.NewStateId))
			{
				// The Object value is wrapped in a Variant with no type info, so the Variant
				// infers its type from the value.
				e.Set(m_FieldHandles.NewStateId, new Variant(NewStateId, null));
			}

			if (m_FieldHandles.OldStateId == 0)
			{
				m_FieldHandles.OldStateId = e.Manager.CreateFieldHandle("OldStateId");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.OldStateId))
			{
				e.Set(m_FieldHandles.OldStateId, new Variant(OldStateId, null));
			}
		}
        private class FieldHandle
        {
            public int NewStateId;
            public int OldStateId;
        }

        private Object m_NewStateId;
        private Object m_OldStateId;
		private FieldHandle m_FieldHandles;
	}
}
#pragma warning restore 1591
