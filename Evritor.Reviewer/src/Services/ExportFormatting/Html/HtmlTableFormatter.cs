/*
 * Turns chart exports, scheduled reports, audit logs, user-history logs and channel lists into
 * HTML table fragments, one string per printed page. Most entry points store their definition and
 * source data on the instance, point Subordinate at this instance, and then build rows: chart and
 * scheduled-report rows are read from a GroupSample through GroupSampleReader, audit rows come
 * from log entries, and cursor statistics come from the sample's segments. Each row carries an
 * estimated height, and the paging loops fill a page until the running height would pass
 * MaximumRowsPerPage, then wrap the page in a table whose header comes from a matching Render
 * method. The user-log and channel-list builders instead add a fixed allowance per row and start a
 * new page once a threshold is reached. Because the definitions are held in instance properties,
 * the internal methods read whichever definition the most recent entry point set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Domain.Exports;
using Evritor.Reviewer.Domain.GroupSamples;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.ExportFormatting.Html.Interfaces;
using Evritor.Reviewer.Services.ExportFormatting.Html.Models;
using Evritor.Reviewer.Services.Interfaces;

namespace Evritor.Reviewer.Services.ExportFormatting.Html;

/// <summary>
/// Date, duration, value and excursion-summary helpers called here without qualification
/// (GetDisplayDate, GetDisplayValue, GetDisplayDuration, GetChannelExcursionSummary and others) are
/// not defined in this class and are reached through the ExportFormatter base. Page and row
/// rendering methods are internal virtual and are called through Subordinate, so any of them can be
/// replaced by an instance that Subordinate points to.
/// </summary>
public class HtmlTableFormatter : ExportFormatter, IHtmlTableFormatter
{
    #region Constants
    /// <summary>
    /// Height, in row units, of one wrapped line of message text, multiplied by the line count in
    /// CalculateMessageRowHeight.
    /// </summary>
    private const float _cellWhitespace = 0.725f;
    /// <summary>
    /// Fixed height, in row units, added once to every message row in CalculateMessageRowHeight,
    /// whatever its line count.
    /// </summary>
    private const float _headerWhitespace = 0.236f;
    /// <summary>
    /// Also passed to the base constructor. A separate reference is kept because headers, labels,
    /// warnings and log types are translated directly in this class.
    /// </summary>
    private readonly ITranslations _translations;
    #endregion Constants

    #region Constructor
    public HtmlTableFormatter(ITranslations translations) : base(translations)
    {
        _translations = translations;
    }
    #endregion Constructor

    #region Properties
    /// <summary>
    /// Every page and row rendering call is routed through this property. The chart, log,
    /// scheduled-report, audit and cursor entry points set it to this instance before building, so
    /// the internal builders must not run before one of those entry points.
    /// </summary>
    internal HtmlTableFormatter Subordinate { get; set; }
    /// <summary>
    /// Set by GenerateTablePages, CreateAuditLogTablePages and CreateCursorStatsInfoTablePage. It
    /// is read by the chart, audit and cursor renderers and by AddDataPointRowInTable for the value
    /// language.
    /// </summary>
    internal ChartExportDefinition Definition { get; set; }
    /// <summary>
    /// Set only by GenerateLogReportTablePages. BuildLogReportTablePages reads it for the
    /// ShowTimeZone column width.
    /// </summary>
    internal LogReportDefinition LogReportDefinition { get; set; }
    /// <summary>
    /// Set by both scheduled-report entry points and read by the scheduled summary, excursion and
    /// message renderers.
    /// </summary>
    internal ScheduledReportDefinition ScheduledReportDefinition { get; set; }
    /// <summary>
    /// Indicators shown beside chart messages. A message row takes the Number of the first
    /// indicator holding a matching message.
    /// </summary>
    internal List<MessageIndicator> MessageIndicators { get; set; }
    /// <summary>
    /// The user-history logs paged by BuildLogReportTablePages. That method reads Logs.Logs by
    /// index, so it needs a non-null list.
    /// </summary>
    internal ElasticUserHistoryResponse Logs { get; set; }
    #endregion Properties

    #region Public HTML Methods
    /// <summary>
    /// Chart export entry point. It stores the definition and indicators, then returns the value
    /// and message table pages built by CreateTablePages.
    /// </summary>
    public List<string> GenerateTablePages(ChartExportDefinition exportDefinition, List<MessageIndicator> messageIndicators)
    {
        // Set all of the initial data
        Subordinate = this;
        Definition = exportDefinition;
        MessageIndicators = messageIndicators;
        return Subordinate.CreateTablePages();
    }

    /// <summary>
    /// Log report entry point. It stores the definition and logs, then returns pages of pre-built
    /// &lt;tr&gt; rows. Unlike the other builders, these pages carry no &lt;table&gt; wrapper.
    /// </summary>
    public List<string> GenerateLogReportTablePages(LogReportDefinition exportDefinition, ElasticUserHistoryResponse logs)
    {
        // Set all of the initial data
        Subordinate = this;
        LogReportDefinition = exportDefinition;
        Logs = logs;
        return Subordinate.BuildLogReportTablePages();
    }

    /// <summary>
    /// Returns an empty list when ReportConfig.IncludeLimits is false. Otherwise it returns the
    /// limits summary followed by the excursion detail pages.
    /// </summary>
    public List<string> GenerateScheduledReportSummary(ScheduledReportDefinition exportDefinition)
    {
        var tableSummaryPages = new List<string>();
        // Set all of the initial data
        Subordinate = this;
        ScheduledReportDefinition = exportDefinition;
        // Generate the summary table pages 
        if (exportDefinition.ReportConfig.IncludeLimits)
        {
            tableSummaryPages.AddRange(Subordinate.BuildManualScheduledReportTablePages());
        }
        return tableSummaryPages;
    }

    /// <summary>
    /// Returns an empty list when ReportConfig.IncludeMessages is false. The internal overload with
    /// no parameters tests the same flag again for each sample entry.
    /// </summary>
    public List<string> GenerateScheduledReportMessageTable(ScheduledReportDefinition exportDefinition)
    {
        var tablePages = new List<string>();
        // Set all of the initial data
        Subordinate = this;
        ScheduledReportDefinition = exportDefinition;
        // Generate the message table pages 
        if (exportDefinition.ReportConfig.IncludeMessages)
        {
            tablePages.AddRange(Subordinate.GenerateScheduledReportMessageTable());
        }
        return tablePages;
    }
    #endregion Public HTML Methods

    #region Protected and Internal Methods
    /// <summary>
    /// Builds the chart's table of values and messages. Each split sample is read entry by entry
    /// into DataTableRow objects, which RenderTablePages breaks into pages. A warning paragraph is
    /// then added at the front of the first page when values cannot be shown.
    /// </summary>
    internal virtual List<string> CreateTablePages()
    {
        var tablePages = new List<string>();
        // A sample prepared for the table is preferred. When SampleForTableOfValues is null, the
        // chart's own sample is used.
        var sample = Definition.SampleForTableOfValues ?? Definition.Sample;
        // True when the requested interval is flagged as unrenderable, or when values were
        // requested but no channel has a single data point. For example, IncludeValuesInTable true
        // with every channel's DataPoints empty sets it even though
        // CanRenderValuesTableAtRequestedSampleInterval is true.
        var displayCannotRenderValuesTableWarningMsg = !Definition.CanRenderValuesTableAtRequestedSampleInterval || (Definition.IncludeValuesInTable && !sample.Channels.Any(c => c.DataPoints.Count > 0));
        // With values included, the sample is divided by SplitChannels using MaxDataColumnsPerPage
        // and ContentWidth. Each resulting sample is read and paged separately, and its pages are
        // appended after the previous ones. Without values, the sample is kept whole.
        var splitSamples = Definition.IncludeValuesInTable
            ? sample.SplitChannels(Definition.MaxDataColumnsPerPage, Definition.ContentWidth)
            : [sample];
        foreach (var groupSample in splitSamples)
        {
            // The reader steps through the sample's recorded entries. Each Current exposes
            // Recorded, its Messages and a DataPoints dictionary keyed by channel.
            var reader = new GroupSampleReader(groupSample);
            var tableRows = new List<DataTableRow>();
            // Messages are added before the data point row for the same entry, so within one
            // timestamp the messages come first.
            while (reader.ReadNext())
            {
                // Add messages into our list
                if (Definition.IncludeMessagesInTable
                    && reader.Current.Messages != null 
                    && reader.Current.Messages.Count > 0)
                {
                    // One table row per message, with the row height estimated from the message
                    // length and AverageMessageCharactersPerLine.
                    tableRows.AddRange(reader.Current.Messages.Select(x => 
                    {
                        // The match is made against the unencoded message, field by field:
                        // content, creation milliseconds, type and group id. When no indicator
                        // holds such a message, the row's IndicatorNumber stays empty.
                        var messageIndicator = MessageIndicators.FirstOrDefault(y =>
                            y.Messages.Any(z => z.Content == x.Content && z.CreatedMilliseconds == x.CreatedMilliseconds && z.MessageType == x.MessageType && z.Group.GroupId == x.Group.GroupId));
                        // A new Message object holds the HTML-encoded text. x itself is not
                        // assigned to, and Message here carries only Content, Created, Group and
                        // MessageType.
                        var dataTableRow = new DataTableRow
                        {
                            Message = new Message
                            {
                                Content = WebUtility.HtmlEncode(x.Content),
                                Created = x.Created,
                                Group = x.Group,
                                MessageType = x.MessageType,
                            },
                            RowHeight = CalculateMessageRowHeight(x, Definition.AverageMessageCharactersPerLine),
                            Recorded = reader.Current.Recorded,
                            IndicatorNumber = messageIndicator == null ? string.Empty : messageIndicator.Number.ToString()
                        };
                        return dataTableRow;
                    }));
                }
                // Add data points into our list if we are including values and we don't have a warning message to display
                if (!displayCannotRenderValuesTableWarningMsg
                    && Definition.IncludeValuesInTable
                    && reader.Current.DataPoints != null
                    && reader.Current.DataPoints.Count > 0)
                {
                    // One entry per channel in groupSample order, with null where this entry has
                    // no point for that channel. This keeps the cells lined up with the header
                    // columns.
                    var dataPointToAdd = GetListIncludingNullPoints(reader, groupSample);
                    // Value rows always count as one row unit when paging, whatever their content.
                    tableRows.Add(new DataTableRow
                    {
                        DataPoints = dataPointToAdd.ToList(),
                        RowHeight = 1,
                        Recorded = reader.Current.Recorded
                    });
                }
            }

            // RenderTablePages yields its pages lazily. AddRange consumes them here, while
            // Definition and Subordinate still hold this export's settings.
            tablePages.AddRange(Subordinate.RenderTablePages(tableRows, groupSample));
        }

        // Message rows were still collected above, so the warning appears above any message pages
        // rather than replacing them.
        if (displayCannotRenderValuesTableWarningMsg)
        {
            // When values were not requested, the warning text is empty. Only the
            // unrenderable-interval flag can bring this branch about in that case, and nothing
            // visible is added.
            var cannotPrintValuesMessage = Definition.IncludeValuesInTable
                ? $"<p style=\"border: 2px; border-style: solid; border-color: #FF0000; padding: 1em; text-align: center; font-size: 1.2em; color: #FF0000;\"> {_translations.Translate(TranslationKey.CannotPrintTableOfValuesAtRequestedSampleInterval, Definition.Language)}</p>"
                : "";
            // With no rows at all, the warning becomes the only page. Otherwise it is prepended to
            // the HTML of the first page so that no extra page is created.
            if (tablePages.Count == 0)
            {
                tablePages.Add(cannotPrintValuesMessage);
            }
            else
            {
                tablePages[0] = cannotPrintValuesMessage + tablePages[0];
            }
        }

        return tablePages;
    }

    /// <summary>
    /// Builds the limits section of a scheduled report: excursion data is collected for
    /// ScheduledReportDefinition, and the summary table and the paged detail rows are then
    /// rendered.
    /// </summary>
    internal virtual List<string> BuildManualScheduledReportTablePages()
    {
        var tablePages = new List<string>();
        // Gives both the individual excursions and the per-channel summary list used by
        // RenderScheduledReportTablePages.
        var excursionInfo = GetChannelExcursionSummary(ScheduledReportDefinition);
        tablePages.AddRange(Subordinate.RenderScheduledReportTablePages(excursionInfo.Excursions, excursionInfo.ChannelExcursionSummaryList));
        return tablePages;
    }

    /// <summary>
    /// Builds the message table of a scheduled report from ScheduledReportDefinition.Sample, paging
    /// it with that definition's MaximumRowsPerPage.
    /// </summary>
    internal virtual List<string> GenerateScheduledReportMessageTable()
    {
        var tablePages = new List<string>();
        var groupSample = ScheduledReportDefinition.Sample;
        // When no channel has any data point, no message pages are produced, even if the sample
        // holds messages.
        if (!groupSample.Channels.Any(c => c.DataPoints.Count > 0)) { return tablePages; }

        var reader = new GroupSampleReader(groupSample);
        var tableRows = new List<DataTableRow>();
        while (reader.ReadNext())
        {
            // Add messages into our list
            if (ScheduledReportDefinition.ReportConfig.IncludeMessages
                && reader.Current.Messages != null
                && reader.Current.Messages.Count > 0)
            {
                // Message rows here never get an indicator number, unlike the chart path.
                tableRows.AddRange(reader.Current.Messages.Select(x => 
                {
                    // Unlike the chart path, which builds a new Message, the encoded text is
                    // written back to x.Content, and x itself becomes the row's Message.
                    x.Content = WebUtility.HtmlEncode(x.Content);
                    return new DataTableRow
                    {
                        Message = x,
                        RowHeight = CalculateMessageRowHeight(x, ScheduledReportDefinition.AverageMessageCharactersPerLine),
                        Recorded = reader.Current.Recorded,
                        IndicatorNumber = string.Empty
                    };
                }));
            }
        }
        // Every row here is a message row, so the page header is the single Messages column from
        // RenderScheduledReportMessagesHeader.
        tablePages.AddRange(Subordinate.RenderScheduledReportMessagesPages(tableRows, ScheduledReportDefinition.Sample));

        return tablePages;
    }

    /// <summary>
    /// Pages the user-history logs by a running length estimate. Each log adds a base allowance
    /// plus extra for long description or reason text, and a page is closed once the total reaches
    /// maxPageAllowance.
    /// </summary>
    internal virtual List<string> BuildLogReportTablePages()
    {
        var tablePages = new List<string>();
        // Characters per extra line for the reason text.
        var maxMessageLength = 62;
        // Characters per extra line for the description text.
        var prefixMessageLength = 45;
        // Allowance for a log row with no wrapped text.
        var rowLength = 17;
        // Allowance added for each extra wrapped line, counted from whichever of description or
        // reason needs more lines.
        var additionaleRowLength = 11;
        // the initial display export page includes the export name and generated date so we need to leave some extra room for these.   
        var maxPageAllowance = 568;
        var messageChunks = new List<string>();
        double currentLength = 0;
        foreach (var log in Logs.Logs)
        {
            // Enum.Parse throws when LogType is not the name of a TranslationKey member, and that
            // stops the whole report.
            var translatedMessage = Enum.Parse(typeof(TranslationKey), log.LogType);
            var translatedLogType = _translations.Translate((TranslationKey)translatedMessage, "none");
            var description = log.Description;
            var reason = log.ReasonDiff;
            // Integer division gives whole extra lines. For example, a 100-character description
            // gives 100 / 45 = 2, and a 130-character reason gives 130 / 62 = 2, so this log adds
            // 17 + 2 * 11 = 39.
            var descriptionRows = description.Length / prefixMessageLength;
            var reasonRows = reason.Length / maxMessageLength;
            currentLength += rowLength + (Math.Max(descriptionRows, reasonRows) * additionaleRowLength);
            // One <tr> with six fixed-width cells. The date column widens from 110px to 160px when
            // ShowTimeZone is set. The date uses the invariant culture with
            // GlobalDateFormats.LongFormatNoMs.
            var logString =
                $"<tr><td style=\"width: 120px;\">{WebUtility.HtmlEncode(log.UserId?.ToString())}</td>" +
                $"<td style=\"width: {(LogReportDefinition.ShowTimeZone ? 160 : 110)}px;\">{log.Date.DateTime.ToString(GlobalDateFormats.LongFormatNoMs, CultureInfo.InvariantCulture)}</td>" +
                $"<td style=\"width: 100px;\">{translatedLogType}</td>" +
                $"<td style=\"width: 220px;\">{WebUtility.HtmlEncode(log.Description)}</td>" +
                $"<td style=\"width: 80px;\">{WebUtility.HtmlEncode(log.IpFrom?.ToString())}</td>" +
                $"<td style=\"width: 250px;\">{WebUtility.HtmlEncode(reason)}</td></tr>";

            // The length already includes the current log, so the log that crosses the threshold
            // closes the previous page and becomes the first row of the next one. The count
            // restarts at zero, not at this log's own allowance.
            if (currentLength >= maxPageAllowance)
            {
                tablePages.Add(string.Join("", messageChunks));
                messageChunks = [];
                currentLength = 0;
            }

            messageChunks.Add(logString);
            // The last page is written only when a log whose Id equals the Id of the final log is
            // reached. With an empty Logs list, no page is produced at all.
            var hasMoreToAdd = log.Id != Logs.Logs[Logs.Logs.Count - 1].Id;

            if (!hasMoreToAdd)
            {
                tablePages.Add(string.Join("", messageChunks));
            }
        }
        return tablePages;
    }

    /// <summary>
    /// Pages the channel list of a group, one row per channel, using a running length estimate
    /// against a threshold of six times ContentHeight. This method does not set Subordinate or
    /// Definition and reads only its own argument.
    /// </summary>
    public List<string> GenerateChannelListTablePages(ChannelListExportDefinition channelListExportDefinition)
    {
        // For example, a ContentHeight of 100 allows a total of 600 before a new page starts.
        var maxPageAllowance = channelListExportDefinition.ContentHeight * 6;
        var tablePages = new List<string>();
        var channelRows = new List<string>();
        double currentLength = 0;
        int maxCharsPerLine = 45;
        // Channels are taken in the group's order. The last one is found by ChannelUniqueId at the
        // end of the loop.
        foreach(var channel in channelListExportDefinition.Group.Channels)
        {
            // Point property colours replace the channel's normal and alternative colours only
            // when the export asks for them and the channel has them enabled. The two colours are
            // drawn as two squares side by side.
            var colorA = channelListExportDefinition.UsePointProperties && channel.PointProperties.EnablePointPropsChangeColor
                    ? channel.PointProperties.PointPropsColorA
                    : channel.NormalColor;
            var colorB = channelListExportDefinition.UsePointProperties && channel.PointProperties.EnablePointPropsChangeColor
                ? channel.PointProperties.PointPropsColorB
                : channel.AlternativeColor;
            var channelType = string.Empty;
            // Channel types other than these four leave the type cell empty.
            switch (channel.ChannelType)
            {
                case ChannelType.Real:
                    channelType = _translations.Translate(TranslationKey.RealChannel, channelListExportDefinition.Language);
                    break;
                case ChannelType.Derived:
                    channelType = _translations.Translate(TranslationKey.DerivedChannel, channelListExportDefinition.Language);
                    break;
                case ChannelType.Totaliser:
                    channelType = _translations.Translate(TranslationKey.TotaliserChannel, channelListExportDefinition.Language);
                    break;
                case ChannelType.Counter:
                    channelType = _translations.Translate(TranslationKey.CounterChannel, channelListExportDefinition.Language);
                    break;
            }

            var tableRow =
                $"<tr><td style=\"text-align: center; max-width: 120px;\">{channel.ChannelNumber}</td>" +
                $"<td>{WebUtility.HtmlEncode(channel.ChannelName)}</td>" +
                $"<td><span style=\"color:{colorA};\">&#9632;</span><span style=\"color:{colorB};\">&#9632;</span></td>" +
                $"<td>{WebUtility.HtmlEncode(channel.Units)}</td>" +
                $"<td>{channelType}</td>";

            // Custom groups mix channels from several groups, so two extra cells show each
            // channel's own group and instrument name.
            if (channelListExportDefinition.Group.IsCustomGroup)
            {
                tableRow += $"<td>{WebUtility.HtmlEncode(channel.Group.GroupName)}</td><td>{WebUtility.HtmlEncode(channel.Group.Instrument.InstrumentName)}</td>";
            }

            tableRow += "</tr>";

            // Names of up to 44 characters count as one line, and longer names add one line per 45
            // characters. For example, a 100-character name gives 100 / 45 = 2 lines, so the row
            // adds 17 + 2 * 10 = 37, while a short name adds 27.
            var namingMaxString = channel.ChannelName.Length / maxCharsPerLine;
            var currentRowCount = Math.Max(namingMaxString, 1);

            currentLength += 17 + (currentRowCount * 10);

            // As in the log report, the channel that reaches the threshold starts the new page,
            // and the running total restarts at zero.
            if (currentLength >= maxPageAllowance)
            {
                tablePages.Add(string.Join("", channelRows));
                channelRows = new List<string>();
                currentLength = 0;
            }

            channelRows.Add(tableRow);

            // The final page is written when the channel whose ChannelUniqueId matches the last
            // channel's is reached. An empty channel list returns no pages.
            var hasMoreLogs = channel.ChannelUniqueId != channelListExportDefinition.Group.Channels[channelListExportDefinition.Group.Channels.Count - 1].ChannelUniqueId;
            if (!hasMoreLogs)
            {
                tablePages.Add(string.Join("", channelRows));
            }
        }
        return tablePages;
    }

    /// <summary>
    /// Audit log entry point. Each log entry becomes a message row dated at its entry date, and the
    /// rows are paged by RenderAuditLogTablePages using the chart definition's row limit and date
    /// settings.
    /// </summary>
    public async Task<List<string>> CreateAuditLogTablePages(ChartExportDefinition exportDefinition, List<ElasticUserHistory> auditLogs)
    {
        // Both arguments are required. Either one being null throws before any state is changed.
        if (exportDefinition == null || auditLogs == null)
        {
            throw new ArgumentNullException("Missing argument");
        }

        // Set all of the initial data
        Subordinate = this;
        Definition = exportDefinition;

        var tablePages = new List<string>();

        var tableRows = new List<DataTableRow>();
        // The description is HTML-encoded once here. RenderAuditLogRows writes Content as it is.
        foreach (var auditLog in auditLogs)
        {
            var message = new Message 
            { 
                Created = auditLog.Date.DateTime,
                Content = WebUtility.HtmlEncode(auditLog.Description)
            };
            var dataTableRow = new DataTableRow
            {
                Message = message,
                RowHeight = CalculateMessageRowHeight(message, Definition.AverageMessageCharactersPerLine),
                Recorded = auditLog.Date.DateTime,
                IndicatorNumber = string.Empty
            };
            tableRows.Add(dataTableRow);
        }

        // The lazy iterator is consumed here while Definition still belongs to this export.
        tablePages.AddRange(Subordinate.RenderAuditLogTablePages(tableRows));

        return tablePages;
    }

    /// <summary>
    /// Yields one audit table per page, each with its own header row from RenderAuditLogHeader.
    /// </summary>
    internal virtual IEnumerable<string> RenderAuditLogTablePages(List<DataTableRow> tableRows)
    {
        var startIndex = 0;
        while (startIndex < tableRows.Count)
        {
            double rowCount = 0;
            // TakeWhile stops at the first row that would push the running height past
            // MaximumRowsPerPage. A single row taller than the page limit on its own is placed
            // on a page of its own.
            var pageOfTableRows = tableRows.Skip(startIndex) // skip any rows that are already in a page
                .TakeWhile(x => // include as many rows as possible without going
                    // over the maximum number of rows allowed on a page
                { rowCount += x.RowHeight;
                    return rowCount <= Definition.MaximumRowsPerPage;
                }).ToList();
            // When TakeWhile returns nothing, the first remaining row is taller than the page
            // limit by itself. Forcing it onto a page of its own keeps startIndex advancing, so
            // the loop ends.
            if (pageOfTableRows.Count == 0) { pageOfTableRows.Add(tableRows[startIndex]); }
            startIndex += pageOfTableRows.Count;

            // The page's rows are rendered with the translated date and audit headers in a single
            // table.
            yield return $"<table><thead>{Subordinate.RenderAuditLogHeader()}</thead>" + $"<tbody>{Subordinate.RenderAuditLogRows(pageOfTableRows)}</tbody></table>";
        }
    }

    /// <summary>
    /// Pages chart rows for one split sample. The header and rows both take groupSample, so the
    /// column count matches that sample's channels.
    /// </summary>
    internal virtual IEnumerable<string> RenderTablePages(List<DataTableRow> tableRows, GroupSample groupSample)
    {
        var startIndex = 0;
        while (startIndex < tableRows.Count)
        {
            double rowCount = 0;
            // Same paging rule as the audit log pages. Value rows count as height 1 and message
            // rows use their estimated height. A single row taller than MaximumRowsPerPage
            // is placed on a page of its own.
            var pageOfTableRows = tableRows.Skip(startIndex) // skip any rows that are already in a page
                .TakeWhile(x => // include as many rows as possible without going
                    // over the maximum number of rows allowed on a page
                { rowCount += x.RowHeight;
                    return rowCount <= Definition.MaximumRowsPerPage;
                }).ToList();
            // For example, with MaximumRowsPerPage 20, eighteen value rows of height 1 followed by
            // a message of height 2.411 give 20.411 at the message. The page therefore ends after
            // the eighteenth row, and the message opens the next page.
            if (pageOfTableRows.Count == 0) { pageOfTableRows.Add(tableRows[startIndex]); }
            startIndex += pageOfTableRows.Count;

            // Every page repeats the header, so each printed page shows the column titles.
            yield return $"<table><thead>{Subordinate.RenderHeader(groupSample)}</thead>"
                            + $"<tbody>{Subordinate.RenderRows(pageOfTableRows, groupSample)}</tbody></table>";
        }
    }

    /// <summary>
    /// Pages the scheduled report's message rows using ScheduledReportDefinition rather than
    /// Definition.
    /// </summary>
    internal virtual IEnumerable<string> RenderScheduledReportMessagesPages(List<DataTableRow> tableRows, GroupSample groupSample)
    {
        var startIndex = 0;
        while (startIndex < tableRows.Count)
        {
            double rowCount = 0;
            // Same paging rule, checked against the scheduled report's MaximumRowsPerPage. A
            // single row taller than that limit is placed on a page of its own.
            var pageOfTableRows = tableRows.Skip(startIndex) // skip any rows that are already in a page
                .TakeWhile(x => // include as many rows as possible without going
                    // over the maximum number of rows allowed on a page
                {
                    rowCount += x.RowHeight;
                    return rowCount <= ScheduledReportDefinition.MaximumRowsPerPage;
                }).ToList();
            // A single message taller than the limit is placed alone on a page, which keeps the
            // loop advancing.
            if (pageOfTableRows.Count == 0) { pageOfTableRows.Add(tableRows[startIndex]); }
            startIndex += pageOfTableRows.Count;

            yield return $"<table><thead>{Subordinate.RenderScheduledReportMessagesHeader(groupSample)}</thead>"
                            + $"<tbody>{Subordinate.RenderScheduledReportMessageRows(pageOfTableRows, groupSample)}</tbody></table>";
        }
    }

    /// <summary>
    /// The first page carries the summary table and a Details heading before the excursion table,
    /// so it takes fewer excursion rows than later pages.
    /// </summary>
    internal virtual IEnumerable<string> RenderScheduledReportTablePages(List<DataExcursion> excursions, List<ChannelExcursionSummary> channelExcursionSummaries)
    {
        var summaryHeader = Subordinate.RenderScheduledReportSummaryTable(channelExcursionSummaries);
        // The summary costs one row per channel plus seven for its headings and header row. For
        // example, 5 channels with a limit of 40 leave 40 - 12 = 28 excursion rows on the first
        // page.
        var summaryHeaderRowsAllowance = channelExcursionSummaries.Count + 7;

        // With no excursions, only the summary is returned. That is an empty string when the
        // summary list is empty too.
        if (excursions.Count == 0)
        {
            yield return summaryHeader;
            yield break;
        }

        var startIndex = 0;
        var firstPage = true;
        while (startIndex < excursions.Count)
        {
            double rowCount = 0;
            // Only the first page is reduced by the summary allowance. Later pages use the full
            // limit.
            var maxRowsForThisPage = firstPage
                ? ScheduledReportDefinition.MaximumRowsPerPage - summaryHeaderRowsAllowance
                : ScheduledReportDefinition.MaximumRowsPerPage;

            // Each excursion counts as exactly one row. If the summary uses up the whole first
            // page, this list is empty and the first page carries the summary over an empty
            // details table.
            var pageOfExursions = excursions
                .Skip(startIndex)
                .TakeWhile(x => { rowCount += 1; return rowCount <= maxRowsForThisPage; })
                .ToList();
            startIndex += pageOfExursions.Count;

            // The flag is cleared on the first pass even when no excursions fitted, so the next
            // pass uses the full row limit.
            if (firstPage)
            {
                firstPage = false;
                yield return $"{summaryHeader}<h2 style=\"margin-top:12px;\">{_translations.Translate(TranslationKey.Details, ScheduledReportDefinition.Language)}</h2>"
                                + $"<table><thead>{Subordinate.RenderScheduledReportHeader()}</thead>"
                                + $"<tbody>{Subordinate.RenderScheduledReportRows(pageOfExursions)}</tbody></table>";
            }
            else
            {
                yield return $"<table><thead>{Subordinate.RenderScheduledReportHeader()}</thead>"
                                + $"<tbody>{Subordinate.RenderScheduledReportRows(pageOfExursions)}</tbody></table>";
            }
        }
    }
    /// <summary>
    /// Builds the summary heading, the report period, the sample interval and the per-channel
    /// excursion table. It returns an empty string when there are no summaries.
    /// </summary>
    internal virtual string RenderScheduledReportSummaryTable(List<ChannelExcursionSummary> channelExcursionSummaries)
    {
        if (channelExcursionSummaries.Count == 0) { return string.Empty; }

        // The start and end are shown without milliseconds, using the sample's daylight saving and
        // time zone offset.
        var formattedStart = GetDisplayDateNoMilliseconds(
            ScheduledReportDefinition.Start, 
            ScheduledReportDefinition.Sample.DaylightSavings,
            ScheduledReportDefinition.Sample.TimezoneOffset
        );
        var formattedEnd = GetDisplayDateNoMilliseconds(
            ScheduledReportDefinition.End,
            ScheduledReportDefinition.Sample.DaylightSavings,
            ScheduledReportDefinition.Sample.TimezoneOffset
        );
        // Four non-breaking spaces separate the interval text from the period text in the same
        // heading.
        var sampleIntervalText = "&nbsp;&nbsp;&nbsp;&nbsp;";
        // A zero interval means raw data. The value placeholder gets the raw-data text, and the
        // unit placeholder is removed.
        if (ScheduledReportDefinition.SampleInterval == 0)
        {
            sampleIntervalText += _translations.Translate(TranslationKey.SampleInterval, ScheduledReportDefinition.Language)
                .Replace("%SIV%", _translations.Translate(TranslationKey.TableSampleIntervalRawData, ScheduledReportDefinition.Language))
                .Replace("%SIT%", string.Empty);
        }
        else
        {
            // The first element is the interval value and the second its unit. The unit is
            // translated separately before both placeholders are filled.
            var sampleIntervals = SampleInterval.GetSampleInterval(ScheduledReportDefinition.SampleInterval);
            var units = sampleIntervals[0];
            var translatedUnit = GetSampleUnitsTranslated(sampleIntervals[1], ScheduledReportDefinition.Language);

            sampleIntervalText += _translations.Translate(TranslationKey.SampleInterval, ScheduledReportDefinition.Language)
                .Replace("%SIV%", units)
                .Replace("%SIT%", translatedUnit);
        }

        // The translated ReportFromTo text has its %start% and %end% placeholders replaced with
        // the formatted dates.
        return 
        $"<h2>{_translations.Translate(TranslationKey.Summary, ScheduledReportDefinition.Language)}</h2>"
        + $"<h2>{_translations.Translate(TranslationKey.ReportFromTo, ScheduledReportDefinition.Language)
            .Replace("%start%", formattedStart)
            .Replace("%end%", formattedEnd)
        }{sampleIntervalText}</h2>"
        + $"<table><thead>{Subordinate.RenderScheduledReportSummaryHeader()}</thead>"
        + $"<tbody>{Subordinate.RenderScheduledReportSummaryRows(channelExcursionSummaries)}</tbody></table>";
    }
    /// <summary>
    /// Builds the chart table header. With values, it has a date column and one column per channel,
    /// coloured by the channel's first mode. Without values, it has one Messages heading spanning
    /// all channel columns. When IncludeHeaders is false, it is empty.
    /// </summary>
    internal virtual string RenderHeader(GroupSample groupSample)
    {
        var sb = new StringBuilder();
        if (Definition.IncludeHeaders)
        {
            if (Definition.IncludeValuesInTable)
            {
                sb.Append("<tr><th>" + _translations.Translate(TranslationKey.PrintTableHeaderDateTime, Definition.Language) + "</th>");
                foreach (var channel in groupSample.Channels)
                {
                    var units = (channel.Units != string.Empty || channel.Units == " ") ? "(" + WebUtility.HtmlEncode(channel.Units) + ")" : string.Empty;
                    // Names are HTML-encoded. The colour comes from the first mode and is empty
                    // when the channel has no modes.
                    sb.Append($"<th class=\"data-column\" style=\"color:{channel.Modes.FirstOrDefault()?.Color};\"><div>&#9632; <span>{WebUtility.HtmlEncode(channel.ChannelName)} {units}</span></div></th>");
                }
            }
            else
            {
                // No date heading is written in this branch, although RenderRows can still add a
                // date cell to each row.
                sb.Append($"<th class=\"data-column\" colspan=\"{groupSample.Channels.Count}\">{_translations.Translate(TranslationKey.CsvHeaderMessages, Definition.Language)}</th>");
            }
            sb.Append("</tr>");
        }

        return sb.ToString();
    }

    /// <summary>
    /// A single Messages column, matching the one message cell written per row by
    /// RenderScheduledReportMessageRows.
    /// </summary>
    internal virtual string RenderScheduledReportMessagesHeader(GroupSample groupSample)
    {
        var sb = new StringBuilder();
        sb.Append($"<tr><th>{_translations.Translate(TranslationKey.CsvHeaderMessages, ScheduledReportDefinition.Language)}</th></tr>");
        return sb.ToString();
    }

    /// <summary>
    /// A date column and an audit text column. Nothing is written when the chart definition turns
    /// headers off.
    /// </summary>
    internal virtual string RenderAuditLogHeader()
    {
        var sb = new StringBuilder();
        if (Definition.IncludeHeaders)
        {
                sb.Append("<tr><th>" + _translations.Translate(TranslationKey.PrintTableHeaderDateTime, Definition.Language) + "</th>" +
                          "<th class=\"data-column\">" +  _translations.Translate(TranslationKey.AuditLogHeader, Definition.Language) + "</th></tr>");
        }

        return sb.ToString();
    }
    /// <summary>
    /// Eight columns in the same order as the cells written by RenderScheduledReportRows.
    /// </summary>
    internal virtual string RenderScheduledReportHeader()
    {
        var sb = new StringBuilder();
        sb.Append($"<tr><th>{_translations.Translate(TranslationKey.Channel, ScheduledReportDefinition.Language)}</th>" +
                        $"<th>{_translations.Translate(TranslationKey.Start, ScheduledReportDefinition.Language)}</th>" +
                        $"<th>{_translations.Translate(TranslationKey.End, ScheduledReportDefinition.Language)}</th>" +
                        $"<th>{_translations.Translate(TranslationKey.Duration, ScheduledReportDefinition.Language)}</th>" +
                        $"<th>{_translations.Translate(TranslationKey.Type, ScheduledReportDefinition.Language)}</th>" +
                        $"<th>{_translations.Translate(TranslationKey.LowLimit, ScheduledReportDefinition.Language)}</th>" +
                        $"<th>{_translations.Translate(TranslationKey.HighLimit, ScheduledReportDefinition.Language)}</th>" +
                        $"<th>{_translations.Translate(TranslationKey.MinMaxValue, ScheduledReportDefinition.Language)}</th>");
        
        return sb.ToString();
    }

    /// <summary>
    /// Three columns matching RenderScheduledReportSummaryRows: channel, excursion count and total
    /// duration.
    /// </summary>
    internal virtual string RenderScheduledReportSummaryHeader()
    {
        var sb = new StringBuilder();
        sb.Append($"<tr><th>{_translations.Translate(TranslationKey.Channel, ScheduledReportDefinition.Language)}</th>" +
                        $"<th>{_translations.Translate(TranslationKey.NumberOfExcursions, ScheduledReportDefinition.Language)}</th>" +
                        $"<th>{_translations.Translate(TranslationKey.Duration , ScheduledReportDefinition.Language)}</th>");
        
        return sb.ToString();
    }

    /// <summary>
    /// One row per excursion. The start and end use the sample's daylight saving, time zone offset
    /// and date format setting, and the remaining values are written as they are.
    /// </summary>
    internal virtual string RenderScheduledReportRows(List<DataExcursion> excursions)
    {
        var sb = new StringBuilder();
        foreach (var excursion in excursions)
        {
            sb.Append($"<tr><td>{WebUtility.HtmlEncode(excursion.Channel.ChannelName)}</td>");
            sb.Append($"<td>{GetDisplayDate(excursion.Start, ScheduledReportDefinition.Sample.DaylightSavings, 
                                                ScheduledReportDefinition.Sample.TimezoneOffset, ScheduledReportDefinition.UseDateTimeStringFormat)}</td>");
            sb.Append($"<td>{GetDisplayDate(excursion.End, ScheduledReportDefinition.Sample.DaylightSavings, 
                                                ScheduledReportDefinition.Sample.TimezoneOffset, ScheduledReportDefinition.UseDateTimeStringFormat)}</td>");
            sb.Append($"<td>{excursion.Duration}</td>");
            sb.Append($"<td>{excursion.Type}</td>");
            sb.Append($"<td>{excursion.LowerLimit}</td>");
            sb.Append($"<td>{excursion.UpperLimit}</td>");
            sb.Append($"<td>{excursion.MinMaxValue}</td></tr>");
        }

        return sb.ToString();
    }

    /// <summary>
    /// One row per channel with its excursion count and total excursion time.
    /// </summary>
    internal virtual string RenderScheduledReportSummaryRows(List<ChannelExcursionSummary> excursions)
    {
        var sb = new StringBuilder();
        foreach (var excursion in excursions)
        {
            sb.Append($"<tr><td>{WebUtility.HtmlEncode(excursion.Channel.ChannelName)}</td>");
            sb.Append($"<td>{excursion.NumberOfExcursions}</td>");
            // The duration runs from zero to TotalExcursionsDuration, so the cell shows the total
            // itself.
            sb.Append($"<td>{GetDisplayDuration(0, excursion.TotalExcursionsDuration, ScheduledReportDefinition)}</td></tr>");
        }

        return sb.ToString();
    }

    /// <summary>
    /// The date is shown with milliseconds, using the chart definition's date settings. The message
    /// content was encoded when the row was built.
    /// </summary>
    internal virtual string RenderAuditLogRows(List<DataTableRow> tableRows)
    {
        var sb = new StringBuilder();
        foreach (var row in tableRows)
        {
            sb.Append($"<tr><td>{GetDisplayDate(row.Recorded, Definition.Sample.DaylightSavings, 
                                                Definition.Sample.TimezoneOffset, Definition.UseDateTimeStringFormat)}</td>");
            sb.Append($"<td class=\"message\">{row.Message.Content}</td></tr>");
        }
        
        return sb.ToString();
    }

    /// <summary>
    /// Writes each row's date cell, message cell and value cells. Which date cell appears depends
    /// on whether values are included and whether the message carries its own date.
    /// </summary>
    internal virtual string RenderRows(List<DataTableRow> tableRows, GroupSample groupSample)
    {
        var sb = new StringBuilder();
        // Milliseconds are shown only when PrintDetailSettings holds a ShowMilliseconds entry set
        // to true.
        var includeMilliseconds = Definition.PrintDetailSettings.Any(x => x.Key == "ShowMilliseconds" && x.Value == true);
        foreach (var row in tableRows)
        {
            var isDataPoint = row.DataPoints != null;
            var isMessage = row.Message != null;
            // Both forms are formatted for every row, and includeMilliseconds chooses which one is
            // written.
            var recordTime = GetDisplayDate(row.Recorded, Definition.Sample.DaylightSavings, Definition.Sample.TimezoneOffset, Definition.UseDateTimeStringFormat);
            var recordedTime = GetDisplayDateNoMilliseconds(row.Recorded, Definition.Sample.DaylightSavings, Definition.Sample.TimezoneOffset);
            
            // With values included, a value row gets its date only when at least one point has a
            // value. A row with no values instead starts with the data gap cell written further
            // down.
            if (Definition.IncludeValuesInTable)
            {
                if (isDataPoint)
                {
                    if (!row.DataPoints.All(dp => dp == null || dp.Value == null || !dp.Value.HasValue))
                    {
                        sb.Append(includeMilliseconds ? "<tr><td>" + recordTime + "</td>"
                                                        : "<tr><td>" + recordedTime + "</td>");
                    }
                }
                else if (isMessage)
                {
                    // Messages flagged as possibly lacking a date get the time cell, and the rest
                    // get a blank cell so their columns still line up.
                    if (row.Message.MessageMightNotContainADate)
                    {
                        sb.Append(includeMilliseconds ? "<tr><td>" + recordTime + "</td>" 
                                                        : "<tr><td>" + recordedTime + "</td>");
                    }
                    else
                    {
                        sb.Append("<tr><td>&nbsp;</td>");
                    }
                }
            }
            else if (tableRows.Any(row => row.Message.MessageMightNotContainADate))
            {
                // When values are excluded, a date column is written only if some row on this page
                // has a message flagged as possibly lacking a date. Other rows on that page then
                // get a blank cell.
                if (isMessage && row.Message.MessageMightNotContainADate)
                {
                    sb.Append(includeMilliseconds ? "<tr><td>" + recordTime + "</td>" 
                                                    : "<tr><td>" + recordedTime + "</td>");
                }
                else
                {
                    sb.Append("<tr><td>&nbsp;</td>");
                }
            }

            // Alarm or fail messages take priority over the annotation style. The message spans
            // one column per channel of the sample.
            if (isMessage)
            {
                var messageClass = row.Message.IsAlarmOrFail ? "alarm-message" 
                                    : (row.Message.IsAnnotation ? "annotation-message" : "message");
                var indicatorNumber = string.IsNullOrEmpty(row.IndicatorNumber) ? string.Empty : "<div class=\"indicator\"><span>" + row.IndicatorNumber + "</span></div>&nbsp;";
                if (!row.Message.IsAnnotation) {
                    sb.Append($"<td colspan=\"{groupSample.Channels.Count}\" class=\"{messageClass}\" style=\"text-wrap: pretty;\">{indicatorNumber} {row.Message.Content}</td>");
                } else {
                    var timeToUse = includeMilliseconds ? recordTime : recordedTime;
                    // Annotations show their inserted time with the same millisecond choice as the
                    // date cell, followed by the created label and the content.
                    sb.Append($"<td colspan=\"{groupSample.Channels.Count}\" class=\"{messageClass}\" style=\"text-wrap: pretty;\">{indicatorNumber} {_translations.Translate(TranslationKey.InsertedAt, Definition.Language)} {timeToUse}, {_translations.Translate(TranslationKey.CreatedOn, Definition.Language)} {row.Message.Content}</td>");
                }
            }

            if (isDataPoint)
            {
                // A row whose points are all null or have no value gets one data gap cell,
                // followed by a NoData cell for each null point.
                if (row.DataPoints.All(dp => dp == null || dp.Value == null || !dp.Value.HasValue))
                {
                    sb.Append($"<td>{_translations.Translate(TranslationKey.DataGap, Definition.Language)}</td>");
                    AddDataPointRowInTable(sb, row);
                }
                else
                {
                    AddDataPointRowInTable(sb, row);
                }
            }

            sb.Append("</tr>");
        }

        return sb.ToString();
    }

    /// <summary>
    /// Message rows only, as built by GenerateScheduledReportMessageTable, so the data point branch
    /// is not reached for them.
    /// </summary>
    internal virtual string RenderScheduledReportMessageRows(List<DataTableRow> tableRows, GroupSample groupSample)
    {
        var sb = new StringBuilder();
        // Fixed to true, so annotation times here always come from GetDisplayDate.
        var includeMilliseconds = true;
        foreach (var row in tableRows)
        {
            bool isDataPoint = row.DataPoints != null;
            bool isMessage = row.Message != null;
            sb.Append($"<tr>");

            if (isMessage)
            {
                var messageClass = row.Message.IsAlarmOrFail ? "alarm-message"
                                      : (row.Message.IsAnnotation ? "annotation-message" : "message");
                var indicatorNumber = string.IsNullOrEmpty(row.IndicatorNumber) ? string.Empty : "<div class=\"indicator\"><span>" + row.IndicatorNumber + "</span></div>&nbsp;";
                var recordedTime = includeMilliseconds ? GetDisplayDate(row.Recorded, ScheduledReportDefinition.Sample.DaylightSavings, 
                                                ScheduledReportDefinition.Sample.TimezoneOffset, ScheduledReportDefinition.UseDateTimeStringFormat)
                                                : GetDisplayDateNoMilliseconds(row.Recorded, ScheduledReportDefinition.Sample.DaylightSavings, 
                                                ScheduledReportDefinition.Sample.TimezoneOffset);

                if (!row.Message.IsAnnotation)
                {
                    sb.Append($"<td colspan=\"{groupSample.Channels.Count}\" class=\"{messageClass}\">{indicatorNumber} {row.Message.Content}</td>");
                }
                else
                {
                    sb.Append($"<td colspan=\"{groupSample.Channels.Count}\" class=\"{messageClass}\">{indicatorNumber} {_translations.Translate(TranslationKey.InsertedAt, ScheduledReportDefinition.Language)} {recordedTime}, {_translations.Translate(TranslationKey.CreatedOn, ScheduledReportDefinition.Language)} {row.Message.Content}</td>");
                }
            }

            if (isDataPoint)
            {
                AddDataPointRowInTable(sb, row);
            }

            sb.Append("</tr>");
        }

        return sb.ToString();
    }

    /// <summary>
    /// Writes one cell per entry in the order set by GetListIncludingNullPoints. Each cell is
    /// coloured by the point's mode, and a null entry gives a black NoData cell. The values and
    /// NoData text use Definition.Language.
    /// </summary>
    internal void AddDataPointRowInTable(StringBuilder htmlBuilder, DataTableRow tableRow)
    {
        foreach (var dataPoint in tableRow.DataPoints)
        {
            if (dataPoint != null)
            {
                htmlBuilder.Append($"<td class=\"data-column\" style=\"color:{dataPoint.Mode.Color};\"><span>{GetDisplayValue(dataPoint, Definition.Language)}</span></td>");
            } 
            else
            {
                htmlBuilder.Append($"<td class=\"data-column\" style=\"color:#000;\"><span>{_translations.Translate(TranslationKey.NoData, Definition.Language)}</span></td>");
            }
        }        
    }

    /// <summary>
    /// The chart, scheduled-report and audit-log builders all use this estimate, so changing it
    /// moves the page breaks in all three.
    /// </summary>
    internal virtual double CalculateMessageRowHeight(Message message, int charactersPerLine)
    {                        
        // Estimated height in row units: the text length (with "&quot;" counted as one character,
        // plus one) is divided by the characters per line and rounded up to whole lines, each
        // worth 0.725, plus 0.236 for the cell padding. For example, 150 characters at 60 per line
        // gives ceil(151/60) = 3 lines, so 3 * 0.725 + 0.236 = 2.411. A zero characters-per-line
        // value yields infinity rather than an exception.
        return Math.Ceiling((message.Content.Replace("&quot;", "'").Length+(double)1) / charactersPerLine) * _cellWhitespace + _headerWhitespace;        
    }

    #endregion Protected and Internal Methods
    #region Cursor Stats

    /// <summary>
    /// Builds the cursor statistics pages from Definition.Sample. It returns an empty list when
    /// Definition.Statistics is null.
    /// </summary>
    public async Task<List<string>> CreateCursorStatsInfoTablePage(ChartExportDefinition exportDefinition)
    {
        Subordinate = this;
        Definition = exportDefinition;

        var tablePages = new List<string>();
        var statsTablesRows = new List<StatsTableRow>();
        // Two cursors are in use only when the two positions differ. Equal positions give the
        // single-cursor layout.
        var dualCursor = Definition.DualCursorPos != Definition.SingleCursorPos;
        // Only segments whose time span includes the first cursor position provide the channels
        // listed.
        var currentCursorSegments = Definition.Sample.Segments
            .Where(s => s.Start <= Definition.SingleCursorPos && s.End >= Definition.SingleCursorPos).Distinct()
            .ToList();

        if (Definition.Statistics is not null)
        {
            var samples = new List<GroupSample>();
            samples.Add(Definition.Sample);
            foreach (var sample in samples)
            {
                // Rows are built for the sample's channels that appear in those segments and then
                // paged by RenderCursorStatsTablePages.
                statsTablesRows = GenerateStatsTableRows(currentCursorSegments, sample);
                tablePages.AddRange(Subordinate.RenderCursorStatsTablePages(statsTablesRows, sample, dualCursor));
            }
        }

        return tablePages;
    }

    /// <summary>
    /// Builds one statistics row per channel found in the cursor segments and present in
    /// groupSample. Channels missing from groupSample are skipped.
    /// </summary>
    private List<StatsTableRow> GenerateStatsTableRows(List<GroupSampleSegment> currentCursorSegments, GroupSample groupSample)
    {
        var statsTableRows = new List<StatsTableRow>();
        // All channels across the segments' value ranges are flattened and grouped by
        // ChannelUniqueId, keeping the first of each, so a channel in several segments appears
        // once.
        var channelsInCursorSegments = currentCursorSegments.Select(seg => seg.ValueRanges).Select(vr => vr.SelectMany(v => v.Channels)).SelectMany(x => x).GroupBy(x => x.ChannelUniqueId).Select(x => x.First()).ToList();
        foreach (var channel in channelsInCursorSegments)
        {
            var tableRow = new StatsTableRow();
            var channelUniqueId = channel.ChannelUniqueId;
            // Statistics are matched on a string made from group id, channel type name and channel
            // number joined with no separator. For example, group 7, type Real and number 12 give
            // 7Real12.
            var channelIdentifier = $"{channel.Group.GroupId}{channel.ChannelType}{channel.ChannelNumber}";

            var channelToUse = groupSample.Channels.Where(ch => ch.ChannelUniqueId == channelUniqueId).FirstOrDefault();
            var stats = Definition.Statistics.Statistics.FirstOrDefault(s => $"{s.Group.GroupId}{s.ChannelType}{s.ChannelNumber}" == channelIdentifier);

            if (channelToUse is not null)
            {
                var units = (channel.Units != string.Empty || channel.Units == " ") ? "(" + channel.Units + ")" : string.Empty;
                tableRow.ChannelName = channel.ChannelName + " " + units;
                tableRow.ChannelUniqueId = channel.ChannelUniqueId;
                tableRow.Color = channel.NormalColor;
                tableRow.AltColor = channel.AlternativeColor != channel.NormalColor ? channel.AlternativeColor : null;
                // Before the statistics are applied, the start value reads NoData and the other
                // values stay null. A channel without statistics or data points shows only that.
                tableRow.StartValue = _translations.Translate(TranslationKey.NoData, Definition.Language);

                // Both cursors need a point. The nearest point is taken from the channel's own
                // data, not from the segment.
                if (stats is not null && channelToUse.DataPoints is not null && channelToUse.DataPoints.Count > 0)
                {
                    var cursor1DataPoint = FindClosestDataPointToCursor(channelToUse.DataPoints, Definition.SingleCursorPos);
                    var cursor2DataPoint = FindClosestDataPointToCursor(channelToUse.DataPoints, Definition.DualCursorPos);

                    // The colours follow the mode at each cursor, which replaces the channel's
                    // default colours. An empty data point list is not looked up.
                    tableRow.Color = cursor1DataPoint.Mode.Color;
                    tableRow.AltColor = cursor2DataPoint.Mode.Color != tableRow.Color ? cursor2DataPoint.Mode.Color : null;

                    // The start and end values use the first and last statistics together with the
                    // points at the first and second cursors.
                    tableRow.StartValue = GetStatsDisplayValue(stats, stats.First, cursor1DataPoint, nameof(StatsTableRow.StartValue), Definition.Language);
                    tableRow.EndValue = GetStatsDisplayValue(stats, stats.Last, cursor2DataPoint, nameof(StatsTableRow.EndValue), Definition.Language);
                    // Minimum, maximum and mean become the InvalidData text when the statistics
                    // are flagged as containing invalid data. Otherwise they are formatted against
                    // the first cursor's point.
                    tableRow.Min = stats.ContainsInvalidDataForStatistics ? _translations.Translate(TranslationKey.InvalidData, Definition.Language) : GetStatsDisplayValue(stats, stats.Min, cursor1DataPoint, nameof(StatsTableRow.Min), Definition.Language);
                    tableRow.Max = stats.ContainsInvalidDataForStatistics ? _translations.Translate(TranslationKey.InvalidData, Definition.Language) : GetStatsDisplayValue(stats, stats.Max, cursor1DataPoint, nameof(StatsTableRow.Max), Definition.Language);
                    tableRow.Mean = stats.ContainsInvalidDataForStatistics ? _translations.Translate(TranslationKey.InvalidData, Definition.Language) : GetStatsDisplayValue(stats, stats.Mean, cursor1DataPoint, nameof(StatsTableRow.Mean), Definition.Language);
                    
                }
                statsTableRows.Add(tableRow);
            }
        }

        return statsTableRows;
    }

    /// <summary>
    /// Preformatted text for one statistics row. AltColor is null when it would repeat Color, and
    /// then only one square is drawn.
    /// </summary>
    public class StatsTableRow
    {
        public string ChannelName { get; set; }

        public string ChannelUniqueId { get; set; }

        public string Color { get; set; }

        public string AltColor { get; set; }

        public string StartValue { get; set; }

        public string EndValue { get; set; }

        public string Min { get; set; }

        public string Max { get; set; }

        public string Mean { get; set; }
    }

    /// <summary>
    /// Pages the statistics rows, counting each row as one, and repeats the header and cursor
    /// headings on every page.
    /// </summary>
    internal virtual IEnumerable<string> RenderCursorStatsTablePages(List<StatsTableRow> statsTableRows, GroupSample groupSample, bool dualCursor)
    {
        var startIndex = 0;
        // In dual-cursor mode the page holds three rows fewer. In that mode the rows block also
        // writes the second cursor and duration headings.
        var dualCursorAdsjustment = dualCursor ? -3 : 0;
        while (startIndex < statsTableRows.Count)
        {
            double rowCount = 0;
            var pageOfTableRows = statsTableRows.Skip(startIndex) // skip any rows that are already in a page
                .TakeWhile(x => // include as many rows as possible without going
                    // over the maximum number of rows allowed on a page
                {
                    rowCount++;
                    return rowCount <= Definition.MaximumRowsPerPage + dualCursorAdsjustment;
                }).ToList();
            startIndex += pageOfTableRows.Count;

            // Each page is a stats-table table whose body starts with the cursor headings written
            // by RenderCursorStatsRows.
            yield return string.Format("<table class=\"stats-table\"><thead>{0}</thead><tbody>{1}</tbody></table>", Subordinate.RenderCursorHeader(groupSample, dualCursor), Subordinate.RenderCursorStatsRows(pageOfTableRows, groupSample, dualCursor));
        }
    }

    /// <summary>
    /// Dual-cursor mode has six columns: range start, range end, minimum, maximum and average after
    /// the name. Single-cursor mode has the name and the value at the cursor.
    /// </summary>
    internal virtual string RenderCursorHeader(GroupSample groupSample, bool dualCursor)
    {
        var sb = new StringBuilder();
        if (dualCursor)
        {
            sb.Append($"<tr><th>{_translations.Translate(TranslationKey.ChannelName, Definition.Language)}</th>" +
                        $"<th>{_translations.Translate(TranslationKey.RangeStart, Definition.Language)}</th>" +
                        $"<th>{_translations.Translate(TranslationKey.RangeEnd, Definition.Language)}</th>" +
                        $"<th>{_translations.Translate(TranslationKey.Min, Definition.Language)}</th>" +
                        $"<th>{_translations.Translate(TranslationKey.Max, Definition.Language)}</th>" +
                        $"<th>{_translations.Translate(TranslationKey.Avg, Definition.Language)}</th></tr>");
        }
        else
        {
            sb.Append($"<tr><th>{_translations.Translate(TranslationKey.ChannelName, Definition.Language)}</th>" +
                        $"<th>{_translations.Translate(TranslationKey.ValueAtCursor, Definition.Language)}</th></tr>");
        }

        return sb.ToString();
    }

    /// <summary>
    /// Writes the statistics heading, the cursor positions and, for two cursors, the duration
    /// between them, followed by one row per channel.
    /// </summary>
    internal virtual string RenderCursorStatsRows(List<StatsTableRow> tableRows, GroupSample groupSample, bool dualCursor)
    {
        var sb = new StringBuilder();
        sb.Append($"<h3>{_translations.Translate(TranslationKey.CursorStatistics, Definition.Language)}</h4>");
        // With one cursor the position is labelled as the cursor position. With two, it is
        // labelled as the first cursor.
        var statsTablePosString = dualCursor ? _translations.Translate(TranslationKey.Cursor1, Definition.Language) : _translations.Translate(TranslationKey.CursorPosition, Definition.Language);
        sb.Append($"<h4>{statsTablePosString} {GetDisplayDate(Definition.SingleCursorPos, 
                    Definition.Sample.DaylightSavings, Definition.Sample.TimezoneOffset,
                    Definition.UseDateTimeStringFormat)}</h4>");

        if (dualCursor)
        {
            sb.Append($"<h4>{_translations.Translate(TranslationKey.Cursor2, Definition.Language)} {GetDisplayDate(Definition.DualCursorPos, 
                                    Definition.Sample.DaylightSavings, Definition.Sample.TimezoneOffset,
                                    Definition.UseDateTimeStringFormat)}</h4>");

            // The duration spans from the first cursor's ticks to the second cursor's ticks.
            sb.Append($"<h4>{_translations.Translate(TranslationKey.Duration, Definition.Language)} {GetDisplayDuration(Definition.SingleCursorPos.Ticks, Definition.DualCursorPos.Ticks, Definition)}</h4>");
        }

        foreach (var row in tableRows)
        {
            // The first cell holds one or two coloured squares followed by the encoded channel
            // name.
            var firstColorBox = "<td style=\"color:" + row.Color + ";\">&#9632;";
            if (row.AltColor != null)
            {
                firstColorBox += "<span style=\"color:" + row.AltColor + ";\">&#9632;</span>";
            }

            if (dualCursor)
            {
                sb.Append($"<tr>{firstColorBox}" +
                    $"<span style=\"margin-left: 4px;\">{WebUtility.HtmlEncode(row.ChannelName)}<span></td>" +
                    $"<td>{row.StartValue}</td>" +
                    $"<td>{row.EndValue}</td>" +
                    $"<td>{row.Min}</td>" +
                    $"<td>{row.Max}</td>" +
                    $"<td>{row.Mean}</td></tr>");
            } 
            else
            {
                sb.Append($"<tr>{firstColorBox}" +
                    $"<span style=\"margin-left: 4px;\">{WebUtility.HtmlEncode(row.ChannelName)}<span></td>" +
                    $"<td>{row.StartValue}" +
                    "</td></tr>");
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// For a list in ascending time order, returns the last point at or before the cursor. For
    /// example, with points at 10:00, 10:05 and 10:10, a cursor at 10:07 gives 10:05. If every
    /// point is later than the cursor, the first point is returned, so a cursor at 09:50 gives
    /// 10:00.
    /// </summary>
    internal virtual ChannelDataPoint FindClosestDataPointToCursor(List<ChannelDataPoint> dataPoints, DateTime cursorTime)
    {
        var closestDataPoint = dataPoints.LastOrDefault(dp => dp.Recorded.Ticks <= cursorTime.Ticks);
        // handle case where the cursor is out of range of channel's datapoints, and set to the earliest dataPoint.
        if (closestDataPoint == null)
        {
            // An empty list would throw here. GenerateStatsTableRows calls this only when the
            // channel has at least one point.
            if (dataPoints[0].Recorded.Ticks > cursorTime.Ticks)
            {
                return dataPoints[0];
            }
        }
        return closestDataPoint;
    }

    /// <summary>
    /// Lines the current entry's points up with groupSample.Channels, putting null where the entry
    /// has no point for a channel. The row then always has one cell per header column.
    /// </summary>
    internal virtual List<ChannelDataPoint> GetListIncludingNullPoints(GroupSampleReader reader, GroupSample groupSample)
    {
        var newDataPoints = new List<ChannelDataPoint>();
        foreach (var channel in groupSample.Channels)
        {
            if (reader.Current.DataPoints.ContainsKey(channel))
            {
                newDataPoints.Add(reader.Current.DataPoints[channel]);
            }
            else
            {
                newDataPoints.Add(null);
            }
        }
        return newDataPoints;
    }
    #endregion Cursor Stats
}
