/*
 * Lists channel value statuses numbered from 0, GoodPv, with Unknown fixed at int.MaxValue.
 */
namespace Nordemex.Bridge.Reviewer
{
    #region Enumerations

    public enum StatusType
    {
        GoodPv,
        ChannelOff,
        OverRange,
        UnderRange,
        HwError,
        Ranging,
        OverflowPv,
        BadPv,
        HwCapsExceeded,
        NoData,
        TooManyLinTables,
        Unknown = int.MaxValue
    }
    #endregion
}
