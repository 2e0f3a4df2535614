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
	/// Event generated when a Condition is Silenced.
	/// </summary>
	[UaTypeDefinition(NodeId = 17242, NamespaceUri = "http://opcfoundation.org/UA/")] 
	public partial class AuditConditionSilenceEventModel : AuditConditionEventModel
	{
		/// <summary>
		/// Constructs an instance of the model.
		/// </summary>
		public AuditConditionSilenceEventModel() : this(null)
		{
		}

		/// <summary>
		/// Constructs an instance based on a template.
		/// </summary>
		public AuditConditionSilenceEventModel(AuditConditionSilenceEventModel template) : base(template)
		{
            // The handle cache is shared with the template; this type adds no fields, so only the
            // inherited fields are published.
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
			base.UpdateEvent(e);
			// The empty handle class keeps the same pattern as types that add fields, so a field
			// added here can follow it.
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
