using System;

namespace NormeTra.UaBase
{
    #region AggregateBits Enumeration
#if (!OPCUA_EXCLUDE_AggregateBits)
    /// <summary>
    /// Identifies which properties of an aggregate are available.
    /// </summary>
    [Flags]
    public enum AggregateBits
    {
        /// <summary>
        /// The value is raw data.
        /// </summary>
        Raw = 0,
        
        /// <summary>
        /// The value for the interval was calculated from the raw data.
        /// </summary>
        Calculated = 0x1,
        
        /// <summary>
        /// The value for the interval was interpolated from raw data.
        /// </summary>
        Interpolated = 0x2,

        /// <summary>
        /// A mask which identifies the data source.
        /// </summary>
        DataSourceMask = 0x3,
        
        /// <summary>
        /// Raw data was missing for all or part of the interval.
        /// </summary>
        Partial = 0x4,
        
        /// <summary>
        /// Extra data was used to calculate the aggregate.
        /// </summary>
        ExtraData = 0x8,
        
        /// <summary>
        /// Multiple values were found for the aggregate.
        /// </summary>
        MultipleValues = 0x10
    }
#endif
    #endregion
}
