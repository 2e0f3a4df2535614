/*
 * Abstract base for channel header records, holding settings for two pens (A and B): colour, span
 * and zone ranges, and scale type, index and text. It also holds the value format, descriptor,
 * tag, units and alarm types. PkdRecordReader.ExtractChannelHeader fills an instance field by
 * field in stream order. PkdRealChannelHeader and PkdDerivedChannelHeader are passed in as this
 * type.
 */
using System.Collections.Generic;

namespace Evritor.Data.Pkd.FileRecord;
public abstract class PkdBaseChannelHeader
{
	/// <summary>
	/// Pen A defaults to a 0–100 span and zone, and pen B to 50–80. Units default to "degC".
	/// alarmTypes defaults to null rather than an empty list.
	/// </summary>
	protected PkdBaseChannelHeader(int channelNumber = 0, PkdPenColor colourA = PkdPenColor.Black, PkdPenColor colourB = PkdPenColor.Blue, float spanLowA = 0, float spanHighA = 100, float zoneLowA = 0, float zoneHighA = 100, PkdScaleType scaleTypeA = PkdScaleType.ScaleOff, byte scaleIndexA = 1, string scaleTextA = "", float spanLowB = 50, float spanHighB = 80, float zoneLowB = 50, float zoneHighB = 80, PkdScaleType scaleTypeB = PkdScaleType.ScaleOff, byte scaleIndexB = 1, string scaleTextB = "", PkdPvFormat pvFormat = PkdPvFormat.Format87, string descriptor = "", string tag = "", string units = "degC", List<PkdAlarmType> alarmTypes = null)
	{
		this.ChannelNumber = channelNumber;
		this.ColourA = colourA;
		this.ColourB = colourB;
		this.SpanLowA = spanLowA;
		this.SpanHighA = spanHighA;
		this.ZoneLowA = zoneLowA;
		this.ZoneHighA = zoneHighA;
		this.ScaleTypeA = scaleTypeA;
		this.ScaleIndexA = scaleIndexA;
		this.ScaleTextA = scaleTextA;
		this.SpanLowB = spanLowB;
		this.SpanHighB = spanHighB;
		this.ZoneLowB = zoneLowB;
		this.ZoneHighB = zoneHighB;
		this.ScaleTypeB = scaleTypeB;
		this.ScaleIndexB = scaleIndexB;
		this.ScaleTextB = scaleTextB;
		this.PvFormat = pvFormat;
		this.Descriptor = descriptor;
		this.Tag = tag;
		this.Units = units;
		this.AlarmTypes = alarmTypes;
	}

	public int ChannelNumber { get; set; }

	public PkdPenColor ColourA { get; set; }

	public PkdPenColor ColourB { get; set; }

	public float SpanLowA { get; set; }

	public float SpanHighA { get; set; }

	public float ZoneLowA { get; set; }

	public float ZoneHighA { get; set; }

	public PkdScaleType ScaleTypeA { get; set; }

	public byte ScaleIndexA { get; set; }

	public string ScaleTextA { get; set; }

	public float SpanLowB { get; set; }

	public float SpanHighB { get; set; }

	public float ZoneLowB { get; set; }

	public float ZoneHighB { get; set; }

	public PkdScaleType ScaleTypeB { get; set; }

	public byte ScaleIndexB { get; set; }

	public string ScaleTextB { get; set; }

	public PkdPvFormat PvFormat { get; set; }

	public string Descriptor { get; set; }

	public string Tag { get; set; }

	public string Units { get; set; }

	/// <summary>
	/// Null unless supplied or set. PkdRecordReader assigns it from ReadAlarmTypes after the
	/// descriptor, tag and units strings.
	/// </summary>
	public List<PkdAlarmType> AlarmTypes { get; set; }
}
