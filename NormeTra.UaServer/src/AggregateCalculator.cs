using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Calculates the standard aggregates (OPC UA Part 13) of raw values, one processing interval at a time.
    /// Raw values are queued in time order; a processed value is returned once a value at or after
    /// the end of its interval is known (or when a partial result is asked for).
    /// </summary>
    public class AggregateCalculator : IAggregateCalculator
    {
        #region Constructors
        /// <summary>
        /// Initializes a calculator for the intervals from start to end.
        /// </summary>
        public AggregateCalculator(
            NodeId aggregateId,
            DateTime startTime,
            DateTime endTime,
            double processingInterval,
            bool stepped,
            AggregateConfiguration configuration)
        {
            AggregateId = aggregateId;
            m_startTime = startTime;
            m_endTime = endTime;
            m_processingInterval = processingInterval;
            m_stepped = stepped;
            // With this default uncertain counts as bad, a PercentDataBad of 100 never yields Bad,
            // and a PercentDataGood of 100 makes any non-good value in an interval Uncertain.
            m_configuration = configuration ?? new AggregateConfiguration() { TreatUncertainAsBad = true, PercentDataBad = 100, PercentDataGood = 100 };
            m_values = new List<DataValue>();
            m_intervalStart = startTime;
            m_intervalEnd = NextIntervalEnd(startTime);
        }
        #endregion

        #region IAggregateCalculator Members
        /// <inheritdoc/>
        public NodeId AggregateId { get; }

        /// <inheritdoc/>
        public bool QueueRawValue(DataValue value)
        {
            // A null value is refused and not queued.
            if (value == null)
            {
                return false;
            }

            DateTime time = GetTime(value);

            // values are kept in time order.
            int index = m_values.Count;

            // Walking back from the end keeps in-order appends cheap; the strict > puts a value
            // after others with the same time, so arrival order holds among equal times.
            while (index > 0 && GetTime(m_values[index - 1]) > time)
            {
                index--;
            }

            m_values.Insert(index, value);
            return true;
        }

        /// <inheritdoc/>
        public DataValue GetProcessedValue(bool returnPartial)
        {
            // After the last interval every call returns null.
            if (m_intervalStart >= m_endTime)
            {
                return null;
            }

            // An interval is complete only once the newest queued value is at or after its end; a
            // value exactly at the end counts.
            bool complete = m_values.Count > 0 && GetTime(m_values[m_values.Count - 1]) >= m_intervalEnd;

            if (!complete && !returnPartial)
            {
                return null;
            }

            DataValue result = Calculate(m_intervalStart, m_intervalEnd);

            if (!complete)
            {
                result.StatusCode = result.StatusCode.SetAggregateBits(result.StatusCode.AggregateBits | AggregateBits.Partial);
            }

            // move to the next interval; the last value before it is kept as its prior value.
            m_intervalStart = m_intervalEnd;
            m_intervalEnd = NextIntervalEnd(m_intervalStart);

            // Only values before the new interval are dropped, and the newest of them stays as its
            // prior value. With times 0, 5, 10 and 15 and a new start of 12, last is 2, so the
            // values at 0 and 5 go and 10 stays first.
            int last = m_values.FindLastIndex(v => GetTime(v) < m_intervalStart);

            // When last is 0 or -1 there is at most one earlier value, which is kept, so nothing
            // is removed.
            if (last > 0)
            {
                m_values.RemoveRange(0, last);
            }

            return result;
        }

        /// <inheritdoc/>
        public bool HasEndTimePassed(DateTime currentTime)
        {
            // Measured against the end of the current interval, not of the whole range.
            return currentTime >= m_intervalEnd;
        }
        #endregion

        #region Interpolation
        /// <summary>
        /// The value at a time by stepped interpolation: the value before it, marked interpolated.
        /// </summary>
        public static DataValue SteppedInterpolate(DateTime time, DataValue before)
        {
            if (before == null)
            {
                return new DataValue(StatusCodes.BadNoData) { SourceTimestamp = time };
            }

            // A bad earlier value gives BadNoData, a good one Good, anything else
            // UncertainDataSubNormal; the value itself is carried over in every case.
            StatusCode status = StatusCode.IsBad(before.StatusCode) ? new StatusCode(StatusCodes.BadNoData) : new StatusCode(StatusCode.IsGood(before.StatusCode) ? StatusCodes.Good : StatusCodes.UncertainDataSubNormal);

            return new DataValue(before.WrappedValue, time) { StatusCode = status.SetAggregateBits(AggregateBits.Interpolated) };
        }

        /// <summary>
        /// The value at a time by sloped (linear) interpolation between the values before and after it;
        /// stepped when there is no value after it or the values are not numeric.
        /// </summary>
        public static DataValue SlopedInterpolate(DateTime time, DataValue before, DataValue after)
        {
            if (before == null || after == null)
            {
                return SteppedInterpolate(time, before);
            }

            double? first = ToDouble(before.Value);
            double? second = ToDouble(after.Value);
            DateTime t1 = GetTime(before);
            DateTime t2 = GetTime(after);

            // Equal or reversed timestamps would divide by zero or less, and non-numeric values
            // cannot be blended; both fall back to stepped.
            if (first == null || second == null || t2 <= t1)
            {
                return SteppedInterpolate(time, before);
            }

            // Before 10 at 0 s and after 20 at 10 s give 12.5 at 2.5 s.
            double value = first.Value + (second.Value - first.Value) * (time - t1).TotalMilliseconds / (t2 - t1).TotalMilliseconds;

            uint code = (StatusCode.IsGood(before.StatusCode) && StatusCode.IsGood(after.StatusCode)) ? StatusCodes.Good : StatusCodes.UncertainDataSubNormal;

            // A bad neighbour overrides the good or uncertain code chosen above.
            if (StatusCode.IsBad(before.StatusCode) || StatusCode.IsBad(after.StatusCode))
            {
                code = StatusCodes.BadNoData;
            }

            // The result is converted back to the type of the earlier value; Convert rounds to the
            // nearest even integer, so 12.5 becomes 12 for an int.
            return new DataValue(NewVariant(Convert.ChangeType(value, before.Value.GetType(), CultureInfo.InvariantCulture)), time)
            {
                StatusCode = new StatusCode(code).SetAggregateBits(AggregateBits.Interpolated)
            };
        }
        #endregion

        #region Calculation
        /// <summary>
        /// Calculates the aggregate for one interval.
        /// </summary>
        protected virtual DataValue Calculate(DateTime start, DateTime end)
        {
            // The interval is half-open: a value exactly at end belongs to the next interval and
            // is found as next here.
            List<DataValue> values = m_values.Where(v => GetTime(v) >= start && GetTime(v) < end).ToList();
            DataValue prior = m_values.LastOrDefault(v => GetTime(v) < start);
            DataValue next = m_values.FirstOrDefault(v => GetTime(v) >= end);
            List<DataValue> good = values.Where(IsGood).ToList();
            List<double> numbers = good.Select(v => ToDouble(v.Value)).Where(v => v != null).Select(v => v.Value).ToList();
            NodeId id = AggregateId;

            if (id == ObjectIds.AggregateFunction_Interpolative)
            {
                return Interpolate(start, values, prior, next);
            }

            if (id == ObjectIds.AggregateFunction_StartBound)
            {
                return Interpolate(start, values, prior, next);
            }

            if (id == ObjectIds.AggregateFunction_EndBound)
            {
                return Interpolate(end, values, prior, next);
            }

            if (id == ObjectIds.AggregateFunction_DeltaBounds)
            {
                double? first = ToDouble(Interpolate(start, values, prior, next).Value);
                double? last = ToDouble(Interpolate(end, values, prior, next).Value);
                return (first == null || last == null) ? NoData(start) : Calculated(start, last.Value - first.Value, values);
            }

            if (id == ObjectIds.AggregateFunction_Count)
            {
                return Calculated(start, good.Count, values);
            }

            if (id == ObjectIds.AggregateFunction_AnnotationCount)
            {
                // raw values carry no annotations.
                return Calculated(start, 0, values);
            }

            if (id == ObjectIds.AggregateFunction_Start || id == ObjectIds.AggregateFunction_End)
            {
                DataValue raw = (id == ObjectIds.AggregateFunction_Start) ? values.FirstOrDefault() : values.LastOrDefault();
                // The raw value keeps its own timestamp and status, bad values included, with no
                // calculated bit.
                return (raw == null) ? NoData(start) : new DataValue(raw.WrappedValue, GetTime(raw)) { StatusCode = raw.StatusCode };
            }

            if (id == ObjectIds.AggregateFunction_WorstQuality || id == ObjectIds.AggregateFunction_WorstQuality2)
            {
                if (values.Count == 0)
                {
                    return NoData(start);
                }

                // OrderByDescending is stable, so among equally severe codes the earliest in the
                // interval wins.
                StatusCode worst = values.Select(v => v.StatusCode).OrderByDescending(Severity).First();
                return new DataValue(new Variant(worst), start) { StatusCode = new StatusCode(StatusCodes.Good).SetAggregateBits(AggregateBits.Calculated) };
            }

            if (id == ObjectIds.AggregateFunction_DurationGood || id == ObjectIds.AggregateFunction_DurationBad ||
                id == ObjectIds.AggregateFunction_PercentGood || id == ObjectIds.AggregateFunction_PercentBad)
            {
                double total = (end - start).TotalMilliseconds;
                double goodTime = Duration(start, end, prior, values, IsGood);
                bool wantGood = id == ObjectIds.AggregateFunction_DurationGood || id == ObjectIds.AggregateFunction_PercentGood;
                // Bad time is the rest of the interval, so time before any known value counts as
                // bad.
                double duration = wantGood ? goodTime : total - goodTime;
                bool percent = id == ObjectIds.AggregateFunction_PercentGood || id == ObjectIds.AggregateFunction_PercentBad;
                // A zero-length interval gives 0 percent instead of dividing by zero.
                return Calculated(start, percent ? (total > 0 ? 100.0 * duration / total : 0.0) : duration, values);
            }

            if (id == ObjectIds.AggregateFunction_DurationInStateZero || id == ObjectIds.AggregateFunction_DurationInStateNonZero)
            {
                bool zero = id == ObjectIds.AggregateFunction_DurationInStateZero;
                // Only good numeric values are in a state; others count for neither zero nor
                // non-zero.
                double duration = Duration(start, end, prior, values, v => IsGood(v) && ToDouble(v.Value) != null && (ToDouble(v.Value).Value == 0) == zero);
                // No data when neither the interval nor the prior holds a good value.
                return (good.Count == 0 && (prior == null || !IsGood(prior))) ? NoData(start) : Calculated(start, duration, values);
            }

            if (id == ObjectIds.AggregateFunction_NumberOfTransitions)
            {
                int transitions = 0;
                // A good prior seeds the comparison so a change at the first value counts; bad
                // values are skipped and do not split a run.
                object previous = (prior != null && IsGood(prior)) ? prior.Value : null;

                foreach (DataValue value in good)
                {
                    // Object.Equals compares boxed values with their types, so 1 as int then 1.0
                    // as double counts as a transition.
                    if (previous != null && !Object.Equals(previous, value.Value))
                    {
                        transitions++;
                    }

                    previous = value.Value;
                }

                return Calculated(start, transitions, values);
            }

            // Time averages and totals can still come from the surrounding values when the
            // interval holds no good number.
            if (numbers.Count == 0 && id != ObjectIds.AggregateFunction_TimeAverage && id != ObjectIds.AggregateFunction_TimeAverage2 &&
                id != ObjectIds.AggregateFunction_Total && id != ObjectIds.AggregateFunction_Total2)
            {
                return NoData(start);
            }

            if (id == ObjectIds.AggregateFunction_Average)
            {
                // Unweighted mean of the good numeric values; time plays no part.
                return Calculated(start, numbers.Average(), values);
            }

            if (id == ObjectIds.AggregateFunction_Minimum || id == ObjectIds.AggregateFunction_Minimum2 ||
                id == ObjectIds.AggregateFunction_MinimumActualTime || id == ObjectIds.AggregateFunction_MinimumActualTime2)
            {
                // OrderBy is stable, so the earliest of equal minima wins, and its own variant
                // keeps the raw type.
                DataValue min = good.Where(v => ToDouble(v.Value) != null).OrderBy(v => ToDouble(v.Value).Value).First();
                bool actual = id == ObjectIds.AggregateFunction_MinimumActualTime || id == ObjectIds.AggregateFunction_MinimumActualTime2;
                return Calculated(actual ? GetTime(min) : start, min.WrappedValue, values);
            }

            if (id == ObjectIds.AggregateFunction_Maximum || id == ObjectIds.AggregateFunction_Maximum2 ||
                id == ObjectIds.AggregateFunction_MaximumActualTime || id == ObjectIds.AggregateFunction_MaximumActualTime2)
            {
                DataValue max = good.Where(v => ToDouble(v.Value) != null).OrderByDescending(v => ToDouble(v.Value).Value).First();
                bool actual = id == ObjectIds.AggregateFunction_MaximumActualTime || id == ObjectIds.AggregateFunction_MaximumActualTime2;
                return Calculated(actual ? GetTime(max) : start, max.WrappedValue, values);
            }

            if (id == ObjectIds.AggregateFunction_Range || id == ObjectIds.AggregateFunction_Range2)
            {
                return Calculated(start, numbers.Max() - numbers.Min(), values);
            }

            if (id == ObjectIds.AggregateFunction_Delta)
            {
                // Last minus first good numeric value, in time order.
                return Calculated(start, numbers[numbers.Count - 1] - numbers[0], values);
            }

            if (id == ObjectIds.AggregateFunction_TimeAverage || id == ObjectIds.AggregateFunction_TimeAverage2 ||
                id == ObjectIds.AggregateFunction_Total || id == ObjectIds.AggregateFunction_Total2)
            {
                double? average = TimeAverage(start, end, prior, good, next);

                if (average == null)
                {
                    return NoData(start);
                }

                bool total = id == ObjectIds.AggregateFunction_Total || id == ObjectIds.AggregateFunction_Total2;
                // An average of 4 over a 60 s interval gives a total of 240.
                return Calculated(start, total ? average.Value * (end - start).TotalSeconds : average.Value, values);
            }

            if (id == ObjectIds.AggregateFunction_StandardDeviationSample || id == ObjectIds.AggregateFunction_VarianceSample ||
                id == ObjectIds.AggregateFunction_StandardDeviationPopulation || id == ObjectIds.AggregateFunction_VariancePopulation)
            {
                bool sample = id == ObjectIds.AggregateFunction_StandardDeviationSample || id == ObjectIds.AggregateFunction_VarianceSample;

                // A sample statistic divides by count minus one, so it needs two values.
                if (sample && numbers.Count < 2)
                {
                    return NoData(start);
                }

                double mean = numbers.Average();
                // For 2, 4 and 6 the squared deviations sum to 8: sample variance 4, population
                // variance 8/3.
                double variance = numbers.Sum(v => (v - mean) * (v - mean)) / (sample ? numbers.Count - 1 : numbers.Count);
                bool deviation = id == ObjectIds.AggregateFunction_StandardDeviationSample || id == ObjectIds.AggregateFunction_StandardDeviationPopulation;
                return Calculated(start, deviation ? Math.Sqrt(variance) : variance, values);
            }

            return new DataValue(StatusCodes.BadAggregateNotSupported) { SourceTimestamp = start };
        }

        private DataValue Interpolate(DateTime time, List<DataValue> values, DataValue prior, DataValue next)
        {
            DataValue exact = values.FirstOrDefault(v => GetTime(v) == time && IsGood(v));

            if (exact != null)
            {
                return new DataValue(exact.WrappedValue, time) { StatusCode = exact.StatusCode };
            }

            // These search the whole queue rather than the list passed in, so the bounding values
            // may lie in earlier or later intervals; only good values are used.
            DataValue before = m_values.LastOrDefault(v => GetTime(v) < time && IsGood(v));
            DataValue after = m_values.FirstOrDefault(v => GetTime(v) > time && IsGood(v));

            // && binds tighter than ||, so stepped data always interpolates stepped; otherwise
            // stepped is used only when no good value follows the time and sloped extrapolation is
            // off.
            return (m_stepped || !m_configuration.UseSlopedExtrapolation && after == null) ? SteppedInterpolate(time, before) : SlopedInterpolate(time, before, after);
        }

        /// <summary>
        /// The time-weighted average of the interval (stepped or sloped between the values).
        /// </summary>
        private double? TimeAverage(DateTime start, DateTime end, DataValue prior, List<DataValue> good, DataValue next)
        {
            List<KeyValuePair<DateTime, double>> points = new List<KeyValuePair<DateTime, double>>();

            double? startValue = ToDouble(Interpolate(start, good, (prior != null && IsGood(prior)) ? prior : null, next).Value);

            if (startValue != null)
            {
                points.Add(new KeyValuePair<DateTime, double>(start, startValue.Value));
            }

            foreach (DataValue value in good)
            {
                double? number = ToDouble(value.Value);

                // A value exactly at the start is already the start point, so only later values
                // are added.
                if (number != null && GetTime(value) > start)
                {
                    points.Add(new KeyValuePair<DateTime, double>(GetTime(value), number.Value));
                }
            }

            if (points.Count == 0)
            {
                return null;
            }

            double? endValue = ToDouble(Interpolate(end, good, prior, next).Value);
            // Without a value at the end, the last point holds until the end.
            points.Add(new KeyValuePair<DateTime, double>(end, endValue ?? points[points.Count - 1].Value));

            double area = 0;
            // The span starts at the first point, not at the interval start, so with nothing to
            // interpolate at the start the average covers only the time from the first good value
            // to the end.
            double span = (end - points[0].Key).TotalMilliseconds;

            for (int ii = 0; ii < points.Count - 1; ii++)
            {
                double width = (points[ii + 1].Key - points[ii].Key).TotalMilliseconds;
                // Stepped holds each value until the next point; sloped uses trapezoids. Points 10
                // at 0 s and 20 at 10 s give areas of 100000 or 150000, averages 10 or 15.
                area += m_stepped ? points[ii].Value * width : (points[ii].Value + points[ii + 1].Value) / 2 * width;
            }

            // A zero span has no area, so the first value stands as the average.
            return (span > 0) ? area / span : points[0].Value;
        }

        /// <summary>
        /// How long (milliseconds) the values met a condition within the interval, each value holding until the next.
        /// </summary>
        private double Duration(DateTime start, DateTime end, DataValue prior, List<DataValue> values, Func<DataValue, bool> condition)
        {
            double duration = 0;
            DataValue current = prior;
            DateTime from = start;

            foreach (DataValue value in values)
            {
                if (current != null && condition(current))
                {
                    duration += (GetTime(value) - from).TotalMilliseconds;
                }

                current = value;
                from = GetTime(value);
            }

            if (current != null && condition(current))
            {
                duration += (end - from).TotalMilliseconds;
            }

            return duration;
        }

        /// <summary>
        /// A calculated value; its quality follows the share of good values in the interval.
        /// </summary>
        private DataValue Calculated(DateTime timestamp, object value, List<DataValue> values)
        {
            uint code = StatusCodes.Good;

            if (values.Count > 0)
            {
                double goodPercent = 100.0 * values.Count(IsGood) / values.Count;

                // Bad only when the bad share reaches PercentDataBad and that setting is below
                // 100. With 4 values and 1 good, 75 percent are bad, which is Bad at a
                // PercentDataBad of 50. An empty interval stays Good.
                if (100.0 - goodPercent >= m_configuration.PercentDataBad && m_configuration.PercentDataBad < 100)
                {
                    code = StatusCodes.BadNoData;
                }
                else if (goodPercent < m_configuration.PercentDataGood)
                {
                    code = StatusCodes.UncertainDataSubNormal;
                }
            }

            // Min and Max pass the raw variant so its type survives.
            Variant variant = (value is Variant) ? (Variant)value : NewVariant(value);
            return new DataValue(variant, timestamp) { StatusCode = new StatusCode(code).SetAggregateBits(AggregateBits.Calculated) };
        }

        private static Variant NewVariant(object value)
        {
            return new Variant(value, TypeInfo.Construct(value));
        }

        private static DataValue NoData(DateTime timestamp)
        {
            return new DataValue(StatusCodes.BadNoData) { SourceTimestamp = timestamp };
        }

        private bool IsGood(DataValue value)
        {
            // Uncertain values count as good only when TreatUncertainAsBad is off.
            return StatusCode.IsGood(value.StatusCode) || (StatusCode.IsUncertain(value.StatusCode) && !m_configuration.TreatUncertainAsBad);
        }

        private static int Severity(StatusCode status)
        {
            return StatusCode.IsBad(status) ? 2 : StatusCode.IsUncertain(status) ? 1 : 0;
        }

        private DateTime NextIntervalEnd(DateTime start)
        {
            // A non-positive interval gives one interval over the whole range, and the last
            // interval takes the remainder. With an end of 25 s and an interval of 10 s the ends
            // are 10, 20 and 25 s, because only 5 s remain after 20.
            if (m_processingInterval <= 0 || (m_endTime - start).TotalMilliseconds <= m_processingInterval)
            {
                return m_endTime;
            }

            return start.AddMilliseconds(m_processingInterval);
        }

        private static DateTime GetTime(DataValue value)
        {
            // The server timestamp stands in when no source timestamp is set.
            return (value.SourceTimestamp != DateTime.MinValue) ? value.SourceTimestamp : value.ServerTimestamp;
        }

        private static double? ToDouble(object value)
        {
            // Booleans count as 1 and 0, so they can be averaged and tested for state zero.
            if (value is bool)
            {
                return ((bool)value) ? 1 : 0;
            }

            if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint ||
                value is long || value is ulong || value is float || value is double || value is decimal)
            {
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }

            return null;
        }
        #endregion

        #region Private Fields
        private readonly DateTime m_startTime;
        private readonly DateTime m_endTime;
        private readonly double m_processingInterval;
        private readonly bool m_stepped;
        private readonly AggregateConfiguration m_configuration;
        private readonly List<DataValue> m_values;
        private DateTime m_intervalStart;
        private DateTime m_intervalEnd;
        #endregion
    }
}
