/*
 * Contracts for reading a UHH file from a BinaryReader. An importer passes each parsed record to a
 * consumer, which has one callback per record kind and takes a close time in CloseFile.
 * SegmentRecord is the only callback that returns a value. The importer can also validate a stream
 * or test whether it is a UHH file.
 */
using System;
using System.IO;
using log4net;
using Evritor.Data.Uhh.FileRecord;

namespace Evritor.Data.Uhh
{
	public interface IUhhDataConsumer
	{
		string FileId { get; set; }

		string FileName { get; set; }

		Response Response { get; set; }
		void StartRecord(UhhStartRecord data);

		void HistoryRecord(UhhHistoryRecord data);

		bool SegmentRecord(UhhSegmentRecord data);

		/// <summary>
		/// One ChannelHeader type covers every kind, so the kind comes as a separate
		/// ChannelHeaderType argument.
		/// </summary>
		void ChannelHeader(ChannelHeader data, ChannelHeaderType channelHeaderType);

		void ReferenceDataRecord(UhhReferenceDataRecord data);

		void BatchStopRecord(UhhBatchStopRecord data);

		void BatchStartRecord(UhhBatchStartRecord data);

		void BatchHeaderRecord(UhhBatchHeaderRecord data);

		void IntervalDecreaseRecord(UhhIntervalDecreaseRecord data);

		void IntervalIncreaseRecord(UhhIntervalIncreaseRecord data);

		void FullAlarmRecord(UhhFullAlarmRecord data);

		void SingleAlarmRecord(UhhSingleAlarmRecord data);

		void EndRecord(UhhEndRecord data);

		void SampleDataRecord(UhhSampleDataRecord data);

		void LostDataRecord(UhhLostDataRecord data);

		void BatchPhaseRecord(UhhBatchPhaseRecord data);

		void MessageRecord(UhhMessageRecord data);

		void CloseFile(DateTimeOffset closeTime);

	}

	public interface IUhhFileImporter
	{
		void SetLogger(ILog log);

		/// <summary>
		/// consumer is optional and defaults to null.
		/// </summary>
		void ReadUhhFile(BinaryReader dataStream, string fileName, IUhhDataConsumer consumer = null);

		//with non-trusted data
		void ValidateUhhFile(BinaryReader dataStream, string fileName);

		// For audit logs:
		bool IsUhhFile(BinaryReader dataStream, string fileName);
	}
}
