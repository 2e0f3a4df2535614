#region Using Directives

using System;
using NormeTra.UaBase;
using System.Collections.Generic;
using NormeTra.UaSchema;

#endregion

namespace NormeTra.UaServer
{
    #region PubSubElementState Enumeration

    /// <summary>
    /// The internal state of a Publish/Subscribe element.
    /// </summary>
    public enum PubSubElementState
    {
        /// <summary>
        /// The element is disabled and has no metadata.
        /// </summary>
        Paused,

        /// <summary>
        /// The element is starting after changes were made to its configuration.
        /// </summary>
        Starting,

        /// <summary>
        /// The element is restarting after changes were made to its configuration.
        /// </summary>
        Restarting,

        /// <summary>
        /// The element is fully enabled.
        /// </summary>
        Started,

        /// <summary>
        /// The element could not be enabled due to an error.
        /// </summary>
        StartError
    }
    #endregion

    #region ISubscribedDataSet Interface

    /// <summary>
    /// The internal interface of a Subscribed DataSet.
    /// </summary>
    internal interface ISubscribedDataSet
    {
        /// <summary>
        /// The BrowseName of the SubscribedDataSet instance in the Server AddressSpace.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The NodeId of the SubscribedDataSet instance in the Server AddressSpace.
        /// </summary>
        NodeId NodeId { get; }

        /// <summary>
        /// Returns a DataSetMessageSink for the DataSetMessage.
        /// </summary>
        /// <returns>
        /// The DataSetMessageSink receives and processes each DataSetMessage independently of other subscribed DataSets within the SubscribedDataSetFolder.
        /// </returns>
        IDataSetMessageSink GetSink(
            string[] preferredLocales,
            NodeId[] roles);
    }
    #endregion

    #region IPublishedDataSet Interface

    /// <summary>
    /// The internal interface of a Published DataSet.
    /// </summary>
    internal interface IPublishedDataSet
    {
        /// <summary>
        /// The BrowseName of the PublishedDataSet instance in the Server AddressSpace.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The NodeId of the PublishedDataSet instance in the Server AddressSpace.
        /// </summary>
        NodeId NodeId { get; }

        /// <summary>
        /// The metadata for the DataSet.
        /// </summary>
        DataSetMetaDataType DataSetMetaData { get; }

        /// <summary>
        /// Subscribes to the DataSet returning a new DataSetMessageSource.
        /// </summary>
        /// <returns>A new DataSetMessageSource.</returns>
        IDataSetMessageSource Subscribe(
            uint keyFrameCount,
            uint startSequenceNumber,
            string[] preferredLocales,
            NodeId[] roles);
    }
    #endregion

    #region IPubSubVariableService Interface

    /// <summary>
    /// An interface to a common service for PublishedVariables and SubscribedVariables.
    /// </summary>
    internal interface IPubSubVariableService
    {
        /// <summary>
        /// Sets up a monitored item using a list of variables.
        /// </summary>
        IDisposable MonitorDataItems(
            PublishedVariableDataType[] variables,
            string[] preferredLocales,
            NodeId[] roles,
            Action<int, DataValue> handler);

        /// <summary>
        /// Sets up a monitored item to monitor events.
        /// </summary>
        IDisposable MonitorEvents(
            NodeId eventNotifier,
            ContentFilter filter,
            SimpleAttributeOperand[] selectedFields,
            string[] preferredLocales,
            NodeId[] roles,
            Action<Variant[]> handler);

        /// <summary>
        /// Creates an object used to write new values to the client.
        /// </summary>
        IPubSubVariableWriter GetVariableWriter(string[] preferredLocales, NodeId[] roles);
    }

    /// <summary>
    /// An object used to write a new value to a PubSub variable.
    /// </summary>
    internal interface IPubSubVariableWriter
    {
        /// <summary>
        /// Sets up an write request.
        /// </summary>
        void WriteValues(IList<WriteValue> writeValues);
    }
    #endregion
}
