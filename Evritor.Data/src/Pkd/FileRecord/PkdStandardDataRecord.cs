/*
 * Record id 5: one sample's tick count, timestamp and a per-channel data list that may be null.
 */
using System;
using System.Collections.Generic;

namespace Evritor.Data.Pkd.FileRecord
{
	public class PkdStandardDataRecord
	{
		public const int Id = 5;

		/*PKD_StandardData*/
		public UInt64 Ticks { get; set; }
		public DateTimeOffset Timestamp { get; set; }
		public List<PkdChannelData>? ChannelsData { get; set; } //PKD_ChanData
	}
}
