/*
 * Builds CSV export files as byte arrays prefixed with a UTF-8 byte order mark, for either an
 * ad-hoc export definition or a scheduled report. Each entry point stores its definition in an
 * instance property and sets Subordinate to this instance, then runs a generator that reads those
 * properties, so the properties must be set before any generator is called. A generator optionally
 * writes a header row, then walks the sample with a GroupSampleReader, writing one line per
 * message and one line per row of data points, split by a language-specific delimiter. When there
 * is no sample, or scheduled generation throws, a one-line translated notice file is returned
 * instead of data.
 */
using System.Globalization;
using System.Text;

using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Exports;
using Evritor.Reviewer.Domain.GroupSamples;
using Evritor.Reviewer.Domain.Queries;
using Evritor.Reviewer.Services.ExportFormatting.Interfaces;
using Evritor.Reviewer.Services.Interfaces;

using static Evritor.Reviewer.Services.Enumerations.TranslationKey;
using static Evritor.Reviewer.Common.Utils;
using DateTime = System.DateTime;
using Task = System.Threading.Tasks.Task;

namespace Evritor.Reviewer.Services.ExportFormatting;

public class CsvFormatter : ExportFormatter, ICsvFormatter
{
    private IGroupSamples _groupSamples;
    private readonly ITranslations _translations;

    public CsvFormatter(ITranslations translations, IGroupSamples groupSamples) : base(translations)
    {
        _translations = translations;
        _groupSamples = groupSamples;
    }

    /// <summary>
    /// Generators are reached through this property rather than called directly; both entry points
    /// assign it before generating, so it is null until one of them has run.
    /// </summary>
    internal CsvFormatter Subordinate { get; set; }
    /// <summary>
    /// Set by CreateExport and read by GenerateCsvContent.
    /// </summary>
    internal ExportDefinition Definition { get; set; }
    internal ScheduledReportDefinition ScheduledReportDefinition { get; set; }


    
    public async Task<GroupSampleExport> CreateExport(ExportDefinition exportDefinition)
    {
        // Both stamps use the invariant culture, so the file name does not change with the
        // server's locale.
        var shortDate = DateTime.Now.ToString(GlobalDateFormats.ShortDateFormat,
            CultureInfo.InvariantCulture);
        var timeStamp = DateTime.Now.ToString(GlobalDateFormats.TimesFormatShortWithAMPM, CultureInfo.InvariantCulture);

        return await Task.Run(async() =>
        {
            Subordinate = this;
            Definition = exportDefinition;

            // With the identifier flag on, GetPreamble returns the UTF-8 byte order mark; the
            // generators encode with Encoding.UTF8.GetBytes, which leaves it out, so it is
            // prepended here.
            var utf8WithBom = new UTF8Encoding(encoderShouldEmitUTF8Identifier: true);
            byte[] bom = utf8WithBom.GetPreamble();


            // A null sample means no data to export, and the notice file is produced; its name
            // then has no group name prefix.
            if (exportDefinition.Sample is not null)
            {
                var content = Subordinate.GenerateCsvContent();

                return new GroupSampleExport
                {
                    Content = bom.Concat(content).ToArray(),
                    ContentType = "application/csv;charset=utf-8",
                    FileName = $"{exportDefinition.Sample.GroupName}_{shortDate}_{timeStamp}.csv".NormalizePath()
                };
            }
            else
            {
                var content = await Subordinate.GenerateTooManyDataPointsCsvContent(
                    exportDefinition.Language);
                return new GroupSampleExport
                {
                    Content = bom.Concat(content).ToArray(),
                    ContentType = "application/csv;charset=utf-8",
                    FileName = $"{shortDate}_{timeStamp}.csv".NormalizePath()
                };
            }
        }).ConfigureAwait(false);
    }



    public async Task<GroupSampleExport> CreateScheduledReportAsCsv(ScheduledReportDefinition scheduledReportDefinition)
    {
        if (scheduledReportDefinition is null)
        {
            throw new ArgumentNullException("Missing argument");
        }

        var shortDate = DateTime.Now.ToString(GlobalDateFormats.ShortDateFormat, CultureInfo.InvariantCulture);
        var timeStamp = DateTime.Now.ToString(GlobalDateFormats.TimesFormatShortWithAMPM , CultureInfo.InvariantCulture);

        return await Task.Run(async () =>
        {
            Subordinate = this;
            ScheduledReportDefinition = scheduledReportDefinition;

            var utf8WithBom = new UTF8Encoding(encoderShouldEmitUTF8Identifier: true);
            byte[] bom = utf8WithBom.GetPreamble();

            // Any exception from data retrieval or writing, including the one thrown when no
            // sample comes back, is caught, and the notice file is returned under the same file
            // name.
            try
            {
                var content = await Subordinate.GenerateScheduledReportCsvContent();

                return new GroupSampleExport
                {
                    Content = bom.Concat(content).ToArray(),
                    ContentType = "application/csv;charset=utf-8",
                    FileName = $"{scheduledReportDefinition.ReportConfig.GroupName}_{scheduledReportDefinition.ReportConfig.Name}_{shortDate}_{timeStamp}.csv".NormalizePath()
                };
            }
            catch
            {
                var content = await Subordinate.GenerateTooManyDataPointsCsvContent(ScheduledReportDefinition.Language);
                return new GroupSampleExport
                {
                    Content = bom.Concat(content).ToArray(),
                    ContentType = "application/csv;charset=utf-8",
                    FileName = $"{scheduledReportDefinition.ReportConfig.GroupName}_{scheduledReportDefinition.ReportConfig.Name}_{shortDate}_{timeStamp}.csv".NormalizePath()
                };
            }
        }).ConfigureAwait(false);
    }


    /// <summary>
    /// Reads every setting from Definition; the returned bytes carry no byte order mark, which
    /// CreateExport adds.
    /// </summary>
    internal virtual byte[] GenerateCsvContent()
    {
        
        var delimiter = _translations.GetCsvDelimiter(Definition.Language);
        var csv = new StringBuilder();

        if (Definition.IncludeHeaders)
        {
            Subordinate.WriteCsvHeaders(csv, delimiter, Definition.Language, Definition.IncludeMessages, Definition.Sample);
        }
        Subordinate.WriteCsvContent(csv, delimiter, Definition.IncludeMessages, Definition.UseDateTimeStringFormat, Definition.Language, Definition.Sample);

        return Encoding.UTF8.GetBytes(csv.ToString());
    }


    /// <summary>
    /// Unlike the ad-hoc path, this loads its own data: it queries the group sample for the
    /// report's range and used channels, stores the result on ScheduledReportDefinition.Sample,
    /// then writes it in the same way as GenerateCsvContent.
    /// </summary>
    internal virtual async Task<byte[]> GenerateScheduledReportCsvContent()
    {
        // Retrieve data for Scheduled Report
        var channelIds = ScheduledReportDefinition.ReportConfig.ChannelConfigurations.Where((ScheduledReportChannelConfigSimpleLimits chanConfig) => chanConfig.ChannelIsUsed).Select((ScheduledReportChannelConfigSimpleLimits c) => c.ChannelUniqueId).ToList();
        var query = new GroupSampleQuery
        {
            GroupId = ScheduledReportDefinition.ReportConfig.GroupId,
            Start = ScheduledReportDefinition.Start,
            End = ScheduledReportDefinition.End,
            IncludeExtraPoints = true,
            NumberOfPoints = 1000,
            IncludedChannels = channelIds,
            IncludedMessageTypeIds = ScheduledReportDefinition.ReportConfig.MessageTypes,
            IncludeMessages = ScheduledReportDefinition.ReportConfig.IncludeMessages,
            IncludeValues = ScheduledReportDefinition.ReportConfig.IncludeValues,
            SampleInterval = ScheduledReportDefinition.ReportConfig.SampleInterval,
            IsPrintTableQuery = true,
            IncludeChart = false,
            ApplyPointProperties = false,
        };

        ScheduledReportDefinition.Sample = await _groupSamples.GetGroupSampleForScheduledReport(query);

        // Generate output from retrieved data for Scheduled Report
        if (ScheduledReportDefinition.Sample is null)
        {
            // Caught by CreateScheduledReportAsCsv, which turns it into the notice file.
            throw new Exception("!!!FAILED!!!");
        }

        // Called only when the sample has at least one channel; nothing below reads a result from
        // it.
        if (ScheduledReportDefinition.Sample.Channels.Any())
        {
            GetChannelExcursionSummary(ScheduledReportDefinition);
        }

        var delimiter = _translations.GetCsvDelimiter(ScheduledReportDefinition.Language);
        var csv = new StringBuilder();

        if (ScheduledReportDefinition.IncludeHeaders)
        {
            Subordinate.WriteCsvHeaders(csv, delimiter, ScheduledReportDefinition.Language, ScheduledReportDefinition.IncludeMessages, ScheduledReportDefinition.Sample);
        }
        // ShowDateAsText is what selects the text date format for scheduled reports.
        Subordinate.WriteCsvContent(csv, delimiter, ScheduledReportDefinition.IncludeMessages, ScheduledReportDefinition.ShowDateAsText, ScheduledReportDefinition.Language, ScheduledReportDefinition.Sample);

        return Encoding.UTF8.GetBytes(csv.ToString());
    }

    /// <summary>
    /// The fallback file holds the translated notice, then a trailing delimiter and a line break.
    /// The method awaits nothing, so it finishes synchronously.
    /// </summary>
    internal virtual async Task<byte[]> GenerateTooManyDataPointsCsvContent(string language)
    {
        var delimiter = _translations.GetCsvDelimiter(language);
        var csv = new StringBuilder();

        csv.Append(_translations.Translate(CannotProduceReportAtRequestedSampleInterval, language) + delimiter);
        csv.AppendLine();

        return Encoding.UTF8.GetBytes(csv.ToString());
    }

    /// <summary>
    /// Column order must match AddDataValuesToCSV: date, then the messages column when enabled,
    /// then one column per channel in sample.Channels order. Every header cell ends with the
    /// delimiter, so the header row keeps a trailing delimiter that data rows drop.
    /// </summary>
    internal virtual void WriteCsvHeaders(StringBuilder csvBuilder, string delimiter, string language, bool includeMessages,
        GroupSample sample)
    {
        csvBuilder.Append(_translations.Translate(CsvHeaderDateTime, language) + delimiter);
        if (includeMessages)
        {
            csvBuilder.Append(_translations.Translate(CsvHeaderMessages, language) + delimiter);
        }

        if (sample is not null)
        {
            foreach (var channel in sample.Channels)
            {
                csvBuilder.Append($"{channel.ChannelName}{delimiter}");
            }
        }
        csvBuilder.AppendLine();
    }

    /// <summary>
    /// Changes the sample's messages in place, replacing the literal prefixes "User:" and
    /// "Annotation:". The annotation label gets a colon appended, while the user label is inserted
    /// as translated.
    /// </summary>
    internal void TranslateAnnotationMessageTitles(string language, GroupSample sample)
    {
        var translatedUser = _translations.Translate(User, language);
        var translateAnnotation = _translations.Translate(Enumerations.TranslationKey.Annotation, language) + ":";

        foreach (var message in sample.Messages)
        {
            message.Content = message.Content.Replace("User:", translatedUser).Replace("Annotation:", translateAnnotation);
        }
    }

    /// <summary>
    /// For each reader row, the display date is computed once and shared by that row's message
    /// lines and its data line.
    /// </summary>
    internal virtual void WriteCsvContent(StringBuilder csvBuilder, string delimiter, bool includeMessages, bool useDateTimeStringFormat, string language, GroupSample sample)
    {
        var reader = new GroupSampleReader(sample);

        // sample data
        while (reader.ReadNext())
        {
            var rowDate = GetDisplayDate(reader.Current.Recorded, sample.DaylightSavings, sample.TimezoneOffset, useDateTimeStringFormat);

            // add message
            if (includeMessages)
            {
                TranslateAnnotationMessageTitles(language, sample);
                foreach (var message in reader.Current.Messages)
                {
                    // A message line has only two cells: the date and the message text. The text
                    // is trimmed, and every occurrence of the delimiter is removed so it cannot
                    // open extra columns. For example, with ";" the message " a;b " becomes "ab",
                    // giving "date;ab".
                    csvBuilder.AppendLine($"{rowDate}{delimiter}{message.Content.Trim().Replace(delimiter, string.Empty)}");
                }
            }

            // add data
            if (reader.Current.DataPoints.Count > 0)
            {
                // A row without data points writes no data line, only its message lines.
                AddDataValuesToCSV(csvBuilder, rowDate,  delimiter, reader, includeMessages, language, sample);
            }
        }
    }
    
    /// <summary>
    /// Writes one data row: the date, an empty messages cell when messages are on, then one cell
    /// per channel in sample.Channels order. The cell is left blank where this row has no point for
    /// that channel.
    /// </summary>
    internal void AddDataValuesToCSV(StringBuilder csvBuilder, string rowDate, string delimiter,
    GroupSampleReader reader, bool includeMessages, string language, GroupSample sample)
{
    // With messages on, the second delimiter leaves the messages column empty, so the values line
    // up under the channel headers.
    csvBuilder.Append($"{rowDate}{delimiter}{(includeMessages ? delimiter : string.Empty)}");

    Domain.Channels.ChannelDataPoint channelDataPoint;

    foreach (var channel in sample.Channels)
    {
        if (reader.Current.DataPoints.TryGetValue(channel, out channelDataPoint))
        {
            // Delimiter characters are stripped from the displayed value. For example, with "," as
            // the delimiter, a value shown as "1,5" is written as "15".
            var value = GetDisplayValue(channelDataPoint, language).Replace(delimiter, string.Empty);
            csvBuilder.Append($"{value}{delimiter}");
        }
        else
        {
            csvBuilder.Append($"{(string.Empty)}{delimiter}");
        }
    }

    // The date cell always adds a delimiter, so there is always one to drop here. This removes
    // exactly one character from the end.
    csvBuilder.Remove(csvBuilder.Length - 1, 1); // remove last delimiter

    csvBuilder.AppendLine();
}
}
