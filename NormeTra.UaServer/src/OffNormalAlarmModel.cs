/*
 * Adds a NormalState node id to the discrete alarm model, and several alarm types in this
 * namespace derive from it. The copy constructor clones that id from a template and shares the
 * template's event handle cache. UpdateEvent lets the base class publish its fields first, then
 * publishes NormalState when a client has subscribed to it.
 */
using System;
using System.Xml.Serialization;

using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <summary>
	/// A class that implements the OffNormalAlarmType Object Type.
	/// </summary>
	[UaTypeDefinition(NodeId = 10637, NamespaceUri = Namespaces.OpcUa)]
	public class OffNormalAlarmModel : DiscreteAlarmModel
	{
		#region Fields
		private NodeId m_NormalState;
		private FieldHandle m_FieldHandles;
		#endregion

		#region Constructors
		public OffNormalAlarmModel()
		:
			this(null)
		{}
		
		public OffNormalAlarmModel(OffNormalAlarmModel template)
		:
			base(template)
		{
			m_FieldHandles = template != null ? template.m_FieldHandles : null;

			if (template != null)
			{
				// Cloned so the copy holds its own node id, and a null template value stays null.
				this.NormalState = (template.NormalState == null) ? null : (NodeId)template.NormalState.Clone();
			}
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The NormalState for the alarm.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public NodeId NormalState
		{
			get
			{
				return m_NormalState;
			}

			set
			{
				SetField(ref m_NormalState, value, "NormalState");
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

			if (m_FieldHandles.NormalState == 0)
			{
				m_FieldHandles.NormalState = e.Manager.CreateFieldHandle("NormalState");
			}

			// NormalState has no null guard, so a null id is still set whenever the field is
			// subscribed.
			if (e.Manager.IsSubscribed(m_FieldHandles.NormalState))
			{
				e.Set(m_FieldHandles.NormalState, NormalState);
			}
		}

		
		#endregion
		#region Private Methods
		private class FieldHandle
		{
			public int NormalState;
		}
		#endregion
	} //End Of Class
} //End Of Namespace
