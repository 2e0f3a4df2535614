/*
 * Message kinds numbered 0 to 24 by position, so inserting a member shifts every later implicit
 * value. The members after these have fixed numbers: 35–37, 54 and 55.
 */
namespace Evritor.Reviewer.Domain.Enumerations;

public enum MessageType
{
    Unknown,
    Batch,
    AlarmAbsoluteLow,
    AlarmAbsoluteHigh,
    AlarmDeviationIn,
    AlarmDeviationOut,
    AlarmRateOfChangeRise,
    AlarmRateOfChangeFall,
    AlarmDeviationLow,
    AlarmDeviationHigh,
    AlarmDigital,
    AnnotationAnnotate,
    AnnotationApproved,
    AnnotationReviewed,
    AnnotationReleased,
    System,
    Power,
    General,
    Login,
    Signing,
    Audit,
    Report,
    Ams2750,
    Alarm,
    /// <summary>
    /// AnnotationFail is 24, and no member has a value from 25 to 34.
    /// </summary>
    AnnotationFail,

    /// <summary>
    /// Names the Reviewer data layer's annotation migration reads.
    /// </summary>
    BatchEnd = 35,
    BatchStart = 36,
    BatchStatusChange = 37,
    TrendNoteAnnotation = 54,
    TrendNoteAnnotation_v2 = 55
}
