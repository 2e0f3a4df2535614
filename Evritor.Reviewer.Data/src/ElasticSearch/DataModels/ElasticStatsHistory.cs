/*
 * Declares enumerations with explicit numeric values for a statistics status, syslog framing,
 * alarm kinds, and syslog encoding, format and transport protocol.
 */
using Evritor.Reviewer.Common;
using NextGen.LicenseManager.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    /// <summary>
    /// StringEnumConverter makes Json.NET write this status as its member name, such as
    /// "ErrorDiskFull", not as 3. The other enums here lack the attribute and serialize as integers
    /// by default.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ElasticStatStatusEnum
    {
        Ok = 0,
        Warning = 1,
        Unknown = 2,
        ErrorDiskFull = 3
    }

    public enum FramingType
    {
        CRLF = 0,
        CR = 1,
        LF = 2,
        NUL = 3,
        OCTET_COUNTING = 4
    }

    public enum XxxAlarmType
    {
        AbsoluteLow = 0,
        AbsoluteHigh = 1,

        DeviationIn = 2,
        DeviationOut = 3,

        RateOfChangeRise = 4,
        RateOfChangeFall = 5,

        DeviationLow = 6,
        DeviationHigh = 7,

        Digital = 8,
        /// <summary>
        /// int.MaxValue keeps Unknown far from the contiguous 0–8 values, so added alarm kinds can
        /// take 9 upward without colliding.
        /// </summary>
        Unknown = int.MaxValue
    }

    public enum SyslogEncoding
    {
        UTF8 = 0,
        ASCII = 1,
        Default = 2
    }

    public enum SyslogFormat
    {
        Local = 0,
        RFC3164 = 1,
        RFC5424 = 2
    }

    public enum SyslogProtocols
    {
        Tcp = 0,
        Udp = 1
    }
}
