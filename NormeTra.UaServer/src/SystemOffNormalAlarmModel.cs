/*
 * Declares the system off-normal alarm type on top of the off-normal alarm model without adding
 * fields, and other alarm types in this namespace derive from it. UpdateEvent runs the base update
 * and then only ensures that the empty handle cache exists.
 */
using System;
using System.Xml.Serialization;

using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <summary>
	/// A class that implements the SystemOffNormalAlarmType Object Type.
	/// </summary>
	[UaTypeDefinition(NodeId = 11753, NamespaceUri = Namespaces.OpcUa)]
	public class SystemOffNormalAlarmModel : OffNormalAlarmModel
	{
		#region Fields
		private FieldHandle m_FieldHandles;
		#endregion
		#region Constructors
		public SystemOffNormalAlarmModel()
		:
			this(null)
		{}
		
		public SystemOffNormalAlarmModel(SystemOffNormalAlarmModel template)
		:
			base(template)
		{
			m_FieldHandles = template != null ? template.m_FieldHandles : null;
		}	
		#endregion

		#region Overridden Methods

		public override void UpdateEvent(GenericEvent e)
		{
			base.UpdateEvent(e);
			if (m_FieldHandles == null)
			{
				m_FieldHandles = new FieldHandle();
			}

		}

		
		#endregion
		#region Private Methods

		private class FieldHandle
		{
		}
		#endregion
	} //End Of Class
} //End Of Namespace
