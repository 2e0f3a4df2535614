using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Domain.GroupSamples;
using Xunit;

namespace Reviewer.Tests;

public class EvritorReviewerDomainTests
{
    private static readonly DateTime T0 = new(2024, 3, 1, 8, 0, 0);
    private static readonly GroupDescription Group = new() { GroupId = "g1", GroupName = "Oven" };

    [Fact]
    public void SpreadsheetViewMergesMessagesAndSamplesInTimeOrderAndPages()
    {
        var sample = new GroupSample
        {
            Channels = new List<Channel> { NewChannel(2, "Flow", 0, 1, 2), NewChannel(1, "Temp", 0, 2) },
            Messages = new List<Message> { new() { Created = T0.AddSeconds(1), Content = "Batch start", Group = Group } },
        };

        // With two rows a page, the 2 s data row falls on page 1 (counting from 0) as its row 1,
        // so the page holds the 1 s data row and the 2 s row.
        sample.ConvertGroupSampleToSpreadsheetView(0, T0.AddSeconds(2), 2);

        // Rows: 0 s data, 1 s message, 1 s data, 2 s data; page 1 of two rows holds the last two.
        TimeSeriesBasedData view = sample.TimeSeriesBasedData;
        Assert.Equal(4, view.NumDataPointRows);
        Assert.Equal(1, view.ResultPageNumber);
        Assert.Equal(1, view.ResultRowNumber);
        Assert.Equal(new[] { T0.AddSeconds(1), T0.AddSeconds(2) }, view.TimeSeriesDataRows.Select(r => r.Recorded));
        DataTableRowWithChannelInfo row = view.TimeSeriesDataRows[0];
        Assert.Equal(TimeSeriesRowType.DataPoints, row.RowType);
        Assert.Equal(new[] { "Temp", "Flow" }, row.DataPoints.Select(p => p.ChannelName));
        // Temp has no point at 1 s, so its cell is null rather than an empty string.
        Assert.Equal(new[] { null, "1" }, row.DataPoints.Select(p => p.ValueText));
    }

    [Fact]
    public void SplitChannelsKeepsToTheColumnLimitPerPage()
    {
        var sample = new GroupSample { Channels = Enumerable.Range(1, 5).Select(n => NewChannel(n, "Ch-" + n)).ToList() };

        // Five channels at two a page give 2, 2 and 1, and the last page keeps the remaining
        // channel in list order.
        List<GroupSample> pages = sample.SplitChannels(2, 175);

        Assert.Equal(new[] { 2, 2, 1 }, pages.Select(p => p.Channels.Count));
        Assert.Equal("Ch-5", pages[2].Channels[0].ChannelName);
    }

    /// <summary>
    /// Each point is recorded at T0 plus its second, and its text is that second, so a cell's text
    /// shows which second it came from.
    /// </summary>
    private static Channel NewChannel(int number, string name, params int[] secondsWithData) => new()
    {
        ChannelNumber = number,
        ChannelName = name,
        ChannelType = ChannelType.RealChannel,
        Group = Group,
        DataPoints = secondsWithData.Select(s => new ChannelDataPoint { Recorded = T0.AddSeconds(s), ValueText = s.ToString() }).ToList(),
    };
}
