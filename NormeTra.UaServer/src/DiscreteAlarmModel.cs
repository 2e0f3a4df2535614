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
	/// An alarm which represents a discrete state.
	/// </summary>
	[UaTypeDefinition(NodeId = 10523, NamespaceUri = "http://opcfoundation.org/UA/")] 
	public partial class DiscreteAlarmModel : AlarmConditionModel
	{
		/// <summary>
		/// Constructs an instance of the model.
		/// </summary>
		public DiscreteAlarmModel() : this(null)
		{
		}

		/// <summary>
		/// Constructs an instance based on a template.
		/// </summary>
		public DiscreteAlarmModel(DiscreteAlarmModel template) : base(template)
		{
            // The handle cache is shared with the template; this type adds no fields, so the base
            // constructor copies the alarm state.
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
			// Only inherited alarm fields are published; the empty handle object keeps the shared
			// pattern.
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
