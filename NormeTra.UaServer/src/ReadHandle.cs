#region Using Directives

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region ReadCompleteEventHandler

    /// <summary>
    /// Called for data change notification.
    /// </summary>
    public delegate void ReadCompleteEventHandler(
        NodeAttributeOperationHandle operationHandle,
        object callbackData,
        DataValue dataValue,
        bool doNotBlockThread);

    #endregion
}
