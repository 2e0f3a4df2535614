/*
 * Serves the configuration and security revision numbers as OPC UA values with history. The
 * constructor starts an async fetch of the current revisions, and until it completes, reads of
 * either revision return null. SetRealTimeValue can replace either value afterwards, and history
 * is read synchronously from the revision service for a time range. Writes from clients are
 * refused.
 */
using Evritor.Reviewer.Data.ElasticSearch;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.OpcUa.Interfaces;
using System.Collections.Generic;
using NormeTra.UaBase;
using NormeTra.UaServer;
using System;
using Evritor.Reviewer.Services.Interfaces;

namespace Evritor.Reviewer.Services.OpcUaModel.Nodes
{
    public class RevisionNode : IOpcUaNode
    {
        private IRevisionService _revisionService;
        private DataValue _realtimeValue;
        private DataValue _configRevisionNumber;
        private DataValue _securityRevisionNumber;
        public RevisionNode( IRevisionService revisionService, ObjectNode node)
        {
            _revisionService = revisionService;
            Node = node;

            // The fetch is not awaited, so the node is usable before the fields are set.
            _revisionService.GetRevisionsAsync().ContinueWith(x => {
                var revisions = x.Result;
                _configRevisionNumber = new DataValue(new Variant(revisions.ConfigRevisionNumber), revisions.TimeStamp);
                _securityRevisionNumber = new DataValue(new Variant(revisions.SecurityRevisionNumber), revisions.TimeStamp);
            });
        }

        public bool Historizing(string offset)
        {
            return false;
        }

        public string UId => "Revision";

        public string UpdateId => UId;

        public ObjectNode Node { get; set; }

        /// <summary>
        /// Not used by GetRealTimeValue or SetRealTimeValue, which work only on the two revision
        /// fields.
        /// </summary>
        public DataValue RealTimeValue
        {
            get { return _realtimeValue; }
            set { _realtimeValue = value; }
        }

        public StatusCode ExecuteMethod(string method, RequestContext context, IList<Variant> inputArguments = null)
        {
            throw new NotImplementedException();
        }

        public DataValue GetRealTimeValue(string offset)
        {
            switch (offset)
            {
                case "SecurityRevision":
                    return _securityRevisionNumber;
                case "ConfigurationRevision":
                    return _configRevisionNumber;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Offsets other than the two revision names are ignored.
        /// </summary>
        public void SetRealTimeValue(string offset, DataValue value)
        {
            if (offset == "SecurityRevision")
            {
                _securityRevisionNumber = value;
            }
            else if (offset == "ConfigurationRevision")
            {
                _configRevisionNumber = value;
            }
        }

        public StatusCode WriteValue(string offset, object value, StatusCode statusCode,
            DateTime sourceTimeStamp)
        {
            return StatusCodes.BadNotWritable;
        }

        /// <summary>
        /// Blocks on the revision service for the range and returns a row only when the selected
        /// revision number changes from the previous record. For example, records A, A, B, A give
        /// rows A, B, A. Any other offset returns an empty list, though the service is still
        /// queried.
        /// </summary>
        public List<HistoryDataRow> GetHistoricalValue(string offset, DateTime start, DateTime end, int maxValues, bool returnBound,
            TimestampsToReturn timestampsToReturn)
        {
            List<HistoryDataRow> retSet = new List<HistoryDataRow>();
            var values = AsyncUtil.RunSync(() => _revisionService.GetRevisionsAsync(start, end));
            var currentRevision = String.Empty;
            foreach (var value in values)
            {
                if (offset == "ConfigurationRevision")
                {
                    if (value.ConfigRevisionNumber != currentRevision)
                    {
                        retSet.Add(new HistoryDataRow()
                        {
                            Value = new DataValue(new Variant(value.ConfigRevisionNumber), value.TimeStamp),
                            StatusCode = StatusCodes.Good,
                            SourceTimestamp = value.TimeStamp
                        });
                    }
                    // The last seen number is updated on every record, so only changes between
                    // neighbouring records count.
                    currentRevision = value.ConfigRevisionNumber;
                }
                else if (offset == "SecurityRevision")
                {
                    if (value.SecurityRevisionNumber != currentRevision)
                    {
                        retSet.Add(new HistoryDataRow()
                        {
                            Value = new DataValue(new Variant(value.SecurityRevisionNumber), value.TimeStamp),
                            StatusCode = StatusCodes.Good,
                            SourceTimestamp = value.TimeStamp
                        });
                    }
                    currentRevision = value.SecurityRevisionNumber;
                }
            }
            return retSet;
        }
    }
}
