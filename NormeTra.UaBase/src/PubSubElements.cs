using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NormeTra.UaBase
{
    #region IPubSubElement Interface
    /// <summary>
    /// A part of a PubSub transport (connection, group, reader) that can be started and paused
    /// and reports its diagnostics.
    /// </summary>
    public interface IPubSubElement : IDisposable
    {
        /// <summary>Raised when the diagnostics counters of the element change.</summary>
        event EventHandler<PubSubElementDiagnosticsEventArgs> DiagnosticsUpdated;

        /// <summary>Starts the element (opens sockets, starts timers).</summary>
        Task StartAsync();

        /// <summary>Stops sending and receiving until the element is started again.</summary>
        void Pause();
    }
    #endregion

    #region IPubSubConnection Interface
    /// <summary>
    /// A PubSub connection of a transport; creates the writer and reader groups that use it.
    /// </summary>
    public interface IPubSubConnection : IPubSubElement
    {
        /// <summary>Raised when the diagnostics counters of the connection change.</summary>
        new event EventHandler<PubSubConnectionDiagnosticsEventArgs> DiagnosticsUpdated;

        /// <summary>Creates a writer group that sends on the connection.</summary>
        IWriterGroup CreateWriterGroup(
            MessageContext messageContext,
            string securityGroupId,
            MessageSecurityMode securityMode,
            ushort writerGroupId,
            string name,
            double publishingInterval,
            double keepAliveTime,
            byte priority,
            string headerLayoutUri,
            KeyValuePair[] groupProperties,
            WriterGroupTransportDataType transportSettings,
            WriterGroupMessageDataType messageSettings);

        /// <summary>Creates a reader group that receives on the connection.</summary>
        IReaderGroup CreateReaderGroup(
            MessageContext messageContext,
            string securityGroupId,
            MessageSecurityMode securityMode);
    }
    #endregion

    #region IWriterGroup Interface
    /// <summary>
    /// A writer group of a PubSub connection.
    /// </summary>
    public interface IWriterGroup : IPubSubElement
    {
        /// <summary>Raised when the diagnostics counters of the group change.</summary>
        new event EventHandler<WriterGroupDiagnosticsEventArgs> DiagnosticsUpdated;
    }
    #endregion

    #region IReaderGroup Interface
    /// <summary>
    /// A reader group of a PubSub connection; creates the data set readers.
    /// </summary>
    public interface IReaderGroup : IPubSubElement
    {
        /// <summary>Raised when the diagnostics counters of the group change.</summary>
        new event EventHandler<ReaderGroupDiagnosticsEventArgs> DiagnosticsUpdated;

        /// <summary>Creates a reader for the data set messages of a writer; the messages go to the sink.</summary>
        IDataSetReader CreateDataSetReader(
            Variant publisherId,
            ushort writerGroupId,
            ushort dataSetWriterId,
            DataSetMetaDataType dataSetMetaData,
            DataSetFieldContentMask dataSetFieldContentMask,
            double messageReceiveTimeout,
            uint keyFrameCount,
            string headerLayoutUri,
            MessageSecurityMode? securityMode,
            string securityGroupId,
            KeyValuePair[] dataSetReaderProperties,
            DataSetReaderTransportDataType transportSettings,
            DataSetReaderMessageDataType messageSettings,
            IDataSetMessageSink sink);
    }
    #endregion

    #region IDataSetReader Interface
    /// <summary>
    /// A data set reader of a reader group.
    /// </summary>
    public interface IDataSetReader : IPubSubElement
    {
        /// <summary>Raised when the diagnostics counters of the reader change.</summary>
        new event EventHandler<DataSetReaderDiagnosticsEventArgs> DiagnosticsUpdated;
    }
    #endregion

    #region IDataSetMessageSink Interface
    /// <summary>
    /// Receives the data set messages a reader decodes.
    /// </summary>
    public interface IDataSetMessageSink : IDisposable
    {
        /// <summary>Called with the messages of a received network message.</summary>
        void OnNext(IList<DataSetMessage> messages);

        /// <summary>Called when receiving failed.</summary>
        void OnError(StatusCode error);

        /// <summary>Called when the reader starts.</summary>
        void OnStart();

        /// <summary>Called when the reader stops.</summary>
        void OnStop();
    }
    #endregion

    #region IDataSetMessageSource Interface
    /// <summary>
    /// A subscription to the messages of a published data set; disposing it ends the subscription.
    /// </summary>
    public interface IDataSetMessageSource : IDisposable
    {
    }
    #endregion
}
