/*
 * Describes a notification update: the user, the notification id, the instrument name, the message
 * and a count.
 */
using Evritor.Reviewer.Common.Signature;
using System.Diagnostics.CodeAnalysis;

namespace Evritor.Reviewer.Api.Models
{
    [ExcludeFromCodeCoverage]
    public class NotificationUpdateRequest
    {
        public string UserName { get; set; }
        /// <summary>
        /// This is the only member here tagged with Payload, under the name "id".
        /// </summary>
        [Payload("id")]
        public long NotificationId { get; set; }

        public string NotificationInstrumentName { get; set; }
        public string NotificationMessage { get; set; }
        public int NotificationCount { get; set; }
    }
}
