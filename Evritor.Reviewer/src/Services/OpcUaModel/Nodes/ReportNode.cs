/*
 * Exposes a scheduled report as an OPC UA object whose methods start generating the report.
 * Reading values or history throws, and writes are refused.
 */
using System;
using System.Collections.Generic;
using Evritor.Reviewer.OpcUa.Interfaces;
using NormeTra.UaBase;
using NormeTra.UaServer;
using Evritor.Reviewer.Services.Interfaces;
using Evritor.Reviewer.Data;
using Microsoft.AspNetCore.Identity;
using System.Linq;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Services.OpcUaModel.Nodes
{
    public class ReportNode : IOpcUaNode
    {
        private readonly IScheduledReportsService _scheduledReports;
        private readonly ISchedulerService _schedulerService;
        private readonly UserManager<ReviewerUser> _userManager;

        public ReportNode(ObjectNode node, string uId, NodeId parentId,
            IScheduledReportsService scheduledReports, ISchedulerService schedulerService,
            UserManager<ReviewerUser> userManager)
        {
            UId = uId;
            ParentId = parentId;
            Node = node;
            _scheduledReports = scheduledReports;
            _schedulerService = schedulerService;
            _userManager = userManager;
        }

        public bool Historizing(string offset)
        {
            return false;
        }

        public string UId { get; set; }
        public string UpdateId { get { return UId; } } 
        public NodeId ParentId { get; set; }
        public ObjectNode Node { get; set; }

        /// <summary>
        /// Accepts Run, RunWithDates (start and end) and RunWithEndDate (one date). Argument counts
        /// and types are checked first, then the user lookup, role check, report fetch and
        /// generation run as chained tasks. Good is returned as soon as the chain is started, so it
        /// does not reflect whether a report was produced.
        /// </summary>
        public StatusCode ExecuteMethod(string method, RequestContext context, IList<Variant> inputArguments = null)
        {
            DateTime? start = null;
            DateTime? end = null;

            // Any other method name is rejected before any argument is looked at.
            if (method != "RunWithDates" && method != "Run" && method != "RunWithEndDate")
            {
                return StatusCodes.BadMethodInvalid;
            }

            if (method == "RunWithDates")
            {
                if (inputArguments.Count != 2)
                {
                    return StatusCodes.BadArgumentsMissing;
                }

                if (!(inputArguments[0].Value is DateTime))
                {
                    return StatusCodes.BadInvalidArgument;
                }

                if (!(inputArguments[1].Value is DateTime))
                {
                    return StatusCodes.BadInvalidArgument;
                }

                start = inputArguments[0].Value as DateTime?;
                end = inputArguments[1].Value as DateTime?;
            }

            if (method == "RunWithEndDate")
            {
                if (inputArguments.Count != 1)
                {
                    return StatusCodes.BadArgumentsMissing;
                }

                if (!(inputArguments[0].Value is DateTime))
                {
                    return StatusCodes.BadInvalidArgument;
                }

                // The single date of RunWithEndDate is passed as start, and end stays null. Plain
                // Run leaves both null.
                start = inputArguments[0].Value as DateTime?;
            }

            var username = context.UserIdentity.UserName;
            _userManager.FindByNameAsync(username).ContinueWith(x =>
            {
                var user = x.Result;
                if (user != null)
                {
                    _userManager.GetRolesAsync(user).ContinueWith(y =>
                    {
                        if (y.Status != TaskStatus.Faulted)
                        {
                            var roles = y.Result;
                            // Only users holding the role "cancreateeditscheduledreport" start
                            // generation. Others get the same Good status, and nothing happens.
                            if (roles != null && roles.Any(z => z == "cancreateeditscheduledreport"))
                            {
                                _schedulerService.GetScheduledReportsById(this.UId).ContinueWith(reportTask =>
                                {
                                    var report = reportTask.Result;
                                    // The report is looked up by this node's UId, and generation
                                    // is stamped with local time.
                                    _scheduledReports.GenerateScheduledReport(report.Job, DateTime.Now, report.Job.ReportName, user, start, end);
                                });
                            }
                        }
                    });
                }
            });
            return StatusCodes.Good;
        }

        public List<HistoryDataRow> GetHistoricalValue(string offset, DateTime start, DateTime end, int maxValues, bool returnBound,
            TimestampsToReturn timestampsToReturn)
        {
            throw new NotImplementedException();
        }

        public DataValue GetRealTimeValue(string offset)
        {
            throw new NotImplementedException();
        }

        public void SetRealTimeValue(string offset, DataValue value)
        {
            throw new NotImplementedException();
        }

        public StatusCode WriteValue(string offset, object value, StatusCode statusCode,
            DateTime sourceTimeStamp)
        {
            return StatusCodes.BadNotWritable;
        }
    }
}
