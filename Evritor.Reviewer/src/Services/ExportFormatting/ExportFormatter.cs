/*
 * Turns recorded channel data into display text for chart and report exports. Timestamps are read
 * as UTC and shifted to local time through TimeZoneAndDst using the caller's offset and DST rules.
 * Point values and statistics are formatted from their mode settings: status text, digital on/off
 * texts, scientific or fixed decimals, or hours:minutes. Unit words and durations are translated
 * through the injected ITranslations, which is the only state the class keeps.
 * GetChannelExcursionSummary walks each configured channel's points to find high and low limit
 * excursions, using the delay helper, GetDisplayDuration and GetFormattedValue to build each
 * record.
 */
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Exports;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.Interfaces;
using System.Globalization;

namespace Evritor.Reviewer.Services.ExportFormatting
{
    /// <summary>
    /// This class holds methods used for Formatting export data this can then be reused together in different layouts
    /// </summary>
    public class ExportFormatter
    {

        #region Private fields
        /// <summary>
        /// Translation service behind every localized word this class returns; it is set once by
        /// the constructor and only read afterwards.
        /// </summary>
        private readonly ITranslations _translations;
        #endregion
        public ExportFormatter(ITranslations translations)
        {
            // Stored without a null check, so a null service fails only at the first Translate
            // call.
            _translations = translations;
        }

        /// <summary>
        /// This method formats the datetime value that is used in the export uses the Daylight Saving Time and the timezoneoffset, DST end and start rules duration 
        /// It also creates a string format of the datetime if useStringFormat is true(used with Charts) if is false it generates an OLE Automation date number
        /// formatted with the invariant culture (used with reports)
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="daylightSavings"></param>
        /// <param name="timezoneOffset"></param>
        /// <param name="useStringFormat"></param>
        /// <returns></returns>
        public string GetDisplayDate(DateTime dateTime, DaylightSavings daylightSavings, int timezoneOffset, bool useStringFormat)
        {
            // daylightSavings is dereferenced below for Use, StartRules and EndRules, so null is
            // rejected before any conversion.
            if (daylightSavings == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            // The input is wrapped with a zero offset, so its clock value is read as UTC. A
            // DateTime of Local kind on a machine not at UTC makes this constructor throw, so
            // callers must pass Utc or Unspecified values.
            DateTimeOffset recordedOffset = TimeZoneAndDst.ConvertToLocalTime(new DateTimeOffset(dateTime, TimeSpan.Zero), timezoneOffset, daylightSavings.Use, daylightSavings.StartRules, daylightSavings.EndRules);
            if (!useStringFormat)
            {
                // .DateTime drops the offset, so the local wall-clock time is encoded as an OLE
                // date: days since 30 Dec 1899, with the time of day as the fraction. For example,
                // noon on 1 Jan 2000 gives 36526.5. The invariant culture keeps '.' as the decimal
                // separator whatever the report language.
                return recordedOffset.DateTime.ToOADate().ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                // Formatting the DateTimeOffset rather than its DateTime keeps the offset
                // available to the format, and the invariant culture keeps the output the same in
                // every language.
                return recordedOffset.ToString(GlobalDateFormats.LongFormatWithMs, CultureInfo.InvariantCulture);
            }
        }
        /// <summary>
        /// Formats the dateTime like the method above this but without milliseconds see GlobalDateFormats
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="daylightSavings"></param>
        /// <param name="timezoneOffset"></param>
        /// <returns></returns>
        public string GetDisplayDateNoMilliseconds(DateTime dateTime, DaylightSavings daylightSavings, int timezoneOffset)
        {
            // Same null rule as GetDisplayDate, because the DST fields are read directly.
            if (daylightSavings == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            // Same UTC-to-local conversion as GetDisplayDate, so both methods agree on the same
            // instant.
            DateTimeOffset recordedOffset = TimeZoneAndDst.ConvertToLocalTime(new DateTimeOffset(dateTime, TimeSpan.Zero), timezoneOffset, daylightSavings.Use, daylightSavings.StartRules, daylightSavings.EndRules);
            // This method has no OLE date option and always returns text.
            return recordedOffset.ToString(GlobalDateFormats.LongFormatNoMs, CultureInfo.InvariantCulture);

        }
        /// <summary>
        /// Used in charts this will format the xaxis ticks based on the raw date passed in, adding the date when includeDate is true
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="includeDate"></param>
        /// <returns></returns>
        public string GetXaxisTickDisplayDate(DateTime dt, bool includeDate)
        {
            // dt is formatted exactly as given, with no timezone or DST conversion, so callers
            // pass values that are already local.
            if (!includeDate)
            {
                return dt.ToString(GlobalDateFormats.TimesFormat, CultureInfo.InvariantCulture);
            }
            else
            {
                // The time comes first and the date follows after ", ", built by joining the two
                // shared format strings into one pattern.
                return dt.ToString(GlobalDateFormats.TimesFormat + ", " + GlobalDateFormats.ShortDateFormat, CultureInfo.InvariantCulture);
            }
        }
        /// <summary>
        /// Gets the value from a data point formats the value and displays it depending on the digital mode or on/off mode etc 
        /// </summary>
        /// <param name="dataPoint"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        public string GetDisplayValue(ChannelDataPoint dataPoint, string? language)
        {

            // A null data point falls through to the empty string rather than throwing.
            if (dataPoint != null)
            {
                if (dataPoint.Mode != null)
                {
                    // Any non-empty status other than "GoodPv" is returned in place of the value,
                    // so a bad status always wins over the number.
                    if (!string.IsNullOrEmpty(dataPoint.Mode.Status) && dataPoint.Mode.Status != "GoodPv")
                    {
                        return dataPoint.Mode.Status;
                    }
                }
                // Without both Value and Mode there is nothing to format, and the result is the
                // empty string.
                if (dataPoint.Value != null && dataPoint.Mode != null)
                {
                    if (dataPoint.Value.HasValue)
                    {
                        // A non-empty DigitalDisplayText0 marks the channel as digital. The value
                        // then picks a label rather than being printed: 1.0 or more gives text 1,
                        // anything lower (for example 0.5) gives text 0.
                        if (dataPoint.Mode.DigitalDisplayText0 != null && dataPoint.Mode.DigitalDisplayText0 != "")
                        {
                            if (dataPoint.Value.PointValue >= 1.0)
                            {
                                return dataPoint.Mode.DigitalDisplayText1;
                            }
                            else
                            {
                                return dataPoint.Mode.DigitalDisplayText0;
                            }
                        }
                        else
                        {
                            if (dataPoint.Mode.UseScientificNotation)
                            {
                                // "0.##E+00" keeps at most two decimals in the mantissa. For
                                // example, 12345 becomes "1.23E+04" in an English culture.
                                // language must name a culture, because new CultureInfo throws on
                                // null or on an unknown name.
                                return dataPoint.Value.PointValue.ToString("0.##E+00", new CultureInfo(language));
                            }
                            else
                            {
                                // The format is "F0" followed by the decimal-place count. A count
                                // of 2 gives "F02", which .NET reads as fixed-point with 2
                                // decimals, so 3.14159 prints as "3.14".
                                string format = $"F0{dataPoint.Mode.NumberOfDecimalPlaces.ToString(new CultureInfo(language))}";
                                return dataPoint.Value.PointValue.ToString(format, new CultureInfo(language));
                            }
                        }
                    }
                }

            }
            // Reached for a null point, a missing Mode or Value, or a Value whose HasValue is
            // false.
            return string.Empty;

        }
        /// <summary>
        /// Util function to convert ms to human readable value
        /// </summary>
        /// <param name="duration"></param>
        /// <returns></returns>
        private string convertMsToHoursCount(double duration)
        {
            // Gives the minutes within the hour. For example, 5,430,000 ms / 60000 = 90.5, then
            // 90.5 % 60 = 30.5, which floors to 30.
            double minutes = Math.Floor((duration) / 60000d % 60);
            // Hours are total hours, not wrapped at 24, so 5,430,000 ms gives 1 and 90,000,000 ms
            // gives 25.
            double hours = Math.Floor((duration) / 3600000d);
            // Each part is zero-padded to at least two digits and seconds are dropped, so
            // 5,430,000 ms gives "01:30". Hours of 100 or more print in full.
            return (hours < 10 ? "0" + hours.ToString() : hours.ToString()) + ":" + (minutes < 10 ? "0" + minutes.ToString() : minutes.ToString());
        }
        /// <summary>
        /// Returns the very min /max / mean etc value based on the stats values statType is used to determined the type
        /// </summary>
        /// <param name="stats"></param>
        /// <param name="statsValue"></param>
        /// <param name="dataPoint"></param>
        /// <param name="statType"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public string GetStatsDisplayValue(ChannelStatistics stats, double statsValue, ChannelDataPoint dataPoint, string statType, string language)
        {
            // Only the point itself is checked; its Mode and Value are dereferenced below without
            // checks, so both must be present.
            if (dataPoint == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            // The same status-first rule as GetDisplayValue, so a bad status hides any statistic.
            if (!string.IsNullOrEmpty(dataPoint.Mode.Status) && dataPoint.Mode.Status != "GoodPv")
            {
                return dataPoint.Mode.Status;
            }

            // A point without a value skips formatting and returns the translated NoData text.
            if (dataPoint.Value.HasValue)
            {
                // A non-null ActiveText marks digital statistics. The stored statistic, not
                // statsValue, then picks between the active and inactive text.
                if (stats != null && stats.ActiveText != null)
                {
                    switch (statType)
                    {
                        // The minimum is shown as active only if it is strictly above 0.0. The
                        // Max, StartValue and EndValue cases below follow the same rule using Max,
                        // First and Last.
                        case "Min":
                            if (stats.Min > 0.0)
                            {
                                return stats.ActiveText;
                            }
                            else
                            {
                                return stats.InactiveText;
                            }
                        case "Max":
                            if (stats.Max > 0.0)
                            {
                                return stats.ActiveText;
                            }
                            else
                            {
                                return stats.InactiveText;
                            }
                        case "StartValue":
                            if (stats.First > 0.0)
                            {
                                return stats.ActiveText;
                            }
                            else
                            {
                                return stats.InactiveText;
                            }
                        case "EndValue":
                            if (stats.Last > 0.0)
                            {
                                return stats.ActiveText;
                            }
                            else
                            {
                                return stats.InactiveText;
                            }
                        // Any other statType, such as a mean, has no on/off meaning and shows "-".
                        default:
                            return "-";
                    }
                }
                else
                {
                    // On the analog path statsValue itself is formatted, using the point's display
                    // settings.
                    if (dataPoint.Mode.UseScientificNotation)
                    {
                        return statsValue.ToString("0.##E+00", new CultureInfo(language));
                    }
                    else if (dataPoint.Mode.Units != "HMS")
                    {
                        // The same "F0" plus decimal-count format as GetDisplayValue, so
                        // statistics match the plain values.
                        string format = $"F0{dataPoint.Mode.NumberOfDecimalPlaces.ToString(new CultureInfo(language))}";
                        return statsValue.ToString(format, new CultureInfo(language));
                    }
                    else
                    {
                        // "HMS" units treat statsValue as milliseconds and print hours:minutes
                        // through convertMsToHoursCount.
                        return convertMsToHoursCount(statsValue);
                    }
                }

            }
            // Reached only when the point has no value, and returned in the requested language.
            return _translations.Translate(TranslationKey.NoData, language);

        }
        /// <summary>
        /// Used in scheduled reports to get the data excursions based on the channel configuration
        /// </summary>
        /// <param name="scheduledReportDefinition"></param>
        /// <returns></returns>
        public ChannelExcursionsInfoWithSummary GetChannelExcursionSummary(ScheduledReportDefinition scheduledReportDefinition)
        {
            // excursions is one flat list across all channels, while summaryList gets one entry
            // per channel.
            var excursions = new List<DataExcursion>();
            var summaryList = new List<ChannelExcursionSummary>();
            foreach (var channel in scheduledReportDefinition.Sample.Channels)
            {
                var summary = new ChannelExcursionSummary() { Channel = channel, TotalExcursionsDuration = 0, NumberOfExcursions = 0 };
                // The config is matched on channel number, group id and the header type compared
                // as an int with the channel type. The first match wins, and channel.Group must
                // not be null.
                var config = scheduledReportDefinition.ReportConfig.ChannelConfigurations.FirstOrDefault(rp => rp.ChanNo == channel.ChannelNumber && (int)rp.ChannelHeaderType == (int)channel.ChannelType && rp.GroupId == channel.Group.GroupId);
                // Channels with no matching or unused config still get a zero summary, added at
                // the end of the loop.
                if (config != null && config.ChannelIsUsed)
                {

                    // An excursion must last longer than this delay before it is recorded when the
                    // value returns within limits or crosses to the other limit.
                    int excursionDelayMilliseconds = getValueExcursionDelayInMilliseconds(config);
                    // The first point of the open excursion. It is null when none is open and is
                    // used as the excursion start.
                    ChannelDataPoint currentSample = null;
                    // Running extreme of the open excursion: the highest value for high and the
                    // lowest for low.
                    double minMaxValue = 0;
                    // isExcursion and excursionType together describe the open excursion;
                    // excursionType holds "high" or "low".
                    bool isExcursion = false;
                    //high / low
                    string excursionType = "";
                    var dataPoints = channel.DataPoints;
                    // A gap of at least this many intervals between two points counts as a break
                    // in the data.
                    const int VISIBLE_TICKS = 3;
                    // Gap and status checks apply only when SampleInterval is 0; otherwise
                    // diffCheck stays false.
                    bool datapointCheck = scheduledReportDefinition.SampleInterval == 0;
                    for (int i = 0; i < dataPoints.Count; i++)
                    {

                        var recordedPoint = dataPoints[i];
                        // The larger of the two neighbouring intervals is used. For example, 1000
                        // and 5000 give 5000, so the gap threshold is 15000 ms.
                        var interval = i > 0 ? Math.Max(dataPoints[i - 1].Mode.Interval, recordedPoint.Mode.Interval) : recordedPoint.Mode.Interval;
                        // These statuses break the data run even when there is no time gap.
                        var concurrentCheck = (recordedPoint.Mode.Status == "Off" || recordedPoint.Mode.Status == "No data" || recordedPoint.Mode.Status == "Bad Lin");
                        // diffCheck is true only from the second point on, with checks enabled,
                        // and with a break status or a gap. For example, a previous point at 10000
                        // ms, an interval of 5000 and a current point at 25000 ms give 25000 >=
                        // 25000, so the point counts as a gap.
                        var diffCheck = datapointCheck && i > 0 ? concurrentCheck ||
                                    (datapointCheck && recordedPoint.RecordedMilliseconds >= dataPoints[i - 1].RecordedMilliseconds + VISIBLE_TICKS * interval)
                                    : false;
                        //filter out off values cause they mess up the interval delta
                        if (!diffCheck && recordedPoint.Value.HasValue && recordedPoint.Value.PointValue > config.UpperLimit && config.UseUpperLimit)
                        {

                            // A jump straight from a low excursion to above the upper limit closes
                            // the low one here before a high one opens.
                            if (isExcursion && excursionType == "low")
                            {
                                // The low excursion is recorded only if this point is later than
                                // its start plus the delay; a shorter one is dropped.
                                if (recordedPoint.RecordedMilliseconds > currentSample.Recorded.Ticks / TimeSpan.TicksPerMillisecond + excursionDelayMilliseconds && config.UseLowerLimit)
                                {
                                    DateTime start = currentSample.Recorded;
                                    DateTime end = recordedPoint.Recorded;
                                    ChannelDataPoint refPointEnd = recordedPoint;
                                    // The crossing point is the end, and its mode settings format
                                    // the extreme value.
                                    excursions.Add(
                                            new DataExcursion()
                                            { Channel = channel, Start = start, End = end, Duration = GetDisplayDuration(start.Ticks, end.Ticks, scheduledReportDefinition).ToString(), Type = _translations.Translate(TranslationKey.Low, scheduledReportDefinition.Language), LowerLimit = config.LowerLimit, UpperLimit = config.UpperLimit, MinMaxValue = GetFormattedValue(minMaxValue, refPointEnd, scheduledReportDefinition.Language) });
                                    // Durations are summed in ticks of 100 ns.
                                    summary.TotalExcursionsDuration += end.Ticks - start.Ticks;
                                    summary.NumberOfExcursions++;
                                }
                                // Clearing the start lets the block below open a new high
                                // excursion at this point. Since isExcursion stays true,
                                // minMaxValue keeps the seed set on the next line.
                                currentSample = null;
                                minMaxValue = recordedPoint.Value.PointValue;

                            }

                            // Opens a high excursion at this point when none has a start yet.
                            if (currentSample == null)
                            {
                                currentSample = recordedPoint;
                                if (!isExcursion)
                                {
                                    // Both arguments are the same point, so this just seeds the
                                    // extreme with the current value.
                                    minMaxValue = Math.Max(recordedPoint.Value.PointValue, currentSample.Value.PointValue);
                                }
                                // excursionType changes here, which decides how the else branch or
                                // the last-point check labels the record.
                                isExcursion = true;
                                excursionType = "high";
                            }
                            else if (recordedPoint.RecordedMilliseconds > currentSample.Recorded.Ticks / TimeSpan.TicksPerMillisecond)
                            {
                                // Later points of the same high excursion raise the extreme when
                                // they exceed it.
                                minMaxValue = Math.Max(minMaxValue, recordedPoint.Value.PointValue);
                            }
                        }
                        else if (!diffCheck && recordedPoint.Value.HasValue && recordedPoint.Value.PointValue < config.LowerLimit && config.UseLowerLimit)
                        {
                            // Mirror of the high branch: a high excursion open when the value
                            // drops below the lower limit is closed first.
                            if (isExcursion && excursionType == "high")
                            {
                                //so to be a Exclusion, the inverse value must come after a delay with limit inverted
                                if (recordedPoint.RecordedMilliseconds > currentSample.Recorded.Ticks / TimeSpan.TicksPerMillisecond + excursionDelayMilliseconds && config.UseUpperLimit)
                                {
                                    DateTime start = currentSample.Recorded;
                                    DateTime end = recordedPoint.Recorded;
                                    ChannelDataPoint refPointEnd = recordedPoint;
                                    // The record is labelled High because it is the high excursion
                                    // being closed.
                                    excursions.Add(
                                            new DataExcursion()
                                            { Channel = channel, Start = start, End = end, Duration = GetDisplayDuration(start.Ticks, end.Ticks, scheduledReportDefinition).ToString(), Type = _translations.Translate(TranslationKey.High, scheduledReportDefinition.Language), LowerLimit = config.LowerLimit, UpperLimit = config.UpperLimit, MinMaxValue = GetFormattedValue(minMaxValue, refPointEnd, scheduledReportDefinition.Language) });
                                    summary.TotalExcursionsDuration += end.Ticks - start.Ticks;
                                    summary.NumberOfExcursions++;
                                }
                                // As in the high branch, the start is cleared and the extreme is
                                // reseeded so a low excursion opens at this point.
                                currentSample = null;
                                minMaxValue = recordedPoint.Value.PointValue;
                            }

                            // Opens a low excursion, storing the minimum from here on.
                            if (currentSample == null)
                            {
                                currentSample = recordedPoint;
                                if (!isExcursion)
                                {
                                    minMaxValue = Math.Min(recordedPoint.Value.PointValue, currentSample.Value.PointValue);
                                }
                                isExcursion = true;
                                excursionType = "low";
                            }
                            else if (recordedPoint.RecordedMilliseconds > currentSample.Recorded.Ticks / TimeSpan.TicksPerMillisecond)
                            {
                                // Later points of the same low excursion lower the extreme when
                                // they go below it.
                                minMaxValue = Math.Min(minMaxValue, recordedPoint.Value.PointValue);
                            }
                        }
                        else
                        {
                            // Reached when the value is back within limits, has no value, or the
                            // point is a gap.
                            if (isExcursion)
                            {
                                // An excursion not longer than the delay is dropped without a
                                // record.
                                if (recordedPoint.RecordedMilliseconds > currentSample.Recorded.Ticks / TimeSpan.TicksPerMillisecond + excursionDelayMilliseconds)
                                {
                                    // The limit for the excursion's type must still be enabled for
                                    // it to be recorded.
                                    if ((excursionType == "low" && config.UseLowerLimit) || (excursionType == "high" && config.UseUpperLimit))
                                    {
                                        DateTime start = currentSample.Recorded;
                                        DateTime end = recordedPoint.Recorded;
                                        ChannelDataPoint refPointEnd = recordedPoint;
                                        // On a gap or break status the excursion ends at the
                                        // previous point, so its duration does not span the
                                        // missing data.
                                        if (diffCheck)
                                        {
                                            refPointEnd = dataPoints[i - 1];
                                            end = refPointEnd.Recorded;
                                        }
                                        excursions.Add(
                                            new DataExcursion()
                                            { Channel = channel, Start = start, End = end, Duration = GetDisplayDuration(start.Ticks, end.Ticks, scheduledReportDefinition).ToString(), Type = excursionType == "high" ? _translations.Translate(TranslationKey.High, scheduledReportDefinition.Language) : _translations.Translate(TranslationKey.Low, scheduledReportDefinition.Language), LowerLimit = config.LowerLimit, UpperLimit = config.UpperLimit, MinMaxValue = GetFormattedValue(minMaxValue, refPointEnd, scheduledReportDefinition.Language) });
                                        summary.TotalExcursionsDuration += end.Ticks - start.Ticks;
                                        summary.NumberOfExcursions++;
                                    }
                                }

                            }
                            // The state is always cleared here, so the next out-of-limit point
                            // starts a new excursion.
                            isExcursion = false;
                            currentSample = null;
                        }
                        // An excursion still open at the last point is closed there without the
                        // delay check.
                        if (i == dataPoints.Count - 1 & isExcursion)
                        {
                            // As elsewhere, only enabled limit types are recorded.
                            if ((excursionType == "low" && config.UseLowerLimit) || (excursionType == "high" && config.UseUpperLimit))
                            {
                                DateTime start = currentSample.Recorded;
                                DateTime end = recordedPoint.Recorded;
                                excursions.Add(
                               new DataExcursion()
                               { Channel = channel, Start = start, End = end, Duration = GetDisplayDuration(start.Ticks, end.Ticks, scheduledReportDefinition).ToString(), Type = excursionType == "high" ? _translations.Translate(TranslationKey.High, scheduledReportDefinition.Language) : _translations.Translate(TranslationKey.Low, scheduledReportDefinition.Language), LowerLimit = config.LowerLimit, UpperLimit = config.UpperLimit, MinMaxValue = GetFormattedValue(minMaxValue, recordedPoint, scheduledReportDefinition.Language) });
                                summary.TotalExcursionsDuration += end.Ticks - start.Ticks;
                                summary.NumberOfExcursions++;
                            }
                        }
                    }
                }
                // Every channel in the sample adds its summary, including unconfigured ones with
                // zero counts.
                summaryList.Add(summary);

            }
            // Both lists are returned together; excursions hold per-event details and summaries
            // hold per-channel totals in ticks.
            return new ChannelExcursionsInfoWithSummary() { ChannelExcursionSummaryList = summaryList, Excursions = excursions };
        }
        /// <summary>
        /// Util function to get value delay in milliseconds
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        private int getValueExcursionDelayInMilliseconds(ScheduledReportChannelConfigSimpleLimits config)
        {
            var multiplyer = 1;
            // Matching is exact on lowercase names, and any unknown or missing unit falls back to
            // seconds.
            switch (config.DelayUnits)
            {
                case "milliseconds":
                    multiplyer = 1;
                    break;
                case "seconds":
                    multiplyer = 1000;
                    break;
                case "minutes":
                    multiplyer = 60000;
                    break;
                case "hours":
                    multiplyer = 3600000;
                    break;
                default:
                    multiplyer = 1000;
                    break;
            }
            // For example, a DelayValue of 5 in "minutes" gives 5 * 60000 = 300000 ms. In hours,
            // values above 596 exceed the int range.
            return config.DelayValue * multiplyer;
        }
        /// <summary>
        /// Util function to translate interval
        /// </summary>
        /// <param name="interval"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        public string GetSampleUnitsTranslated(string interval, string? language)
        {
            // Only exact lowercase names match, with singular and plural as separate keys. Any
            // other text, including "millisecond", gives the empty string.
            switch (interval)
            {
                case "milliseconds":
                    return _translations.Translate(TranslationKey.Milliseconds, language);

                case "second":
                    return _translations.Translate(TranslationKey.Second, language);

                case "seconds":
                    return _translations.Translate(TranslationKey.Seconds, language);

                case "minute":
                    return _translations.Translate(TranslationKey.Minute, language);

                case "minutes":
                    return _translations.Translate(TranslationKey.Minutes, language);

                case "hour":
                    return _translations.Translate(TranslationKey.Hour, language);

                case "hours":
                    return _translations.Translate(TranslationKey.Hours, language);

                case "day":
                    return _translations.Translate(TranslationKey.Day, language);

                case "days":
                    return _translations.Translate(TranslationKey.Days, language);

                case "week":
                    return _translations.Translate(TranslationKey.Week, language);

                case "weeks":
                    return _translations.Translate(TranslationKey.Weeks, language);

                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Gets the duration in human readable format and translations
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="definition"></param>
        /// <returns></returns>
        public string GetDisplayDuration(long start, long end, ExportDefinition definition)
        {
            var formattedDuration = "";
            // start and end are DateTime ticks, so the span is the exact difference.
            var span = new TimeSpan(end - start);
            // Each unit is added only when its component is positive. A zero or negative span
            // therefore gives the empty string, and 1 d 0 h 5 min gives the day and minute parts
            // only.
            if (span.Days > 0)
            {
                formattedDuration += $"{span.Days} {_translations.Translate(TranslationKey.Days, definition.Language)} ";
            }
            if (span.Hours > 0)
            {
                formattedDuration += $"{span.Hours} {_translations.Translate(TranslationKey.Hours, definition.Language)} ";

            }
            if (span.Minutes > 0)
            {
                formattedDuration += $"{span.Minutes} {_translations.Translate(TranslationKey.Minutes, definition.Language)} ";

            }
            if (span.Seconds > 0 || span.Milliseconds > 0)
            {
                // Seconds and milliseconds are merged into one float in the report culture, so 1 s
                // 500 ms gives "1.5", or "1,5" in cultures that use a comma. Without this part the
                // string keeps a trailing space.
                formattedDuration += $"{(span.Seconds + ((float)span.Milliseconds / 1000)).ToString(new CultureInfo(definition.Language))} {_translations.Translate(TranslationKey.Seconds, definition.Language)}";
            }
            return formattedDuration;


        }
        /// <summary>
        /// Gets the min/max value for excursion based on type (min / max)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="dataPoint"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        private string GetFormattedValue(double value, ChannelDataPoint dataPoint, string language)
        {
            // The reference point's HasValue decides between a number and NoData, but the value
            // printed is the tracked extreme, not the point's own value.
            if (dataPoint.Value.HasValue)
            {
                if (dataPoint.Mode.UseScientificNotation)
                {
                    return value.ToString("0.##E+00", new CultureInfo(language));
                }
                else
                {
                    // The same "F0" plus decimal-count format as the other methods, so excursion
                    // extremes match displayed values.
                    string format = $"F0{dataPoint.Mode.NumberOfDecimalPlaces.ToString(new CultureInfo(language))}";
                    return value.ToString(format, new CultureInfo(language));
                }
            }
            else
            {
                // Used when the end point carries no value, in the report's language.
                return _translations.Translate(TranslationKey.NoData, language);
            }
        }
    }
}
