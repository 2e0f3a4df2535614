using NormeTra.UaBase;

namespace NormeTra.UaServer
{
	#region BrowseHandle Class
	/// <summary>
	/// A handle for a node being browsed.
	/// </summary>
	public class BrowseHandle : HandleBase
	{
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public BrowseHandle(INodeManager nodeManager, IUserAccessManager userAccessManager, NodeId nodeId)
		:
			base(nodeId, nodeManager, userAccessManager)
		{
		}

		/// <summary>
		/// Checks if the reference needs to be included in the results based on the supplied settings.
		/// </summary>
		/// <returns>True if the reference needs to be included.</returns>
		public static bool IsReferenceSelected(RequestContext context, NodeId referenceTypeId, bool isInverse, BrowseDescription settings)
		{
			// check direction.
			if (settings.BrowseDirection != BrowseDirection.Both)
			{
				// A reference is dropped only when the request is Inverse and the reference is
				// forward; a request for Both skips these checks entirely.
				if (settings.BrowseDirection == BrowseDirection.Inverse && !isInverse)
				{
					return false;
				}

				// Forward requests reject every inverse reference; any other direction value that
				// is neither Both nor Inverse passes this block unfiltered.
				if (settings.BrowseDirection == BrowseDirection.Forward)
				{
					if (isInverse)
					{
						return false;
					}
				}
			}

			// check reference type.
			if (referenceTypeId == settings.ReferenceTypeId || NodeId.IsNull(settings.ReferenceTypeId))
			{
				// A null reference type in the request selects every reference type, so subtype
				// checking is never reached for it.
				return true;
			}

			// check subtypes.
			if (settings.IncludeSubtypes)
			{
				// The null test here can never be true, because a null type already returned
				// above; only the type table lookup decides subtypes.
				if (NodeId.IsNull(settings.ReferenceTypeId) || context.TypeTable.IsTypeOf(referenceTypeId, settings.ReferenceTypeId))
				{
					return true;
				}
			}

			// Without IncludeSubtypes a subtype of the requested reference type is excluded, even
			// when the type table would match it.
			return false;
		}
	}
	#endregion

	#region BrowseOperationHandle Class
	/// <summary>
	/// An operation being processed on behalf of a client.
	/// </summary>
	public class BrowseOperationHandle : OperationHandle
	{
		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public BrowseOperationHandle(BrowseHandle browseHandle, ViewHandle viewHandle)
		{
			BrowseHandle = browseHandle;
			ViewHandle = viewHandle;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets the browse handle.
		/// </summary>
		public BrowseHandle BrowseHandle
		{
			get; private set;
		}

		/// <summary>
		/// Gets the view controlling how the objects should be browsed.
		/// </summary>
		public ViewHandle ViewHandle
		{
			get; private set;
		}

		/// <summary>
		/// Gets the view manager that is responsible for controlling how nodes are browsed.
		/// </summary>
		/// <value>The view manager.</value>
		public IViewManager ViewManager
		{
			get
			{
				// A browse operation may carry no view, so callers must expect a null manager
				// rather than an exception.
				if (ViewHandle == null)
				{
					return null;
				}

				return ViewHandle.ViewManager;
			}
		}

		/// <summary>
		/// Gets the node manager that owns the node being browsed.
		/// </summary>
		/// <value>The node manager.</value>
		public INodeManager NodeManager
		{
			get
			{
				// Each forwarding property returns null instead of throwing when the browse handle
				// was never supplied.
				if (BrowseHandle == null)
				{
					return null;
				}

				return BrowseHandle.NodeManager;
			}
		}

		/// <summary>
		/// Gets the id of the node being browsed.
		/// </summary>
		/// <value>The node id.</value>
		public NodeId NodeId
		{
			get
			{
				if (BrowseHandle == null)
				{
					return null;
				}

				return BrowseHandle.NodeId;
			}
		}

		/// <summary>
		/// Gets or sets the continuation point index.
		/// </summary>
		/// <value>The continuation point index.</value>
		public int ContinuationPointIndex
		{
			// Settable so the position can be updated as results are paged out across continuation
			// points.
			get; set;
		}
		#endregion
	}
	#endregion
}
