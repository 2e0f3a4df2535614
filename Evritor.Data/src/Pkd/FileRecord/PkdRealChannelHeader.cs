/*
 * Describes a real channel's header. The constructor passes the shared pen, span, zone, scale,
 * format, text and alarm settings to the base channel header. It then keeps three values only a
 * real channel has here: its channel type and the Active and Inactive strings.
 */
using System;
using System.Collections.Generic;

namespace Evritor.Data.Pkd.FileRecord
{
	public class PkdRealChannelHeader : PkdBaseChannelHeader
	{
		// Per channel records
		/* Real Channel mini Header structure - follows PkdFileHeader */
		public const int Id = 1;

		/// <summary>
		/// Defaults match the derived header's. channelType sits between channelNumber and colourA,
		/// so positional calls do not line up with the derived constructor's.
		/// </summary>
		public PkdRealChannelHeader(int channelNumber = 0, ChannelType channelType = ChannelType.AnalogueIn, PkdPenColor colourA = PkdPenColor.Black, PkdPenColor colourB = PkdPenColor.Blue,
			float spanLowA = 0.0f, float spanHighA = 100.0f, float zoneLowA = 0.0f, float zoneHighA = 100.0f, PkdScaleType scaleTypeA = PkdScaleType.ScaleOff, byte scaleIndexA = 1, string scaleTextA = "",
			float spanLowB = 50f, float spanHighB = 80f, float zoneLowB = 50f, float zoneHighB = 80f, PkdScaleType scaleTypeB = PkdScaleType.ScaleOff, byte scaleIndexB = 1, string scaleTextB = "",
			PkdPvFormat pvFormat = PkdPvFormat.Format87, string descriptor = "", string tag = "", string units = "degC", string active = "", string inactive = "", List<PkdAlarmType>? alarmTypes = null
			)
			: base(channelNumber, colourA, colourB, spanLowA, spanHighA, zoneLowA, zoneHighA, scaleTypeA, scaleIndexA, scaleTextA, spanLowB, spanHighB, zoneLowB, zoneHighB, scaleTypeB, scaleIndexB, scaleTextB, pvFormat, descriptor, tag, units, alarmTypes)
		{
			// These three are set after the base constructor has run and are never passed to it.
			ChannelType = channelType;
			Active = active;
			Inactive = inactive;
		}

		public ChannelType ChannelType { get; set; }
		public String Active { get; set; }        // Opened file strings 
		public String Inactive { get; set; }      // Opened file strings
	}
}
