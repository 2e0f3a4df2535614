#region Using Directives

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region UserAccessManager Class

    /// <summary>
    /// The interface which must be implemented to support access rights.
    /// </summary>
    public interface IUserAccessManager
    {
        /// <summary>
        /// Checks if the read access is granted.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="nodeHandle">The node to check.</param>
        /// <returns>True if the user has permission.</returns>
        bool HasAccess(RequestContext context, BrowseHandle nodeHandle);

        /// <summary>
        /// Checks if the masks are granted.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="nodeHandle">The node attribute to check.</param>
        /// <param name="accessMasks">The access mask to check.</param>
        /// <returns>True if the user has permission.</returns>
        bool HasAccess(RequestContext context, NodeAttributeHandle nodeHandle, UserAccessMask accessMasks);

        /// <summary>
        /// Checks if the method can be called.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="nodeHandle">The node to check.</param>
        /// <returns>True if the user has permission.</returns>
        bool HasAccess(RequestContext context, MethodHandle nodeHandle);

        /// <summary>
        /// Checks if the masks are granted.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="nodeHandle">The node attribute to check.</param>
        /// <param name="accessMasks">The access mask to check.</param>
        /// <returns>True if the user has permission.</returns>
        bool HasAccess(RequestContext context, HistoryDataHandle nodeHandle, UserAccessMask accessMasks);

        /// <summary>
        /// Checks if the masks are granted.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="nodeHandle">The node attribute to check.</param>
        /// <param name="accessMasks">The access mask to check.</param>
        /// <returns>True if the user has permission.</returns>
        bool HasAccess(RequestContext context, HistoryEventHandle nodeHandle, UserAccessMask accessMasks);
    }
    #endregion
}
