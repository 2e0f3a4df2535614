/*
 * Adds a last update time, a trust list node id and an update frequency to the system off-normal
 * alarm model. A copy takes the time and frequency by value, clones the node id and shares the
 * template's event handle cache. UpdateEvent runs the base update first and then publishes each of
 * the three values whenever a client has subscribed to it, with no checks for optional fields.
 */
using System;
using System.Xml.Serialization;

using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <summary>
	/// A class that implements the TrustListOutOfDateAlarmType Object Type.
	/// </summary>
	[UaTypeDefinition(NodeId = 19297, NamespaceUri = Namespaces.OpcUa)]
	public class TrustListOutOfDateAlarmModel : SystemOffNormalAlarmModel
	{
		#region Fields
		private DateTime m_LastUpdateTime;
		private NodeId m_TrustListId;
		private double m_UpdateFrequency;
		/// <summary>
		/// Handle cache for the three fields of this type, where 0 marks a handle not created yet;
		/// copies share it by reference.
		/// </summary>
		private FieldHandle m_FieldHandles;
		#endregion

		#region Constructors
		public TrustListOutOfDateAlarmModel()
		:
			this(null)
		{}
		
		public TrustListOutOfDateAlarmModel(TrustListOutOfDateAlarmModel template)
		:
			base(template)
		{
			m_FieldHandles = template != null ? template.m_FieldHandles : null;

			if (template != null)
			{
				this.LastUpdateTime = template.LastUpdateTime;
				// Only the node id needs cloning, because DateTime and double are value types and
				// are copied on assignment.
				this.TrustListId = (template.TrustListId == null) ? null : (NodeId)template.TrustListId.Clone();
				this.UpdateFrequency = template.UpdateFrequency;
			}
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The LastUpdateTime for the alarm.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public DateTime LastUpdateTime
		{
			get
			{
				return m_LastUpdateTime;
			}

			set
			{
				SetField(ref m_LastUpdateTime, value, "LastUpdateTime");
			}
		}

		/// <summary>
		/// The TrustListId for the alarm.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public NodeId TrustListId
		{
			get
			{
				return m_TrustListId;
			}

			set
			{
				SetField(ref m_TrustListId, value, "TrustListId");
			}
		}

		/// <summary>
		/// The UpdateFrequency for the alarm.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public double UpdateFrequency
		{
			get
			{
				return m_UpdateFrequency;
			}

			set
			{
				SetField(ref m_UpdateFrequency, value, "UpdateFrequency");
			}
		}
		#endregion

		#region Overridden Methods
		/// <summary>
		/// Each field follows the same two steps: create the handle while the cache still holds 0,
		/// then set the value only if the manager reports a subscription.
		/// </summary>
		public override void UpdateEvent(GenericEvent e)
		{
			base.UpdateEvent(e);

			if (m_FieldHandles == null)
			{
				m_FieldHandles = new FieldHandle();
			}

			if (m_FieldHandles.LastUpdateTime == 0)
			{
				m_FieldHandles.LastUpdateTime = e.Manager.CreateFieldHandle("LastUpdateTime");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.LastUpdateTime))
			{
				e.Set(m_FieldHandles.LastUpdateTime, LastUpdateTime);
			}

			if (m_FieldHandles.TrustListId == 0)
			{
				m_FieldHandles.TrustListId = e.Manager.CreateFieldHandle("TrustListId");
			}

			// TrustListId is set even when it is null, as long as the field is subscribed.
			if (e.Manager.IsSubscribed(m_FieldHandles.TrustListId))
			{
				e.Set(m_FieldHandles.TrustListId, TrustListId);
			}

			if (m_FieldHandles.UpdateFrequency == 0)
			{
				m_FieldHandles.UpdateFrequency = e.Manager.CreateFieldHandle("UpdateFrequency");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.UpdateFrequency))
			{
				e.Set(m_FieldHandles.UpdateFrequency, UpdateFrequency);
			}
		}

		
		#endregion
		#region Private Methods
		private class FieldHandle
		{
			public int LastUpdateTime;
			public int TrustListId;
			public int UpdateFrequency;
		}
		#endregion
	} //End Of Class
} //End Of Namespace
