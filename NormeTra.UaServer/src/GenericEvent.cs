using System;
using System.Collections.Generic;
using System.Text;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
	#region GenericEvent Class

	/// <summary>
	/// Represents one event instance returned to a client.
	/// </summary>
	/// <remarks>
	/// A GenericEvent only returns the fields selected in the where clause for the event subscription.
	/// The fields are retrieved using type agnostic browse paths. E.g. there is always an EventId field
	/// that the application can access without knowing the explicit event type for the event.
	/// </remarks>
	public class GenericEvent
	{
		#region Private Fields
		private readonly FilterManager m_manager;
		private readonly Dictionary<int, Variant> m_fields;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="manager">The manager that created the event.</param>
		public GenericEvent(FilterManager manager)
		{
			if (manager == null)  throw new ArgumentNullException("manager");

			m_manager = manager;
			m_fields  = new Dictionary<int,Variant>();
		}
		#endregion

		#region Instance Members
		/// <summary>
		/// The unique identifier for the event.
		/// </summary>
        public Byte[] EventId { get; set; }

        /// <summary>
		/// The identifier for the event type definition.
		/// </summary>
		/// <value>The event type.</value>
		public NodeId EventType { get; set; }

		/// <summary>
		/// The identifier for the object that is the source of the event.
		/// </summary>
		/// <value>The identifier for the object that is the source of the event.</value>
		public NodeId SourceNode { get; set; }

		/// <summary>
		/// The time that the event occurred.
		/// </summary>
		/// <value>The time that the event occurred.</value>
		public DateTime Time { get; set; }

		/// <summary>
		/// Various access information for the node.
		/// </summary>
		public INodeAccessInfo NodeAccessInfo { get; set; }

		/// <summary>
		/// The access restriction for the node.
		/// </summary>
		public AccessRestrictionType? AccessRestriction { get; set; }

		/// <summary>
		/// The role permission for the node.
		/// </summary>
		public IRolePermissions RolePermissions { get; set; }

		/// <summary>
		/// The manager that created the event.
		/// </summary>
		public FilterManager Manager
		{
			get { return m_manager; }
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Initializes the instance.
		/// </summary>
		/// <param name="eventId">The event id.</param>
		/// <param name="eventType">The event type.</param>
		/// <param name="sourceNode">The source node.</param>
		/// <param name="sourceName">The source name.</param>
		/// <param name="severity">The severity.</param>
		/// <param name="message">The message.</param>
		public void Initialize(
			byte[]   eventId,
			ExpandedNodeId eventType, 
			NodeId   sourceNode,
			string   sourceName,
			NormeTra.UaServer.EventSeverity severity,
			LocalizedText message)
		{
			// assign basic event fields.
			EventId = (!ByteString.IsNull(eventId))?eventId:Guid.NewGuid().ToByteArray();
			// A null event type falls back to BaseEventType, and an expanded id is resolved
			// against the manager's namespace table, so that table must already hold its
			// namespace.
			EventType = (this.EventType = (!NodeId.IsNull(eventType))?ExpandedNodeId.ToNodeId(eventType, m_manager.NamespaceUris):ObjectTypeIds.BaseEventType);
			// A null source node is reported as the Server object, matching the default source
			// name.
			SourceNode = (this.SourceNode = (!NodeId.IsNull(sourceNode))?sourceNode:ObjectIds.Server);
			// Only the published SourceName defaults to "Server"; the parameter is not stored on
			// the instance.
			sourceName = (!String.IsNullOrEmpty(sourceName))?sourceName:"Server";	
			Time = DateTime.UtcNow;
				
			// assign basic event fields.
			Set("EventId", EventId);
			Set("EventType", EventType);
			Set("SourceNode", SourceNode);
			Set("SourceName", sourceName);
			Set("Time", Time);
			Set("ReceiveTime", Time);			
			Set("Message", message);
			Set("Severity", (UInt16)severity);			
		}

		/// <summary>
		/// Initializes the instance.
		/// </summary>
		/// <param name="eventId">The event id.</param>
		/// <param name="eventType">The event type.</param>
		/// <param name="sourceNode">The source node.</param>
		/// <param name="nodeManager">The node mananger.</param>
		/// <param name="severity">The severity.</param>
		/// <param name="message">The message.</param>
		public void Initialize(
			byte[] eventId,
			ExpandedNodeId eventType,
			EventSeverity severity,
			LocalizedText message, 
			ObjectNode sourceNode,
			BaseNodeManager nodeManager)
		{
			if (sourceNode == null)
			{
				throw new ArgumentException("sourceNode must not be null");
			}
			
			if (nodeManager == null)
			{
				throw new ArgumentException("nodeManager must not be null");
			}
			// assign basic event fields.
			EventId = (!ByteString.IsNull(eventId)) ? eventId : Guid.NewGuid().ToByteArray();
			// As in the other overload, EventType here is the resolved argument and is also the
			// published EventType field below.
			EventType = (this.EventType = (!NodeId.IsNull(eventType)) ? ExpandedNodeId.ToNodeId(eventType, m_manager.NamespaceUris) : ObjectTypeIds.BaseEventType);
			SourceNode = (this.SourceNode = sourceNode.NodeId);
			
			// assign basic event fields.
			Time = DateTime.UtcNow;
			// AccessRestriction and RolePermissions stay null when the node manager has no entry
			// for the node, so callers must treat null as no extra rule.
			AccessRestrictionType accessRestriction;
			if (nodeManager.TryGetAccessRestriction(sourceNode, out accessRestriction))
			{
				AccessRestriction = accessRestriction;
			}
			
			IRolePermissions rolePermissions;
			if (nodeManager.TryGetRolePermissions(sourceNode, out rolePermissions))
			{
				RolePermissions = rolePermissions;
			}
			Set("EventId", EventId);
			// Subscribers receive the EventType property set above.
			Set("EventType", EventType);
			Set("SourceNode", SourceNode);
			Set("SourceName", sourceNode.BrowseName.Name);
			Set("Time", Time);
			Set("ReceiveTime", Time);
			Set("Message", message);
			Set("Severity", (UInt16)severity);
		}

		/// <summary>
		/// Sets the value of a field.
		/// </summary>
		/// <param name="handle">Handle to the field.</param>
		/// <param name="value">The value.</param>
		public void Set(int handle, IEncodeable value)
		{
			// Handles of zero or below mean the field is not subscribed or has no handle yet, so
			// the value is dropped rather than stored.
			if (handle > 0)
			{
				m_fields[handle] = new Variant(value);
			}
		}

		/// <summary>
		/// Sets the value of a field.
		/// </summary>
		/// <param name="handle">Handle to the field.</param>
		/// <param name="value">The value.</param>
		public void Set(int handle, Variant value)
		{
			if (handle > 0)
			{
				m_fields[handle] = value;
			}
		}

		/// <summary>
		/// Sets the value of a field.
		/// </summary>
		/// <param name="browsePath">The browse path to the field.</param>
		/// <param name="value">The value.</param>
		public void Set(string browsePath, IEncodeable value)
		{
			// The browse path must match the manager's path text exactly; an unknown path yields
			// no positive handle and the value is ignored.
			int handle = m_manager.GetFieldHandle(browsePath);

			if (handle > 0)
			{
				m_fields[handle] = new Variant(value);
			}
		}

		/// <summary>
		/// Sets the value of a field.
		/// </summary>
		/// <param name="browsePath">The browse path to the field.</param>
		/// <param name="value">The value.</param>
		public void Set(string browsePath, Variant value)
		{
			int handle = m_manager.GetFieldHandle(browsePath);

			if (handle > 0)
			{
				m_fields[handle] = value;
			}
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// Gets the path corresponding to the namespace qualified browse names.
		/// </summary>
		public string ToPath(params AbsoluteName[] browseNames)
		{
			return AbsoluteName.ToString(browseNames, m_manager.NamespaceUris);
		}	

		/// <summary>
		/// Gets the path corresponding to the namespace qualified browse names.
		/// </summary>
		public string ToPath(params QualifiedName[] browseNames)
		{
			string path = String.Empty;

			if (browseNames != null && browseNames.Length > 0)
			{
				// The first name is kept even when null or empty, while later null names are
				// skipped, so no doubled separators appear in the middle of the path.
				path = browseNames[0].ToString();
				
				if (browseNames.Length > 1)
				{
					StringBuilder buffer = new StringBuilder();
					buffer.Append(path);
			
					// Example: "A", null, "B" gives "A/B".
					for (int ii = 1; ii < browseNames.Length; ii++)
					{
						if (QualifiedName.IsNull(browseNames[ii])) continue;

						// The separator is only added when the buffer already has text, so an
						// empty first name does not produce a leading slash.
						if (buffer.Length > 0)
						{
							buffer.Append('/');
						}
					
						buffer.Append(browseNames[ii].ToString());
					}

					path = buffer.ToString();
				}
			}

			return path;
		}

		/// <summary>
		/// Gets path corresponding to the name strings.
		/// </summary>
		public string ToPath(params string[] browseNames)
		{
			string path = String.Empty;

			if (browseNames != null && browseNames.Length > 0)
			{
				path = browseNames[0];
				
				if (browseNames.Length > 1)
				{
					StringBuilder buffer = new StringBuilder();
					buffer.Append(path);
			
					// Example: "A", "", "B" gives "A/B"; an empty first element with "B" gives
					// "B".
					for (int ii = 1; ii < browseNames.Length; ii++)
					{
						if (String.IsNullOrEmpty(browseNames[ii])) continue;

						if (buffer.Length > 0)
						{
							buffer.Append('/');
						}
					
						buffer.Append(browseNames[ii].ToString());
					}

					path = buffer.ToString();
				}
			}

			return path;
		}
		#endregion

		#region IFilterContext Members
		/// <summary>
		/// Returns the value of a field based on a namespace qualified browse path.
		/// </summary>
		/// <remarks>
		/// Nulls can be used to escape wildcards in the browse path elements.
		/// </remarks>
		/// <param name="browseNames">The namespace qualified browse names.</param>
		/// <returns>
		/// The value of the field. Returns null if the field has not subscribed to.
		/// </returns>
		public Variant Get(params AbsoluteName[] browseNames)
		{
			// Returns Variant.Null both for an unknown path and for a subscribed field that was
			// never set.
			int handle = m_manager.GetFieldHandle(ToPath(browseNames));
			
			Variant value;

			if (handle > 0 && m_fields.TryGetValue(handle, out value))
			{
				return value;
			}

			return Variant.Null;
		}

		/// <summary>
		/// Returns the value of a field based on a browse path.
		/// </summary>
		/// <param name="browseNames">The browse names containing wildcards.</param>
		/// <returns>
		/// The value of the field. Returns null if the field has not subscribed to.
		/// </returns>
		public Variant Get(params QualifiedName[] browseNames)
		{
			int handle = m_manager.GetFieldHandle(ToPath(browseNames));
			
			Variant value;

			if (handle > 0 && m_fields.TryGetValue(handle, out value))
			{
				return value;
			}

			return Variant.Null;
		}

		/// <summary>
		/// Returns the value of a field based on a browse path.
		/// </summary>
		/// <remarks>
		/// Nulls can be used to escape wildcards in the browse path elements.
		/// </remarks>
		/// <param name="browseNames">The names for which a match is requested.</param>
		/// <returns>
		/// The value of the field. Returns null if the field has not subscribed to.
		/// </returns>
		public Variant Get(params string[] browseNames)
		{
			int handle = m_manager.GetFieldHandle(ToPath(browseNames));
			
			Variant value;

			if (handle > 0 && m_fields.TryGetValue(handle, out value))
			{
				return value;
			}

			return Variant.Null;
		}

		/// <summary>
		/// Returns the value of a field based on a handle.
		/// </summary>
		/// <param name="handle">The field handle.</param>
		/// <returns>
		/// The a value that is null if the field is not subscribed to.
		/// </returns>
		public Variant Get(int handle)
		{
			Variant value;

			// Handles here are not checked for being positive; a handle of zero or below is never
			// stored, so it always gives Variant.Null.
			if (m_fields.TryGetValue(handle, out value))
			{
				return value;
			}

			return Variant.Null;
		}
		#endregion

		#region IFilterContext Members
		/// <summary>
		/// Returns the value field.
		/// </summary>
		/// <param name="clause">The clause.</param>
		/// <returns>
		/// The value of the field. Returns null if the field has not subscribed to.
		/// </returns>
		public Variant Get(SimpleAttributeOperand clause)
		{
			// The clause must carry an OptimizedOperand in UserData; any other clause reads as
			// Variant.Null.
			OptimizedOperand operand = clause.UserData as OptimizedOperand;

			Variant value;

			if (operand != null && m_fields.TryGetValue(operand.Handle, out value))
			{
				return value;
			}
			
			return Variant.Null;
		}
		#endregion

		#region AccessRights
		/// <summary>
		/// Sets role permissions for the event.
		/// </summary>
		/// <param name="rolePermissions">The RolePermissions.</param>
		/// <param name="nodeManager">The node manager.</param>
		public void SetRolePermissions(RolePermissionTypeCollection rolePermissions, BaseNodeManager nodeManager)
		{
			if (nodeManager == null)
			{
				throw new ArgumentException("nodeManager must not be null.", nameof(nodeManager));
			}
			
			// Role permissions can only be evaluated against a running server's role
			// configuration, so calling this early throws.
			if (!nodeManager.Server.IsRunning)
			{
				throw new Exception("Server is not running");
			}
			
			// A null collection means the namespace default permissions of the source node apply;
			// if there are none, RolePermissions keeps its previous value.
			if (rolePermissions == null)
			{
				IRolePermissions defaultRolePermissions;
				if (SourceNode != null && nodeManager.TryGetDefaultRolePermissions(SourceNode.NamespaceIndex, out defaultRolePermissions))
				{
					RolePermissions = defaultRolePermissions;
				}
			}
			else
			{
				// Explicit permissions are evaluated against the server's current effective role
				// configurations.
				RolePermissions = NormeTra.UaServer.RolePermissions.Evaluate(rolePermissions, nodeManager.Server.EffectiveRoleConfigurations);
			}
		}
		
		/// <summary>
		/// Sets role permissions and access restriction.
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

			if (!nodeManager.Server.IsRunning)
			{
				throw new Exception("Server is not running");
			}

			// Either value is only overwritten when the node manager has one, so an earlier value
			// survives a failed lookup.
			IRolePermissions rolePermissions;
			if (nodeManager.TryGetRolePermissions(sourceNode, out rolePermissions))
			{
				RolePermissions = rolePermissions;
			}

			AccessRestrictionType accessRestriction;
			if (nodeManager.TryGetAccessRestriction(sourceNode, out accessRestriction))
			{
				AccessRestriction = accessRestriction;
			}
		}
		#endregion
	}
	#endregion
}
