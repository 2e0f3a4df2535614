/*
 * Stores and looks up UhhFile records and their per-location UhhFileDetail rows through the one
 * ServicesDbContext the service holds. Each public database method except SaveChangesAsync waits
 * on the shared AppConstants.serviceEFLock before touching the context and releases it in a
 * finally block, so calls from different tasks reach the context one at a time. A failure inside a
 * locked section is logged, the context is reset with RefreshAll, and the method returns null or
 * nothing instead of throwing. SaveChangesAsync takes no lock and is called from within locked
 * methods; on a concurrency clash it logs per-property values through LogDatabaseExceptionDetails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata;
using ReviewerServices.Data;
using ReviewerServices.Data.Extensions;
using ReviewerServices.Data.Models;
using Evritor.Reviewer.Common;
using Serilog;

namespace ReviewerServices.FtpServices
{
    public class UhhFileService : IUhhFileService
    {
        /// <summary>
        /// Shared by every method. Within this class it is touched only while serviceEFLock is
        /// held, since SaveChangesAsync and LogDatabaseExceptionDetails are reached from inside
        /// locked sections.
        /// </summary>
        private readonly ServicesDbContext context;
        private readonly ILogger logger;

        public UhhFileService(ServicesDbContext context)
        {
            this.context = context;
            // Uses the global Serilog logger rather than an injected one.
            this.logger = Log.Logger;
        }

        /// <summary>
        /// Builds a new UhhFile from the arguments, saves it, and reads it back by the Id assigned
        /// on save, so the result comes from the database. If the read finds no row or anything
        /// else throws, the error is logged and null is returned.
        /// </summary>
        public async Task<UhhFile> CreateAsync(Instrument instrument, string directory, string name)
        {
            UhhFile uhhFileResult = null;
            await AppConstants.serviceEFLock.WaitAsync().ConfigureAwait(false);
            try
            {
                UhhFile uhhFile = new UhhFile() { Instrument = instrument, Directory = directory, Name = name };
                logger.Debug(System.FormattableString.Invariant($"Create {uhhFile.Name} on {uhhFile.Instrument}"));
                context.UhhFile.Add(uhhFile);

                // Goes through this class's SaveChangesAsync, which logs and swallows a
                // concurrency clash; the lookup that follows then decides the result.
                await this.SaveChangesAsync().ConfigureAwait(false);
                uhhFileResult = await context.UhhFile.FirstAsync(f => f.Id == uhhFile.Id).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                context.RefreshAll();
                logger.Error("Err in UhhFileService 1 CreateAsync : " + ex.Message);
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }

            return uhhFileResult;
        }

        /// <summary>
        /// Works like the other overload but saves a UhhFile built by the caller. Add makes the
        /// passed object tracked by the context.
        /// </summary>
        public async Task<UhhFile> CreateAsync(UhhFile uhhFile)
        {
            UhhFile uhhFileResult = null;
            await AppConstants.serviceEFLock.WaitAsync().ConfigureAwait(false);
            try
            {
                logger.Debug(System.FormattableString.Invariant($"Create {uhhFile.Name} on {uhhFile.Instrument}"));
                context.UhhFile.Add(uhhFile);

                await this.SaveChangesAsync().ConfigureAwait(false);
                uhhFileResult = await context.UhhFile.FirstAsync(f => f.Id == uhhFile.Id).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                context.RefreshAll();
                logger.Error("Err in UhhFileService 2 CreateAsync : " + ex.Message);
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }

            return uhhFileResult;
        }

        /// <summary>
        /// Matches on instrument table id, exact name, and a Directory that begins with
        /// instrumentDirectory.GetParent(). Results are untracked and carry Instrument and
        /// UhhFileDetails, so changes made to them are not picked up by a later SaveChangesAsync.
        /// </summary>
        public async Task<UhhFile> GetAsync(int instrumentTableId, string instrumentDirectory, string fileName)
        {
            logger.Debug("Get " + fileName);
            UhhFile uhhFile = null;
            await AppConstants.serviceEFLock.WaitAsync().ConfigureAwait(false);
            try
            {
                List<UhhFile> files = await context.UhhFile
                                                    .AsNoTracking()
                                                    .Where(f => f.InstrumentId == instrumentTableId && f.Directory.StartsWith(instrumentDirectory.GetParent()) && f.Name == fileName)
                                                    .Include(i => i.Instrument)
                                                    .Include(d => d.UhhFileDetails)
                                                    .ToListAsync().ConfigureAwait(false);

                // Several matches are logged as an error and the first is returned. No match, or a
                // failed query, gives null.
                if (files.Count > 1)
                {
                    logger.Error($"File {fileName} in instrument {files[0].Instrument.Name} directory {instrumentDirectory} has more than one entry");
                }

                uhhFile = files.Count == 0 ? null : files.First();
            }
            catch (Exception ex)
            {
                context.RefreshAll();
                logger.Error("Err in UhhFileService GetAsync : " + ex.Message);
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }

            return uhhFile;
        }

        /// <summary>
        /// Uses the same filter as GetAsync, but the query runs synchronously with ToList, the
        /// results are tracked, and only Instrument is loaded, not UhhFileDetails. Because the
        /// results are tracked, changes to the returned entity are written by a later
        /// SaveChangesAsync.
        /// </summary>
        public async Task<UhhFile> Get(int instrumentTableId, string instrumentDirectory, string fileName)
        {
            UhhFile uhhFile = null;
            List<UhhFile> files = null;

            await AppConstants.serviceEFLock.WaitAsync().ConfigureAwait(false);
            try
            {
                logger.Debug(System.FormattableString.Invariant($"Get {fileName}; Instrument table id {instrumentTableId}, instrumentDirectory {instrumentDirectory}, fileName {fileName}"));
                files = context.UhhFile.Where(f => f.InstrumentId == instrumentTableId && f.Directory.StartsWith(instrumentDirectory.GetParent()) && f.Name == fileName)
                                                    .Include(i => i.Instrument)
                                                    .ToList();

                if (files.Count > 1)
                {
                    logger.Error(System.FormattableString.Invariant($"File {fileName} in instrument {files[0].Instrument.Name} directory {instrumentDirectory} has more than one entry"));
                }

                uhhFile = files.Count == 0 ? null : files.First();
            }
            catch (Exception ex)
            {
                context.RefreshAll();
                logger.Error("Err in UhhFileService Get : " + ex.Message);
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }

            return uhhFile;
        }

        /// <summary>
        /// Writes pending changes without taking serviceEFLock; the locked methods here call it
        /// while they already hold that lock.
        /// </summary>
        public async Task SaveChangesAsync()
        {
            try
            {
                logger.Debug("Save changes");
                await context.SaveChangesAsync().ConfigureAwait(false);
            }
            catch (DbUpdateConcurrencyException ex)
            {
                foreach (var entry in ex.Entries)
                {
                    LogDatabaseExceptionDetails(entry, ex);
                }

                return;
            }
            catch (AggregateException aex)
            {
                aex.Handle((ex) =>
                {
                    if (ex is DbUpdateConcurrencyException dbUpdate)
                    {
                        foreach (var entry in dbUpdate.Entries)
                        {
                            LogDatabaseExceptionDetails(entry, dbUpdate);
                        }
                    }

                    return false;
                });
            }
        }

        /// <summary>
        /// Reloads the conflicting entity's current row without tracking and logs, for every mapped
        /// property, the value being saved, the value first loaded and the value now in the
        /// database. Only UhhFile and UhhFileDetail are handled; any other entity type throws
        /// NotSupportedException.
        /// </summary>
        private void LogDatabaseExceptionDetails(EntityEntry entry, DbUpdateConcurrencyException exception)
        {
            // If the UhhFile row no longer exists, Single throws InvalidOperationException. This
            // is not caught here, so it propagates out through SaveChangesAsync.
            if (entry.Entity is UhhFile element)
            {
                //Exception error details
                UhhFile databaseValues = context.UhhFile.AsNoTracking().Single(p => p.Id == element.Id);
                EntityEntry<UhhFile> dataBaseEntry = context.Entry(databaseValues);
                IProperty[] properties = entry.Metadata.GetProperties().ToArray();
                foreach (var prop in properties)
                {
                    var proposedValue = entry.Property(prop.Name).CurrentValue;
                    var originalValue = entry.Property(prop.Name).OriginalValue;
                    var databaseValue = dataBaseEntry.Property(prop.Name).CurrentValue;

                    this.logger.Error(FormattableString.Invariant($"Database concurrency clash with UhhFile.{prop.Name}: proposed {proposedValue}; original {originalValue}; database {databaseValue}"));
                }
            }
            else if (entry.Entity is UhhFileDetail detail)
            {
                EntityEntry<UhhFileDetail> dataBaseEntry;
                // For a detail, a deleted row is caught and turned into an FtpServicesException
                // that wraps the original concurrency exception.
                try
                {
                    UhhFileDetail databaseValues = context.UhhFileDetail.AsNoTracking().Single(p => p.Id == detail.Id);
                    dataBaseEntry = context.Entry(databaseValues);
                }
                catch (InvalidOperationException)
                {
                    dataBaseEntry = null;
                }

                if (dataBaseEntry == null)
                {
                    throw new FtpServicesException("UhhFileDetail entry has been removed", exception);
                }

                IProperty[] properties = entry.Metadata.GetProperties().ToArray();

                foreach (var prop in properties)
                {
                    var proposedValue = entry.Property(prop.Name).CurrentValue.ToString();
                    var originalValue = entry.Property(prop.Name).OriginalValue.ToString();
                    var databaseValue = dataBaseEntry.Property(prop.Name).CurrentValue.ToString();

                    this.logger.Error(FormattableString.Invariant($"Database concurrency clash with UhhFileDetail.{prop.Name}: proposed {proposedValue}; original {originalValue}; database {databaseValue}"));
                }
            }
            else
            {
                throw new NotSupportedException("Don't know how to handle concurrency conflicts for " + entry.Metadata.Name);
            }
        }

        /// <summary>
        /// Upserts the detail row keyed by file id and location: an existing row gets the new size,
        /// otherwise a new row is inserted. For example, a call for location A with size 100
        /// followed by one with size 200 first creates a row of 100, then changes that same row to
        /// 200.
        /// </summary>
        public async Task SetFileDetailsAsync(UhhFile uhhFile, string location, int size)
        {
            await AppConstants.serviceEFLock.WaitAsync().ConfigureAwait(false);
            try
            {
                logger.Debug(System.FormattableString.Invariant($"Set details for {uhhFile.Name} location {location} size {size}"));
                logger.Debug("Get details for " + uhhFile.Name + " at " + location);
                UhhFileDetail detail = null;
                if (await context.UhhFileDetail.AnyAsync(u => u.UhhFileId == uhhFile.Id && u.Location == location).ConfigureAwait(false))
                {
                    detail = await this.context.UhhFileDetail.FirstAsync(u => u.UhhFileId == uhhFile.Id && u.UhhFileId == uhhFile.Id && u.Location == location).ConfigureAwait(false);
                }

                if (detail == null)
                {
                    // Makes sure the navigation list exists on the passed UhhFile. The new detail
                    // is added through the UhhFileDetail set with its foreign key, not appended to
                    // this list.
                    if (uhhFile.UhhFileDetails == null)
                    {
                        uhhFile.UhhFileDetails = new List<UhhFileDetail>();
                    }

                    logger.Debug(System.FormattableString.Invariant($"Create details for {uhhFile.Name} at {location} size {size}"));
                    var newDetail = new UhhFileDetail() { UhhFileId = uhhFile.Id, Location = location, Size = size };
                    this.context.UhhFileDetail.Add(newDetail);

                    // Saved straight through the context, so a concurrency exception here is not
                    // logged per property. It is caught below, logged by message only, and
                    // followed by RefreshAll.
                    await this.context.SaveChangesAsync().ConfigureAwait(false);
                }
                else
                {
                    detail.Size = size;
                    // Saved through this class's SaveChangesAsync, which swallows a concurrency
                    // clash after logging it.
                    await this.SaveChangesAsync().ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                logger.Error("Err in SetFileDetailsAsync Get : " + ex.Message);
                context.RefreshAll();
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
        }

        /// <summary>
        /// Deletes the detail for one location if it exists and does nothing when none is found.
        /// The lookup runs before this method takes serviceEFLock, because
        /// GetDetailsForLocationAsync waits on and releases that same lock itself.
        /// </summary>
        public async Task RemoveDetailsAsync(UhhFile uhhFile, string location)
        {
            if (uhhFile == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            logger.Debug("Remove details for " + uhhFile.Name + " at " + location);
            var detail = await this.GetDetailsForLocationAsync(uhhFile, location).ConfigureAwait(false);
            if (detail != null)
            {
                logger.Debug("Delete details for " + detail.UhhFile.Name + " at " + detail.Location);
                await AppConstants.serviceEFLock.WaitAsync().ConfigureAwait(false);
                try
                {
                    this.context.UhhFileDetail.Remove(detail);
                    await this.context.SaveChangesAsync().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    logger.Error("Err in SetFileDetailsAsync RemoveDetailsAsync : " + ex.Message);
                    context.RefreshAll();
                }
                finally
                {
                    AppConstants.serviceEFLock.Release();
                }
            }
        }

        /// <summary>
        /// Returns the tracked detail for the file id and location. AnyAsync runs first so that
        /// FirstAsync is reached only when a row exists. Null means either no row or a failed
        /// query.
        /// </summary>
        public async Task<UhhFileDetail> GetDetailsForLocationAsync(UhhFile uhhFile, string location)
        {
            UhhFileDetail detail = null;
            await AppConstants.serviceEFLock.WaitAsync().ConfigureAwait(false);
            try
            {
                logger.Debug("Get details for " + uhhFile.Name + " at " + location);
                if (await context.UhhFileDetail.AnyAsync(u => u.UhhFileId == uhhFile.Id && u.Location == location).ConfigureAwait(false))
                {
                    detail = await this.context.UhhFileDetail.FirstAsync(u => u.UhhFileId == uhhFile.Id && u.UhhFileId == uhhFile.Id && u.Location == location).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                logger.Error("Err in SetFileDetailsAsync GetDetailsForLocationAsync : " + ex.Message);
                context.RefreshAll();
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }

            return detail;
        }
    }
}
