/*
 * Contracts for reading a PKD file from a BinaryReader. An importer hands each parsed record to a
 * consumer, which has one callback per record kind plus CloseFile. IsPkdFile tests a stream by
 * itself.
 */
using System.IO;
using log4net;
using Evritor.Data.Pkd.FileRecord;

namespace Evritor.Data.Pkd
{
	/// <summary>
	/// FileId, FileName and Response are settable state that travels with the consumer.
	/// </summary>
	public interface IPkdDataConsumer
	{
		string FileId { get; set; }

		string FileName { get; set; }

		Response Response { get; set; }

		void FileHeader(PkdFileHeader data);

		void RealChannelHeader(PkdRealChannelHeader data);

		void DerivedChannelHeader(PkdDerivedChannelHeader data);

		void TotaliserHeader(PkdTotaliserHeader data);

		void CounterHeader(PkdCounterHeader data);

		void StandardDataRecord(PkdStandardDataRecord data);

		void TextDataRecord(PkdTextDataRecord data);

		void CloseFile();
	}

	public interface IPkdFileImporter
	{
		void SetLogger(ILog log);

		/// <summary>
		/// consumer is optional and defaults to null.
		/// </summary>
		void ReadPkdFile(BinaryReader dataStream, string fileName, IPkdDataConsumer consumer = null);

		bool IsPkdFile(BinaryReader dataStream, string fileName);
	}
}
