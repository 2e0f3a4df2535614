using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Contains diagnostics for a data set reader.
    /// </summary>
    public class DataSetReaderDiagnosticsEventArgs : PubSubElementDiagnosticsEventArgs
    {
        /// <summary>
        /// The current value of the FailedDataSetMessages counter for the DataSetReader.
        /// </summary>
        public uint FailedDataSetMessagesCounter { get; set; }

        /// <summary>
        /// The current value for the DecryptionErrors counter for the DataSetReader.
        /// </summary>
        public uint DecryptionErrorsCounter { get; set; }

        /// <summary>
        /// The current value for the OutOfOrderMessages counter for the DataSetReader.
        /// </summary>
        public uint OutOfOrderMessagesCounter { get; set; }

        /// <summary>
        /// The current value for the MissedMessages counter for the DataSetReader.
        /// </summary>
        public uint MissedMessagesBySequenceNumberCounter { get; set; }

        /// <summary>
        /// The current value for the MissedMessagesByTimeout counter for the DataSetReader.
        /// </summary>
        public uint MissedMessagesByTimeoutCounter { get; set; }

        /// <summary>
        /// The sequence number assigned by the publisher to the most recently processed message.
        /// May only be null, uint or ushort.
        /// </summary>
        public object? SequenceNumber { get; set; }

        /// <summary>
        /// A status code indicating the condition of SequenceNumber.
        /// </summary>
        public StatusCode StatusCode { get; set; }

        /// <summary>
        /// The version of the PublishedDataSet established by the publisher for the most recently processed message.
        /// </summary>
        public ConfigurationVersionDataType? Version { get; set; }

        /// <summary>
        /// The token id used to decrypt the most recently processed message.
        /// </summary>
        public uint? SecurityTokenId { get; set; }

        /// <summary>
        /// The number of milliseconds until the security token configured in the message security group expires.
        /// </summary>
        public double? TimeToNextTokenId { get; set; }
        
        /// <summary>
        /// Initializes an empty object.
        /// </summary>
        public DataSetReaderDiagnosticsEventArgs()
        {
        }

        /// <summary>
        /// Initializes an object with the specified values.
        /// </summary>
        public DataSetReaderDiagnosticsEventArgs(DataSetReaderDiagnosticsEventArgs template)
        {
            // A null template throws NullReferenceException here.
            FailedDataSetMessagesCounter = template.FailedDataSetMessagesCounter;
            DecryptionErrorsCounter = template.DecryptionErrorsCounter;
            OutOfOrderMessagesCounter = template.OutOfOrderMessagesCounter;
            MissedMessagesBySequenceNumberCounter = template.MissedMessagesBySequenceNumberCounter;
            MissedMessagesByTimeoutCounter = template.MissedMessagesByTimeoutCounter;
            // Copied as is, without the null/ushort/uint check that DataSetMessage.SequenceNumber
            // applies. DataSetMessage.SequenceNumberToUInt16 turns any other type into 0 with
            // BadNoData.
            SequenceNumber = template.SequenceNumber;
            // StatusCode describes SequenceNumber; it is separate from the Status the element
            // inherits.
            StatusCode = template.StatusCode;
            Version = template.Version;
            SecurityTokenId = template.SecurityTokenId;
            TimeToNextTokenId = template.TimeToNextTokenId;
            Status = template.Status;
        }
    }

    /// <summary>
    /// Contains diagnostics for a PubSub connection.
    /// </summary>
    public class PubSubConnectionDiagnosticsEventArgs : PubSubElementDiagnosticsEventArgs
    {
        /// <summary>
        /// The address resolved from the host portion of the connection URL.
        /// </summary>
        public string? ResolvedAddress { get; set; }
    }

    /// <summary>
    /// The diagnostics for a PubSub element.
    /// </summary>
    public class PubSubElementDiagnosticsEventArgs
    {
        /// <summary>
        /// A status code indicating the condition of the element.
        /// </summary>
        public StatusCode Status { get; set; }
    }

    /// <summary>
    /// Contains diagnostics for a reader group.
    /// </summary>
    public class ReaderGroupDiagnosticsEventArgs : PubSubElementDiagnosticsEventArgs
    {
        /// <summary>
        /// The current value of the ReceivedNetworkMessages counter for the reader group.
        /// </summary>
        public uint ReceivedNetworkMessagesCounter { get; set; }

        /// <summary>
        /// The current value of the ReceivedInvalidNetworkMessages counter for the reader group.
        /// </summary>
        public uint ReceivedInvalidNetworkMessagesCounter { get; set; }

        /// <summary>
        /// The current value of the DecryptionErrors counter for the reader group.
        /// </summary>
        public uint DecryptionErrorsCounter { get; set; }
    }

    /// <summary>
    /// Contains diagnostics for a writer group.
    /// </summary>
    public class WriterGroupDiagnosticsEventArgs : PubSubElementDiagnosticsEventArgs
    {
        /// <summary>
        /// The current value of the SentNetworkMessages counter for the writer group.
        /// </summary>
        public uint SentNetworkMessagesCounter { get; set; }

        /// <summary>
        /// The current value of the FailedTransmissions counter for the writer group.
        /// </summary>
        public uint FailedTransmissionsCounter { get; set; }

        /// <summary>
        /// The current value of the EncryptionErrors counter for the writer group.
        /// </summary>
        public uint EncryptionErrorsCounter { get; set; }

        /// <summary>
        /// The token id being used to encrypt network messages.
        /// </summary>
        public uint? SecurityTokenId { get; set; }

        /// <summary>
        /// The number of milliseconds until the next security token must be applied.
        /// </summary>
        public double? TimeToNextTokenId { get; set; }
    }

    /// <summary>
    /// Contains diagnostics for a data set writer.
    /// </summary>
    public class DataSetWriterDiagnosticsEventArgs : PubSubElementDiagnosticsEventArgs
    {
        /// <summary>
        /// The current value of the FailedDataSetMessages counter for the DataSetWriter.
        /// </summary>
        public uint FailedDataSetMessagesCounter { get; set; }

        /// <summary>
        /// The sequence number assigned by the publisher to the most recently processed message.
        /// May only be null, uint or ushort.
        /// </summary>
        public object? SequenceNumber { get; set; }

        /// <summary>
        /// A status code indicating the condition of SequenceNumber.
        /// </summary>
        public StatusCode StatusCode { get; set; }

        /// <summary>
        /// The version of the PublishedDataSet established by the publisher for the most recent publish cycle.
        /// </summary>
        public ConfigurationVersionDataType? Version { get; set; }

        /// <summary>
        /// Initializes an empty object.
        /// </summary>
        public DataSetWriterDiagnosticsEventArgs()
        {
        }

        /// <summary>
        /// Initializes an object with the specified values.
        /// </summary>
        public DataSetWriterDiagnosticsEventArgs(DataSetWriterDiagnosticsEventArgs template)
        {
            // A null template throws NullReferenceException here.
            FailedDataSetMessagesCounter = template.FailedDataSetMessagesCounter;
            // Copied as is; this property does not check for null, ushort or uint the way
            // DataSetMessage.SequenceNumber does.
            SequenceNumber = template.SequenceNumber;
            StatusCode = template.StatusCode;
            Version = template.Version;
            // Status comes from PubSubElementDiagnosticsEventArgs and is copied along with the
            // writer's own values.
            Status = template.Status;
        }
    }
}
