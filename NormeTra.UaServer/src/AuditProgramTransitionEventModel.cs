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
	/// Event generated when a Program changes state.
	/// </summary>
	[UaTypeDefinition(NodeId = 11856, NamespaceUri = "http://opcfoundation.org/UA/")] 
	public partial class AuditProgramTransitionEventModel : AuditUpdateStateEventModel
	{
		/// <summary>
		/// Constructs an instance of the model.
		/// </summary>
		public AuditProgramTransitionEventModel() : this(null)
		{
		}

		/// <summary>
		/// Constructs an instance based on a template.
		/// </summary>
		public AuditProgramTransitionEventModel(AuditProgramTransitionEventModel template) : base(template)
		{
            // The handle cache is shared with the template; inherited state ids are copied by the
            // base constructor.
            m_FieldHandles = (template!=null)?template.m_FieldHandles:null;
			if(template!=null)
			{
				TransitionNumber = template.TransitionNumber;
			}
		}

		/// <summary>
		/// Provides access to the TransitionNumber property.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public UInt32 TransitionNumber
		{
			get
			{
				return m_TransitionNumber;
			}

			set
			{
				SetField(ref m_TransitionNumber, value, nameof(TransitionNumber));
			}
		}

		/// <summary>
		/// Assigns a value to an event.
		/// </summary>
		public override void UpdateEvent(GenericEvent e)
		{		
			// The base call fills NewStateId and OldStateId before this type adds
			// TransitionNumber.
			base.UpdateEvent(e);
			if (m_FieldHandles == null)
			{
				m_FieldHandles = new FieldHandle();
			}

			// Zero marks a handle not yet created.
			if (m_FieldHandles.TransitionNumber == 0)
			{
				m_FieldHandles.TransitionNumber = e.Manager.CreateFieldHandle("TransitionNumber");
			}

			// TransitionNumber is written only when subscribed; otherwise the event omits it.
			if (e.Manager.IsSubscribed(m_FieldHandles.TransitionNumber))
			{
				e.Set(m_FieldHandles.TransitionNumber, TransitionNumber);
			}
		}
        private class FieldHandle
        {
            public int TransitionNumber;
        }

        private UInt32 m_TransitionNumber;
		private FieldHandle m_FieldHandles;
	}
}
#pragma warning restore 1591
