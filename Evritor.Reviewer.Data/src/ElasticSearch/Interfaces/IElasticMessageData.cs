/*
 * Declares the asynchronous store contract for group message and annotation records. It covers
 * bulk refresh, creation, existence checks, lookups by time range and type, and removal of a
 * single message.
 */
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Domain.Enumerations;
using Nest;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Data.ElasticSearch.Interfaces
{
    public interface IElasticMessageData
    {
        /// <summary>
        /// The flag marks the batch as imported annotations; it is passed with the whole list.
        /// </summary>
        Task<bool> RefreshMessageRecords(
            List<MessageRecord> messages,
            bool isImportedUhhAnnotation);

        /// <summary>
        /// Matches on group, creation time, content and annotation type together.
        /// </summary>
        Task<bool> AnnotationExists(string groupId, DateTime created, string content, AnnotationType annotationType);
        Task CreateMessage(MessageRecord message);

        Task<List<MessageType>> GetMessagesUsed(string groupId);

        Task<IReadOnlyCollection<MessageRecord>> GetMessages(string groupId, DateTime start, DateTime end,
            List<MessageType> messageTypeIds);

        Task<IReadOnlyCollection<MessageRecord>> GetLastMessages(string groupId);

        Task<IReadOnlyCollection<MessageRecord>> GetAllMessages(string groupId, DateTime start, DateTime end,
            int maxMessages);

        /// <summary>
        /// Returns a long count for the matching removal.
        /// </summary>
        Task<long> RemoveMessage(string groupId, DateTime timestamp, string message);
    }
}
