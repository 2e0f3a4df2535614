namespace Evritor.Reviewer.Domain.Enumerations;

/// <summary>
/// Values are implicit, so append new members at the end. AnnotationFail comes last and is not
/// grouped with the other annotation members.
/// </summary>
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
    AnnotationFail,

    /// <summary>
    /// Names the Reviewer data layer uses.
    /// </summary>
    AlarmAbsHi = 25,
    AlarmAbsLo = 26,
    AlarmDevHi = 27,
    AlarmDevLo = 28,
    AlarmInhibitOff = 29,
    AlarmRate = 30,
    AlarmRateFall = 31,
    Annotation = 32,
    BatchAbort = 33,
    BatchComplete = 34,
    BatchEnd = 35,
    BatchStart = 36,
    BatchStatusChange = 37,
    CommentAutomaticAudit = 38,
    CommentFromOperator = 39,
    CommentFromRecorder = 40,
    CommentFromReviewer = 41,
    DeletedMessage = 42,
    EventAddEdit = 43,
    EventComms = 44,
    EventDelete = 45,
    EventGeneral = 46,
    EventPlc = 47,
    EventPrint = 48,
    EventReset = 49,
    EventSecurity = 50,
    EventStart = 51,
    EventStartup = 52,
    EventSystem = 53,
    TrendNoteAnnotation = 54,
    TrendNoteAnnotation_v2 = 55
}
