/*
 * Adds three choices on Nest date range descriptors that pick a bound from a boolean, so callers
 * pass a flag instead of branching between the strict and inclusive methods. Each returns the
 * descriptor from the call it makes, so calls can be chained, and each rejects a null descriptor.
 * The first two set an upper or lower bound that includes or excludes the given time; the third
 * sets one inclusive bound, lower or upper, depending on the flag.
 */
using System;
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch
{
    public static class NestDateRangeQueryDescriptorExtensions
    {
        /// <summary>
        /// With includeEnd false, a document stamped exactly at endTime is left out; with true it
        /// is kept.
        /// </summary>
        public static DateRangeQueryDescriptor<T> LessThanWithEndOption<T>(this DateRangeQueryDescriptor<T> dateRangeQueryDescriptor, DateMath endTime, bool includeEnd) where T : class
        {
            if (dateRangeQueryDescriptor == null)
            {
                throw new ArgumentNullException("dateRangeQueryDescriptor");
            }

            if (!includeEnd)
            {
                return dateRangeQueryDescriptor.LessThan(endTime);
            }

            return dateRangeQueryDescriptor.LessThanOrEquals(endTime);
        }

        /// <summary>
        /// With includeStart false, a document stamped exactly at startTime is left out; with true
        /// it is kept.
        /// </summary>
        public static DateRangeQueryDescriptor<T> GreaterThanWithStartOption<T>(this DateRangeQueryDescriptor<T> dateRangeQueryDescriptor, DateMath startTime, bool includeStart) where T : class
        {
            if (dateRangeQueryDescriptor == null)
            {
                throw new ArgumentNullException("dateRangeQueryDescriptor");
            }

            if (!includeStart)
            {
                return dateRangeQueryDescriptor.GreaterThan(startTime);
            }

            return dateRangeQueryDescriptor.GreaterThanOrEquals(startTime);
        }

        /// <summary>
        /// With last true, time becomes an inclusive upper bound (everything up to and including
        /// it); with false, an inclusive lower bound (everything from it onward).
        /// </summary>
        public static DateRangeQueryDescriptor<T> GreaterThanOrEqualsOrLessThanOrEqualsOption<T>(this DateRangeQueryDescriptor<T> dateRangeQueryDescriptor, DateMath time, bool last) where T : class
        {
            if (dateRangeQueryDescriptor == null)
            {
                throw new ArgumentNullException("dateRangeQueryDescriptor");
            }

            if (!last)
            {
                return dateRangeQueryDescriptor.GreaterThanOrEquals(time);
            }

            return dateRangeQueryDescriptor.LessThanOrEquals(time);
        }
    }
}
