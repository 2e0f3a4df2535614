/*
 * Extends the non-exclusive limit alarm model with an optional engineering units value. A copy
 * clones the template's units when they are present and shares the template's event handle cache.
 * UpdateEvent runs the base update first, then publishes the units as a Variant only when they are
 * set and a client has subscribed to them.
 */
using System;
using System.Xml.Serialization;

using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <summary>
	/// A class that implements the NonExclusiveRateOfChangeAlarmType Object Type.
	/// </summary>
	[UaTypeDefinition(NodeId = 10214, NamespaceUri = Namespaces.OpcUa)]
	public class NonExclusiveRateOfChangeAlarmModel : NonExclusiveLimitAlarmModel
	{
		#region Fields
		private EUInformation m_EngineeringUnits;
		private FieldHandle m_FieldHandles;
		#endregion
		#region Constructors
		public NonExclusiveRateOfChangeAlarmModel()
		:
			this(null)
		{}
		
		public NonExclusiveRateOfChangeAlarmModel(NonExclusiveRateOfChangeAlarmModel template)
		:
			base(template)
		{
			// The handle cache object is shared, so handles created through either instance are
			// reused by both.
			m_FieldHandles = template != null ? template.m_FieldHandles : null;

			if (template != null)
			{
				if (template.EngineeringUnits != null)
				{
					// Cloned so the copy does not share the template's units object; when the
					// template has none, the field keeps its default null.
					this.EngineeringUnits = (EUInformation)template.EngineeringUnits.Clone();
				}
			}
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The EngineeringUnits for the alarm.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public EUInformation EngineeringUnits
		{
			get
			{
				return m_EngineeringUnits;
			}

			set
			{
				SetField(ref m_EngineeringUnits, value, "EngineeringUnits");
			}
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

			// When no units are set, no handle is created and the field stays out of the event.
			if (EngineeringUnits != null)
			{

				if (m_FieldHandles.EngineeringUnits == 0)
				{
					m_FieldHandles.EngineeringUnits = e.Manager.CreateFieldHandle("EngineeringUnits");
				}

				if (e.Manager.IsSubscribed(m_FieldHandles.EngineeringUnits))
				{
					e.Set(m_FieldHandles.EngineeringUnits, new Variant(EngineeringUnits));
				}

			}

		}

		
		#endregion
		#region Private Methods
		private class FieldHandle
		{
			public int EngineeringUnits;
		}
		#endregion
	} //End Of Class
} //End Of Namespace
