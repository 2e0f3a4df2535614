using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The standard values of the ValueRank attribute.
    /// </summary>
    public static class ValueRanks
    {
        /// <summary>The value may be a scalar or an array with any number of dimensions.</summary>
        public const int Any = -2;

        /// <summary>The value must be a scalar.</summary>
        public const int Scalar = -1;

        /// <summary>The value may be a scalar or a one dimensional array.</summary>
        public const int ScalarOrOneDimension = -3;

        /// <summary>The value must be an array with one or more dimensions.</summary>
        public const int OneOrMoreDimensions = 0;

        /// <summary>The value must be a one dimensional array.</summary>
        public const int OneDimension = 1;

        /// <summary>The value must be a two dimensional array.</summary>
        public const int TwoDimensions = 2;
    }
}
