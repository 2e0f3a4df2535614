using System;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
	#region BaseEventModel Class

	/// <   code   example="GeneratedCode" language="cs">
	/// Declares a type that contains all of the required fields for an A&C event. Clients can use an event of 
	/// this type to communicate an event without defining a whole new type.
	/// </   code   >
	[UaTypeDefinition]
	 public   class   BaseEventModel :  ModelControllerBase  
	{
		#region Constructors

		/// <   code   example="Constructor" language="cs">
		/// Creates a new instance.
		/// </   code   >
		public BaseEventModel()
		{
		}
		#endregion

		#region IUaEventModel Implementation
		/// <   code   example="InstanceDeclaration" language="cs">
		/// The unique identifier for the instance.
		/// </   code   >
		[UaInstanceDeclaration(AttributeId = Attributes.NodeId, IsAttribute = true)]
		public NodeId NodeId { get; set; }

		/// <   code   example="InstanceDeclaration" language="cs">
		/// The Unique identifier for an event.
		/// </   code   >
		[UaInstanceDeclaration]
		public Byte[] EventId { get; set; }

		/// <   code   example="InstanceDeclaration" language="cs">
		/// A descriptor for the event type.
		/// </   code   >
		[UaInstanceDeclaration]
		public NodeId EventType { get; set; }

		/// <   code   example="InstanceDeclaration" language="cs">
		/// The identifier for the object or view that generated the event.
		/// </   code   >
		[UaInstanceDeclaration]
		public NodeId SourceNode { get; set; }

		/// <   code   example="InstanceDeclaration" language="cs">
		/// A human readable description of the event source.
		/// </   code   >
		[UaInstanceDeclaration]
		public String SourceName { get; set; }

		/// <   code   example="InstanceDeclaration" language="cs">
		/// The time the event occurred based on a clock in the server.
		/// </   code   >
		[UaInstanceDeclaration]
		public DateTime Time { get; set; }

		/// <   code   example="InstanceDeclaration" language="cs">
		/// The time the event was reported to the client. If the event was raised by the server this
		/// will be the same time as the time. This time is based on a clock in the client.
		/// </   code   >
		[UaInstanceDeclaration]
		public DateTime ReceiveTime { get; set; }

		/// <   code   example="InstanceDeclaration" language="cs">
		/// The offset between UTC and local time at the event source when the event occurred.
		/// </   code   >
		[UaInstanceDeclaration]
		public TimeZoneDataType LocalTime { get; set; }

		/// <   code   example="InstanceDeclaration" language="cs">
		/// The localized description of the event.
		/// </   code   >
		[UaInstanceDeclaration]
		public LocalizedText Message { get; set; }

		/// <   code   example="InstanceDeclaration" language="cs">
		/// The urgency of the event.
		/// </   code   >
		[UaInstanceDeclaration]
		public UInt16 Severity { get; set; }
		/// <   code   example="InstanceDeclaration" language="cs">
		/// A descriptor for the high level classification of the condition.
		/// </   code   >
		[UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
		public NodeId ConditionClassId { get; set; }

		/// <   code   example="InstanceDeclaration" language="cs">
		/// A descriptor for the high level classification that is localizable.
		/// </   code   >
		[UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
		public LocalizedText ConditionClassName { get; set; }

		/// <   code   example="InstanceDeclaration" language="cs">
		/// The set of descriptors for the low level classifications of the condition.
		/// </   code   >
		[UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
		public NodeId[] ConditionSubClassId { get; set; }

		/// <   code   example="InstanceDeclaration" language="cs">
		/// The set of display names for the low level classifications of the condition.
		/// </   code   >
		[UaInstanceDeclaration(NamespaceUri=Namespaces.OpcUa)]
		public LocalizedText[] ConditionSubClassName { get; set; }

		/// <summary>
		/// Various access information for the node.
		/// </summary>
		public INodeAccessInfo NodeAccessInfo { get; set; }

		/// <summary>
		/// The access restriction for the node.
		/// </summary>
		public AccessRestrictionType? AccessRestriction { get; set; }

		/// <summary>
		/// The role permissions for the event.
		/// </summary>
		/// <remarks>
		/// If the permissions were requested before the server was running they are evaluated on first access.
		/// </remarks>
		public IRolePermissions RolePermissions
		{
			get
			{
				// Lazy evaluation happens only once a node manager was stored by a call made
				// before the server started and the server is running now; until then this returns
				// null.
				if (m_effectiveRolePermissions == null && m_nodeManager != null && m_nodeManager.Server.IsRunning)
				{
					// A stored source node takes precedence over stored role permissions; both
					// setters store the same node manager.
					if (m_sourceNode != null)
					{
						// Once the server runs these setters assign the backing field directly, so
						// this does not recurse; if nothing is found the result stays null and
						// evaluation is retried on the next read.
						SetRolePermissionsAndAccessRestriction(m_sourceNode, m_nodeManager);
					}
					else
					{
						SetRolePermissions(m_rolePermissions, m_nodeManager);
					}
				}

				return m_effectiveRolePermissions;
			}

			set
			{
				m_effectiveRolePermissions = value;
			}
		}
		#endregion

		#region PublishedLists
		/// <summary>
		/// Handles are cached per field and zero means not yet created, so each handle is requested
		/// from the manager only once.
		/// </summary>
		private class FieldHandle
		{
			public int NodeId;
			public int EventId;
			public int EventType;
			public int SourceNode;
			public int SourceName;
			public int Time;
			public int ReceiveTime;
			public int LocalTime;
			public int Message;
			public int Severity;
			public int ConditionClassId;
			public int ConditionClassName;
			public int ConditionSubClassId;
			public int ConditionSubClassName;
		}

		private Node m_sourceNode;
		private BaseNodeManager m_nodeManager;
		private RolePermissionTypeCollection m_rolePermissions;
		private IRolePermissions m_effectiveRolePermissions;
		private FieldHandle   m_FieldHandles;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor clone.
        /// </summary>
        /// <param name="template"></param>
        public BaseEventModel(BaseEventModel template)
        {
            // The clone shares the template's handle cache instead of copying it, so both
            // instances see handles created later by either one.
            m_FieldHandles = (template != null) ? template.m_FieldHandles : null;
        }
        #endregion

		#region AccessRights
		/// <summary>
		/// Sets role permissions for the event. If the server is not running yet they are evaluated later.
		/// </summary>
		/// <param name="rolePermissions">The RolePermissions.</param>
		/// <param name="nodeManager">The node manager.</param>
		public void SetRolePermissions(RolePermissionTypeCollection rolePermissions, BaseNodeManager nodeManager)
		{
			// Before the server runs, the inputs are only stored and the RolePermissions getter
			// evaluates them on its first read after startup.
			if (nodeManager.Server.IsRunning)
			{
				if (rolePermissions == null)
				{
					IRolePermissions defaultRolePermissions;
					if (SourceNode != null && nodeManager.TryGetDefaultRolePermissions(SourceNode.NamespaceIndex, out defaultRolePermissions))
					{
						m_effectiveRolePermissions = defaultRolePermissions;
					}
				}
				else
				{
					m_effectiveRolePermissions = NormeTra.UaServer.RolePermissions.Evaluate(rolePermissions, nodeManager.Server.EffectiveRoleConfigurations);
				}
			}
			else
			{
				// A later call before startup replaces the stored inputs, so only the last one is
				// evaluated.
				m_rolePermissions = rolePermissions;
				m_nodeManager = nodeManager;
			}
		}

		/// <summary>
		/// Sets role permissions and access restriction. If the server is not running yet they are evaluated later.
		/// </summary>
		/// <param name="sourceNode">The source node.</param>
		/// <param name="nodeManager">The node manager.</param>
		public void SetRolePermissionsAndAccessRestriction(Node sourceNode, BaseNodeManager nodeManager)
		{
			if (sourceNode == null)
			{
				throw new ArgumentException("sourceNode must not be null", nameof(sourceNode));
			}

			if (nodeManager == null)
			{
				throw new ArgumentException("nodeManager must not be null.", nameof(nodeManager));
			}

			if (nodeManager.Server.IsRunning)
			{
				IRolePermissions rolePermissions;
				if (nodeManager.TryGetRolePermissions(sourceNode, out rolePermissions))
				{
					m_effectiveRolePermissions = rolePermissions;
				}

				AccessRestrictionType accessRestriction;
				if (nodeManager.TryGetAccessRestriction(sourceNode, out accessRestriction))
				{
					AccessRestriction = accessRestriction;
				}
			}
			else
			{
				// The access restriction is also deferred, but only the RolePermissions getter
				// triggers it; reading AccessRestriction alone before that gives null.
				m_sourceNode = sourceNode;
				m_nodeManager = nodeManager;
			}
		}
		#endregion

        #region IUaEventModel Members
        /// <summary>
        /// Creates a new event id and sets the time to now.
        /// </summary>
        public void NewId()
		{
			// Time and ReceiveTime both come from separate clock reads, so they can differ
			// slightly.
			EventId = Guid.NewGuid().ToByteArray();
			Time = DateTime.UtcNow;
			ReceiveTime = DateTime.UtcNow;
		}

		/// <summary>
		/// Gets the UA event from the model.
		/// </summary>
		public virtual GenericEvent CreateEvent(FilterManager manager, bool autoGenerateEventIdAndTime)
		{
			// A missing EventId forces a new id and time even when auto generation is off.
			if (autoGenerateEventIdAndTime || EventId == null)
			{
				NewId();
			}

			GenericEvent theEvent = new GenericEvent(manager);

			// Fields are filled before access rules, so a subclass override of UpdateEvent sees no
			// permissions yet.
			UpdateEvent(theEvent);

			// assign node access rules.
			theEvent.NodeAccessInfo = NodeAccessInfo;
			
			// Reading RolePermissions here may trigger the deferred evaluation.
			theEvent.RolePermissions = this.RolePermissions;
			theEvent.AccessRestriction = AccessRestriction;
			
			return theEvent;
		}

		/// <summary>
		/// Updates the GenericEvent with the values from the instance.
		/// </summary>
		public virtual void UpdateEvent(GenericEvent e)
		{
            // The handle cache is tied to whichever manager created the handles first; events
            // created with a different manager reuse those numbers.
            if (m_FieldHandles == null)
            {
                m_FieldHandles = new FieldHandle();
            }

            if (m_FieldHandles.NodeId == 0)
			{
				// The NodeId field has no browse path, so its handle comes from a null path.
				m_FieldHandles.NodeId = e.Manager.CreateFieldHandle(null);
			}

			// Only subscribed fields are copied, so unsubscribed values never reach the event's
			// field table.
			if (e.Manager.IsSubscribed(m_FieldHandles.NodeId))
			{
				e.Set(m_FieldHandles.NodeId, NodeId);
			}

			// The typed properties on the event are set whether or not the matching field is
			// subscribed.
			e.EventId = EventId;

			if (m_FieldHandles.EventId == 0)
			{
				m_FieldHandles.EventId = e.Manager.CreateFieldHandle("EventId");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.EventId))
			{
				e.Set(m_FieldHandles.EventId, EventId);
			}

			e.EventType = EventType;

			if (m_FieldHandles.EventType == 0)
			{
				m_FieldHandles.EventType = e.Manager.CreateFieldHandle("EventType");
			}
			
			if (e.Manager.IsSubscribed(m_FieldHandles.EventType))
			{
				e.Set(m_FieldHandles.EventType, EventType);
			}

			e.SourceNode = SourceNode;

			if (m_FieldHandles.SourceNode == 0)
			{
				m_FieldHandles.SourceNode = e.Manager.CreateFieldHandle("SourceNode");
			}
			
			if (e.Manager.IsSubscribed(m_FieldHandles.SourceNode))
			{
				e.Set(m_FieldHandles.SourceNode, SourceNode);
			}

			if (m_FieldHandles.SourceName == 0)
			{
				m_FieldHandles.SourceName = e.Manager.CreateFieldHandle("SourceName");
			}
			
			if (e.Manager.IsSubscribed(m_FieldHandles.SourceName))
			{
				e.Set(m_FieldHandles.SourceName, SourceName);
			}
			
			e.Time = Time;
			
			if (m_FieldHandles.Time == 0)
			{
				m_FieldHandles.Time = e.Manager.CreateFieldHandle("Time");
			}
			
			if (e.Manager.IsSubscribed(m_FieldHandles.Time))
			{
				e.Set(m_FieldHandles.Time, Time);
			}
			
			if (m_FieldHandles.ReceiveTime == 0)
			{
				m_FieldHandles.ReceiveTime = e.Manager.CreateFieldHandle("ReceiveTime");
			}
			
			if (e.Manager.IsSubscribed(m_FieldHandles.ReceiveTime))
			{
				e.Set(m_FieldHandles.ReceiveTime, ReceiveTime);
			}

			if (m_FieldHandles.LocalTime == 0)
			{
				m_FieldHandles.LocalTime = e.Manager.CreateFieldHandle("LocalTime");
			}
			
			if (e.Manager.IsSubscribed(m_FieldHandles.LocalTime))
			{
				// The cast selects the IEncodeable overload of Set so the structure is wrapped in
				// a Variant.
				e.Set(m_FieldHandles.LocalTime, (IEncodeable)LocalTime);
			}
			
			if (m_FieldHandles.Message == 0)
			{
				m_FieldHandles.Message = e.Manager.CreateFieldHandle("Message");
			}
			
			if (e.Manager.IsSubscribed(m_FieldHandles.Message))
			{
				e.Set(m_FieldHandles.Message, Message);
			}
			
			if (m_FieldHandles.Severity == 0)
			{
				m_FieldHandles.Severity = e.Manager.CreateFieldHandle("Severity");
			}
			
			if (e.Manager.IsSubscribed(m_FieldHandles.Severity))
			{
				e.Set(m_FieldHandles.Severity, Severity);
			}

			if (m_FieldHandles.ConditionClassId == 0)
			{
				m_FieldHandles.ConditionClassId = e.Manager.CreateFieldHandle("ConditionClassId");
			}
			
			if (e.Manager.IsSubscribed(m_FieldHandles.ConditionClassId))
			{
				e.Set(m_FieldHandles.ConditionClassId, ConditionClassId);
			}

			if (m_FieldHandles.ConditionClassName == 0)
			{
				m_FieldHandles.ConditionClassName = e.Manager.CreateFieldHandle("ConditionClassName");
			}
			
			if (e.Manager.IsSubscribed(m_FieldHandles.ConditionClassName))
			{
				e.Set(m_FieldHandles.ConditionClassName, ConditionClassName);
			}
			
			if (m_FieldHandles.ConditionSubClassId == 0)
			{
				m_FieldHandles.ConditionSubClassId = e.Manager.CreateFieldHandle("ConditionSubClassId");
			}
			
			if (e.Manager.IsSubscribed(m_FieldHandles.ConditionSubClassId))
			{
				e.Set(m_FieldHandles.ConditionSubClassId, ConditionSubClassId);
			}

			if (m_FieldHandles.ConditionSubClassName == 0)
			{
				m_FieldHandles.ConditionSubClassName = e.Manager.CreateFieldHandle("ConditionSubClassName");
			}
			
			if (e.Manager.IsSubscribed(m_FieldHandles.ConditionSubClassName))
			{
				e.Set(m_FieldHandles.ConditionSubClassName, ConditionSubClassName);
			}
		}
		#endregion
	}
	#endregion
}
