/*
 * Declares asynchronous print settings and history: a header image, per-group print options, and a
 * refresh of default options when they are out of date. Print entries are recorded per batch with
 * a file path and queried by group, by batch ids or by group start over a time range.
 */
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Enumerations;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Data.Interfaces
{
    public interface IPrintingData
    {
        Task SetPrintHeaderImage(PrintHeaderImage printHeaderImage);
        Task<PrintOptions> GetPrintingOptions(string groupId);
        Task SetPrintingOptions(PrintOptions printOptions);
        Task CreateOrUpdateExistingDefaultPrintOptionsIfOutOfDate();
        Task CreatePrintEntry(string groupId, string batchId, string batchName, DateTime batchEnd, string filePath);
        Task<List<PrintEntry>> GetPrintEntriesByGroupId(string groupId, DateTime start, DateTime end);
        Task<List<PrintEntry>> GetPrintEntriesByGroupIdAndBatchId(string groupId, List<string> batchIdList, DateTime start, DateTime end);
        /// <summary>
        /// Takes a group id and group start time alongside the window, not a batch id.
        /// </summary>
        Task<List<PrintEntry>> GetPrintEntriesByBatchId(string groupId, DateTime groupStart, DateTime start, DateTime end);
        /// <summary>
        /// This is the only synchronous member, returning message types directly rather than as a
        /// Task.
        /// </summary>
        List<MessageType> GetAllMessageTypes();
    }
}
