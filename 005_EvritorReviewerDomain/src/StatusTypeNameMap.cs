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
        public static readonly Dictionary<StatusType, String> Map = new Dictionary<StatusType, string>()
        {
            {StatusType.GoodPV, "GoodPv"},
            {StatusType.Off, "Off"},
            {StatusType.OverRange, "Over range"},
            {StatusType.UnderRange, "Under range"},
            {StatusType.Error, "Error"},
            {StatusType.Ranging, "Ranging"},
            {StatusType.Overflow, "Overflow"},
            {StatusType.Comms, "Error"},
            {StatusType.LinRangeError, "Bad Range"},
            {StatusType.NoData, "No data"},
            {StatusType.BadLin, "Bad Lin"},
        };
    }
}
