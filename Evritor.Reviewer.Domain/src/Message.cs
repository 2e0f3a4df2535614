/*
 * Models one message from a group: creation time, text, type and source GroupDescription, with
 * computed flags that sort the MessageType into annotation, alarm-or-fail and possibly-undated
 * sets. The flags read only MessageType, so they follow any change to it.
 */
using Evritor.Reviewer.Domain.Enumerations;
using System;

namespace Evritor.Reviewer.Domain
{
    public class Message
    {
        public DateTime Created { get; set; }
        /// <summary>
        /// Integer ticks over 10,000 counted from DateTime's year-1 origin, so sub-millisecond
        /// parts are dropped and the value is not a Unix time.
        /// </summary>
        public long CreatedMilliseconds { get { return this.Created.Ticks / TimeSpan.TicksPerMillisecond; } }
        public string Content { get; set; } = null!;
        public GroupDescription Group { get; set; } = null!;
        public MessageType MessageType { get; set; }
        public bool IsAnnotation
        {
            get
            {
                return (MessageType == MessageType.AnnotationAnnotate || MessageType == MessageType.AnnotationReviewed || MessageType == MessageType.AnnotationReleased || MessageType == MessageType.AnnotationApproved || MessageType == MessageType.AnnotationFail);
            }
        }
        public bool IsAlarmOrFail
        {
            get
            {
                // AnnotationFail appears here and in IsAnnotation, so a failed annotation is true
                // for both flags.
                return ((MessageType == MessageType.AlarmAbsoluteLow) || (MessageType == MessageType.AlarmAbsoluteHigh) || (MessageType == MessageType.AlarmDeviationHigh) || (MessageType == MessageType.AlarmDeviationLow) || (MessageType == MessageType.AlarmDeviationIn) || (MessageType == MessageType.AlarmDeviationOut) || (MessageType == MessageType.AlarmRateOfChangeRise) || MessageType == MessageType.AlarmRateOfChangeFall || MessageType == MessageType.AlarmDigital || MessageType == MessageType.Alarm || (MessageType == MessageType.AnnotationFail));
            }
        }
        public bool MessageMightNotContainADate
        {
            get
            {
                // Alarm is the only type in this set that IsAlarmOrFail also includes; no
                // annotation type is in it.
                return MessageType == MessageType.Unknown || MessageType == MessageType.System || MessageType == MessageType.Power || MessageType == MessageType.General || MessageType == MessageType.Login || MessageType == MessageType.Signing || MessageType == MessageType.Audit || MessageType == MessageType.Report || MessageType == MessageType.Ams2750 || MessageType == MessageType.Alarm;
            }
        }
    }
}
