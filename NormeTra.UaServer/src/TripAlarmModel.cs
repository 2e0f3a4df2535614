/*
 * Declares the trip alarm type on top of the off-normal alarm model without adding fields. The
 * constructor shares the template's handle cache. UpdateEvent leaves every event field,
 * NormalState included, to the base class and then only ensures that the empty handle cache
 * exists.
 */
using System;
using System.Xml.Serialization;

using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <summary>
	/// A class that implements the TripAlarmType Object Type.
	/// </summary>
	[UaTypeDefinition(NodeId = 10751, NamespaceUri = Namespaces.OpcUa)]
	public class TripAlarmModel : OffNormalAlarmModel
	{
		#region Fields
		private FieldHandle m_FieldHandles;
		#endregion

		#region Constructors
		public TripAlarmModel()
		:
			this(null)
		{}
		
		public TripAlarmModel(TripAlarmModel template)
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
