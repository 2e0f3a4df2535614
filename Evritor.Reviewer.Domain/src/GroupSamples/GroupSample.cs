/*
 * Holds one group's time window of channels, messages and segments, and reshapes it for display.
 * ConvertGroupSampleToSpreadsheetView re-sorts Channels, then walks a GroupSampleReader over this
 * instance to pick one page of message and data-point rows. It then swaps each point's mode for an
 * index into TimeSeriesBasedData.Modes. SplitChannels cuts Channels into new samples whose summed
 * text widths fit the content width, and AddValueRanges rebuilds Segments by grouping channel
 * modes into shared value ranges. Channels must be set before any of these run, and the mode index
 * helpers read TimeSeriesBasedData, which only the spreadsheet conversion creates.
 */
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Enumerations;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Evritor.Reviewer.Domain.GroupSamples
{
    public class GroupSample
    {
        /// <summary>
        /// Each read creates a new Guid and nothing is stored, so two reads of the same instance
        /// return different values.
        /// </summary>
        public Guid GroupSampleUniqueId
        {
            get
            {
                return Guid.NewGuid();
            }
        }

        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string GroupId { get; set; }
        public string GroupName { get; set; }
        public DaylightSavings DaylightSavings { get; set; }
        public int TimezoneOffset { get; set; }
        public List<Channel> Channels { get; set; }
        public List<Message> Messages { get; set; }
        public List<GroupSampleSegment> Segments { get; set; }

        public double SampleIntervalOutput { get; set; } 
        public TimeSeriesBasedData TimeSeriesBasedData { get; set; }

        public bool IsCustomGroup { get; set; }

        public void SetTimeSettings(DaylightSavings daylightSavings, int timezoneOffset)
        {
            // Only the first assignment takes effect: once DaylightSavings is non-null, later
            // calls leave both DaylightSavings and TimezoneOffset unchanged.
            if (DaylightSavings == null)
            {
                DaylightSavings = daylightSavings;
                TimezoneOffset = timezoneOffset;
            }
        }
        
        /// <summary>
        /// Builds one page of spreadsheet rows. Without focusTime the page is fromRow /
        /// pageRowSize, so fromRow 25 with pageRowSize 10 gives page 2. With focusTime it is the
        /// page holding the first read recorded at or after that time. The reader runs twice, once
        /// to locate that page and once to collect its rows.
        /// </summary>
        public void ConvertGroupSampleToSpreadsheetView(int fromRow, DateTime? focusTime, int pageRowSize)
        {
            // A fresh result object on each call, so GetModeId below starts from an empty Modes
            // list.
            TimeSeriesBasedData = new TimeSeriesBasedData();
            TimeSeriesBasedData.TimeSeriesDataRows = new List<DataTableRowWithChannelInfo>();
            TimeSeriesBasedData.Modes = new List<ChannelMode>();
            
            GroupSampleReader reader = new GroupSampleReader(this);
            List<DataTableRowWithChannelInfo> data = new List<DataTableRowWithChannelInfo>();
            
            // This sort fixes the column order of every data-point row, since
            // GetListIncludingNullPoints walks Channels in this order. Every channel needs a
            // non-null Group here. The grouping that follows sets channelNamesSwitchExists to true
            // when two or more channels share number, type and group id.
            Channels = Channels.OrderBy(e=>e.Group.GroupId).ThenBy(c=>c.ChannelNumber).ThenBy(d=>d.ChannelType).ToList();
            //datapoints might contain more than one of same channel type (for example in customgroup context where channel namings might change) 
            //so we need to be more accurate on which channels data are belong to in a table
            bool channelNamesSwitchExists = Channels.GroupBy(g => 
            new
            {
                g.ChannelNumber,
                g.ChannelType,
                g.Group.GroupId
            }).Where(f => f.Count() > 1).Any();

            int entryNumber = 0;
            int currentResultPage = 0;
            int pageRowNumber = 0;
            int rowCounter = 0;
            // Stays 0 when focusTime is given. The first pass overwrites it if a matching read is
            // found, and otherwise page 0 and row 0 are used.
            int pageNumberWithFocusTime = !focusTime.HasValue ? fromRow / pageRowSize : 0;
            bool startFromFirstRow = false;

            //1. go throught the reader to determine what page has focusedTime
            if (focusTime.HasValue)
            {
                // Counts the entries of the reads before the match, so the match starts at row
                // numRowsTraversed. With pageRowSize 5 and reads of 4 entries each, a match on the
                // third read gives 8 rows traversed, so page 1 and row 3.
                int numRowsTraversed = 0;
                bool focusTimeFound = false; 
                while(!focusTimeFound && reader.ReadNext())
                {
                    if (reader.Current.Recorded >= focusTime)
                    {
                        focusTimeFound = true;
                        pageNumberWithFocusTime = numRowsTraversed / pageRowSize;
                        pageRowNumber = numRowsTraversed % pageRowSize;
                    }
                    numRowsTraversed += reader.Current.NumEntries;
                }
            }

            // A new reader restarts from the first read, because the first pass has consumed the
            // old one.
            reader = new GroupSampleReader(this);
            while (reader.ReadNext())
            {
                // Running total of entries through the current read, so entryNumber - 1 is the
                // zero-based index of the read's last entry.
                entryNumber += reader.Current.NumEntries;
                
                //2. check and increase resultpage when going through the df
                if ((entryNumber - 1) / pageRowSize > currentResultPage) //when page page is changing
                {
                    // Moves at most one page per read. rowCounter is how many of this read's
                    // entries spill onto the new page. With pageRowSize 5 and reads of 3 entries,
                    // the second read brings entryNumber to 6, which gives page 1 and rowCounter
                    // 1.
                    currentResultPage++; //we will increase resultPage when we start a new page
                    rowCounter = entryNumber % pageRowSize; //entries of the current read that fall onto the new page
                }

                //3. Add rows to either page with focustime or page after that.
                if(currentResultPage == pageNumberWithFocusTime)
                {
                    // Each read that reaches the target page is added whole, and its overlap with
                    // the previous page is trimmed just below.
                    AddTableRows(data, reader.Current, channelNamesSwitchExists);

                    //4. remove the rows at the beginning of the page that belong to the previous page
                    if (!startFromFirstRow && rowCounter > 0)
                    {
                        // Drops from the front the NumEntries - rowCounter rows counted to the
                        // previous page, which is 3 - 1 = 2 in the example above.
                        // startFromFirstRow limits this to the page's first read, because
                        // rowCounter keeps its last value on later reads.
                        data.RemoveRange(0, reader.Current.NumEntries - rowCounter);
                        startFromFirstRow = true;
                    }
                }
                else if(currentResultPage == pageNumberWithFocusTime + 1 && data.Count < pageRowSize) // If page after focusTime, then the page should be filled with data.
                {
                    // Rows from the following page top the page up while fewer than pageRowSize
                    // rows are held. The Take below cuts any excess from the last read added.
                    AddTableRows(data, reader.Current, channelNamesSwitchExists);
                }
            }

            TimeSeriesBasedData.TimeSeriesDataRows.AddRange(data.Take(pageRowSize));
            // Total entries over all reads, not the number of rows returned.
            TimeSeriesBasedData.NumDataPointRows = entryNumber;  //all time entries in df
            TimeSeriesBasedData.ResultPageNumber = pageNumberWithFocusTime;
            TimeSeriesBasedData.ResultRowNumber = pageRowNumber;
            // Must run after the rows are in TimeSeriesDataRows, because it rewrites their points.
            CompressDataPoints(TimeSeriesBasedData);
        }
        
        /// <summary>
        /// Adds one row per message first, then a single row with the read's data points, all
        /// stamped with the read's Recorded time. A read with no messages and no points adds
        /// nothing.
        /// </summary>
        private void AddTableRows(List<DataTableRowWithChannelInfo> htmlTableRows, GroupSampleReader.ReadResult crnt, bool channelNamesSwitchExists)
        {
            if (crnt.Messages != null && crnt.Messages.Count > 0)
            {
                htmlTableRows.AddRange(crnt.Messages.Select(x=> new DataTableRowWithChannelInfo() 
                    {
                        RowType = TimeSeriesRowType.Message,
                        Message = x,
                        Recorded = crnt.Recorded
                    })
                );
            }

            if (crnt.DataPoints != null && crnt.DataPoints.Count > 0)
            {
                
                var currentRow = GetListIncludingNullPoints(crnt, channelNamesSwitchExists);

                htmlTableRows.Add(new DataTableRowWithChannelInfo()
                {
                    RowType = TimeSeriesRowType.DataPoints,
                    DataPoints = currentRow.ToList(),
                    Recorded = crnt.Recorded
                });
            }
        }

        private void CompressDataPoints(TimeSeriesBasedData tsbd)
        {
            // Replaces each point's Mode object with an index into TimeSeriesBasedData.Modes and
            // clears Mode. Each distinct mode is then kept once in Modes, and the rows carry only
            // integers.
            foreach (DataTableRowWithChannelInfo dtrwci in tsbd.TimeSeriesDataRows)
            {
                if (dtrwci.DataPoints != null)
                {
                    foreach (ChannelDataPointWihChannelInfo cdpwci in dtrwci.DataPoints)
                    {
                        cdpwci.ModeReferenceId = GetModeId(cdpwci.Mode);
                        cdpwci.Mode = null;
                    }
                }
            }
        }

        /// <summary>
        /// Returns -1 for no mode. Otherwise returns the mode's position in Modes, appending it
        /// first when absent, with equality as IndexOf applies it to ChannelMode. Modes A, B, A
        /// give 0, 1, 0.
        /// </summary>
        private int GetModeId(ChannelMode mode)
        {
            if (mode == null)
            {
                return -1;
            }
            int indexOfMode = TimeSeriesBasedData.Modes.IndexOf(mode);
            if (indexOfMode == -1)
            {
                TimeSeriesBasedData.Modes.Add(mode);
                indexOfMode = TimeSeriesBasedData.Modes.IndexOf(mode);
            }
            return indexOfMode;
        }

        /// <summary>
        /// Produces one row aligned to the order of Channels. A channel that is a key in the read's
        /// DataPoints gets its value and mode. Otherwise, when channelNamesSwitchExists, values
        /// come from channels sharing its number, type and group id but carry this channel's
        /// labels. In any other case a placeholder with only the channel's identity is added.
        /// </summary>
        private List<ChannelDataPointWihChannelInfo> GetListIncludingNullPoints(GroupSampleReader.ReadResult readerCurrent, bool channelNamesSwitchExists)
        {
            List<ChannelDataPointWihChannelInfo> currentRow = new List<ChannelDataPointWihChannelInfo>();
            foreach(Channel chan in Channels)
            {
                //the exact channelId is found
                if(readerCurrent.DataPoints.ContainsKey(chan)) //this means there is at least one value point at this recording time
                {
                    ChannelDataPointWihChannelInfo point = new ChannelDataPointWihChannelInfo() 
                    {
                        Mode = readerCurrent.DataPoints[chan].Mode,
                        Recorded = readerCurrent.DataPoints[chan].Recorded,
                        Value = readerCurrent.DataPoints[chan].Value,
                        ValueText = readerCurrent.DataPoints[chan].ValueText,

                        ChannelNumber = chan.ChannelNumber,
                        ChannelName = chan.ChannelName,
                        ColoursUsed = chan.ColoursUsed,
                        ChannelUniqueId = chan.ChannelUniqueId,
                        ChannelType = chan.ChannelType,
                        ChannelSubType = chan.ChannelSubType                        
                    };   
                    
                    currentRow.Add(point);
                }
                else if(channelNamesSwitchExists) //the datapoints contains another channel id. change names is on. We need to check for possible changed names anyway
                {
                    // The matches include chan itself. Each matching channel present in DataPoints
                    // adds a point, so this branch can add several points for one channel, or
                    // none.
                    IEnumerable<Channel> channels = Channels.Where(c => c.ChannelNumber == chan.ChannelNumber && c.ChannelType == chan.ChannelType && c.Group.GroupId == chan.Group.GroupId);

                    if(channels.Any())
                    {
                        foreach(Channel item in channels) //most likely this will contain only one occurence
                        {
                            if(readerCurrent.DataPoints.ContainsKey(item))
                            {
                                ChannelDataPointWihChannelInfo point = new ChannelDataPointWihChannelInfo() 
                                {
                                    Mode = readerCurrent.DataPoints[item].Mode,
                                    Recorded = readerCurrent.DataPoints[item].Recorded,
                                    Value = readerCurrent.DataPoints[item].Value,
                                    ValueText = readerCurrent.DataPoints[item].ValueText,
                                    
                                    ChannelNumber = chan.ChannelNumber,
                                    ChannelName = chan.ChannelName,
                                    ColoursUsed = chan.ColoursUsed,
                                    ChannelUniqueId = chan.ChannelUniqueId,
                                    ChannelType = chan.ChannelType,
                                    ChannelSubType = chan.ChannelSubType
                                };
                                currentRow.Add(point);                                
                            }

                        }
                    }                
                }
                else //the datapoint is missing and needs to be marked as empty. 
                {
                    // ChannelType, ChannelSubType, Mode and the value stay at their defaults. The
                    // null Mode makes GetModeId return -1 later.
                    ChannelDataPointWihChannelInfo point = new ChannelDataPointWihChannelInfo() 
                    {   
                        ChannelNumber = chan.ChannelNumber,
                        ChannelName = chan.ChannelName,
                        ColoursUsed = chan.ColoursUsed,
                        ChannelUniqueId = chan.ChannelUniqueId
                    };

                    currentRow.Add(point);
                }

            }

            return currentRow;
        }

        /// <summary>
        /// Splits Channels, in their current order, into consecutive GroupSamples that each hold as
        /// many channels as fit. The width limit is floor((contentWidthAvailable - 60) / 0.7), so
        /// 760 gives 1000.
        /// </summary>
        public List<GroupSample> SplitChannels(int maxDataColumnsPerPage, int contentWidthAvailable)
        {
            double chartHtmlPaddingRight = 0.7;

            int chartHtmlPaddingLeft = 60;

            double dataColumnMaxWidth = Math.Floor((contentWidthAvailable - chartHtmlPaddingLeft) / chartHtmlPaddingRight);
            int dataColumnWidthSum;
            int totalDataColumns;
            // Starts as the same list as Channels. Skip below builds new lists, so Channels itself
            // is not changed.
            List<Channel> unaffectedChannels = Channels;
            List<GroupSample> result = new List<GroupSample>();
            while (unaffectedChannels.Count > 0)
            {
                // Holds measured widths, not character counts, and is recomputed for the remaining
                // channels on each pass.
                List<int> charCountPerChannel = unaffectedChannels.Select(c => GetLengthOfLongestUnbrokenString(c.ChannelName)).ToList();
                dataColumnWidthSum = 0;
                totalDataColumns = 0;
                // Counts the leading channels whose cumulative width stays at or below the limit.
                // Widths 400, 400, 300 against 1000 give sums 400, 800, 1100, so 2 columns.
                for (int i = 0; i < charCountPerChannel.Count; i++)
                {
                    dataColumnWidthSum += charCountPerChannel[i];
                    if (dataColumnWidthSum > dataColumnMaxWidth)
                    {
                        break;
                    }
                    else
                    {
                        totalDataColumns++;
                    }
                }
                // Takes at least one channel even when the first is wider than the limit or
                // maxDataColumnsPerPage is zero, so the loop always ends. Otherwise takes at most
                // maxDataColumnsPerPage.
                int itemCount = Math.Max(1, Math.Min(totalDataColumns, maxDataColumnsPerPage));
                List<Channel> takenChannels = unaffectedChannels.Take(itemCount).ToList();

                // Messages and Segments are the same list instances as this sample's. Start, End,
                // the group fields and TimeSeriesBasedData are left unset.
                result.Add(new GroupSample()
                {
                    DaylightSavings = DaylightSavings,
                    Messages = Messages,
                    Channels = takenChannels,
                    TimezoneOffset = TimezoneOffset,
                    Segments = Segments
                });

                unaffectedChannels = unaffectedChannels.Skip(itemCount).ToList();
            }
            
            return result;
        }

        /// <summary>
        /// Splits at spaces and dashes and returns the width of the widest run, truncated to int.
        /// For "Flow-Rate A" the runs are Flow, Rate and A. An empty name gives 0.
        /// </summary>
        private int GetLengthOfLongestUnbrokenString(string s)
        {
            //html uses text-wrap -> text will be broken at spaces and dashes, so we count the longest substring between those
            double longest = 0;
            string candidate = "";
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == ' ' || s[i] == '-')
                {
                    candidate = "";
                }
                else
                {
                    candidate += s[i];
                }
                // Measures each growing prefix of the current run, so the run's full width is the
                // last value taken for it.
                longest = Math.Max(longest, GetLength(candidate));
            }
            return (int)longest;
        }

        /// <summary>
        /// Measures rendered width with System.Drawing. The bitmap, graphics and font are
        /// disposed after each call. GDI+ runs only on Windows; elsewhere the width is Arial's average advance of
        /// half an em per character (4 pt is 16/3 px at 96 dpi).
        /// </summary>
        private float GetLength(string text)
        {
            if (!OperatingSystem.IsWindowsVersionAtLeast(6, 1))
            {
                // Six characters give 6 * 8 / 3 = 16.
                return text.Length * 8f / 3f;
            }
            //temporary draw box to measure the width of the text
            using (Image img = new Bitmap(1, 1))
            using (Graphics drawing = Graphics.FromImage(img))
            using (Font font = new Font("Arial", 4))
            {
                System.Drawing.SizeF size = drawing.MeasureString(text, font);
                return size.Width;
            }
        }

        public void SortMessages()
        {
            // Sorts ascending by Created. OrderBy is stable, so messages with equal Created keep
            // their order. The list is replaced, not sorted in place.
            Messages = Messages.OrderBy(x => x.Created).ToList();
        }

        /// <summary>
        /// Discards the existing Segments, and a null segmentScopes leaves an empty list. Each
        /// Segment across all scopes gives one GroupSampleSegment, in order.
        /// </summary>
        public void AddValueRanges(List<SegmentScope> segmentScopes)
        {
            Segments = new List<GroupSampleSegment>();
            
            if (segmentScopes != null)
            {
                foreach (SegmentScope ss in segmentScopes)
                {
                    foreach (Segment seg in ss.Segments)
                    {
                        Segments.Add(AddSegment(seg));
                    }
                }
            }
        }

        /// <summary>
        /// For each segment channel also found in Channels by ChannelUniqueId, picks up to two
        /// overlapping modes: one with UseAParsColour and one without. Each pick is the mode with
        /// the latest Start. Overlap means mode End &gt;= segment Start and mode Start &lt; segment
        /// End. For a 10:00 to 11:00 segment, modes 09:00–10:30 and 10:15–12:00 both qualify, and
        /// 10:15 wins.
        /// </summary>
        private GroupSampleSegment AddSegment(Segment segment)
        {
            List<GroupSampleValueRange> valueRanges = new List<GroupSampleValueRange>();
            
            foreach (var channel in segment.Channels)
            {
                var channelDetails = Channels.FirstOrDefault(x => x.ChannelUniqueId == channel.ChannelUniqueId);

                if (channelDetails != null)
                {
                    var normalMode = channelDetails.Modes
                        .Where(x => x.End >= segment.Start && x.Start < segment.End && x.UseAParsColour)
                        .OrderByDescending(x => x.Start).FirstOrDefault();
                    AppendMode(normalMode, valueRanges, channelDetails);

                    var abMode = channelDetails.Modes
                        .Where(x => x.End >= segment.Start && x.Start < segment.End && !x.UseAParsColour)
                        .OrderByDescending(x => x.Start).FirstOrDefault();
                    AppendMode(abMode, valueRanges, channelDetails);
                }
            }

            // GroupId comes from the first segment channel, or is null when the segment has none.
            return new GroupSampleSegment()
            {
                SegmentId = GetSegmentId(segment),
                GroupId = segment.Channels.Any() ? segment.Channels[0].Group.GroupId : null,
                Start = segment.Start,
                End = segment.End,
                ValueRanges = valueRanges,
                NormalInterval = segment.NormalInterval,
                AlternativeInterval = segment.AlternativeInterval
            };
        }

        /// <summary>
        /// Packs the start and end ticks, each as 8 bytes in the machine's byte order, into 16
        /// bytes and returns them as 24 Base64 characters. Segments with equal start and end get
        /// equal ids.
        /// </summary>
        private string GetSegmentId(Segment segment)
        {
            byte[] startTicksBytes = BitConverter.GetBytes(segment.Start.Ticks);
            byte[] endTicksBytes = BitConverter.GetBytes(segment.End.Ticks);

            byte[] combinedBytes = new byte[16];
            Array.Copy(startTicksBytes, 0, combinedBytes, 0, 8);
            Array.Copy(endTicksBytes, 0, combinedBytes, 8, 8);

            return Convert.ToBase64String(combinedBytes);
        }

        /// <summary>
        /// Inclusive absolute tolerance: 1.000005 and 1.00001 differ by 0.000005, so they match
        /// within 0.00001.
        /// </summary>
        private bool IsApproximately(double self, double other, double within)
        {
            return Math.Abs(self - other) <= within;
        }

        /// <summary>
        /// Ignores a null mode. Otherwise the channel joins an existing range with the same
        /// logarithmic flag, normal flag and units, and with span and zone limits within 0.00001.
        /// If no range matches, it starts a new one. Both colours take the mode's Color.
        /// </summary>
        private void AppendMode(ChannelMode mode, List<GroupSampleValueRange> valueRanges, Channel channel)
        {
            if (mode != null)
            {
                var channelDescription = new ChannelDescription()
                {
                    Active = channel.Active,
                    AlternativeColor = mode.Color,
                    ChannelName = channel.ChannelName,
                    ChannelNumber = channel.ChannelNumber,
                    ChannelType = channel.ChannelType,
                    Group = channel.Group,
                    NormalColor = mode.Color,
                    Units = channel.Units
                };

                const double epsilon = 0.00001;
                // Ranges built here are created with ContainsABChanges false, so they always pass
                // the last test.
                var existingRange = valueRanges.FirstOrDefault(x => 
                    x.IsLogarithmic == mode.Range.IsLogarithmic &&
                    x.IsNormal == mode.UseAParsColour && 
                    IsApproximately(x.SpanLow, mode.Range.SpanLow, epsilon) && 
                    IsApproximately(x.SpanHigh, mode.Range.SpanHigh, epsilon) &&
                    IsApproximately(x.ZoneLow, mode.Range.ZoneLow, epsilon) && 
                    IsApproximately(x.ZoneHigh, mode.Range.ZoneHigh, epsilon) && 
                    x.UnitsUsed == mode.Units &&
                    !x.ContainsABChanges);

                if (existingRange == null)
                {
                    valueRanges.Add(new GroupSampleValueRange()
                    {
                        Channels = new List<ChannelDescription>() { channelDescription },
                        IsLogarithmic = mode.Range.IsLogarithmic,
                        IsNormal = mode.UseAParsColour,
                        SpanHigh = mode.Range.SpanHigh,
                        SpanLow = mode.Range.SpanLow,
                        ZoneHigh = mode.Range.ZoneHigh,
                        ZoneLow = mode.Range.ZoneLow,
                        ContainsABChanges = false,
                        UnitsUsed = mode.Units
                    });
                }
                else
                {
                    existingRange.Channels.Add(channelDescription);
                }
            }
        }
    }
}
