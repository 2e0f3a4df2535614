/*
 * Turns stored message records into domain messages and writes annotations as message records.
 * Reads filter by group, time range and message types. CreateAnnotation first turns the annotation
 * type into a message type, then builds a readable text line, then stores a new record. The
 * existence check is separate, so callers choose whether to call AnnotationExists before creating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Enumerations;
using Message = Evritor.Reviewer.Domain.Message;

namespace Evritor.Reviewer.Data
{
    public class MessageData : IMessageData
    {
        private IElasticMessageData _elasticMessageData;

        public MessageData(IElasticMessageData elasticMessageData)
        {
            _elasticMessageData = elasticMessageData;
        }
        
        public async Task<IEnumerable<Message>> GetMessages(Domain.Group group, DateTime start, DateTime end, List<MessageType> messageTypes)
        {
            var data = await _elasticMessageData.GetMessages(group.GroupId, start, end, messageTypes).ConfigureAwait(false);
            
            // Select runs lazily, so the mapping runs each time the result is enumerated and
            // builds new Message objects each time. The numeric type id is cast straight to
            // MessageType.
            return data.Select(x => new Message
            {
                MessageType = (MessageType)x.MessageTypeId,
                Content = x.Message,
                Created = x.Timestamp,
                Group = new GroupDescription
                {
                    GroupId = group.GroupId,
                    GroupName = group.GroupName,
                    Instrument = group.Instrument
                }
            });
        }

        public async Task<List<MessageType>> GetMessagesUsed(string groupId)
        {
            return await _elasticMessageData.GetMessagesUsed(groupId).ConfigureAwait(false);
        }

        public async Task<bool> AnnotationExists(Annotation annotation)
        {
            if (annotation == null) throw new ArgumentNullException("Missing argument");

            return await _elasticMessageData.AnnotationExists(annotation.GroupId, annotation.Created, annotation.Content, annotation.AnnotationType).ConfigureAwait(false);
        }

        /// <summary>
        /// dtTimeStamp appears only in the message text. The stored timestamp is
        /// annotation.Created.
        /// </summary>
        public async Task CreateAnnotation(DateTime dtTimeStamp, Annotation annotation)
        {
            if (annotation == null) throw new ArgumentNullException("Missing argument");

            // Any annotation type not listed here is stored as AnnotationAnnotate.
            var messageType = annotation.AnnotationType switch
            {
                AnnotationType.Approved => MessageType.AnnotationApproved,
                AnnotationType.Reviewed => MessageType.AnnotationReviewed,
                AnnotationType.Released => MessageType.AnnotationReleased,
                AnnotationType.Fail => MessageType.AnnotationFail,
                _ => MessageType.AnnotationAnnotate
            };

            var batchDescr = string.IsNullOrEmpty(annotation.AssociatedBatchName) ? "" : " Batch: " + annotation.AssociatedBatchName + ", ";

            // For batch "B7", an empty SignedBy, creator "u1" and content "ok", the text is
            // "(time)  Batch: B7,  User: u1, Annotation: ok". The time uses invariant culture. The
            // user part is left out when SignedBy is filled.
            var content = $"({dtTimeStamp.ToString(GlobalDateFormats.LongFormatNoMs, System.Globalization.CultureInfo.InvariantCulture)}) {batchDescr} {(string.IsNullOrEmpty(annotation.SignedBy) ? "User: " + annotation.CreatedBy + "," : string.Empty)}";
            content += " Annotation: " + annotation.Content;

            // Fields not set in the initializer below keep the constructor's empty or default
            // values.
            var messageDoc = new ElasticSearch.DataModels.MessageRecord("", default(DateTime), "", null, ElasticSearch.DataModels.XxxAlarmType.Unknown, false, false, null, default(AnnotationType))
            {
                GroupId = annotation.GroupId,
                Message = content,
                Timestamp = annotation.Created,
                AnnotationType = annotation.AnnotationType,
                MessageTypeId = (int)messageType
            };

            await _elasticMessageData.CreateMessage(messageDoc).ConfigureAwait(false);
        }
    }
}
