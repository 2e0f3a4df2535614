/*
 * Declares the asynchronous store contract for report printing. It covers user images, per-group
 * printing options, and print entries that record the batch, file path and creation time of each
 * print. Updates take a document id obtained from a matching Get…Id method.
 */
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Data.ElasticSearch.Interfaces
{
    public interface IElasticPrintingData
    {
        Task<UserImage> GetUserImage(string groupId);

        /// <summary>
        /// Takes no group id and returns a KeyValuePair; its key is a string and its value is the
        /// existence flag.
        /// </summary>
        Task<KeyValuePair<string, bool>> UserImageExists();

        Task AddUserImage(UserImage userImage);

        Task UpdateUserImage(UserImage userImage, string userImageId);

        Task<List<PrintingOptions>> GetAllPrintingOptions();

        Task<PrintingOptions> GetPrintingOptions(string groupId);

        /// <summary>
        /// Takes the same fields as UpdatePrintEntry, minus the entry id.
        /// </summary>
        Task CreatePrintEntry(string groupId, string batchId, string batchName, DateTime batchEnd,
            string filePath, DateTime created);

        Task<IReadOnlyCollection<PrintEntry>> GetPrintEntriesByGroupId(string groupId, DateTime start,
            DateTime end);

        Task<IReadOnlyCollection<PrintEntry>> GetPrintEntriesByGroupIdAndBatchId(string groupId, string batchId,
            DateTime start, DateTime end);

        Task<IReadOnlyCollection<PrintEntry>> GetPrintEntriesByBatchId(string groupId, DateTime groupStart,
            DateTime start, DateTime end);

        /// <summary>
        /// printEntryId comes from GetPrintEntryId for the same group and batch.
        /// </summary>
        Task UpdatePrintEntry(string printEntryId, string groupId, string batchId, string batchName, DateTime batchEnd,
            string filePath, DateTime created);

        Task<string> GetPrintEntryId(string groupId, string batchId);

        Task<string> GetPrintingOptionsId(string groupId);

        /// <summary>
        /// printingOptionId comes from GetPrintingOptionsId.
        /// </summary>
        Task UpdatePrintingOptions(PrintingOptions printingOptions, string printingOptionId);

        Task DeletePrintingOptions(PrintingOptions options);

        Task CreatePrintingOptions(PrintingOptions printingOptions);

        /// <summary>
        /// Despite its name, it takes group and batch ids and returns a collection.
        /// </summary>
        Task<IReadOnlyCollection<PrintEntry>> GetPrintEntryById(string groupId, string batchId);
    }
}
