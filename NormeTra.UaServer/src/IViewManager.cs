#region Using Directives

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region IViewManager Interface

    /// <summary>
    /// Interface that must be implemented to provide view filtering.
    /// </summary>
    public interface IViewManager
    {
        /// <summary>
        /// Determines whether a reference is contained in a view.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="view">The view to check.</param>
        /// <param name="sourceHandle">The source of the reference.</param>
        /// <param name="referenceTypeId">The type of reference.</param>
        /// <param name="isInverse">Whther the reference is inverse.</param>
        /// <param name="targetId">The target of the reference.</param>
        /// <returns>True, if the reference is in the view.</returns>
        bool IsReferenceInView(
            RequestContext context,
            ViewHandle view,
            BrowseHandle sourceHandle,
            NodeId referenceTypeId,
            bool isInverse,
            ExpandedNodeId targetId);
    }
    #endregion
}
