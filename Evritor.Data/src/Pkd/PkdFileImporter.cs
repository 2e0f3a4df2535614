/*
 * Reads a PKD archive record by record from a BinaryReader and hands each decoded record to an
 * optional IPkdDataConsumer. ReadPkdFile reads a record id, then lets PkdRecordReader parse the
 * body. The file header record supplies compression, per-channel value types, base year and tick
 * rate, which every later standard data record needs. Each standard data record is decoded against
 * the previous one, and the stored baseline is replaced after each record. When reading ends, the
 * consumer is closed and the reader is closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using Evritor.Data.Pkd.FileRecord;

namespace Evritor.Data.Pkd;
public class PkdFileImporter : IPkdFileImporter
{

	#region Private Data Members
	private readonly PkdRecordReader pkdRecordReader;
	private ILog logger;
	#endregion
	public PkdFileImporter()
	{
		this.pkdRecordReader = new PkdRecordReader();
	}

	#region Helper Methods
	/// <summary>
	/// Attaches the stream to the record reader, whose PkdStream the read loop queries. Returns
	/// this for chaining.
	/// </summary>
	internal PkdFileImporter SetStream(PkdArchiveStream stream)
	{
		pkdRecordReader.SetStream(stream);
		return this;
	}

	internal PkdFileImporter SetStream(BinaryReader dataStream)
	{
		return SetStream(new PkdArchiveStream().SetStream(dataStream));
	}

	#endregion

	/// <summary>
	/// Set logger for importer
	/// </summary>
	/// <param name="log">Logger to be set</param>
	public void SetLogger(ILog log)
	{
		logger = log;
	}
	
	/// <summary>
	/// Besides checking, this attaches dataStream to the record reader. The check peeks rather than
	/// reads, so the stream position is unchanged.
	/// </summary>
	public bool IsPkdFile(BinaryReader dataStream, string fileName)
	{
		SetStream(dataStream);
		return ValidateFile.IsPkd(dataStream, fileName);
	}

	public void ReadPkdFile(BinaryReader dataStream, string fileName, IPkdDataConsumer? consumer = null)
	{
		if (dataStream == null)
		{
			throw new ArgumentNullException(nameof(dataStream));
		}
		SetStream(dataStream);

		// Defaults used until a file header record (id 0) replaces them.
		PkdStandardDataRecord previousStandardDataRecord = new PkdStandardDataRecord();
		PkdCompressionType compressionType = PkdCompressionType.Lossless;
		List<PkdPvType> pvTypes = new List<PkdPvType>();
		int baseYear = 1970;
		byte ticksPerSecond = 4;
		try
		{
			while (!pkdRecordReader.PkdStream.IsEndOfStream())
			{
				// Ids 0–6 select the record type. The record reader then consumes that record's
				// body, including its checksum.
				uint recordId = pkdRecordReader.PkdStream.ReadRecordId();
				switch (recordId)
				{
					case 0:
						PkdFileHeader fileHeader = pkdRecordReader.ExtractFileHeader();
						compressionType = fileHeader.Compression;
						pvTypes = fileHeader.PvTypes;
						baseYear = fileHeader.BaseYear;
						ticksPerSecond = fileHeader.TicksPerSecond;
						// The baseline starts as a zero-valued record at the header's start time,
						// so the first data record's tick difference counts from the file start.
						previousStandardDataRecord = pkdRecordReader.GetZeroStandardDataRecord(fileHeader.NumberOfChannels, fileHeader.TimeAsDateTime, fileHeader.BaseYear, fileHeader.TicksPerSecond, fileHeader.PvTypes);
						if (consumer != null)
						{
							consumer.FileId = fileName;
							consumer.FileHeader(fileHeader);
						}
						break;

					case 1:
						PkdRealChannelHeader realChannelHeader = pkdRecordReader.ExtractRealChannelHeader();
						if (consumer != null)
						{
							consumer.RealChannelHeader(realChannelHeader);
						}
						break;

					case 2:
						PkdDerivedChannelHeader derivedChannelHeader = pkdRecordReader.ExtractDerivedChannelHeader();
						if (consumer != null)
						{
							consumer.DerivedChannelHeader(derivedChannelHeader);
						}
						break;

					case 3:
						PkdTotaliserHeader totaliserHeader = pkdRecordReader.ParseTotaliserHeader();


						if (consumer != null)
						{
							consumer.TotaliserHeader(totaliserHeader);
						}
						break;

					case PkdCounterHeader.Id:
						PkdCounterHeader counterHeader = pkdRecordReader.ParseCounterHeader();


						if (consumer != null)
						{
							consumer.CounterHeader(counterHeader);
						}
						break;

					case 5:
						// Previous is a separate copy of Current. Keeping it as the baseline means
						// anything the consumer does to Current cannot change how the next record
						// decodes.
						PkdStandardDataRecordPair standardDataRecordPair = pkdRecordReader.ParseStandardDataRecord(previousStandardDataRecord, compressionType, pvTypes, baseYear, ticksPerSecond);
						previousStandardDataRecord = standardDataRecordPair.Previous;
						if (consumer != null)
						{
							consumer.StandardDataRecord(standardDataRecordPair.Current);
						}
						break;

					case 6:
						// Text records take the last standard record's timestamp. If none has been
						// read yet, they take the file header start time.
						PkdTextDataRecord textDataRecord = pkdRecordReader.ParseTextDataRecord(previousStandardDataRecord.Timestamp);

						if (consumer != null)
						{
							consumer.TextDataRecord(textDataRecord);
						}
						break;
					default:
						// An unknown id stops the read. The exception leaves this method after the
						// finally block has run.
						throw new NotImplementedException();
				}
			}
		}
		catch (EndOfStreamException)
		{
		}
		finally
		{
			// A stream ending mid-record is absorbed by the empty EndOfStreamException catch. On
			// every exit the consumer gets CloseFile and dataStream is closed, so callers cannot
			// reuse it.
			if (consumer != null)
			{
				consumer.CloseFile();
			}

			dataStream.Close();
		}
	}
}
