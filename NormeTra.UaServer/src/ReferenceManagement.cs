/*
 * Declares method-handler contracts for two object models. The first is a failover call on a
 * non-transparent backup redundancy model. The second covers server calls that list monitored
 * items, request a state change, resend data and make a subscription durable.
 */
#region Using Directives

using System;
using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    public interface INonTransparentBackupRedundancyMethods
    {
        StatusCode Failover(RequestContext context, NonTransparentBackupRedundancyModel model);
    }

    public interface IServerMethods
    {
        StatusCode GetMonitoredItems(RequestContext context,
                                     ServerModel model,
                                     uint SubscriptionId,
                                     out uint[] ServerHandles,
                                     out uint[] ClientHandles);

        StatusCode RequestServerStateChange(RequestContext context,
                                            ServerModel model,
                                            ServerState State,
                                            DateTime EstimatedReturnTime,
                                            uint SecondsTillShutdown,
                                            LocalizedText Reason,
                                            bool Restart);

        StatusCode ResendData(RequestContext context, ServerModel model, uint SubscriptionId);

        /// <summary>
        /// The revised lifetime comes back through an out parameter beside the returned StatusCode.
        /// C# requires each out parameter to be assigned on every normal return.
        /// </summary>
        StatusCode SetSubscriptionDurable(RequestContext context,
                                          ServerModel model,
                                          uint SubscriptionId,
                                          uint LifetimeInHours,
                                          out uint RevisedLifetimeInHours);
    }
}
