/*
 * A data point that also carries its channel's number, name, unique id, type, subtype and colours
 * used, plus a mode reference id.
 */
using Evritor.Reviewer.Domain.Enumerations;
using System.Collections.Generic;

namespace Evritor.Reviewer.Domain.Channels;

public class ChannelDataPointWihChannelInfo : ChannelDataPoint
{
    public int ChannelNumber { get; set; }
    public string ChannelName { get; set; }
    public List<string> ColoursUsed { get; set; }
    public string ChannelUniqueId { get; set; }
    public ChannelType ChannelType { get; set; }
    public ChannelSubType ChannelSubType { get; set; }
    public int ModeReferenceId {get;set;}
}
