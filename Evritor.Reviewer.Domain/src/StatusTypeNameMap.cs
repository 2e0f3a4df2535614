/*
 * Maps each listed channel status to the text shown for it, in a single dictionary built once when
 * the class is first used. Lookups go straight to Map, and there is no fallback text.
 */
using Evritor.Data;
using System;
using System.Collections.Generic;

namespace Evritor.Reviewer.Domain
{
    /// <summary>
    /// Display text for each channel status.
    /// </summary>
    public static class StatusTypeNameMap
    {
        /// <summary>
        /// The mapping is not one-to-one, because HwError and BadPv both give "Error", so a text
        /// cannot be turned back into a single status. The readonly keyword only fixes the field,
        /// so entries can still be changed, and the indexer throws KeyNotFoundException for a
        /// status without an entry.
        /// </summary>
        public static readonly Dictionary<StatusType, String> Map = new Dictionary<StatusType, string>()
        {
            {StatusType.GoodPv, "GoodPv"},
            {StatusType.ChannelOff, "Off"},
            {StatusType.OverRange, "Over range"},
            {StatusType.UnderRange, "Under range"},
            {StatusType.HwError, "Error"},
            {StatusType.Ranging, "Ranging"},
            {StatusType.OverflowPv, "Overflow"},
            {StatusType.BadPv, "Error"},
            {StatusType.HwCapsExceeded, "Bad Range"},
            {StatusType.NoData, "No data"},
            {StatusType.TooManyLinTables, "Bad Lin"},
            {StatusType.LowAlarm, "Low alarm"},
            {StatusType.LowFail, "Low fail"},
            {StatusType.Signed, "Signed"},
            {StatusType.HighAlarm, "High alarm"},
            {StatusType.HighFail, "High fail"},
            {StatusType.NotANumber, "NaN"},
            {StatusType.ABOVE_VALUES_RANGE, "Above range"},
            {StatusType.PositivePast9s, "Above 9s"},
            {StatusType.PositiveInfinity, "+Infinity"},
            {StatusType.NegInfinity, "-Infinity"},
            {StatusType.NegativeBeyond9s, "Below 9s"},
            {StatusType.BELOW_SENSOR_RANGE, "Below sensor range"},
        };
    }
}
