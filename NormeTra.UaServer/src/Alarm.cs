namespace NormeTra.UaServer
{
    #region IConditionMethods Interface
    /// <summary>
    /// An interface to an object that implements the standard condition methods.
    /// </summary>
    public interface IConditionMethods
    {
        /// <summary>
        /// Called when the AddComment method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="EventId">The EventId.</param>
        /// <param name="Comment">The Comment.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode AddComment(
            RequestContext context,
            ConditionModel model,
            byte[] EventId,
            NormeTra.UaBase.LocalizedText Comment);

        /// <summary>
        /// Called when the Disable method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode Disable(RequestContext context, ConditionModel model);

        /// <summary>
        /// Called when the Enable method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode Enable(RequestContext context, ConditionModel model);
    }
    #endregion

    #region IAcknowledgeableConditionMethods Interface
    /// <summary>
    /// An interface to an object that implements the standard acknowledgeable condition methods.
    /// </summary>
    public interface IAcknowledgeableConditionMethods : IConditionMethods
    {
        /// <summary>
        /// Called when the Acknowledge method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="EventId">The EventId.</param>
        /// <param name="Comment">The Comment.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode Acknowledge(
            RequestContext context,
            AcknowledgeableConditionModel model,
            byte[] EventId,
            NormeTra.UaBase.LocalizedText Comment);

        /// <summary>
        /// Called when the Confirm method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="EventId">The EventId.</param>
        /// <param name="Comment">The Comment.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode Confirm(
            RequestContext context,
            AcknowledgeableConditionModel model,
            byte[] EventId,
            NormeTra.UaBase.LocalizedText Comment);
    }
    #endregion

    #region IAlarmConditionMethods Interface
    /// <summary>
    /// An interface to an object that implements the standard alarm condition methods.
    /// </summary>
    public interface IAlarmConditionMethods : IAcknowledgeableConditionMethods
    {
        /// <summary>
        /// Called when the GetGroupMemberships method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="Groups">The Groups.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode GetGroupMemberships(
            RequestContext context,
            AlarmConditionModel model,
            out NormeTra.UaBase.NodeId[] Groups);

        /// <summary>
        /// Called when the PlaceInService method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode PlaceInService(RequestContext context, AlarmConditionModel model);

        /// <summary>
        /// Called when the PlaceInService2 method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="Comment">The Comment.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode PlaceInService2(
            RequestContext context,
            AlarmConditionModel model,
            NormeTra.UaBase.LocalizedText Comment);

        /// <summary>
        /// Called when the RemoveFromService method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode RemoveFromService(RequestContext context, AlarmConditionModel model);

        /// <summary>
        /// Called when the RemoveFromService2 method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="Comment">The Comment.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode RemoveFromService2(
            RequestContext context,
            AlarmConditionModel model,
            NormeTra.UaBase.LocalizedText Comment);

        /// <summary>
        /// Called when the Reset method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode Reset(RequestContext context, AlarmConditionModel model);

        /// <summary>
        /// Called when the Reset2 method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="Comment">The Comment.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode Reset2(
            RequestContext context,
            AlarmConditionModel model,
            NormeTra.UaBase.LocalizedText Comment);

        /// <summary>
        /// Called when the Silence method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode Silence(RequestContext context, AlarmConditionModel model);

        /// <summary>
        /// Called when the Suppress method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode Suppress(RequestContext context, AlarmConditionModel model);

        /// <summary>
        /// Called when the Suppress2 method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="Comment">The Comment.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode Suppress2(
            RequestContext context,
            AlarmConditionModel model,
            NormeTra.UaBase.LocalizedText Comment);

        /// <summary>
        /// Called when the Unsuppress method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode Unsuppress(RequestContext context, AlarmConditionModel model);

        /// <summary>
        /// Called when the Unsuppress2 method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="Comment">The Comment.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode Unsuppress2(
            RequestContext context,
            AlarmConditionModel model,
            NormeTra.UaBase.LocalizedText Comment);
    }
    #endregion

    #region IAlarmMetricsMethods Interface
    /// <summary>
    /// An interface to an object that implements the standard alarm metrics methods.
    /// </summary>
    public interface IAlarmMetricsMethods
    {
        /// <summary>
        /// Called when the Reset method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode Reset(RequestContext context, AlarmMetricsModel model);
    }
    #endregion

    #region IDialogConditionMethods Interface
    /// <summary>
    /// An interface to an object that implements the standard dialog condition methods.
    /// </summary>
    public interface IDialogConditionMethods : IConditionMethods
    {
        /// <summary>
        /// Called when the Respond method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="SelectedResponse">The SelectedResponse.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode Respond(
            RequestContext context,
            DialogConditionModel model,
            int SelectedResponse);

        /// <summary>
        /// Called when the Respond2 method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="SelectedResponse">The SelectedResponse.</param>
        /// <param name="Comment">The Comment.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode Respond2(
            RequestContext context,
            DialogConditionModel model,
            int SelectedResponse,
            NormeTra.UaBase.LocalizedText Comment);
    }
    #endregion

}
