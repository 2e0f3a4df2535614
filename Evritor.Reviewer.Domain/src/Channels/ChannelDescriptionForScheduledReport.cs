/*
 * Packs a channel's number, type, name and group id into a base64 key and reads the number, type
 * and group id back from such a key. The name is never restored, and units, colours and default
 * limits are not part of the key. ChannelUniqueId rebuilds the key from the current values each
 * time it is read.
 */
using Evritor.Reviewer.Domain.Enumerations;
using System;
using System.Text;

namespace Evritor.Reviewer.Domain.Channels;

public class ChannelDescriptionForScheduledReport
{
    public ChannelDescriptionForScheduledReport()
    { }

    /// <summary>
    /// Reverses ToString. Bytes 0–3 give the number, bytes 4–7 give the type, and the ASCII text
    /// after the first "!#!" becomes the group id. For example, number 5, type 1, name "T1" and
    /// group "G" give the text "T1!#!G", so i = 5 and the group id is "G".
    /// </summary>
    public ChannelDescriptionForScheduledReport(string key)
    {
        byte[] data = Convert.FromBase64String(key);
        ChannelNumber = BitConverter.ToInt32(data, 0);
        ChannelType = (ChannelType) BitConverter.ToInt32(data, 4);
        var datapartial = Encoding.ASCII.GetString(data, 8, data.Length - 8);
        var i = datapartial.IndexOf("!#!") + 3;
        var groupId = datapartial.Substring(i, datapartial.Length - i);
        Group = new GroupDescription { GroupId = groupId };
    }

    public int ChannelNumber { get; set; }
    public string ChannelName { get; set; }
    public string Units { get; set; }
    public string NormalColor { get; set; }
    public string AlternativeColor { get; set; }
    public GroupDescription Group { get; set; }
    public ChannelType ChannelType { get; set; }
    public double DefaultMinValue { get; set; }
    public double DefaultMaxValue { get; set; }

    public string ChannelUniqueId
    {
        get { return this.ToString(); }
    }

    public override string ToString()
    {
        var groupId = Encoding.ASCII.GetBytes(Group.GroupId);
        var channelNumber = BitConverter.GetBytes(ChannelNumber);
        var channelType = BitConverter.GetBytes((int) ChannelType);
        var channelName = Encoding.ASCII.GetBytes(ChannelName+"!#!");
        // The layout is a 4-byte number, a 4-byte type, the name with "!#!", then the group id.
        // BitConverter uses the machine's byte order.
        byte[] data = new byte[groupId.Length + channelName.Length + 8];
        Array.Copy((Array) channelNumber, 0, (Array) data, 0, 4);
        Array.Copy((Array) channelType, 0, (Array) data, 4, 4);
        Array.Copy((Array) channelName, 0, (Array) data, 8, channelName.Length);
        Array.Copy((Array) groupId, 0, (Array) data, 8 + channelName.Length, groupId.Length);
        return Convert.ToBase64String(data);
    }
}
