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
	/// Event generated when a Condition is Suppressed.
	/// </summary>
	[UaTypeDefinition(NodeId = 17225, NamespaceUri = "http://opcfoundation.org/UA/")] 
	public partial class AuditConditionSuppressionEventModel : AuditConditionEventModel
	{
		/// <summary>
		/// Constructs an instance of the model.
		/// </summary>
		public AuditConditionSuppressionEventModel() : this(null)
		{
		}

		/// <summary>
		/// Constructs an instance based on a template.
		/// </summary>
		public AuditConditionSuppressionEventModel(AuditConditionSuppressionEventModel template) : base(template)
		{
            // The handle cache is shared with the template; this type adds no fields and relies on
            // the base constructor for copying.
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
			// The empty handle class is created anyway so the pattern matches types that do add
			// fields.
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
