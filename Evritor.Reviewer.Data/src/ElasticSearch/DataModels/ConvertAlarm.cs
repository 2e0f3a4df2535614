/*
 * Translates alarm kinds between the Uhh and Pkd alarm enums and the shared XxxAlarmType, with one
 * switch for each direction. Each mapping covers only the kinds both sides have. Uhh's low and
 * high deviation alarms have no Pkd case, and Pkd's digital alarm has no Uhh case, so a round trip
 * from Uhh through Xxx to Pkd can lose the kind.
 */
namespace Evritor.Reviewer.Data.ElasticSearch.DataModels;

using Evritor.Data.Pkd.FileRecord;
using Evritor.Data.Uhh.FileRecord;


/// <summary>
/// Unifying channel alarms with different types
/// </summary>
public static class ConvertAlarm
{
    /// <summary>
    /// Unlisted Uhh values fall through to XxxAlarmType.Unknown rather than throwing.
    /// </summary>
    public static XxxAlarmType XxxAlarmFrom(UhhAlarmType uhhAlarmType)
    {
        switch (uhhAlarmType)
        {
            case UhhAlarmType.AbsoluteLow:
                return XxxAlarmType.AbsoluteLow;
            case UhhAlarmType.AbsoluteHigh:
                return XxxAlarmType.AbsoluteHigh;
            case UhhAlarmType.InsideDeviation:
                return XxxAlarmType.DeviationIn;
            case UhhAlarmType.OutsideDeviation:
                return XxxAlarmType.DeviationOut;
            case UhhAlarmType.RateOfChangeRise:
                return XxxAlarmType.RateOfChangeRise;
            case UhhAlarmType.RateOfChangeFall:
                return XxxAlarmType.RateOfChangeFall;
            case UhhAlarmType.LowDeviation:
                return XxxAlarmType.DeviationLow;
            case UhhAlarmType.HighDeviation:
                return XxxAlarmType.DeviationHigh;
            default:
                return XxxAlarmType.Unknown;
        }
    }

    /// <summary>
    /// Pkd values map the same way, and Digital passes through. No case here yields DeviationLow or
    /// DeviationHigh.
    /// </summary>
    public static XxxAlarmType XxxAlarmFrom(PkdAlarmType pkdAlarmType)
    {
        switch (pkdAlarmType)
        {
            case PkdAlarmType.AbsoluteLow:
                return XxxAlarmType.AbsoluteLow;
            case PkdAlarmType.AbsoluteHigh:
                return XxxAlarmType.AbsoluteHigh;
            case PkdAlarmType.InsideDeviation:
                return XxxAlarmType.DeviationIn;
            case PkdAlarmType.OutsideDeviation:
                return XxxAlarmType.DeviationOut;
            case PkdAlarmType.RateOfChangeRise:
                return XxxAlarmType.RateOfChangeRise;
            case PkdAlarmType.RateOfChangeFall:
                return XxxAlarmType.RateOfChangeFall;
            case PkdAlarmType.Digital:
                return XxxAlarmType.Digital;
            default:
                return XxxAlarmType.Unknown;
        }
    }


    /// <summary>
    /// Reverses the Uhh mapping. Xxx kinds with no Uhh case, such as Digital or Unknown, return
    /// UhhAlarmType.Undefined.
    /// </summary>
    public static UhhAlarmType UhhAlarmFrom(XxxAlarmType xxxAlarm)
    {
        switch (xxxAlarm)
        {
            case XxxAlarmType.AbsoluteLow: return UhhAlarmType.AbsoluteLow;
            case XxxAlarmType.AbsoluteHigh: return UhhAlarmType.AbsoluteHigh;
            case XxxAlarmType.DeviationIn: return UhhAlarmType.InsideDeviation;
            case XxxAlarmType.DeviationOut: return UhhAlarmType.OutsideDeviation;
            case XxxAlarmType.RateOfChangeRise: return UhhAlarmType.RateOfChangeRise;
            case XxxAlarmType.RateOfChangeFall: return UhhAlarmType.RateOfChangeFall;
            case XxxAlarmType.DeviationLow: return UhhAlarmType.LowDeviation;
            case XxxAlarmType.DeviationHigh: return UhhAlarmType.HighDeviation;
            default: return UhhAlarmType.Undefined;
        }
    }

    /// <summary>
    /// Reverses the Pkd mapping, and unmatched kinds return PkdAlarmType.Disable. For example,
    /// UhhAlarmType.LowDeviation becomes DeviationLow and then Disable here.
    /// </summary>
    public static PkdAlarmType PkdAlarmFrom(XxxAlarmType xxxAlarm)
    {
        switch (xxxAlarm)
        {
            case XxxAlarmType.AbsoluteLow: return PkdAlarmType.AbsoluteLow;
            case XxxAlarmType.AbsoluteHigh: return PkdAlarmType.AbsoluteHigh;
            case XxxAlarmType.DeviationIn: return PkdAlarmType.InsideDeviation;
            case XxxAlarmType.DeviationOut: return PkdAlarmType.OutsideDeviation;
            case XxxAlarmType.RateOfChangeRise: return PkdAlarmType.RateOfChangeRise;
            case XxxAlarmType.RateOfChangeFall: return PkdAlarmType.RateOfChangeFall;
            case XxxAlarmType.Digital: return PkdAlarmType.Digital;
            default: return PkdAlarmType.Disable;
        }
    }
}
