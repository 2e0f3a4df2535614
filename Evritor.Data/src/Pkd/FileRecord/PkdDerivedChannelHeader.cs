/*
 * Describes a derived channel's header: a constructor that forwards every argument, in the same
 * order, to the base channel header, and a record id constant.
 */
using System.Collections.Generic;

namespace Evritor.Data.Pkd.FileRecord
{
	public class PkdDerivedChannelHeader : PkdBaseChannelHeader
	{
		/// <summary>
		/// Record id 2, beside the real channel header's 1 and the file header's 0.
		/// </summary>
		public const int Id = 2;

		/// <summary>
		/// With no arguments, trace A is black on a 0 to 100 span and zone, trace B blue on 50 to
		/// 80, both scales off, in Format87 with units degC.
		/// </summary>
		public PkdDerivedChannelHeader(int channelNumber = 0, PkdPenColor colourA = PkdPenColor.Black, PkdPenColor colourB = PkdPenColor.Blue, 
			float spanLowA = 0.0f, float spanHighA = 100.0f, float zoneLowA = 0.0f, float zoneHighA = 100.0f, PkdScaleType scaleTypeA = PkdScaleType.ScaleOff, byte scaleIndexA = 1, string scaleTextA = "", 
			float spanLowB = 50f, float spanHighB = 80f, float zoneLowB = 50f, float zoneHighB = 80f, PkdScaleType scaleTypeB = PkdScaleType.ScaleOff, byte scaleIndexB = 1, string scaleTextB = "",
			PkdPvFormat pvFormat = PkdPvFormat.Format87, string descriptor = "", string tag = "", string units = "degC", List<PkdAlarmType>? alarmTypes = null
			) 
			: base(channelNumber, colourA, colourB, spanLowA, spanHighA, zoneLowA, zoneHighA, scaleTypeA, scaleIndexA, scaleTextA, spanLowB, spanHighB, zoneLowB, zoneHighB, scaleTypeB, scaleIndexB, scaleTextB, pvFormat, descriptor, tag, units, alarmTypes)
		{ }
	}
}
