using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
	#region CallTransactionHandle Class
	/// <summary>
	/// A transaction being processed on behalf of a client.
	/// </summary>
	public class CallTransactionHandle : TransactionHandle
	{
		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public CallTransactionHandle(RequestContext context, Delegate callback, object callbackData)
		:
			base(context, TransactionType.Call, callback, callbackData)
		{
			// Ten is only an initial list capacity; lists still grow past it, and changing it
			// after a list is created has no effect on that list.
			ExpectedItemCount = 10;

		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Returns true if there is at least one item being processed.
		/// </summary>
		/// <value><c>true</c> if this instance has items; otherwise, <c>false</c>.</value>
		public bool HasItems
		{
			get
			{
				// Checks the field, not the property, so asking whether items exist never
				// allocates an empty list.
				return (m_methodHandles != null && m_methodHandles.Count > 0);
			}
		}

		/// <summary>
		/// Gets the method handles.
		/// </summary>
		/// <value>The method handles.</value>
		public List<MethodOperationHandle> MethodHandles
		{
			get
			{
				if (m_methodHandles == null)
				{
					// Created lazily on first access; the uint capacity is cast to int, so a value
					// above int.MaxValue becomes negative and the list constructor throws.
					m_methodHandles = new List<MethodOperationHandle>((int)ExpectedItemCount);
				}

				return m_methodHandles;
			}
		}
		/// <summary>
		/// Gets the input arguments.
		/// </summary>
		/// <value>The input arguments.</value>
		public List<IList<Variant>> InputArguments
		{
			get
			{
				if (m_inputArguments == null)
				{
					// Input arguments are kept in a separate list; nothing here ties their
					// positions to the method handles, so callers must add both in the same order.
					m_inputArguments = new List<IList<Variant>>((int)ExpectedItemCount);
				}

				return m_inputArguments;
			}
		} 
		#endregion

		#region Private Fields
		private List<MethodOperationHandle> m_methodHandles;
		private List<IList<Variant>> m_inputArguments; 
		#endregion
	}
	#endregion

	#region DataTransactionHandle Class
	/// <summary>
	/// A transaction being processed on behalf of a client.
	/// </summary>
	public class DataTransactionHandle : TransactionHandle
	{
		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public DataTransactionHandle(RequestContext context, TransactionType transactionType, Delegate callback, object callbackData)
		:
			base(context, transactionType, callback, callbackData)
		{
			ExpectedItemCount = 10;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Returns true if there is at least one item being processed.
		/// </summary>
		/// <value><c>true</c> if this instance has items; otherwise, <c>false</c>.</value>
		public bool HasItems
		{
			get
			{
				// True if either list holds entries; read and write transactions may use node
				// handles, item handles, or both.
				return 
					(m_nodeHandles != null && m_nodeHandles.Count > 0) ||
					(m_itemHandles != null && m_itemHandles.Count > 0);
			}
		}

		/// <summary>
		/// Gets or sets the max age used for a read transaction.
		/// </summary>
		/// <value>The max age.</value>
		public double MaxAge
		{
			// Only meaningful for reads; it stays zero unless the caller sets it.
			get; set;
		}

		/// <summary>
		/// Gets or sets the timestamps to return used for a read transaction.
		/// </summary>
		/// <value>The timestamps to return.</value>
		public TimestampsToReturn TimestampsToReturn
		{
			get; set;
		}

		/// <summary>
		/// A list of nodes being accessed as part of the transaction.
		/// </summary>
		public List<NodeAttributeOperationHandle> NodeHandles
		{
			get
			{
				if (m_nodeHandles == null)
				{
					// Lazy like the other lists, so reading this property on an empty transaction
					// allocates a list and HasItems remains false.
					m_nodeHandles = new List<NodeAttributeOperationHandle>((int)ExpectedItemCount);
				}

				return m_nodeHandles;
			}
		}

		/// <summary>
		/// A list of monitored items being accessed as part of the transaction.
		/// </summary>
		public List<MonitoredItemOperationHandle> ItemHandles
		{
			get
			{
				if (m_itemHandles == null)
				{
					m_itemHandles = new List<MonitoredItemOperationHandle>((int)ExpectedItemCount);
				}

				return m_itemHandles;
			}
		}
		#endregion

		#region Private Fields
		private List<NodeAttributeOperationHandle> m_nodeHandles;
		private List<MonitoredItemOperationHandle> m_itemHandles;
		#endregion
	}
	#endregion

	#region EventTransactionHandle Class
	/// <summary>
	/// A transaction being processed on behalf of a client.
	/// </summary>
	public class EventTransactionHandle : TransactionHandle
	{
		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public EventTransactionHandle(RequestContext context, TransactionType transactionType, Delegate callback, object callbackData)
		:
			base(context, transactionType, callback, callbackData)
		{
			ExpectedItemCount = 10;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Returns true if there is at least one item being processed.
		/// </summary>
		/// <value><c>true</c> if this instance has items; otherwise, <c>false</c>.</value>
		public bool HasItems
		{
			get
			{
				// Uses the backing fields so the check does not create the lists.
				return 
					(m_notifierHandles != null && m_notifierHandles.Count > 0) ||
					(m_itemHandles != null && m_itemHandles.Count > 0);
			}
		}

		/// <summary>
		/// A list of notifiers being accessed as part of the transaction.
		/// </summary>
		public List<NotifierOperationHandle> NotifierHandles
		{
			get
			{
				if (m_notifierHandles == null)
				{
					m_notifierHandles = new List<NotifierOperationHandle>((int)ExpectedItemCount);
				}

				return m_notifierHandles;
			}
		}

		/// <summary>
		/// A list of monitored items being accessed as part of the transaction.
		/// </summary>
		public List<MonitoredItemOperationHandle> ItemHandles
		{
			get
			{
				if (m_itemHandles == null)
				{
					m_itemHandles = new List<MonitoredItemOperationHandle>((int)ExpectedItemCount);
				}

				return m_itemHandles;
			}
		}
		#endregion

		#region Private Fields
		private List<NotifierOperationHandle> m_notifierHandles;
		private List<MonitoredItemOperationHandle> m_itemHandles;
		#endregion
	}
	#endregion

	#region HandleBase Class
	/// <summary>
	/// A base class for any handle associated with a NodeManager.
	/// </summary>
	public class HandleBase : IFormattable
	{
		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public HandleBase(NodeId nodeId, INodeManager nodeManager, IUserAccessManager userAccessManager)
		{
			NodeId = nodeId;
			NodeManager = nodeManager;
			UserAccessManager = userAccessManager;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets the node manager that owns the node being accessed.
		/// </summary>
		/// <value>The node manager.</value>
		public INodeManager NodeManager
		{
			get; private set;
		}

		/// <summary>
		/// Gets the user access manager that owns the node being accessed.
		/// </summary>
		/// <value>The user access manager.</value>
		public IUserAccessManager UserAccessManager
		{
			get; private set;
		}

		/// <summary>
		/// An optional type to differentiate between nodes with the same NodeId.
		/// </summary>
		public uint Type
		{
			get; set;
		}

		/// <summary>
		/// Application data associated with the node.
		/// </summary>
		public object NodeData
		{
			get; set;
		}

		/// <summary>
		/// Application data propagated from Node Managers to Property Accessors.
		/// </summary>
		public object UserData
		{
			get; set;
		} 

		/// <summary>
		/// The node Id being accessed.
		/// </summary>
		/// <value>The node id.</value>
		public NodeId NodeId
		{
			get; private set;
		}
		#endregion

		#region Overrideable Methods

		/// <summary>
		/// Returns the display text for the object.
		/// </summary>
		/// <returns>The display text for the object.</returns>
		public override string ToString()
		{
			// Both overloads give the same text; format and provider are ignored.
			return ToString(null, null);
		}
		/// <summary>
		/// Returns the display text for the object.
		/// </summary>
		/// <returns>The display text for the object.</returns>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			StringBuilder buffer = new StringBuilder();

			buffer.Append("[");
			buffer.Append(GetType().Name);
			buffer.Append("] ");

			// A null node id, as on query handles, leaves only the bracketed type name.
			if (!NodeId.IsNull(NodeId))
			{
				buffer.Append(NodeId);
			}

			return buffer.ToString();
		}
		#endregion
	}
	#endregion

	#region HistoryDataHandle Class
	/// <summary>
	/// A handle for a node being accessed.
	/// </summary>
	public class HistoryDataHandle : HandleBase
	{

		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public HistoryDataHandle(IHistoryReadDataManager readManager, IHistoryUpdateDataManager updateManager, INodeManager nodeManager, IUserAccessManager userAccessManager, NodeId nodeId)
		:
		base(nodeId, nodeManager, userAccessManager)
		{
			ReadManager = readManager;
			UpdateManager = updateManager;
		}
		#endregion
		
		#region Public Properties
		/// <summary>
		/// The manager that reads the history of the node being accessed.
		/// </summary>
		public IHistoryReadDataManager ReadManager
		{
			get; private set;
		}
		/// <summary>
		/// The manager that updates the history of the node being accessed.
		/// </summary>
		public IHistoryUpdateDataManager UpdateManager
		{
			get; private set;
		}
		#endregion
	}
	#endregion

	#region HistoryDataOperationHandle Class
	/// <summary>
	/// An operation being processed on behalf of a client.
	/// </summary>
	public class HistoryDataOperationHandle : OperationHandle
	{
		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public HistoryDataOperationHandle(HistoryDataHandle nodeHandle)
		{
			NodeHandle = nodeHandle;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets or sets the handle.
		/// </summary>
		/// <value>The handle.</value>
		public HistoryDataHandle NodeHandle { get; private set; }

		/// <summary>
		/// Gets the history read manager.
		/// </summary>
		/// <value>The read manager.</value>
		public IHistoryReadDataManager ReadManager
		{
			get
			{
				if (NodeHandle == null)
				{
					return null;
				}

				return NodeHandle.ReadManager;
			}
		}
		/// <summary>
		/// Gets the history update manager.
		/// </summary>
		/// <value>The update manager.</value>
		public IHistoryUpdateDataManager UpdateManager
		{
			get
			{
				if (NodeHandle == null)
				{
					return null;
				}

				return NodeHandle.UpdateManager;
			}
		}
		/// <summary>
		/// The node Id being accessed.
		/// </summary>
		public NodeId NodeId
		{
			get
			{
				if (NodeHandle == null)
				{
					return null;
				}

				return NodeHandle.NodeId;
			}
		}
		#endregion
	}
	#endregion

	#region HistoryDataTransactionHandle Class
	/// <summary>
	/// A transaction being processed on behalf of a client.
	/// </summary>
	public class HistoryDataTransactionHandle : TransactionHandle
	{
		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public HistoryDataTransactionHandle(RequestContext context, TransactionType transactionType, Delegate callback, object callbackData)
		:
			base(context, transactionType, callback, callbackData)
		{
			ExpectedItemCount = 10;
		}
		#endregion
		
		#region Public Properties
		/// <summary>
		/// A list of nodes being accessed as part of the transaction.
		/// </summary>
		public List<HistoryDataOperationHandle> HistoryDataHandles
		{
			get
			{
				if (m_historyDataHandles == null)
				{
					m_historyDataHandles = new List<HistoryDataOperationHandle>((int)ExpectedItemCount);
				}

				return m_historyDataHandles;
			}
		}
		/// <summary>
		/// The time stamps to return for the transaction.
		/// </summary>
		public TimestampsToReturn TimestampsToReturn
		{
			get; set;
		}
		/// <summary>
		/// The parameters passed with the read detail.
		/// </summary>
		public HistoryReadDetails Details
		{
			get; set;
		}
		#endregion
		
		#region Private Fields
		private List<HistoryDataOperationHandle> m_historyDataHandles;
		
		#endregion
	}
	#endregion
	
	#region HistoryEventHandle Class
	/// <summary>
	/// A handle for a node being accessed.
	/// </summary>
	public class HistoryEventHandle : HandleBase
	{

		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public HistoryEventHandle(IHistoryReadEventManager readManager, IHistoryUpdateEventManager updateManager, INodeManager nodeManager, IUserAccessManager userAccessManager, NodeId nodeId)
		:
		base(nodeId, nodeManager, userAccessManager)
		{
			ReadManager = readManager;
			UpdateManager = updateManager;
		}
		#endregion
		
		#region Public Properties
		/// <summary>
		/// The manager that reads the event history of the node being accessed.
		/// </summary>
		public IHistoryReadEventManager ReadManager
		{
			get; private set;
		}
		/// <summary>
		/// The manager that updates the event history of the node being accessed.
		/// </summary>
		public IHistoryUpdateEventManager UpdateManager
		{
			get; private set;
		}
		#endregion
	}
	#endregion

	#region HistoryEventOperationHandle Class
	/// <summary>
	/// An operation being processed on behalf of a client.
	/// </summary>
	public class HistoryEventOperationHandle : OperationHandle
	{
		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public HistoryEventOperationHandle(HistoryEventHandle nodeHandle)
		{
			NodeHandle = nodeHandle;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets or sets the handle.
		/// </summary>
		/// <value>The handle.</value>
		public HistoryEventHandle NodeHandle { get; private set; }

		/// <summary>
		/// Gets the event history read manager.
		/// </summary>
		/// <value>The read manager.</value>
		public IHistoryReadEventManager ReadManager
		{
			get
			{
				if (NodeHandle == null)
				{
					return null;
				}

				return NodeHandle.ReadManager;
			}
		}
		/// <summary>
		/// Gets the event history update manager.
		/// </summary>
		/// <value>The update manager.</value>
		public IHistoryUpdateEventManager UpdateManager
		{
			get
			{
				if (NodeHandle == null)
				{
					return null;
				}

				return NodeHandle.UpdateManager;
			}
		}
		/// <summary>
		/// The node Id being accessed.
		/// </summary>
		public NodeId NodeId
		{
			get
			{
				if (NodeHandle == null)
				{
					return null;
				}

				return NodeHandle.NodeId;
			}
		}
		#endregion
	}
	#endregion

	#region HistoryEventTransactionHandle Class
	/// <summary>
	/// A transaction being processed on behalf of a client.
	/// </summary>
	public class HistoryEventTransactionHandle : TransactionHandle
	{
		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public HistoryEventTransactionHandle(RequestContext context, TransactionType transactionType, Delegate callback, object callbackData)
		:
			base(context, transactionType, callback, callbackData)
		{
			ExpectedItemCount = 10;
		}
		#endregion
		
		#region Public Properties
		/// <summary>
		/// A list of nodes being accessed as part of the transaction.
		/// </summary>
		public List<HistoryEventOperationHandle> HistoryEventHandles
		{
			get
			{
				if (m_historyEventHandles == null)
				{
					m_historyEventHandles = new List<HistoryEventOperationHandle>((int)ExpectedItemCount);
				}

				return m_historyEventHandles;
			}
		}
		/// <summary>
		/// The parameters passed with the read detail.
		/// </summary>
		public ReadEventDetails Details
		{
			get; set;
		}	
		#endregion
		 
		#region Private Fields
		private List<HistoryEventOperationHandle> m_historyEventHandles;
		
		#endregion
	}
	#endregion

	#region MethodHandle Class
	/// <summary>
	/// A handle for a node being accessed.
	/// </summary>
	public class MethodHandle : HandleBase
	{
		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public MethodHandle(IMethodManager manager, INodeManager nodeManager, IUserAccessManager userAccessManager, NodeId objectId, NodeId methodId)
		:
			base(objectId, nodeManager, userAccessManager)
		{
			MethodManager = manager;
			MethodId = methodId;
		}
		#endregion
		
		#region Public Properties
		/// <summary>
		/// The method manager that exposes the method being accessed.
		/// </summary>
		public IMethodManager MethodManager
		{
			get; private set;
		}

		/// <summary>
		/// The id of the object that owns the method being accessed.
		/// </summary>
		public NodeId ObjectId
		{
			// The method handle stores the object id as the base NodeId; ObjectId and NodeId are
			// always the same value.
			get { return NodeId; }
		}

		/// <summary>
		/// The id of the method being invoked.
		/// </summary>
		public NodeId MethodId
		{
			get; private set;
		}

		/// <summary>
		/// The method that declared the properties.
		/// </summary>
		public NodeId MethodDeclarationId
		{
			get; set;
		}

		/// <summary>
		/// Application data associated with the node.
		/// </summary>
		public object MethodData
		{
			get; set;
		}

		/// <summary>
		/// A delegate that will handle method calls.
		/// </summary>
		public CallMethodEventHandler Dispatcher
		{
			get; set;
		}

			/// <summary>
		/// A delegate that will handle asynchronous method calls.
		/// </summary>
		public CallAsyncMethodEventHandler AsyncDispatcher
		{
			get; set;
		}

		/// <summary>
		/// The browse handle for the caller.
		/// </summary>
		public BrowseHandle BrowseHandle
		{
			get; set;
		}
		/// <summary>
		/// The synchronization context
		/// </summary>
		public SynchronizationContext SynchronizationContext
		{
			get; set;
		}
		#endregion
	}
	#endregion

	#region MethodOperationHandle Class
	/// <summary>
	/// An operation being processed on behalf of a client.
	/// </summary>
	public class MethodOperationHandle : OperationHandle
	{
		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public MethodOperationHandle(MethodHandle methodHandle)
		{
			MethodHandle = methodHandle;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets the method handle.
		/// </summary>
		public MethodHandle MethodHandle { get; private set; }

		/// <summary>
		/// Gets the method manager.
		/// </summary>
		public IMethodManager MethodManager
		{
			get
			{
				if (MethodHandle == null)
				{
					return null;
				}

				return MethodHandle.MethodManager;
			}
		}

		/// <summary>
		/// Gets the object id.
		/// </summary>
		public NodeId ObjectId
		{
			get
			{
				if (MethodHandle == null)
				{
					return null;
				}

				return MethodHandle.ObjectId;
			}
		}

		/// <summary>
		/// Gets the method id.
		/// </summary>
		public NodeId MethodId
		{
			get
			{
				if (MethodHandle == null)
				{
					return null;
				}

				return MethodHandle.MethodId;
			}
		}

		/// <summary>
		/// Gets the dispatcher.
		/// </summary>
		public CallMethodEventHandler Dispatcher
		{
			get
			{
				if (MethodHandle == null)
				{
					return null;
				}

				return MethodHandle.Dispatcher;
			}
		}

		/// <summary>
		/// Gets the dispatcher.
		/// </summary>
		public CallAsyncMethodEventHandler AsyncDispatcher
		{
			get
			{
				// Equivalent to the null checks on the other properties: null when no method
				// handle was given.
				return MethodHandle?.AsyncDispatcher;
			}
		}

		/// <summary>
		/// Gets the synchronization context.
		/// </summary>
		public SynchronizationContext SynchronizationContext
		{
			get
			{
				if (MethodHandle == null)
				{
					return null;
				}

				return MethodHandle.SynchronizationContext;
			}
		}
		#endregion
	}
	#endregion

	#region MonitoredItemHandle Class
	/// <summary>
	/// Stores information about a monitored item.
	/// </summary>
	public class MonitoredItemHandle
	{
		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public MonitoredItemHandle(NodeAttributeHandle nodeHandle, uint monitoredItemId)
		{
			NodeHandle = nodeHandle;
			MonitoredItemId = monitoredItemId;
		}

		/// <summary>
		/// Initializes the monitored item from a notifier handle.
		/// </summary>
		public MonitoredItemHandle(NotifierHandle notifierHandle, uint monitoredItemId)
		{
			NotifierHandle = notifierHandle;
			MonitoredItemId = monitoredItemId;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets or sets the monitored item id.
		/// </summary>
		/// <value>The monitored item id.</value>
		public uint MonitoredItemId { get; private set; }

		/// <summary>
		/// Gets or sets the user data.
		/// </summary>
		/// <value>The user data.</value>
		public object UserData
		{
			get; set;
		}


		/// <summary>
		/// Gets the type of monitored item.
		/// </summary>
		/// <value>The type of monitored item.</value>
		public MonitoredItemType ItemType
		{
			get
			{
				// Item type follows whichever constructor was used; a notifier makes it an event
				// item, otherwise it counts as data, even with no node handle.
				if (NotifierHandle != null)
				{
					return MonitoredItemType.Event;
				}

				return MonitoredItemType.Data;
			}
		}
		/// <summary>
		/// Gets the id of the node being monitored.
		/// </summary>
		/// <value>The node id.</value>
		public NodeId NodeId
		{
			get
			{
				// The node handle is checked first; only one of the two handles is set by either
				// constructor.
				if (NodeHandle != null)
				{
					return NodeHandle.NodeId;
				}

				if (NotifierHandle != null)
				{
					return NotifierHandle.NodeId;
				}

				return null;
			}
		}

		/// <summary>
		/// Gets the id of the attribute being monitored.
		/// </summary>
		/// <value>The id of the attribute being monitored.</value>
		public uint AttributeId
		{
			get
			{
				if (NodeHandle != null)
				{
					return NodeHandle.AttributeId;
				}

				if (NotifierHandle != null)
				{
					// Event items always report the EventNotifier attribute, since the notifier
					// handle has no attribute of its own.
					return Attributes.EventNotifier;
				}

				// Zero is returned when neither handle is present.
				return 0;
			}
		}

		/// <summary>
		/// Gets the NodeAttributeHandle object that identifies the node and attribute being monitored.
		/// </summary>
		/// <value>The NodeAttributeHandle object.</value>
		public NodeAttributeHandle NodeHandle { get; private set; }
		/// <summary>
		/// Gets the notifier handle.
		/// </summary>
		public NotifierHandle NotifierHandle { get; private set; }
		/// <summary>
		/// Gets the io manager for the monitored item.
		/// </summary>
		/// <value>The io manager.</value>
		public IIOManager IOManager
		{
			get
			{
				if (NodeHandle != null)
				{
					return NodeHandle.IOManager;
				}

				// Event items have no I/O manager, so this is null for them.
				return null;
			}
		}
		/// <summary>
		/// Gets the event manager for the monitored item.
		/// </summary>
		/// <value>The event manager.</value>
		public IEventManager EventManager
		{
			get
			{
				if (NotifierHandle != null)
				{
					return NotifierHandle.EventManager;
				}

				return null;
			}
		}
		#endregion
	}
	#endregion

	#region MonitoredItemOperationHandle Class
	/// <summary>
	/// An operation being processed on behalf of a client.
	/// </summary>
	public class MonitoredItemOperationHandle : OperationHandle
	{
		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public MonitoredItemOperationHandle(MonitoredItemHandle itemHandle)
		{
			ItemHandle = itemHandle;
		}
		#endregion
		
		#region Public Properties
		/// <summary>
		/// Gets or sets the handle.
		/// </summary>
		/// <value>The handle.</value>
		public MonitoredItemHandle ItemHandle { get; private set; }

		/// <summary>
		/// Gets or sets the type of monitored item.
		/// </summary>
		/// <value>The type of monitored item.</value>
		public MonitoredItemType ItemType
		{
			get
			{
				if (ItemHandle != null)
				{
					return ItemHandle.ItemType;
				}

				// With no item handle this reports Data, the same default MonitoredItemHandle
				// uses.
				return MonitoredItemType.Data;
			}
		}

		/// <summary>
		/// Gets the monitored item id.
		/// </summary>
		/// <value>The monitored item id.</value>
		public uint MonitoredItemId
		{
			get
			{
				if (ItemHandle == null)
				{
					// Zero stands in for the id when no item handle exists.
					return 0;
				}

				return ItemHandle.MonitoredItemId;
			}
		}

		/// <summary>
		/// The node id for the node being monitored.
		/// </summary>
		public NodeId NodeId
		{
			get
			{
				if (ItemHandle == null)
				{
					return null;
				}

				return ItemHandle.NodeId;
			}
		}

		/// <summary>
		/// Gets the attribute handle.
		/// </summary>
		/// <value>The attribute handle.</value>
		public NodeAttributeHandle NodeHandle
		{
			get
			{
				if (ItemHandle == null)
				{
					return null;
				}

				return ItemHandle.NodeHandle;
			}
		}
		/// <summary>
		/// Gets or sets the io manager for the node.
		/// </summary>
		/// <value>The io manager.</value>
		public IIOManager IOManager
		{
			get
			{
				if (ItemHandle == null)
				{
					return null;
				}

				return ItemHandle.IOManager;
			}
		}

		/// <summary>
		/// Gets the notifier handle.
		/// </summary>
		public NotifierHandle NotifierHandle
		{
			get
			{
				if (ItemHandle == null)
				{
					return null;
				}

				return ItemHandle.NotifierHandle;
			}
		}
		/// <summary>
		/// Gets the event manager for the node.
		/// </summary>
		/// <value>The event manager.</value>
		public IEventManager EventManager
		{
			get
			{
				if (ItemHandle != null)
				{
					return ItemHandle.EventManager;
				}

				return null;
			}
		}
		#endregion
	}
	#endregion

	#region NodeAttributeHandle Class
	/// <summary>
	/// A handle for a node being accessed.
	/// </summary>
	public class NodeAttributeHandle : HandleBase
	{
		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public NodeAttributeHandle(IIOManager ioManager, INodeManager nodeManager, IUserAccessManager userAccessManager, NodeId nodeId, uint attributeId)
		:
			base(nodeId, nodeManager, userAccessManager)
		{
			IOManager = ioManager;
			AttributeId = attributeId;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The io manager that exposes the node being accessed.
		/// </summary>
		public IIOManager IOManager
		{
			get; private set;
		}

		/// <summary>
		/// The id of the attribute being accessed.
		/// </summary>
		public uint AttributeId
		{
			get; private set;
		}

		/// <summary>
		/// The browse handle associated with the nodes children.
		/// </summary>
		/// <value>The child handle.</value>
		public BrowseHandle BrowseHandle
		{
			get; set;
		}
		#endregion
	}
	#endregion

	#region NodeAttributeOperationHandle Class
	/// <summary>
	/// An operation being processed on behalf of a client.
	/// </summary>
	public class NodeAttributeOperationHandle : OperationHandle
	{
		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public NodeAttributeOperationHandle(NodeAttributeHandle nodeHandle)
		{
			NodeHandle = nodeHandle;
		}
		#endregion
		
		#region Public Properties
		/// <summary>
		/// Gets or sets the handle.
		/// </summary>
		/// <value>The handle.</value>
		public NodeAttributeHandle NodeHandle { get; private set; }

		/// <summary>
		/// Gets the io manager.
		/// </summary>
		/// <value>The io manager.</value>
		public IIOManager IOManager
		{
			get
			{
				if (NodeHandle == null)
				{
					return null;
				}

				return NodeHandle.IOManager;
			}
		}

		/// <summary>
		/// Gets the node manager.
		/// </summary>
		/// <value>The node manager.</value>
		public INodeManager NodeManager
		{
			get
			{
				if (NodeHandle == null)
				{
					return null;
				}

				return NodeHandle.NodeManager;
			}
		}
		
		/// <summary>
		/// The node Id being accessed.
		/// </summary>
		public NodeId NodeId
		{
			get
			{
				if (NodeHandle == null)
				{
					return null;
				}

				return NodeHandle.NodeId;
			}
		} 

		/// <summary>
		/// The attribute being accessed.
		/// </summary>
		/// <value>The attribute id.</value>
		public uint AttributeId
		{
			get
			{
				if (NodeHandle == null)
				{
					return 0;
				}

				return NodeHandle.AttributeId;
			}
		}
		#endregion
	}
	#endregion

	#region NotifierHandle Class
	/// <summary>
	/// A handle for a node being accessed.
	/// </summary>
	public class NotifierHandle : HandleBase
	{
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public NotifierHandle(IEventManager manager, INodeManager nodeManager, IUserAccessManager userAccessManager, NodeId nodeId)
		:
			base(nodeId, nodeManager, userAccessManager)
		{
			EventManager = manager;
		}


		/// <summary>
		/// The event manager that exposes the node being accessed.
		/// </summary>
		public IEventManager EventManager
		{
			get; private set;
		}
	}
	#endregion

	#region NotifierOperationHandle Class
	/// <summary>
	/// An operation being processed on behalf of a client.
	/// </summary>
	public class NotifierOperationHandle : OperationHandle
	{
		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public NotifierOperationHandle(NotifierHandle notifierHandle)
		{
			NotifierHandle = notifierHandle;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets the notifier handle.
		/// </summary>
		public NotifierHandle NotifierHandle { get; private set; }

		/// <summary>
		/// Gets the event manager.
		/// </summary>
		public IEventManager EventManager
		{
			get
			{
				if (NotifierHandle == null)
				{
					return null;
				}

				return NotifierHandle.EventManager;
			}
		}

		/// <summary>
		/// Gets the notifier id.
		/// </summary>
		public NodeId NodeId
		{
			get
			{
				if (NotifierHandle == null)
				{
					return null;
				}

				return NotifierHandle.NodeId;
			}
		}
		#endregion
	}
	#endregion

	#region OperationHandle Class
	/// <summary>
	/// An operation being processed on behalf of a client.
	/// </summary>
	public class OperationHandle : IFormattable
	{
		#region Public Properties
		/// <summary>
		/// The transaction that the operation belongs to.
		/// </summary>
		/// <value>The transaction.</value>
		public TransactionHandle Transaction
		{
			get; set;
		}

		/// <summary>
		/// The index of the operation within the transaction.
		/// </summary>
		/// <value>The index.</value>
		public int Index
		{
			get; set;
		}

		/// <summary>
		/// Gets or sets the user data.
		/// </summary>
		/// <value>The user data.</value>
		public object UserData
		{
			get; set;
		} 
		#endregion

		#region Overrideable Methods
		/// <summary>
		/// Returns the display text for the object.
		/// </summary>
		/// <returns>The display text for the object.</returns>
		public override string ToString()
		{
			return ToString(null, null);
		}
		/// <summary>
		/// Returns the display text for the object.
		/// </summary>
		/// <returns>The display text for the object.</returns>
		public virtual string ToString(string format, IFormatProvider formatProvider)
		{
			StringBuilder buffer = new StringBuilder();

			buffer.Append("[");
			// Index comes first so the operations of one transaction sort and read in order in
			// logs.
			buffer.Append(Index);
			buffer.Append("]");
			buffer.Append("[");
			buffer.Append(GetType().Name);
			buffer.Append("]");

			return buffer.ToString();
		}
		#endregion
	}
	#endregion
	
	#region QueryHandle Class
	/// <summary>
	/// A handle for a node being accessed.
	/// </summary>
	public class QueryHandle : HandleBase
	{
		
		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public QueryHandle(IQueryManager queryManager, INodeManager nodeManager, IUserAccessManager userAccessManager)
		:
			base(null, nodeManager, userAccessManager)
		{
			// The base receives a null node id because a query is not tied to a single node.
			QueryManager = queryManager;
		}
		#endregion
		
		#region Public Properties
		/// <summary>
		/// The query manager that processes the query.
		/// </summary>
		public IQueryManager QueryManager
		{
			get; private set;
		}
		/// <summary>
		/// The view handle used by the query.
		/// </summary>
		public ViewHandle ViewHandle
		{
			// Its setter is private and no constructor assigns it, so within this class it always
			// stays null.
			get; private set;
		}
		#endregion
	}
	#endregion

	#region TransactionHandle Class
	/// <summary>
	/// A transaction being processed on behalf of a client.
	/// </summary>
	public class TransactionHandle
	{
		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public TransactionHandle(RequestContext context, TransactionType transactionType, Delegate callback, object callbackData)
		{
			Context = context;
			TransactionType = transactionType;
			// Stored as a plain Delegate; the caller must invoke it with the signature matching
			// the transaction type.
			Callback = callback;
			CallbackData = callbackData;
		}
		#endregion
		
		#region Public Properties
		/// <summary>
		/// Gets the context in which the transaction is take place (including the client session).
		/// </summary>
		public RequestContext Context { get; private set; }

		/// <summary>
		/// Returns the invocation type for the transaction.
		/// </summary>
		/// <value>The type of the transaction.</value>
		public TransactionType TransactionType { get; private set; }

		/// <summary>
		/// Returns the callback to invoke when the transaction completes.
		/// </summary>
		/// <value>The callback.</value>
		public Delegate Callback { get; private set; }

		/// <summary>
		/// The data provided to the callback.
		/// </summary>
		/// <value>The callback data.</value>
		public object CallbackData { get; private set; }

		/// <summary>
		/// The maximum age of values a read may return from a cache (milliseconds).
		/// </summary>
		public double MaxAge { get; set; }

		/// <summary>
		/// The timestamps to return with the values read.
		/// </summary>
		public TimestampsToReturn TimestampsToReturn { get; set; }

		/// <summary>
		/// Returns TRUE if the transaction has been completed.
		/// </summary>
		/// <value><c>true</c> if done; otherwise, <c>false</c>.</value>
		public bool Done { get; private set; }

		/// <summary>
		/// The expected number of items processed in the transaction.
		/// </summary>
		/// <value>The expected item count.</value>
		public uint ExpectedItemCount { get; set; }
		#endregion
		
		#region Public Methods
		/// <summary>
		/// Adds an object to the list of items.
		/// </summary>
		public void Add<T>(T parameter)
		{
			if (m_parameters == null)
			{
				m_parameters = new Dictionary<string, object>();
			}

			// Lists are keyed by the full type name of T, so all additions of one type share one
			// list and distinct types never mix.
			string key = typeof(T).FullName;
			object items = null;

			if (!m_parameters.TryGetValue(key, out items))
			{
				// The first item of a type creates its list, sized by the expected count in force
				// at that moment.
				List<T> list = new List<T>((int)ExpectedItemCount);
				list.Add(parameter);
				m_parameters[key] = list;
				return;
			}

			((List<T>)items).Add(parameter);
		}

		/// <summary>
		/// Gets the list connected added to the context.
		/// </summary>
		public List<T> GetList<T>()
		{
			if (m_parameters != null)
			{
				string key = typeof(T).FullName;
				object items = null;

				if (m_parameters.TryGetValue(key, out items))
				{
					// T must match the type used in Add exactly; a base or derived type gives a
					// different key, so this returns null.
					return (List<T>)items;
				}
			}

			// Null, not an empty list, when nothing of that type was added.
			return null;
		} 
		#endregion

		#region Private Fields
		private Dictionary<string, object> m_parameters;
		#endregion
	}
	#endregion
	#region ViewHandle Class
	/// <summary>
	/// A handle for for browsing information in the address space.
	/// </summary>
	public class ViewHandle
	{
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public ViewHandle(IViewManager manager, ViewDescription view)
		{
			ViewManager = manager;
			View = view;
		}

		/// <summary>
		/// Gets the view manager that controls interpretation of the address space.
		/// </summary>
		/// <value>The view manager.</value>
		public IViewManager ViewManager
		{
			get; private set;
		}

		/// <summary>
		/// Gets the view being browsed.
		/// </summary>
		/// <value>The view.</value>
		public ViewDescription View
		{
			get; private set;
		}
	}
	#endregion
}
