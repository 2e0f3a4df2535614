/*
 * Lists the message kinds the bridge tells apart, from batch and alarm variants through
 * annotation, system, login, signing, audit and report events.
 */
namespace Nordemex.Bridge.Reviewer
{
    public enum MessageType
    {
        /// <summary>
        /// Unknown takes the implicit value 0, so it is also the default of an unset MessageType.
        /// </summary>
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
    }
}
