/*
 * Declares the exclusive level alarm type as a subclass of the exclusive limit alarm model that
 * adds no properties of its own. Copies share the template's handle cache. UpdateEvent only runs
 * the base update and makes sure that cache exists, because there are no extra fields to publish.
 */
using System;
using System.Xml.Serialization;

using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <summary>
	/// A class that implements the ExclusiveLevelAlarmType Object Type.
	/// </summary>
	[UaTypeDefinition(NodeId = 9482, NamespaceUri = Namespaces.OpcUa)]
	public class ExclusiveLevelAlarmModel : ExclusiveLimitAlarmModel
	{
		#region Fields
		private FieldHandle m_FieldHandles;
		#endregion
		#region Constructors
		public ExclusiveLevelAlarmModel()
		:
			this(null)
		{}
		
		public ExclusiveLevelAlarmModel(ExclusiveLevelAlarmModel template)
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
