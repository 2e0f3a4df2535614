/*
 * Packs a channel's number, type, name and group id into one Base64 key and reads such a key back,
 * besides carrying display, scale and limit settings for the channel. ToString builds the key,
 * ChannelUniqueId exposes it, and the string constructor parses it. The parsing constructor sets
 * only ChannelNumber, ChannelType and Group; every other property keeps its default until
 * assigned.
 */
using System;
using System.Collections.Generic;
using Evritor.Reviewer.Domain.Enumerations;

namespace Evritor.Reviewer.Domain.Channels
{
    public class ChannelDescription
    {
        public ChannelDescription() { }
        /// <summary>
        /// Parses a key in the layout ToString writes: bytes 0–3 are the channel number, bytes 4–7
        /// are the channel type, and the rest is ASCII text. The name part of the text is skipped.
        /// Both halves use BitConverter with the machine's byte order, so a key is read back the
        /// same way it was written on that platform.
        /// </summary>
        public ChannelDescription(string key)
        {
            var keyValue = Convert.FromBase64String(key);
            ChannelNumber = BitConverter.ToInt32(keyValue, 0);
            ChannelType = (ChannelType)BitConverter.ToInt32(keyValue, 4);
            var values = System.Text.Encoding.ASCII.GetString(keyValue, 8, keyValue.Length - 8);
            // The group id is everything after the first "!#!" separator, so a channel name must
            // not contain that marker or the id would be cut at the wrong place.
            var start = values.IndexOf("!#!") + 3;
            var groupId = values.Substring(start, values.Length - start);
            Group = new GroupDescription { GroupId = groupId };
        }
        public int ChannelNumber { get; set; }
        public string ChannelName { get; set; }
        public string Units { get; set; }
        public string NormalColor { get; set; }
        public string AlternativeColor { get; set; }
        public List<string> ColoursUsed { get; set; }
        public bool Active { get; set; }
        public bool HiddenScale { get; set; }

        public GroupDescription Group { get; set; }

        public ChannelType ChannelType { get; set; }
        public ChannelSubType ChannelSubType { get; set; }
        public string ActiveText { get; set; }
        public string InactiveText { get; set; }
        public DateTime ChannelStart { get; set; }
        public DateTime ChannelEnd { get; set; }

        public PointProperties PointProperties { get; set; }

        public bool CanBeEdited { get; set; }
        /// <summary>
        /// The id is recomputed from the current fields on every read, so changing the number,
        /// type, name or group changes it.
        /// </summary>
        public string ChannelUniqueId
        {
            get { return this.ToString(); }
        }
        /// <summary>
        /// Needs Group to be set, because Group.GroupId is read without a check.
        /// </summary>
        public override string ToString()
        {
            var groupIdBytes = System.Text.Encoding.ASCII.GetBytes(this.Group.GroupId);
            var channelNumberBytes = BitConverter.GetBytes(ChannelNumber);
            var channelTypeBytes = BitConverter.GetBytes((int)ChannelType);
            var channelNameBytes = System.Text.Encoding.ASCII.GetBytes(ChannelName + "!#!");

            // Eight bytes for the two ints, then the name with its separator, then the group id.
            // For number 3, type 1, name "T" and group "G" that is 8 + 4 + 1 = 13 bytes before
            // Base64 encoding.
            byte[] returnArray = new byte[groupIdBytes.Length + channelNameBytes.Length + 8];
            Array.Copy(channelNumberBytes, 0, returnArray, 0, 4);
            Array.Copy(channelTypeBytes, 0, returnArray, 4, 4);
            Array.Copy(channelNameBytes, 0, returnArray, 8, channelNameBytes.Length);
            Array.Copy(groupIdBytes, 0, returnArray, 8 + channelNameBytes.Length, groupIdBytes.Length);
            return Convert.ToBase64String(returnArray);
        }

        public double ScaleMin { get; set; }

        public double ScaleMax { get; set; }

        /// <summary>
        /// Hard limits, resolution and saved channel properties that the group filter passes on.
        /// </summary>
        public int ResolutionMode { get; set; }

        public double HardMin { get; set; }

        public double HardMax { get; set; }

        public GroupChannelProperty GroupChannelPropertyInfo { get; set; }
    }
}
