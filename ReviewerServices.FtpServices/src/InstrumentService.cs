/*
 * Looks up, creates and updates Instrument rows, together with their FtpServerGroup and its
 * FtpServers, through a shared ServicesDbContext, and most lookups skip rows with Deleted set.
 * GetInstrumentInfo identifies the instrument behind a uhh data file. It parses a hex id from the
 * file name and tries a database match under the shared AppConstants.serviceEFLock. Failing that,
 * it reads the file itself through UhhFileImporter into a UhhDataConsumer. CreateAsync and
 * WriteAsync save at once, while SaveChangesAsync flushes edits made to tracked results such as
 * those of FindByInstrumentIdAsync.
 */
using Evritor.Reviewer.Common;
using Microsoft.EntityFrameworkCore;
using ReviewerServices.Data;
using ReviewerServices.Data.Models;
using Evritor.Data.Uhh;
using Serilog;
using CoreFtp;

namespace ReviewerServices.FtpServices
{
    public class InstrumentService : IInstrumentService
    {
        /// <summary>
        /// Id value meaning the instrument id is not known; it is exempt from the duplicate check
        /// in CreateAsync, and GetInstrumentInfo replaces it with the file-name id.
        /// </summary>
        public const int InstrumentIdUnknown = 0;
        /// <summary>
        /// Number of hex digits of the file-name instrument id kept before parsing; longer ids are
        /// truncated to this length.
        /// </summary>
        private const int DefaultInstrumentIdLengthInFileName = 6;
        private readonly ServicesDbContext context;
        private readonly ILogger logger;
        private readonly IUhhFilename uhhFilename;
        
        public InstrumentService(ServicesDbContext context, IUhhFilename uhhFilename)
        {
            this.context = context;
            logger = Log.Logger;
            this.uhhFilename = uhhFilename;
        }

        public async Task<Instrument> CreateAsync(FtpServerGroup group, string name, int instrumentId, string directory, string instrumentType)
        {
            // The duplicate check covers only known ids among non-deleted rows: creating with id 0
            // twice succeeds, while a second live row with id 42 throws.
            if (context.Instrument.Any(q => instrumentId != InstrumentIdUnknown && !q.Deleted  && q.InstrumentId == instrumentId))
            {
                throw new FtpServicesException($"An instrument with the id {instrumentId} already exists.");
            }

            var instrument = new Instrument
            {
                FtpServerGroup = group,
                Name = name,
                InstrumentId = instrumentId,
                Directory = directory,
                Type = instrumentType
            };
            
            context.Instrument.Add(instrument);
            await context.SaveChangesAsync().ConfigureAwait(false);
            
            // Reloads the saved row by its generated key so the caller gets the group and its
            // servers populated.
            return await context.Instrument
                .Include(x => x.FtpServerGroup)
                .ThenInclude(x => x.FtpServers)
                .FirstAsync(i => i.Id == instrument.Id).ConfigureAwait(false);
        }

        /// <summary>
        /// The id is matched against FtpServer.Id: returns the first non-deleted instrument whose
        /// group contains that server, or null.
        /// </summary>
        public async Task<Instrument?> ReadAsync(int id)
        {
            return await context.Instrument
                .Include(x => x.FtpServerGroup)
                .ThenInclude(x => x.FtpServers)
                .FirstOrDefaultAsync(x => !x.Deleted  && x.FtpServerGroup.FtpServers.Any(y => y.Id == id))
                .ConfigureAwait(false);
        }


        public async Task<Instrument?> FindByInstrumentIdAsync(int id)
        {
            try
            {
#pragma warning disable CS8602 // Dereference of a possibly null reference.

                // Tracked query, so callers can modify the result and persist it with
                // SaveChangesAsync.
                var instrumentQuerie = context.Instrument
                    .AsTracking()
                        .Where(w => !w.Deleted)
                            .Where(w => w.InstrumentId == id)
                            .Include(x => x.FtpServerGroup)
                                .ThenInclude(x => x.FtpServers);

                    // The query is run once to test for any match before the first row is fetched;
                    // no match returns null.
                    if (instrumentQuerie.ToList().Any())
                    return await instrumentQuerie.FirstOrDefaultAsync().ConfigureAwait(false);

                return default;
 
#pragma warning restore CS8602 // Dereference of a possibly null reference.

            }
            catch (InvalidOperationException ex)
            {
                // Query failures are logged and reported as null, the same result as no match.
                logger.Error("Error while FindByInstrumentIdAsync" + ex.Message);
                return default;
            }
            catch (Exception ex)
            {
                logger.Error("Error while FindByInstrumentIdAsync" + ex.Message);
                return default;
            }
        }

        public async Task WriteAsync(Instrument instrument)
        {
            context.Instrument.Update(instrument);
            await context.SaveChangesAsync().ConfigureAwait(false);
        }

        public async Task SaveChangesAsync()
        {
            await context.SaveChangesAsync().ConfigureAwait(false);
        }

        public async Task<IEnumerable<Instrument?>> GetAllAsync()
        {
            return await context.Instrument.Where(w =>  !w.Deleted)
                .Include(x => x.FtpServerGroup)
                .ThenInclude(x => x.FtpServers)
                .ToListAsync()
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Keys of the soft-deleted rows of this instrument id whose group holds a server at
        /// netAddress; empty when there are none.
        /// </summary>
        public async Task<List<int>> GetDeletedAsync(int instrumentId, string netAddress)
        {
            return await context.Instrument
                .Where(x => x.Deleted && x.InstrumentId == instrumentId && x.FtpServerGroup.FtpServers.Any(y => y.NetAddress == netAddress))
                .Select(x => x.Id)
                .ToListAsync()
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Resolves the instrument behind a uhh data stream; a stored row wins unless
        /// fromNewInstrument is set, otherwise the stream is parsed. Returns null when the stream
        /// is not a uhh file.
        /// </summary>
        public async Task<InstrumentInfo> GetInstrumentInfo(BinaryReader uhhDataStream, string uhhFileName, bool fromNewInstrument = false)
        {
            if (uhhDataStream == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // Fetch instrId from the uhh filename 
            var instrumentId = uhhFilename.InstrumentId(uhhFileName);
            // Example: a file-name id of "ABCDEF12" is cut to "ABCDEF" and parsed as hex 0xABCDEF
            // = 11259375.
            instrumentId = instrumentId.Length > DefaultInstrumentIdLengthInFileName ? instrumentId.Substring(0,DefaultInstrumentIdLengthInFileName) : instrumentId;

            var instId = 0;
            try
            {
                // An unparsable id leaves instId at 0, which skips the database lookup below.
                instId = int.Parse(instrumentId, System.Globalization.NumberStyles.HexNumber);
            }
            catch
            {
            }

            // and see if we have already collected data from this instrument
            if (instId > 0 && !fromNewInstrument)
            {
                Instrument instrument = null;

                // The semaphore serializes use of the EF context with other holders of
                // serviceEFLock; releasing in finally keeps it from staying held after a query
                // failure.
                await AppConstants.serviceEFLock.WaitAsync().ConfigureAwait(false);
                try
                {
                    instrument = context.Instrument
                        .AsTracking()
                            .Where(w => !w.Deleted)
                            .Where(w => w.InstrumentId == instId)
                            .Include(x => x.FtpServerGroup)
                            .ThenInclude(x => x.FtpServers)
                            .FirstOrDefault();

                }
                catch (Exception ex)
                {
                    logger.Error("GetInstrumentInfo Error while searching for Instrument {uhhFileName}", uhhFileName);
                    // After a failed query the context is refreshed and instrument stays null, so
                    // the file is parsed instead.
                    context.RefreshAll();
                }
                finally
                {
                    AppConstants.serviceEFLock.Release();

                }
                
                if(instrument is not null)
                {
                    // A database match carries no batch header records or record status.
                    return new InstrumentInfo(instrument.Name, instrument.InstrumentId, instrument.Type, instrument.MacAddr, null, null);
                }
            }


            // Get Uhh info from scratch
            var uhh = new UhhFileImporter();

            // The format check reads from the stream, hence the rewind below.
            if (!uhh.IsUhhFile(uhhDataStream, uhhFileName))
            {
                return null;
            }

            // Restore stream position
            uhhDataStream.BaseStream.Seek(0, SeekOrigin.Begin);

            var consumer = new UhhDataConsumer();
            try
            {
                // Read errors, including a truncated file, are only logged; whatever the consumer
                // gathered before the failure is still returned.
                uhh.ReadUhhFile(uhhDataStream, uhhFileName, consumer);
            }
            catch (EndOfStreamException e)
            {
                logger.Information("Data file " + Path.GetFileName(uhhFileName) + " ends prematurely.");
            }
            catch (Exception e)
            {
                logger.Information("Data file " + Path.GetFileName(uhhFileName) + " error : " + e.Message);
            }

            // A zero id from the file contents falls back to the id parsed from the file name.
            return new InstrumentInfo(
                consumer.InstrumentName, 
                consumer.InstrumentId != InstrumentIdUnknown ? consumer.InstrumentId : instId,  
                consumer.InstrumentModel,
                consumer.MacAddr, 
                consumer.UhhBatchHeaderRecords, 
                consumer.RecStatus
                );
        }


        public async Task<InstrumentInfo> GetInstrumentInfo(string uhhFileName)
        {
            // The file is held open only for this call; both reader and stream are disposed
            // afterwards.
            using (FileStream? data = File.Open(uhhFileName, FileMode.Open))
            {
                using (var reader = new BinaryReader(data))
                {
                    return await GetInstrumentInfo(reader, uhhFileName).ConfigureAwait(false);
                }
            }
        }
    }
}
