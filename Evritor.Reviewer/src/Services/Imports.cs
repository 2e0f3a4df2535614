/*
 * Imports an uploaded sample file into the data store and reports each step through a progress
 * callback. The public ImportSampleFile checks indexing capacity first. DealWithIt then copies the
 * stream and picks the format, by archive extension or by content, and passes a reader to
 * ImportUhhFile or ImportPkdFile; these drive a consumer from the factory, whose Response
 * describes what was read. A usable response leads to archiving the copied bytes, recording their
 * location, reporting the final status and notifying the hub; otherwise the copy is written to the
 * reject folder. Progress uses step numbers, with 500 for every failure shown and 100 with
 * importOk true on completion.
 */
using Elasticsearch.Net;
using Evritor.Data;
using Evritor.Data.Pkd;
using Evritor.Data.Uhh;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data.ElasticSearch.DataConsumers.Interfaces;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Exceptions;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.OpcUa.Interfaces;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.Hubs;
using Evritor.Reviewer.Services.Interfaces;
using Evritor.Reviewer.Services.OpcUaModel.Nodes;
using Newtonsoft.Json;
using Serilog;
using Serilog.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using NormeTra.UaBase;
using Annotation = Evritor.Reviewer.Domain.Annotation;
using IConfiguration = Evritor.Reviewer.Services.Interfaces.IConfiguration;

namespace Evritor.Reviewer.Services
{
    /// <summary>
    /// Holds only read-only injected services, so per-import state lives in locals and in the
    /// consumer obtained for each import call.
    /// </summary>
    public class Imports : IImports
    {
        private readonly IImportData _importData;
        private readonly IConfiguration _configuration;
        private readonly IFileStorage _fileStorage;
        private readonly IPrinting _printing;
        private readonly ImportServiceFactory _importServiceFactory;
        private readonly IElasticIndexing _elasticIndexing;
        private readonly IMessageData _messageData;
        private readonly IUserProfile _userProfile;
        private readonly INotificationService _notificationService;
        private readonly IOpcUaService _opcUaService;

        public Imports(IImportData importData, IConfiguration configuration, IFileStorage fileStorage, IPrinting printing, 
            ImportServiceFactory importServiceFactory, IElasticIndexing elasticIndexing, IMessageData messageData, IUserProfile userProfile, 
            INotificationService notificationService, IOpcUaService opcUaService)
        {
            _importServiceFactory = importServiceFactory;
            _importData = importData;
            _configuration = configuration;
            _fileStorage = fileStorage;
            _printing = printing;
            _elasticIndexing = elasticIndexing;
            _messageData = messageData;
            _userProfile = userProfile;
            _notificationService = notificationService;
            _opcUaService = opcUaService;
        }

        /// <summary>
        /// Passes straight through to the import data layer; unlike GetSampleFiles, groupId is not
        /// checked for null here.
        /// </summary>
        public async Task<SampleFile> GetSampleFile(string groupId, DateTime created)
        {
            return await _importData.GetSampleFile(groupId, created).ConfigureAwait(false);
        }


        /// <summary>
        /// Overload without a caller callback: progress goes to GetImportError, which only logs.
        /// Any exception from the inner overload is logged, with the inner exception's message and
        /// stack trace when there is one, then rethrown as a plain Exception carrying only the
        /// outer message.
        /// </summary>
        public async Task<bool> ImportSampleFile(Stream fileStream, string fileName, string contentType, long length, string userId)
        {
            bool importSucceeded = false;
            try
            {
                importSucceeded = await ImportSampleFile(fileStream, fileName, contentType, length, this.GetImportError, userId).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Log.Logger.Warning("ImportSampleFile fails : " + fileName + " - " + e.Message);
                if (e.InnerException != null)
                {
                    Log.Logger.Warning("ImportSampleFile fails : " + fileName + " - " + e.InnerException.Message + "(" + e.InnerException.StackTrace + ")");
                }
                throw new Exception(e.Message);
            }
            return importSucceeded;
        }

        /// <summary>
        /// Matches the reportProgress delegate signature, so it can stand in for a caller's
        /// callback; it logs each step at Information level and completes synchronously.
        /// </summary>
        private Task GetImportError(int step, string fileName, string importStatusMessage, string errorMessage, bool importOk)
        {
            if(importOk)
            {
                Log.Logger.Information($"Import successfull {fileName} step {step}: {importStatusMessage} {errorMessage}");
            }
            else
            {
                Log.Logger.Information($"Import {fileName} step {step}: {importStatusMessage} {errorMessage}");
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// A null groupId throws before the query; start, end and includeFileLocation are forwarded
        /// unchanged.
        /// </summary>
        public async Task<List<SampleFile>> GetSampleFiles(string groupId, DateTime start, DateTime end, bool includeFileLocation = false)
        {
            if (groupId == null)
            {
                throw new ArgumentNullException(nameof(groupId));
            }
            
            return await _importData.GetSampleFiles(groupId, start, end, includeFileLocation).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the stored bytes with a fixed content type and the file-name part of
        /// fileLocation. Every path on which no content is obtained, either a missing file or null
        /// content from storage, ends in an ArgumentNullException with no parameter name.
        /// </summary>
        public async Task<SampleFileExport> ExportSampleFile(string fileLocation)
        {
            byte[] content = null;
            if (_fileStorage.FileExists(fileLocation))
            {
                content = await _fileStorage.GetFileContent(fileLocation).ConfigureAwait(false);
                if (content == null)
                {
                    throw new ArgumentNullException();
                }
                return new SampleFileExport
                {
                    Content = content,
                    ContentType = "application/sample-file",
                    FileName = Path.GetFileName(fileLocation)
                };
            }
            else if (content == null)
            {
                throw new ArgumentNullException();
            }
            return new SampleFileExport
            {
                Content = content,
                ContentType = "application/sample-file",
                FileName = Path.GetFileName(fileLocation)
            };
        }

        /// <summary>
        /// A null stream or name throws before any progress is reported. Step 20 is reported next,
        /// then the indexing stats decide whether to import at all. The result is true only when
        /// DealWithIt reports success; every failure it catches is reported at step 500 and returns
        /// false.
        /// </summary>
        public async Task<bool> ImportSampleFile(Stream fileStream, string fileName, string contentType, long length, Func<int, string, string, string, bool, Task> reportProgress, string userId)
        {
            bool importSucceeded = false;
            if (fileStream == null || fileName == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            await reportProgress(20, fileName, Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.UploadComplete), string.Empty, false).ConfigureAwait(false);

            // A null stats result counts as permission to import, just like IndexingEnable being
            // true.
            var elasticSizeStats = _elasticIndexing.GetElasticSizeStats(false);
            if (elasticSizeStats == null || elasticSizeStats.IndexingEnable)
            {
                try
                {
                    // BinaryReader built this way disposes the stream it wraps, so the caller's
                    // fileStream is closed once this block ends and cannot be reused afterwards.
                    using (BinaryReader sampleFileStream = new BinaryReader(fileStream))
                    {
                        try
                        {
                            // Known exception types map to distinct status names, so the client
                            // can tell invalid content, wrong annotation upload order and file
                            // name problems apart; any other exception reports its raw message as
                            // the status.
                            importSucceeded = await DealWithIt(fileStream, sampleFileStream, fileName, reportProgress, userId);
                        }
                        catch (ParserException pe)
                        {
                            Log.Logger.Warning(fileName + " contains invalid content: " + pe.Message);
                            await reportProgress(500, fileName, Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.InvalidFile), string.Empty, false).ConfigureAwait(false);
                        }
                        catch (DataException de)
                        {
                            Log.Logger.Warning(fileName + " contains invalid content: " + de.Message);
                            await reportProgress(500, fileName, Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.InvalidFile), string.Empty, false).ConfigureAwait(false);
                        }
                        catch (AnnotationImportException ae)
                        {
                            Log.Logger.Warning("Annotation file " + fileName + " has been uploaded prior to normal files from group: " + ae.Message);
                            await reportProgress(500, fileName, Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.IncorrectUploadOrder), string.Empty, false).ConfigureAwait(false);
                        }
                        catch (FilePathNameException fe)
                        {
                            Log.Logger.Error("Unable to store print at end of batch for file " + fileName + " due to file name/path issue: " + fe.Message);
                            await reportProgress(500, fileName, Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.FileNameIssue), string.Empty, false).ConfigureAwait(false);
                        }
                        catch (Exception x)
                        {
                            Log.Logger.Error($"File {fileName} import error : {x.Message} ({x.InnerException?.Message})");
                            await reportProgress(500, fileName, x.Message, string.Empty, false).ConfigureAwait(false);
                        }
                    }
                }
                catch (EndOfStreamException)
                {
                    Log.Logger.Error("Premature EOF while ingesting " + fileName + ". Data up to this point has been correctly imported...");
                    await reportProgress(500, fileName, Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.PrematureEOF), string.Empty, false).ConfigureAwait(false);
                }
                catch (Exception x)
                {
                    Log.Logger.Warning($"File {fileName} import error : {x.Message} ({x.InnerException?.Message})");
                    await reportProgress(500, fileName, x.Message, string.Empty, false).ConfigureAwait(false);
                }
            }
            else if(elasticSizeStats.DiskStatus == ElasticStatStatusEnum.ErrorDiskFull)
            {
                await reportProgress(500, fileName, Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.DiskFull), string.Empty, false).ConfigureAwait(false);
                Log.Logger.Error(fileName + " import cancelled. Disk is full");
            }
            else
            {
                await reportProgress(500, fileName, Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.DatabaseFull), string.Empty, false).ConfigureAwait(false);
                Log.Logger.Error(fileName + " import canceled. Database is full");
            }
            return importSucceeded;
        }

        /// <summary>
        /// Format detection goes by extension first, for .uhhz and .pkdz archives, and only then by
        /// content for plain files. Plain Pkd files are refused, so Pkd data is imported only from
        /// an archive. The result is true only when a response with Success and a nonzero StartTime
        /// comes back.
        /// </summary>
        private async Task<bool> DealWithIt(Stream fileStream, BinaryReader sampleFileStream, string fileName, Func<int, string, string, string, bool, Task> reportProgress, string userId)
        {
            bool importSucceeded = false;
            Response response = null;
            // The importers consume the original stream, so this in-memory copy is what later gets
            // archived or rejected.
            MemoryStream fileCopy = new MemoryStream();
            fileStream.CopyTo(fileCopy);
            // Rewinds so archive extraction or content detection starts at byte zero;
            // sampleFileStream wraps this same stream, so it is rewound too.
            fileStream.Position = 0;

            IUhhFileImporter uhhImporter = new UhhFileImporter();
            IPkdFileImporter pkdImporter = _importServiceFactory.GetPkdImporter();
            // A null extension becomes empty. Contains rather than equality, on the lower-cased
            // value: "data.UHHZ" gives ".uhhz" and matches.
            string extension = (Path.GetExtension(fileName) ?? string.Empty).ToLowerInvariant();
            bool isUhhz = extension.Contains(".uhhz");
            bool isPkdz = extension.Contains(".pkdz");
            if (isUhhz || isPkdz)
            {
                // The archive entries are looked up by the keys "archivedFile" and "annotations",
                // with the stream in Item2; a missing key throws KeyNotFoundException, which the
                // caller reports through its catch-all.
                var archived = await this._fileStorage.GetArchivedEntities(fileStream).ConfigureAwait(false);
                string groupId = string.Empty;
                using (BinaryReader archivedSampleFileStream = new BinaryReader(archived["archivedFile"].Item2))
                {
                    if (isUhhz)
                    {
                        // Only Uhh imports update the OPC UA tree; the Pkd branch below only takes
                        // the group id.
                        response = await ImportUhhFile(archivedSampleFileStream, uhhImporter, fileName, reportProgress, userId).ConfigureAwait(false);
                        groupId = response.GroupId;
                        UpdateOpcTree(response);
                    }
                    else
                    {
                        response = await ImportPkdFile(archivedSampleFileStream, pkdImporter, fileName, reportProgress).ConfigureAwait(false);
                        groupId = response.GroupId;
                    }
                }
                archived["archivedFile"].Item2.Dispose();
                // Annotations get the group id from the import just done and all share one
                // timestamp taken after that import, so they attach to the data group just
                // written.
                var annotations = await this.GetAnnotationsFromJsonFile(archived["annotations"].Item2, groupId).ConfigureAwait(false);
                var time = DateTime.Now;
                foreach (var annotation in annotations)
                {
                    await this._messageData.CreateAnnotation(time, annotation).ConfigureAwait(false);
                }
                archived["annotations"].Item2.Dispose();
            }
            else if (uhhImporter.IsUhhFile(sampleFileStream, fileName))
            {
                response = await ImportUhhFile(sampleFileStream, uhhImporter, fileName, reportProgress, userId).ConfigureAwait(false);
                UpdateOpcTree(response);
            }
            else if (pkdImporter.IsPkdFile(sampleFileStream, fileName))
            {
                // Leaves response null, so this file also falls into the reject branch below after
                // being reported.
                await reportProgress(500, fileName, Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.PkdFilesNotSupported), string.Empty, false).ConfigureAwait(false);
                Log.Logger.Warning($"Data file '{fileName}' is PKD");
            }
            else
            {
                await reportProgress(500, fileName, Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.InvalidFile), string.Empty, false).ConfigureAwait(false);
                Log.Logger.Error($"Data file '{fileName}' is neither Uhh or Pkd");
            }

            // Needs a response, its Success flag and a StartTime with nonzero ticks. A Uhh file
            // read without error but with no records keeps a default StartTime, so it is rejected
            // even though Success is true.
            if (response != null && response.Success && response.StartTime.Ticks > 0)
            {
                importSucceeded = true;

                // Progress moves 80, then 90 once the file is written, then 100 with importOk true
                // at the end.
                await reportProgress(80, fileName, Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.ArchivingFile), string.Empty, false).ConfigureAwait(false);
                try
                {
                    // Archives the memory copy, because the original stream has been read and
                    // disposed by the importer path.
                    string archivePath = await ArchiveSampleFile(response.InstrumentName, response.MacAddr, response.GroupName, response.GroupId, fileName, fileCopy).ConfigureAwait(false);
                    await reportProgress(90, fileName, Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.FileArchived), string.Empty, false).ConfigureAwait(false);
                    // The location is keyed by group id and start time, the same pair
                    // GetSampleFile uses to look a file up.
                    await _importData.SetSampleFileLocation(response.GroupId, response.StartTime, archivePath).ConfigureAwait(false);

                    string importstatus = string.Empty;
                    // Name prefixes pick the status: "Review~" for annotation files, "Audit~" for
                    // audit logs, and any other name gets a status derived from the response
                    // content.
                    if (fileName.StartsWith("Review~"))
                    {
                        importstatus = Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.AnnotationImported);
                    }
                    else if (fileName.StartsWith("Audit~"))
                    {
                        importstatus = Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.AuditLogComplete);
                    }
                    else
                    {
                        importstatus = this.AddFileLoadCompleteStatus(response);
                    }

                    //Report timestamp series of group for quicker series rendering
                    string activeDataSeries = string.Empty;
                    if (response.EndTime == DateTimeOffset.MinValue)
                    {
                        activeDataSeries = string.Join(";", response.GroupId, response.StartTime.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ss.fff"), response.StartTime.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ss.fff") );
                    }
                    else
                    {
                        activeDataSeries = string.Join(";", response.GroupId, response.StartTime.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ss.fff"), response.EndTime.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ss.fff"));
                    }

                    await reportProgress(100, fileName, importstatus, activeDataSeries, true).ConfigureAwait(false);

                    // The hub gets the same range, with a MinValue end replaced by the start time.
                    await AlerterHub.NewDataImported(response.GroupId, response.StartTime, response.EndTime == DateTimeOffset.MinValue ? response.StartTime : response.EndTime).ConfigureAwait(false);
                }
                catch (Exception x)
                {
                    Log.Logger.Warning($"File {fileName} archiving error : {x.Message} ({x.InnerException?.Message})");
                    await reportProgress(500, fileName, Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.ArchivingError) + ":" + x.Message, string.Empty, false).ConfigureAwait(false);
                }
            }
            else
            {
                // The rejected copy is stored before any message. NoDataValuesOrMessages is
                // reported only for a response not flagged FutureTime whose start or end has zero
                // ticks; flagged responses and the null-response cases were already reported
                // earlier.
                await RejectSampleFile(fileName, fileCopy).ConfigureAwait(false);
                if (response != null && !response.FutureTime)
                {
                    if (response.StartTime.Ticks == 0 || response.EndTime.Ticks == 0)
                    {
                        await reportProgress(500, fileName, Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.NoDataValuesOrMessages), string.Empty, false).ConfigureAwait(false);
                        Log.Logger.Warning($"Rejected '{fileName}' contained no datapoints or messages");
                    }
                }
            }
            return importSucceeded;
        }

        /// <summary>
        /// Widens the time range in the OPC UA tree: Start only moves earlier and End only moves
        /// later, compared against the group node. Instrument and group nodes take the response's
        /// UTC times, while the segment node takes SegmentStart and SegmentEnd. Names are written
        /// every time, and the segment's browse name becomes "start -&gt; end".
        /// </summary>
        private void UpdateOpcTree(Response response)
        {
            DataValue start = _opcUaService.GetRealtimeValue<GroupNode>(response.GroupId, "Start");
            DataValue end = _opcUaService.GetRealtimeValue<GroupNode>(response.GroupId, "End");
            
            if (start != null)
            {
                // The cast expects the node value to hold a DateTime; any other type throws
                // InvalidCastException, which reaches the caller's catch-all. Example: if the
                // group starts at T and the file at T minus one hour, all three Start values move
                // back; a later file start leaves them unchanged.
                if (response.StartTime.UtcDateTime < (DateTime)start.Value)
                {
                    _opcUaService.SetRealtimeValue<InstrumentNode>(response.MacAddr, "Start", new Variant(response.StartTime.UtcDateTime));
                    _opcUaService.SetRealtimeValue<GroupNode>(response.GroupId, "Start", new Variant(response.StartTime.UtcDateTime));
                    _opcUaService.SetRealtimeValue<SegmentNode>(response.SegmentId, "Start", new Variant(response.SegmentStart));
                }
            }
            // With no End value on the group node, none of the End values are written.
            if (end != null)
            {
                if (response.EndTime.UtcDateTime > (DateTime)end.Value)
                {
                    _opcUaService.SetRealtimeValue<InstrumentNode>(response.MacAddr, "End", new Variant(response.EndTime.UtcDateTime));
                    _opcUaService.SetRealtimeValue<GroupNode>(response.GroupId, "End", new Variant(response.EndTime.UtcDateTime));
                    _opcUaService.SetRealtimeValue<SegmentNode>(response.SegmentId, "End", new Variant(response.SegmentEnd));
                }
            }

            _opcUaService.SetRealtimeValue<InstrumentNode>(response.MacAddr, "InstrName", new Variant(response.InstrumentName));
            _opcUaService.SetRealtimeValue<InstrumentNode>(response.MacAddr, "MacAddr", new Variant(response.MacAddr));
            
            _opcUaService.SetRealtimeValue<GroupNode>(response.GroupId, "GroupName", new Variant(response.GroupName));

            // The browse name is only renamed when a segment node is found for the id.
            var node = _opcUaService.GetObjectNode<SegmentNode>(response.SegmentId);
            if (node != null)
            {
                _opcUaService.UpdateNodeBrowserName(node.NodeId, response.SegmentStart.ToString() + " -> " + response.SegmentEnd.ToString());
            }
        }

        /// <summary>
        /// Order matters: any IssueInfo wins first, then a MinValue end means no data, then equal
        /// start and end means a single timestamp. A file with start equal to end and non-empty
        /// IssueInfo reports corrupted, not one timestamp.
        /// </summary>
        private string AddFileLoadCompleteStatus(Response response)
        {
            if (response.IssueInfo != null && response.IssueInfo != string.Empty)
            {
                return Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.FileLoadCompleteButCorrupted);
            }
            else if (response.EndTime == DateTimeOffset.MinValue)
            {
                return Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.FileLoadCompleteNoData);
            }
            else if (response.StartTime == response.EndTime)
            {
                return Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.FileLoadCompleteOneTimeStamp);
            }
            else
            {
                return Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.FileLoadComplete);
            }
        }

        /// <summary>
        /// Rewinds before reading, since the archive stream may not be at zero, and overwrites each
        /// annotation's GroupId with the caller's value. Disposing the reader also disposes the
        /// stream. JSON content of "null" deserializes to null and ForEach then throws
        /// NullReferenceException.
        /// </summary>
        public async Task<List<Annotation>> GetAnnotationsFromJsonFile(Stream stream, string groupId)
        {
            using (StreamReader streamReader = new StreamReader(stream))
            {
                streamReader.BaseStream.Position = 0;
                var config = JsonConvert.DeserializeObject<List<Annotation>>(await streamReader.ReadToEndAsync().ConfigureAwait(false));
                config.ForEach(annotation => annotation.GroupId = groupId);
                return config;
            }
        }

        /// <summary>
        /// Validation and reading each consume the stream, so it is rewound before both; exceptions
        /// from validation are not caught here and reach ImportSampleFile. Progress steps 30 and 40
        /// are reported around validation.
        /// </summary>
        private async Task<Response> ImportUhhFile(BinaryReader sampleFileStream, IUhhFileImporter uhhImporter, string fileName, Func<int, string, string, string, bool, Task> reportProgress, string userId)
        {
            IUhhDataConsumer uhhConsumer = _importServiceFactory.GetUhhConsumer();

            await reportProgress(30, fileName, Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.ValidatingUhhContent), string.Empty, false).ConfigureAwait(false);
            sampleFileStream.BaseStream.Position = 0;
            uhhImporter.ValidateUhhFile(sampleFileStream, fileName);
            await reportProgress(40, fileName, Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.FileValidated), string.Empty, false).ConfigureAwait(false);

            sampleFileStream.BaseStream.Position = 0;
            bool ok = false;

            // ok marks data as kept: a full read and the end-of-stream, invalid-record and
            // checksum cases all keep what was read up to that point. Every other handler reports
            // its own step 500 status and returns a response with Success false.
            try
            {
                uhhImporter.ReadUhhFile(sampleFileStream, fileName, uhhConsumer);
                ok = true;
            }
            catch (EndOfStreamException) { ok = true; }
            // This isn't ideal and there is a check in this.ImportSampleFile for it, but if we don't drop the file
            // at this point we end up getting EOS exception.
            catch (RecordedDataFileInvalidException) { Log.Logger.Warning("UHH file " + fileName + " all data upto invalid record imported"); ok = true; }
            catch (ChecksumErrorException) { Log.Logger.Warning("UHH file " + fileName + " all data upto checksum error imported"); ok = true; }
            catch (FutureTimeException) 
            { 
                // FutureTime is also set for duplicate data below, which makes DealWithIt skip its
                // extra no-data message for both cases.
                uhhConsumer.Response.FutureTime = true;
                await reportProgress(500, fileName, Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.FutureTime), string.Empty, false).ConfigureAwait(false);
                Log.Logger.Warning($"Rejected '{fileName}' start time more than 1 year in the future");
            }
            catch (DuplicateDataImportException) 
            {
                uhhConsumer.Response.FutureTime = true;
                await reportProgress(500, fileName, Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.DuplicateDataImport), string.Empty, false).ConfigureAwait(false);
                Log.Logger.Warning($"Rejected '{fileName}' file contained no new data values or messages");
            }
            catch (AnnotationImportException e) 
            {
                Log.Logger.Warning("Annotation file " + fileName + " not imported: " + e.Message);
                await reportProgress(500, fileName, Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.AnnotationNotImported), string.Empty, false).ConfigureAwait(false);
            }
            catch (AnnotationImportAmbiguityException e) 
            {
                Log.Logger.Warning("Annotation file " + fileName + " not imported: " + e.Message);
                await reportProgress(500, fileName, Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.AmbiguousAnnotationNotImported), string.Empty, false).ConfigureAwait(false);
            }
            catch (BulkInsertException e) 
            { 
                Log.Logger.Warning("File " + fileName + " not imported: " + e.Message);
                await reportProgress(500, fileName, Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.BulkInsertError), string.Empty, false).ConfigureAwait(false);
            }
            catch (Exception e) 
            { 
                Log.Logger.Warning(fileName + " contains invalid content: " + e.Message);
                await reportProgress(500, fileName, Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.InvalidFile), string.Empty, false).ConfigureAwait(false);
            }

            if (ok)
            {
                var result = uhhConsumer.Response;
                // Batch-aware consumers expose finished batches, which are sent for printing only
                // when at least one exists.
                if (uhhConsumer is IBatchedConsumer)
                {
                    var batchedConsumer = (IBatchedConsumer)uhhConsumer;
                    if (batchedConsumer.CompletedBatches.Count > 0)
                    {
                        await _printing.PrintCompletedBatches(batchedConsumer.CompletedBatches).ConfigureAwait(false);
                    }
                }

                // A changed instrument name is passed to printing keyed by MAC address.
                if (result.InstrumentNameChanged)
                {
                    await _printing.UpdateInstrumentName(result.MacAddr, result.InstrumentName).ConfigureAwait(false);
                }
                await UpdateUserProfileIfRequired(result, userId);
                result.Success = true;
                return result;
            }
            else
            {
                uhhConsumer.Response.Success = false;
                return uhhConsumer.Response;
            }
        }

        /// <summary>
        /// The group id is added only when a user id is given, the profile exists, its GroupIds
        /// list is not null and does not already hold the id; only then is the profile saved
        /// through CreateUserProfile.
        /// </summary>
        private async Task UpdateUserProfileIfRequired(Response response, string userId)
        {
            if (!string.IsNullOrEmpty(userId))
            {
                Domain.UserProfile profile = await _userProfile.GetUserProfile(userId).ConfigureAwait(false);
                if (profile != null)
                {
                    if (profile.GroupIds != null)
                    {
                        if (!profile.GroupIds.Any(x => x == response.GroupId))
                        {
                            profile.GroupIds.Add(response.GroupId);
                            await _userProfile.CreateUserProfile(profile).ConfigureAwait(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Has no validation pass or exception handling of its own: any read failure propagates to
        /// ImportSampleFile's handlers, and Success is set once ReadPkdFile returns.
        /// </summary>
        private async Task<Response> ImportPkdFile(
            BinaryReader sampleFileStream, 
            IPkdFileImporter pkdImporter,
            string fileName, 
            Func<int, string, string, string, bool, Task> reportProgress)
        {
            IPkdDataConsumer pkdConsumer = _importServiceFactory.GetPkdConsumer();
            await reportProgress(40, fileName, Enum.GetName(typeof(ImportStatusMessage), ImportStatusMessage.ValidatingPkdContent), string.Empty, false).ConfigureAwait(false);
            sampleFileStream.BaseStream.Position = 0;
            pkdImporter.ReadPkdFile(sampleFileStream, fileName, pkdConsumer);
            pkdConsumer.Response.Success = true;
            return pkdConsumer.Response;
        }

        /// <summary>
        /// Builds common data path, then ArchivePath, then the normalized "instrument_mac" and
        /// "groupName_groupId" folders, then fileName. Path.Combine drops earlier parts when a
        /// later one is rooted, hence the rooted checks; each check that fails throws
        /// ArgumentNullException("error").
        /// </summary>
        private async Task<string> ArchiveSampleFile(string instrumentName, string macAddress, string groupName, string groupId, string fileName, Stream fileStream)
        {
            string secondLevel = Common.Utils.NormalizePath(groupName + "_" + groupId);
            if (Path.IsPathRooted(secondLevel))
            {
                throw new ArgumentNullException("error");
            }

            string archiveRoot = Path.Combine(_fileStorage.GetCommonDataPath(), _configuration.ArchivePath);
            string archiveDirectory = Path.Combine(archiveRoot, Common.Utils.NormalizePath(instrumentName + "_" + macAddress), secondLevel);
            // The containment checks resolve ".." segments: a fileName of "../x.uhh" resolves
            // outside archiveDirectory and throws.
            if (Path.IsPathRooted(fileName) || !IsInsideDirectory(archiveRoot, archiveDirectory))
            {
                throw new ArgumentNullException("error");
            }

            string archivePath = Path.Combine(archiveDirectory, fileName);
            if (!IsInsideDirectory(archiveDirectory, archivePath))
            {
                throw new ArgumentNullException("error");
            }

            _fileStorage.CreateDirectory(archiveDirectory);

            // An existing file is deleted first; if deletion throws, the write is skipped but the
            // path is still returned, and DealWithIt records it.
            bool error = false;
            try
            {
                _fileStorage.DeleteFile(archivePath);
            }
            catch
            {
                error = true;
                // ignored
            }
            if (!error)
            {
                await _fileStorage.CreateFile(archivePath, fileStream).ConfigureAwait(false);
            }

            return archivePath;
        }

        /// <summary>
        /// Uses the same checks and delete-then-write order as ArchiveSampleFile, but RejectPath
        /// must itself be relative and the file goes straight into the reject folder. Its
        /// exceptions propagate through DealWithIt to the caller's catch-all.
        /// </summary>
        private async Task RejectSampleFile(string fileName, Stream fileStream)
        {
            string rejectFile = _configuration.RejectPath;
            if (Path.IsPathRooted(rejectFile))
            {
                throw new ArgumentNullException("error");
            }

            string rejectDir = Path.Combine(_fileStorage.GetCommonDataPath(), rejectFile);
            if (Path.IsPathRooted(fileName))
            {
                throw new ArgumentNullException("error");
            }

            string rejectPath = Path.Combine(rejectDir, fileName);
            if (!IsInsideDirectory(rejectDir, rejectPath))
            {
                throw new ArgumentNullException("error");
            }
            _fileStorage.CreateDirectory(rejectDir);

            bool error = false;
            try
            {
                _fileStorage.DeleteFile(rejectPath);
            }
            catch
            {
                error = true;
                // ignored
            }
            if (!error)
            {
                await _fileStorage.CreateFile(rejectPath, fileStream).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Both paths go through GetFullPath, with empty input meaning the current directory. The
        /// appended separator stops a sibling folder matching by prefix: root "/data/arch" becomes
        /// "/data/arch/", so "/data/arch2/x" fails. The comparison is ordinal and case-sensitive,
        /// and the directory itself, having no trailing separator, is not counted as inside.
        /// </summary>
        private static bool IsInsideDirectory(string directory, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                root += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
            return fullPath.StartsWith(root, StringComparison.Ordinal);
        }
    }
}
