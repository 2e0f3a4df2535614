using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Represents a data set message.
    /// </summary>
    public class DataSetMessage
    {
        /// <summary>
        /// Represents a data key frame.
        /// </summary>
        public sealed class DataKeyFrame : DataSetMessage
        {
            /// <summary>
            /// The encoded fields.
            /// </summary>
            public DataValue[]? DataSetFields { get; set; }
        }

        /// <summary>
        /// Represents a data delta frame.
        /// </summary>
        public sealed class DataDeltaFrame : DataSetMessage
        {
            /// <summary>
            /// The encoded fields.
            /// </summary>
            public KeyValuePair<ushort, DataValue>[]? DeltaFrameFields { get; set; }
        }

        /// <summary>
        /// Represents a data event.
        /// </summary>
        public sealed class Event : DataSetMessage
        {
            /// <summary>
            /// The encoded fields.
            /// </summary>
            public Variant[]? EventFields { get; set; }
        }

        /// <summary>
        /// Represents a data keep alive.
        /// </summary>
        public sealed class KeepAlive : DataSetMessage
        {
        }

        /// <summary>
        /// Boxed so it can hold either a ushort or a uint; the SequenceNumber setter admits only
        /// those or null. The private constructor means only the nested frame types can derive from
        /// this class.
        /// </summary>
        private object? m_sequenceNumber;

        /// <summary>
        /// Private constructor.
        /// </summary>
        private DataSetMessage() // not intended to be implemented by users.
        {
        }

        /// <summary>
        /// The DataSetWriterId used to create the DataSetMessage.
        /// </summary>
        public ushort DataSetWriterId { get; set; }

        /// <summary>
        /// The DataSetWriterName of the DataSetWriterId at the time the DataSetMessage was encoded.
        /// </summary>
        public string? DataSetWriterName { get; set; }

        /// <summary>
        /// The PublisherId configured in the WriterGroup that encoded the DataSetMessage.
        /// </summary>
        public Variant PublisherId { get; set; }

        /// <summary>
        /// The Name configured in the WriterGroup that encoded the DataSetMessage.
        /// </summary>
        public string? WriterGroupName { get; set; }

        /// <summary>
        /// The sequence number assigned when the message was encoded.
        /// </summary>
        public object? SequenceNumber
        {
            get => m_sequenceNumber;
            set
            {
                // The boxed type must match exactly, so an int 5 is rejected even though it fits.
                if (value is null or ushort or uint)
                {
                    m_sequenceNumber = value;
                }
                else
                {
                    throw new ArgumentException("The value may only be null or of the type ushort or uint.", nameof(value));
                }
            }
        }

        /// <summary>
        /// The time assigned when the message was encoded.
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// The picoseconds into the day assigned when the message was encoded.
        /// </summary>
        public ushort Picoseconds { get; set; }
        
        /// <summary>
        /// A status code indicating the condition of the DataSetMessage.
        /// </summary>
        public StatusCode Status { get; set; }

        /// <summary>
        /// The version of the PublishedDataSet used to create the DataSetMessage.
        /// </summary>
        public ConfigurationVersionDataType? Version { get; set; }

        /// <summary>
        /// The class of the data set used to create the DataSetMessage.
        /// </summary>
        public Guid DataSetClassId { get; set; }

        /// <summary>
        /// The meta-data describing the data encoded in the DataSetMessage.
        /// </summary>
        public DataSetMetaDataType? MetaData { get; set; }

        /// <summary>
        /// Converts the sequence number to a 16-bit integer.
        /// </summary>
        public static ushort SequenceNumberToUInt16(object? sequenceNumber, out StatusCode statusCode)
        {
            if (sequenceNumber is ushort ushort16)
            {
                statusCode = StatusCodes.Good;
                return ushort16;
            }
            // A uint that fits keeps its value with Good.
            if (sequenceNumber is uint ui)
            {
                if (ui <= ushort.MaxValue)
                {
                    statusCode = StatusCodes.Good;
                    return (ushort)ui;
                }

                if (ui > ushort.MaxValue)
                {
                    // Keeps the low 16 bits: 70000 becomes 4464 (70000 - 65536).
                    statusCode = StatusCodes.GoodClamped;
                    return (ushort)(ui & 0xFFFF);
                }
            }

            // Null or any other type gives 0 with BadNoData.
            statusCode = StatusCodes.BadNoData;
            return 0;
        }
    }
}
