/*
 * Declares asynchronous reads of a group's messages over a time window limited to given message
 * types, and a lookup of the types a group uses. It also declares an existence check and creation
 * for annotations.
 */
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Enumerations;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Data.Interfaces
{
    public interface IMessageData
    {
        Task<IEnumerable<Message>> GetMessages(Group group, DateTime start, DateTime end, List<MessageType> messageTypes);
        Task<List<MessageType>> GetMessagesUsed(string groupId);
        Task<bool> AnnotationExists(Annotation annotation);
        /// <summary>
        /// The timestamp is passed separately from the annotation itself.
        /// </summary>
        Task CreateAnnotation(DateTime dtTimeStamp, Annotation annotation);
    }
}
