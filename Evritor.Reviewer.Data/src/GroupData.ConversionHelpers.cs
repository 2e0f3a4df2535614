/*
 * Turns stored batch records into domain objects and display strings for GroupData.
 * ConvertBatchesForCustomGroup looks up the group behind each batch to copy its channels, then
 * relabels the batch with the custom group's id and name. ConvertColor turns a channel color code
 * into a CSS rgb() string. Contains does a case-insensitive match where any single space-separated
 * search word is enough.
 */
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Channels;
using Nest;
using NextGen.LicenseManager.Api;
using System.Collections.Concurrent;
using System.Drawing;
using Batch = Evritor.Reviewer.Data.ElasticSearch.DataModels.Batch;
using BatchPhase = Evritor.Reviewer.Domain.BatchPhase;

namespace Evritor.Reviewer.Data;

public partial class GroupData : IGroupData
{

    #region Private methods

    private async Task<List<GroupBatch>> ConvertBatchesForCustomGroup(List<Batch> batches, CustomGroupRecord customGroup)
    {
        // Fetches the groups for all batches in one call instead of one lookup per batch.
        var groups = await GetGroupsByGroupIdsList(batches.Select(x => x.GroupId).ToList()).ConfigureAwait(false);
        // True when the batches share at most one name and MAC pair. Two batches with the same
        // instrument name but different MAC addresses give a count of 2, so every result gets the
        // virtual instrument. An empty list gives 0, which counts as the same instrument.
        bool allBatchcesComeFromSameInstrument = batches.GroupBy(b => new { InstrumentName = b.InstrumentName, b.MacAddr }).Count() < 2;

        return batches.Select(x =>
        {
            var g = groups.FirstOrDefault(y => y.GroupId == x.GroupId);
            if (g != null)
            {
                var batchPhases = new List<BatchPhase>();

                if (x.BatchPhases != null && x.BatchPhases.Count > 0)
                {
                    batchPhases.AddRange(x.BatchPhases
                        .Select(bp => new BatchPhase()
                        {
                            ActionBy = bp.ActionBy,
                            PhaseName = bp.PhaseName,
                            PhaseNo = bp.PhaseNo,
                            PhaseStartTime = bp.PhaseStartTime,
                        })
                        );
                }

                // BatchName is the first field data value, or empty when there is none. Statuses
                // are ordered newest first.
                var batchBase = new GroupBatch()
                {
                    BatchId = x.Id,
                    BatchAutoPrinted = x.Printed,
                    BatchStart = x.StartTime,
                    BatchStartTicks = x.StartTime.Ticks / TimeSpan.TicksPerMillisecond,
                    BatchEnd = x.EndTime,
                    BatchEndTicks = x.EndTime.Ticks / TimeSpan.TicksPerMillisecond,
                    DataStart = x.StartTime,
                    DataEnd = x.EndTime,
                    GroupId = customGroup.Id,
                    GroupName = customGroup.Name,
                    Instrument = allBatchcesComeFromSameInstrument ? new Instrument() { InstrumentName = x.InstrumentName, MacAddress = x.MacAddr } : new Instrument() { InstrumentName = "Virtual Instrument", MacAddress = "Virtual" },
                    TimezoneOffset = x.TimezoneOffset,
                    DaylightSavings = new DaylightSavings
                    {
                        StartRules = x.DaylightSavingsStart,
                        EndRules = x.DaylightSavingsEnd,
                        Use = x.DaylightSavingsUse
                    },
                    BatchName = x.FieldData.Count > 0 ? x.FieldData[0] : string.Empty,
                    Channels = g.Channels,
                    IsCustomGroup = true,
                    DataPartialyRemoved = x.DataPartialyRemoved,
                    DataPartialyRemovedBefore = x.DataPartialyRemovedBefore,
                    BatchFieldData = x.FieldData,
                    BatchFieldDescriptors = x.FieldDescriptors,
                    BatchStatuses = x.BatchStatuses == null ? [] : x.BatchStatuses.OrderByDescending(s => s.Date).ToList(),
                    BatchPhases = batchPhases,
                    StartActionBy = x.StartActionBy,
                    StopActionBy = x.StopActionBy
                };
                return batchBase;
            }
            // A batch whose group id is not among the fetched groups becomes null and is filtered
            // out below, so the result can be shorter than the input.
            return null;
        }
        ).Where(x => x != null).ToList();
    }

    protected internal virtual string ConvertColor(int color)
    {
        var channelColorRgb = ChannelColorData.GetRgbColor(color);
        var bytesColor = BitConverter.GetBytes(channelColorRgb);

        // On a little-endian machine byte 0 is the lowest byte, so this reads the value as
        // 0xRRGGBB. For example, 0x00FF8000 gives red 255, green 128 and blue 0, which becomes
        // "rgb(255,128,0)".
        int red = bytesColor[2];
        int green = bytesColor[1];
        int blue = bytesColor[0];

        var sysCol = System.Drawing.Color.FromArgb(red, green, blue);
        return $"rgb({sysCol.R},{sysCol.G},{sysCol.B})";
    }

    protected static bool Contains(string val, string searchText)
    {
        // An empty search matches every value, including an empty one.
        if (string.IsNullOrEmpty(searchText)) return true;

        if (string.IsNullOrEmpty(val)) return false;

        val = val.ToLowerInvariant();
        searchText = searchText.ToLowerInvariant();
        var tokens = searchText.Split(' ');

        // One token found as a substring is enough. For example, "pump tank" matches "Tank 3".
        foreach (var token in tokens)
        {
            if (val.Contains(token)) return true;
        }
        return false;
    }
    #endregion
}
