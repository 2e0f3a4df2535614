/*
 * Walks one GroupSample forward in time, merging its message list and every channel's data-point
 * list into a single stream of steps. The constructor sets a cursor on the first message and on
 * the first point of each channel. Each ReadNext call asks GetNextDateTime for the earliest
 * pending time, then GetNextMessages and GetNextDataPoints consume everything at or before it and
 * advance their cursors. The result of each call is left in Current. The output is in time order
 * only when each list is already sorted ascending. Current is null until ReadNext is first called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evritor.Reviewer.Domain.Channels;

namespace Evritor.Reviewer.Domain.GroupSamples
{
    public class GroupSampleReader
    {
        /// <summary>
        /// NumEntries counts each message as one entry and all data points taken together as one
        /// more.
        /// </summary>
        public class ReadResult
        {
            public int NumEntries { get; set; }
            public DateTime Recorded { get; set; }
            public List<Message> Messages { get; set; }
            public Dictionary<Channel, ChannelDataPoint> DataPoints { get; set; }
        }

        /// <summary>
        /// Cursor into the sample's message list: the index and the message at that index.
        /// </summary>
        private class NextMesssage
        {
            public int Index { get; set; }
            public Message Message { get; set; }
        }

        /// <summary>
        /// Cursor into one channel's DataPoints list.
        /// </summary>
        private class NextDataPoint
        {
            public int Index { get; set; }
            public Channel Channel { get; set; }
            public ChannelDataPoint DataPoint { get; set; }
        }

        private readonly GroupSample _sample;
        /// <summary>
        /// Holds one cursor per channel that still has unread points; exhausted cursors are removed
        /// in GetNextDataPoints.
        /// </summary>
        private readonly List<NextDataPoint> _nextDataPoints;
        /// <summary>
        /// Null once every message has been read, or from the start if there are none.
        /// </summary>
        private NextMesssage _nextMessage;

        public GroupSampleReader(GroupSample sample)
        {
            if (sample == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            _sample = sample;
            _nextDataPoints = new List<NextDataPoint>();

            if(sample.Messages != null && sample.Messages.Count > 0)
            {
                _nextMessage = new NextMesssage()
                {
                    Index = 0,
                    Message = sample.Messages[0]
                };
            }

            if(sample.Channels != null && sample.Channels.Count > 0)
            {
                foreach(var channel in sample.Channels)
                {
                    // A channel with a null or empty DataPoints list gets no cursor and never
                    // appears in any result.
                    if(channel.DataPoints != null && channel.DataPoints.Count > 0)
                    {
                        _nextDataPoints.Add(new NextDataPoint()
                        {
                            Index = 0,
                            DataPoint = channel.DataPoints[0],
                            Channel = channel,
                        });
                    }
                }
            }
        }

        public ReadResult Current { get; private set; }

        /// <summary>
        /// Returns false once both streams are used up. For example, with messages at 10:00 and
        /// 10:05 and one point at 10:05, the first call yields a Message step at 10:00 with
        /// NumEntries 1, the second yields a Both step at 10:05 with NumEntries 2, and the third
        /// returns false.
        /// </summary>
        public bool ReadNext()
        {
            GroupSampleReaderType readerType;
            var date = GetNextDateTime(out readerType);
            if(!date.HasValue)
            {
                return false;
            }

            switch(readerType)
            {
                case GroupSampleReaderType.Message:
                    // GetNextMessages is a lazy iterator, so ToList runs it exactly once here;
                    // that advances the message cursor before Current is built.
                    var messages = GetNextMessages(date.Value).ToList();
                    Current = new ReadResult()
                    {
                        Messages = messages,
                        DataPoints = new Dictionary<Channel, ChannelDataPoint>(),
                        Recorded = date.Value,
                        NumEntries = messages.Count()
                    };
                    break;
                    
                case GroupSampleReaderType.Sample:
                    var dataPoints = GetNextDataPoints(date.Value);
                    Current = new ReadResult()
                    {
                        Messages = new List<Message>(),
                        DataPoints = dataPoints,
                        Recorded = date.Value,
                        NumEntries = 1
                    };
                    break;
                case GroupSampleReaderType.Both:
                    var both_messages = GetNextMessages(date.Value).ToList();
                    var both_dataPoints = GetNextDataPoints(date.Value);
                    Current = new ReadResult()
                    {
                        Messages = both_messages,
                        DataPoints = both_dataPoints,
                        Recorded = date.Value,
                        NumEntries = both_messages.Count + 1
                    };
                    break;
            }

            return Current.Messages.Any() || Current.DataPoints.Any();
        }

        /// <summary>
        /// Compares the earliest head among all channel cursors with the head message. The earlier
        /// one wins; a tie gives Both so that the step takes from both streams; no heads at all
        /// gives null.
        /// </summary>
        private DateTime? GetNextDateTime(out GroupSampleReaderType readerType)
        {
            DateTime? waveformTime = null;
            if (_nextDataPoints.Any())
            {
                waveformTime = _nextDataPoints.Min(x => x.DataPoint.Recorded);
            }

            DateTime? messageTime = null;
            if (_nextMessage != null)
            {
                messageTime = _nextMessage.Message.Created;
            }

            if(!waveformTime.HasValue && !messageTime.HasValue)
            {
                // An out parameter must be assigned on every path; the caller ignores this value
                // because it stops on a null date.
                readerType = GroupSampleReaderType.Both;
                return null;
            }
            if(!waveformTime.HasValue && messageTime.HasValue)
            {
                readerType = GroupSampleReaderType.Message;
                return messageTime;
            }
            if (!messageTime.HasValue && waveformTime.HasValue)
            {
                readerType = GroupSampleReaderType.Sample;
                return waveformTime;
            }
            // Both times have values here, because the earlier checks returned in every case where
            // one was missing.
            if (messageTime == waveformTime)
            {
                readerType = GroupSampleReaderType.Both;
                return messageTime;
            }
            if (messageTime < waveformTime)
            {
                readerType = GroupSampleReaderType.Message;
                return messageTime;
            }

            readerType = GroupSampleReaderType.Sample;
            return waveformTime;

        }

        /// <summary>
        /// Moves each channel's cursor past every point recorded at or before the given time. The
        /// channel maps to the last such point, so if two points share the time 10:00, the result
        /// holds the second one.
        /// </summary>
        private Dictionary<Channel, ChannelDataPoint> GetNextDataPoints(DateTime recorded)
        {
            var results = new Dictionary<Channel, ChannelDataPoint>();
            foreach (var item in _nextDataPoints)
            {
                while (item.DataPoint != null && item.DataPoint.Recorded <= recorded)
                {
                    if (results.ContainsKey(item.Channel))
                    {
                        results[item.Channel] = item.DataPoint;
                    }
                    else
                    {
                        results.Add(item.Channel, item.DataPoint);
                    }

                    // The pre-increment moves the index forward before the bounds check; running
                    // off the end sets DataPoint to null, which ends the loop.
                    if(item.Channel.DataPoints.Count > ++item.Index)
                    {
                        item.DataPoint = item.Channel.DataPoints[item.Index];
                    }
                    else
                    {
                        item.DataPoint = null;
                    }
                }
            }
            // Dropping exhausted cursors keeps GetNextDateTime's Min off null points and lets
            // Any() become false when all channels are done.
            _nextDataPoints.RemoveAll(x => x.DataPoint == null);
            return results;
        }

        /// <summary>
        /// Yields, in list order, every message created at or before the given time. The cursor
        /// moves only as the caller enumerates, so a partial enumeration leaves the rest pending.
        /// </summary>
        private IEnumerable<Message> GetNextMessages(DateTime created)
        {
            while(_nextMessage != null && _nextMessage.Message.Created <= created)
            {
                yield return _nextMessage.Message;

                if (_sample.Messages.Count > ++_nextMessage.Index)
                {
                    _nextMessage.Message = _sample.Messages[_nextMessage.Index];
                }
                else
                {
                    _nextMessage = null;
                }
            }
        }
    }
}
