using System;
using System.Collections.Generic;
using System.Linq;

namespace Evritor.Data.Pkd.FileRecord
{
	/// <summary>
	/// File-level header; one instance describes the whole file before any per-channel headers.
	/// </summary>
	public class PkdFileHeader
	{
		public const uint Id = 0;

		/// <summary>
		/// Every argument has a default, so a header can be built empty and filled through the
		/// setters.
		/// </summary>
		public PkdFileHeader(string instrumentIdentifier = "", string swVersion = "V5.5", byte fileTypeCode = 1 /*fileOperations.PFT_NORMAL*/, byte version = 0, string fileType = "", 
			int baseYear = 1970, byte ticksPerSecond = 4, DateTimeOffset timeAsDateTime = default(DateTimeOffset), PkdCompressionType compression = PkdCompressionType.Lossless, 
			string group = "Group 1", int numberOfChannels = 1, List<PkdPvType>? pvType = null)
		{
			InstrumentIdentifier = instrumentIdentifier;
			SwVersion = swVersion;
			FileTypeCode = fileTypeCode;
			Version1 = version;
			FileType = fileType;
			// BaseYear and TicksPerSecond together define the clock the file's raw timestamps
			// count in; the default of 4 ticks per second means 10 ticks span 2.5 seconds.
			BaseYear = baseYear;
			TicksPerSecond = ticksPerSecond;
			TimeAsDateTime = timeAsDateTime;
			Compression = compression;
			Group = group;
			// NumberOfChannels is stored as given and never checked against the length of PvTypes.
			NumberOfChannels = numberOfChannels;
			// PvTypes stays null unless a list is passed, so readers must handle a null list.
			PvTypes = pvType;
		}

		public String InstrumentIdentifier { get; set; }     // Opened file strings
		public String SwVersion { get; set; }        // Opened file strings
		public byte FileTypeCode { get; set; }                  /* PFT_NORMAL or PFT_RESTORED */
		public byte Version1 { get; set; }                  // Version number of channel file
		public String FileType { get; set; }         // Opened file strings
		public int BaseYear { get; set; }               /* Base year of file's time stamps */
		public byte TicksPerSecond { get; set; }                /* File's timestamp clock speed */
		public DateTimeOffset TimeAsDateTime { get; set; }      /* File time as local C Time */
		public PkdCompressionType Compression { get; set; }        /* 0 = Lossless, 1 = lossy */
		public String Group { get; set; }            // Group name to load from disk on restore
		public int NumberOfChannels { get; set; }       // Number of channels to import to restore
		public List<PkdPvType>? PvTypes { get; set; }
	}
}
