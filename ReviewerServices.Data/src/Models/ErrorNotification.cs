/*
 * Models stored error notifications and a response wrapper pairing a list of them with counts; the
 * counts are set by the caller, while LastNotification and Id derive from the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ReviewerServices.Data.Models
{
    public class ErrorNotification
    {
        public int Id { get; set; }
        public string InstrumentName { get; set; }
        public DateTime FirstErrorTime { get; set; }
        public string ServerAddresses { get; set; }
        public string Message { get; set; }
        public DateTime? AttemptCollectedTime { get; set; }
        public bool Acknowledged { get; set; }
        public bool Resolved { get; set; }
        public DateTime? ResolvedTime { get; set; }
        public DateTime? AcknowledgedTime { get; set; }
        public string UserName { get; set; }
    }

    public class ErrorNotificationResponse
    {
        /// <summary>
        /// Falls back to 0 when there is no last notification, that is when the list is null or
        /// empty.
        /// </summary>
        public int Id { get { return LastNotification != null ? LastNotification.Id : 0; } }
        public ErrorNotification LastNotification
        {
            get
            {
                if (Notifications == null)
                {
                    return null;
                }

                // Sorts on every read, so each access costs a full sort; for Ids 3, 7 and 5 it
                // returns the notification with Id 7.
                return Notifications.OrderByDescending(x => x.Id).FirstOrDefault();
            }
        }
        public int NotificationCount { get; set; }
        public int AckNotificationCount { get; set; }
        public List<ErrorNotification> Notifications { get; set; }
        public int RecordNumber { get; set; }
    }
}
