/*
 * Handles hub requests about instrument cards: listing cards, testing a card's login, browsing
 * directories and files on the instrument's file server, collecting files, and saving, deleting,
 * starting and stopping cards. Each public method does its work against the EF context, a
 * protocol-specific file-server service or the Modbus master, then replies through the inherited
 * _hubConnection by invoking a named feedback method that carries the caller's query id. Most
 * database work is wrapped in AppConstants.serviceEFLock, taken with WaitAsync and released in a
 * finally block; file-server and Modbus calls mostly run outside it. Saving either updates the
 * server and group a card already has or, after a duplicate check, creates new groups, servers and
 * instruments. Failures are largely caught here and are logged, sent back as feedback text, or
 * dropped.
 */
using Evritor.Data.Uhh.FileRecord;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Common.ClientToApiService;
using Evritor.Reviewer.Common.ClientToApiService.ServicesAddon;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using NextGen.LicenseManager.Api.Services;
using ReviewerServices.Client.CollectData;
using ReviewerServices.Client.ModbusMaster;
using ReviewerServices.Data;
using ReviewerServices.Data.Extensions;
using ReviewerServices.Data.Models;
using ReviewerServices.Data.Models.ViewModels;
using ReviewerServices.FtpServices;
using Serilog;
using System.Data;
using static ReviewerServices.Client.ModbusMaster.ModbusMasterService;

namespace ReviewerServices.Client.InstrumentConfig
{
    /// <summary>
    /// Replies go out through _hubConnection from ClientToApiServiceBase. Every feedback invoke in
    /// this class sits in its own try block, so a failed send is dropped and cannot undo database
    /// work that was already saved.
    /// </summary>
    public class InstrumentConfigService : ClientToApiServiceBase, IInstrumentConfigService
    {

        /// <summary>
        /// Takes a protocol string from a card or a stored server and returns the file-server
        /// service for it. Where a method uses both this and a CommonFTPClient, it builds them from
        /// the same protocol value, so the client and the service agree.
        /// </summary>
        private readonly Func<string, IFtpServerService> _serviceAccessor;
        private readonly ICommonServerService _commonServerService;
        private readonly IErrorStoreService _errorStoreService;
        private readonly IFtpPullGroups _ftpPullGroups;
        private readonly IUhhFilename _uhhFilename;
        /// <summary>
        /// Shared EF context. Most reads and writes through it are wrapped in
        /// AppConstants.serviceEFLock, and several catch blocks call RefreshAll on it after a
        /// failed save.
        /// </summary>
        private readonly ServicesDbContext _context;
        private readonly ITranslations _translations;
        /// <summary>
        /// Used to start and stop Modbus polling for one ModbusInstrumentInfo and to call
        /// UpdateOpcLiveTree. The calls here come after the matching database save, so they work on
        /// the stored settings.
        /// </summary>
        private readonly IModbusMasterService _modbusMasterService;
        /// <summary>
        /// Supplies the full card list for GetCards, GetAllCards and GetCardsCount; any paging is
        /// done in memory in this class.
        /// </summary>
        private readonly IInstrumentListService _instrumentListService;
        public InstrumentConfigService(Func<string, IFtpServerService> serviceAccessor,
            ICommonServerService commonServerService,
            IErrorStoreService errorStoreService,
            IFtpPullGroups ftpPullGroups,
            IUhhFilename uhhFilename,
            ServicesDbContext context,
            ITranslations translations,
            IModbusMasterService modbusMasterService,
            IInstrumentListService instrumentListService)
        {
            _serviceAccessor = serviceAccessor;
            _commonServerService = commonServerService;
            _errorStoreService = errorStoreService;
            _ftpPullGroups = ftpPullGroups;
            _uhhFilename = uhhFilename;
            _context = context;
            _translations = translations;
            _modbusMasterService = modbusMasterService;
            _instrumentListService = instrumentListService;
        }

        #region Collect data hub methods


        /// <summary>
        /// Sends one page of cards, newest Id first, under GetCardsFeedBack. Pages start at 1, and
        /// Total is the count of all cards so the client can work out how many pages there are.
        /// </summary>
        public async Task GetCards(string queryId,string nameIdentifier, string userName, int page, int pageSize)
        {
            try
            {
                var data = await _instrumentListService.GetAllCards();

                // Example: with 25 cards, page 2 and pageSize 10, Skip(10).Take(10) keeps the 11th
                // to 20th cards by descending Id, and Total stays 25. A page past the end gives
                // empty Data with the same Total.
                var datas = data
                    .OrderByDescending(x => x.Id)
                    .Skip((page - 1) * pageSize)
                    .Take(pageSize);


                var pageableResult = new PageableResult<InstrumentCardViewModel>()
                {
                    Total = data.Count,
                    Data = datas
                };

                try
                {
                    // datas is a deferred query over the fetched list, so the sort and the paging
                    // run here, while SerializeObject enumerates it.
                    await _hubConnection.InvokeAsync("GetCardsFeedBack", queryId, JsonConvert.SerializeObject(pageableResult));
                }
                catch (Exception ex)
                {
                    // Only send failures are logged. A failure while fetching the cards falls to
                    // the outer empty catch, and the client gets no reply.
                    Log.Logger.Error(ex.Message);
                }
            }
            catch { }
        }

        /// <summary>
        /// Sends the whole card list, unpaged and in the order the list service returns it, under
        /// GetAllCardList. Failures in both the fetch and the send are dropped.
        /// </summary>
        public async Task GetAllCards(string queryId)
        {
            try
            {
                var data = await _instrumentListService.GetAllCards();
                try
                {
                    await _hubConnection.InvokeAsync("GetAllCardList", queryId, JsonConvert.SerializeObject(data));
                }
                catch (Exception)
                {

                }
            }
            catch { }
        }

        /// <summary>
        /// Replies with the card count alone, as a plain integer rather than JSON.
        /// </summary>
        public async Task GetCardsCount(string queryId, string nameIdentifier, string userName)
        {
            try
            {
                var data = await _instrumentListService.GetAllCards();

                try
                {
                    await _hubConnection.InvokeAsync("GetCardsCountFeedBack", queryId, data.Count);
                }
                catch
                {
                }
            }
            catch { }
        }

        /// <summary>
        /// Tests a card by logging in to its file server, listing the root and parsing the newest
        /// files. When live view and Modbus apply, it also refreshes the Modbus description from
        /// the instrument. The resulting ModbusInstrumentInfo is sent under
        /// CheckCredentialFeedBack, with its Message set either to "OK" or to the error text.
        /// </summary>
        public async Task CheckCredential(string queryId,string nameIdentifier, string userName, InstrumentCardViewModel ftpServer)
        {
            try
            {
                // A null card throws into the outer empty catch, so nothing is sent back.
                if (ftpServer == null)
                {
                    throw new ArgumentNullException("Missing argument");
                }


                var _ftpServerService = _serviceAccessor(ftpServer.Protocol);

                using (CommonFTPClient client = new CommonFTPClient(ftpServer.Protocol))
                {
                    ModbusInstrumentInfo? instrumentInfo = null;
                    // Picks the Modbus description in this order: the stored row with the card's
                    // ModbusInfo.Id, loaded with its groups, channels, alarms and data-source
                    // values; then the card's own ModbusInfo when no row matches; then a new
                    // object built from the card's address fields. This read does not take
                    // serviceEFLock.
                    if (ftpServer.ModbusInfo != null)
                    {
                        instrumentInfo = _context.ModbusInstrumentInfo
                                .Include(x => x.ModbusGroupsInfo)
                                .ThenInclude(x => x.ModbusChannels)
                                .ThenInclude(x => x.Alarms)
                                .Include(x => x.DataSourceValues)
                                .FirstOrDefault(x => x.Id == ftpServer.ModbusInfo.Id);
                        if (instrumentInfo == null)
                        {
                            instrumentInfo = ftpServer.ModbusInfo;
                        }
                    }

                    // Reached only when the card has no ModbusInfo. The new object carries the
                    // card's net address, Modbus port and slave address, so the adapter below
                    // still has a target.
                    if (instrumentInfo == null)
                    {
                        instrumentInfo = new ModbusInstrumentInfo()
                        {
                            Message = "OK",
                            NetAddr = ftpServer.NetAddress,
                            NetPort = ftpServer.ModbusNetPort,
                            ModbusSlaveAddr = ftpServer.ModbusSlaveAddress,
                        };

                    }
                    try
                    {
                        await _ftpServerService.LoginToInstrumentFtp(client, new FtpServer(ftpServer), false);

                        var listing = await _ftpServerService.GetFileListAsync(client, new FtpServer(ftpServer), ftpServer.RootDirectory, _hubConnection, queryId, false);

                        // Only the two most recently modified files in the listing are parsed, so
                        // the cost of the test does not grow with the number of files on the
                        // server.
                        var lastFiles = listing.OrderByDescending(x => x.DateModified).Take(2);

                        IReadOnlyCollection<FtpInstrument> instruments = await _ftpServerService.GetInstrumentListFromFilesOnServerAsync(false, client,
                                lastFiles, true, _hubConnection, ftpServer.Id, queryId, false, true);


                        // The file-server session is closed before the Modbus step, so the
                        // live-view work runs without it open.
                        await _ftpServerService.LogoutAsync(client);

                        if (AppConstants.LiveViewEnabled)
                        {

                            // The Modbus refresh runs only when all three hold: live view is
                            // enabled, the licence lists a feature with Code "UA", and the card
                            // has UseModbus set.
                            if (NextGen.LicenseManager.Api.Services.Brick.Features.Any(x => x.Code == "UA") && ftpServer.UseModbus)
                            {
                                try
                                {
                                    // If the adapter throws, the assignment never happens and
                                    // instrumentInfo keeps its earlier value. If it returns null,
                                    // the null check below skips the batch-field step.
                                    using (var modbusAdapter = new ModbusInstrumentAdapter(instrumentInfo))
                                    {
                                        instrumentInfo = modbusAdapter.GetUpdateInstrumentInfo();
                                    }

                                }
                                catch { }

                                if (instrumentInfo != null && instrumentInfo.ModbusGroupsInfo != null
                                    && instruments != null)
                                {
                                    // Batch descriptions are copied only when every parsed
                                    // instrument has the same InstId. An empty result gives a
                                    // distinct count of 0, so First() below never runs on an empty
                                    // collection.
                                    if (instruments.Select(x => x.InstId).Distinct().Count() == 1)
                                    {
                                        var instrument = instruments.FirstOrDefault(x => x.UhhBatchHeaderRecords != null) ?? instruments.First();

                                        // With no batch headers in any file, the first parsed instrument is used.
                                        instrumentInfo.MacAddr = instrument.MacAddr;

                                        if (instrument.UhhBatchHeaderRecords != null)
                                        {
                                            foreach (var header in instrument.UhhBatchHeaderRecords)
                                            {
                                                // Header group numbers start at 0 and stored group
                                                // numbers start at 1. A header with GroupNo 0
                                                // updates the group with GroupNo 1, and a header
                                                // with no matching group is skipped.
                                                var groupInfo = instrumentInfo.ModbusGroupsInfo.FirstOrDefault(x => x.GroupNo == (header.GroupNo + 1));
                                                if (groupInfo != null)
                                                {
                                                    // A group is marked BatchActive only when its header
                                                    // has at least one field. Groups whose header has no
                                                    // fields keep whatever BatchActive value they
                                                    // already had.
                                                    if (header.Fields != null && header.Fields.Any())
                                                    {
                                                        groupInfo.BatchActive = true;
                                                        for (int i = 0; i < header.Fields.Count; i++)
                                                        {
                                                            var field = header.Fields[i];
                                                            // Fields match by position. Example:
                                                            // header.Fields[2] sets the Description of the batch
                                                            // field with FieldNo 3, and a position with no
                                                            // matching FieldNo is skipped.
                                                            var batchField = groupInfo.ModbusBatchFields.FirstOrDefault(x => x.FieldNo == (i + 1));
                                                            if (batchField != null)
                                                            {
                                                                batchField.Description = field.Descriptor;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                        }

                        try
                        {
                            // Message is reset to "OK" here, so a Message taken from a stored row
                            // or from the adapter is replaced on success.
                            instrumentInfo.Message = "OK";
                            await _hubConnection.InvokeAsync("CheckCredentialFeedBack", queryId, true,
                                    JsonConvert.SerializeObject(instrumentInfo));
                        }
                        catch
                        {

                        }

                    }
                    catch (Exception ex)
                    {

                        // Logs out on failure too, so a login that got partway through is ended
                        // before the reply goes out.
                        await _ftpServerService.LogoutAsync(client);

                        // The reply uses the same true flag as the success path, so the client can
                        // tell the two outcomes apart only by Message, which holds the exception
                        // text instead of "OK".
                        instrumentInfo.Message = ex.Message;


                        try
                        {
                            await _hubConnection.InvokeAsync("CheckCredentialFeedBack", queryId, true,
                                JsonConvert.SerializeObject(instrumentInfo));
                        }
                        catch
                        {

                        }
                    }
                }
            }
            catch { }
        }


        /// <summary>
        /// Passes the query id to the common server service so that request's parse can be
        /// cancelled. Errors are dropped, and no feedback is sent.
        /// </summary>
        public void CancelParse(string queryId, string nameIdentifier, string userName)
        {
            try
            {
                _commonServerService.CancelParse(queryId);
            }
            catch { }
        }


        /// <summary>
        /// Lists the card's server root, parses instrument files across every directory, and
        /// replies under GetDirectoriesFeedBack with one entry per directory, each holding its
        /// size, latest date, whether it has a .uhh file, and the instruments found in it.
        /// </summary>
        public async Task GetDirectories(string queryId,string nameIdentifier, string userName, InstrumentCardViewModel ftpServer)
        {
            try
            {
                if (ftpServer == null)
                {
                    throw new ArgumentNullException("Missing argument");
                }
                // Before the new listing starts, CancelParse is called with an empty query id
                // instead of this request's id.
                _commonServerService.CancelParse(string.Empty);

                var _ftpServerService = _serviceAccessor(ftpServer.Protocol);

                using (CommonFTPClient client = new CommonFTPClient(ftpServer.Protocol))
                {
                    IEnumerable<DirectoryListModel> directories;
                    try
                    {
                        var listing = await _ftpServerService.GetFileListAsync(client, new FtpServer(ftpServer), ftpServer.RootDirectory, _hubConnection, queryId, false);
                        // Files are passed to the parser grouped by directory name and newest
                        // first within each directory.
                        var instruments = await _ftpServerService.GetInstrumentListFromFilesOnServerAsync(false, client, listing.OrderBy(x => x.DirectoryName).ThenByDescending(x => x.DateModified), true,
                            _hubConnection, ftpServer.Id, queryId, true, false);

                        await _ftpServerService.LogoutAsync(client);

                        // Example: a directory "/a" that holds "x.txt" of 10 bytes and "DATA.UHH"
                        // of 20 bytes gives Size 30 and the later of the two dates. UhhFile is
                        // true because the name is lowered before the ".uhh" suffix test.
                        // Instruments are matched to the group by exact directory name.
                        directories = from f in listing
                                      group f by f.DirectoryName into g
                                      select new DirectoryListModel()
                                      {
                                          DirectoryName = g.Key,
                                          Size = g.Sum(y => y.Size),
                                          DateModified = g.Max(y => y.DateModified),
                                          UhhFile = g.Any(y => y.Name.ToLowerInvariant().EndsWith(".uhh")),

                                          Instruments = instruments.Where(i => i.Directory == g.Key).Select(inst => new InstrumentInfoCardViewModel()
                                          {
                                              InstrumentId = inst.InstId,
                                              DirectoryName = inst.Directory,
                                              InstrumentName = inst.InstrumentName,
                                              InstrumentType = inst.Model,
                                              MacAddr = inst.MacAddr,
                                              RecStatus = inst.RecStatus
                                          })
                                      };
                        try
                        {
                            // directories is deferred, so the grouping and the projection run
                            // while SerializeObject enumerates it. Any exception they raise is
                            // caught by this inner try, and then no reply is sent.
                            await _hubConnection.InvokeAsync("GetDirectoriesFeedBack", queryId,
                                                JsonConvert.SerializeObject(directories));
                        }
                        catch { }
                    }
                    catch
                    {
                        try
                        {
                            // When listing or parsing fails, the client still gets a reply: an
                            // empty JSON array, not an error.
                            await _hubConnection.InvokeAsync("GetDirectoriesFeedBack", queryId,
                                        JsonConvert.SerializeObject(new List<DirectoryListModel>()));
                        }
                        catch { }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Looks up the stored server by instrument.ServerId, then hands off to
        /// GetFilesInFoundServer. The reply is null when no server matches or when anything throws,
        /// including a null instrument.
        /// </summary>
        public async Task GetFilesInDirectory(string queryId,string nameIdentifier, string userName,InstrumentInfoCardViewModel instrument,
            int page, int pageSize)
        {
            Log.Logger.Warning("GetFilesInDirectory called by : " + userName);
            try
            {
                var instrumentId = instrument.InstrumentId;

                FtpServer ftpServer = null;

                // The lock covers only the server lookup and is released before the file-server
                // work, so that work does not block other database users.
                await AppConstants.serviceEFLock.WaitAsync();
                try
                {
                    // The server is found by its Id: instrument.ServerId carries the server id set
                    // when the cards are built.
                    ftpServer = _context.FtpServer.FirstOrDefault(x => x.Id == instrument.ServerId);
                }
                catch (Exception ex)
                {
                    Log.Logger.Error("Err in GetFilesInDirectory : " + ex.Message);
                }
                finally
                {
                    AppConstants.serviceEFLock.Release();
                }

              
                if (ftpServer != null)
                {
                    // Exceptions from the file listing propagate out of this call into the catch
                    // below, which sends the null reply.
                    await GetFilesInFoundServer(ftpServer, queryId, nameIdentifier, userName,
                        instrument, page, pageSize);
                }
                else
                {
                    try
                    {
                        await _hubConnection.InvokeAsync("GetFilesInDirectoryFeedBack", queryId,
                                        null);
                    }
                    catch { }
                }
               
            }
            catch (Exception ex)
            {
                Log.Logger.Error("Err in GetFilesInDirectory 1 : " + ex.Message);
                try
                {
                    await _hubConnection.InvokeAsync("GetFilesInDirectoryFeedBack", queryId,
                                            null);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Lists every file under the parent of the instrument's directory, keeps the files whose
        /// name-derived id matches the instrument's MAC, pages them, adds the last collected time
        /// and size known for each, and sends the page under GetFilesInDirectoryFeedBack.
        /// </summary>
        private async Task GetFilesInFoundServer(FtpServer ftpServer,string queryId,string nameIdentifier, string userName,
             InstrumentInfoCardViewModel instrument,
            int page, int pageSize)
        {
            Log.Logger.Warning("GetFilesInDirectory called by : " + userName + " - ftpServer found");


            List<InstrumentFileModel> dataResult = new List<InstrumentFileModel>();

            var _ftpServerService = _serviceAccessor(ftpServer.Protocol);

            using (CommonFTPClient client = new CommonFTPClient(ftpServer.Protocol))
            {

                // Files are matched by prefix against the parent directory, not the instrument's
                // own directory, so sibling directories under the same parent are searched as
                // well.
                var parentDirecory = FtpDirectoryExtensions.GetParent(instrument.DirectoryName);

                // A null hub connection is passed, so this listing has no hub to report to while
                // it runs.
                var listing = (await _ftpServerService.GetFileListAsync(client, ftpServer, ftpServer.RootDirectory, null, queryId, false))
                    .OrderByDescending(x => x.DateModified).Where(x => x.DirectoryName.StartsWith(parentDirecory));

                foreach (var inp in listing)
                {
                    var modelId = _uhhFilename.InstrumentId(inp.Name);

                    // A 12-character id is cut down to its last six characters before the match;
                    // any other length is compared whole. Example: id "ABCDEF123456" gives
                    // "123456", which matches a MacAddr ending in "123456".
                    var mac = modelId.Length == 12 ? modelId.Substring(6, 6) : modelId;

                    if (instrument.MacAddr.EndsWith(mac))
                    {
                        var f = new InstrumentFileModel()
                        {
                            DirectoryName = inp.DirectoryName,
                            CurrentSize = inp.Size,
                            Name = inp.Name,
                            DateModified = inp.DateModified,
                        };

                        dataResult.Add(f);
                    }
                }

                await _ftpServerService.LogoutAsync(client);

            }

            // The page keeps the newest-first order of the listing. Total counts all matches, not
            // only the page.
            var datas = dataResult
                    .Skip((page - 1) * pageSize)
                    .Take(pageSize);


            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                // Records are looked up by InstrumentId, then matched to files by exact name.
                var uhhFiles = _context.UhhFile.Where(x => x.Instrument.InstrumentId == instrument.InstrumentId).ToList();
                if (uhhFiles != null)
                {
                    // datas is a deferred Skip/Take over dataResult. This loop and the later
                    // serialization enumerate the same file objects, so the LastUpload and
                    // LastSize values set here are the ones sent. Files without a record keep
                    // those fields unset.
                    foreach (var file in datas)
                    {
                        var lastUploaded = uhhFiles.FirstOrDefault(x => x.Name == file.Name);
                        if (lastUploaded != null)
                        {
                            file.LastUpload = lastUploaded.LastFtpPull;
                            file.LastSize = lastUploaded.LastFtpPullSize;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Logger.Error("GetFilesInDirectory called by : " + userName + " - error " + ex.Message);
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }

            var pageableResult = new PageableResult<InstrumentFileModel>()
            {
                Total = dataResult.Count,
                Data = datas
            };

            try
            {
                await _hubConnection.InvokeAsync("GetFilesInDirectoryFeedBack", queryId,
                            JsonConvert.SerializeObject(pageableResult));
            }
            catch
            {

            }
        }

        /// <summary>
        /// Collects the files the client picked in ForceFileCollect for one instrument through the
        /// pull-group service, using the instrument's group and that group's first server. No
        /// feedback is sent.
        /// </summary>
        public async Task CollectFiles(string queryId,string nameIdentifier, string userName, InstrumentInfoCardViewModel instrumentModel)
        {
            try
            {
                Instrument instrument = null;
                FtpServerGroup ftpServerGroup = null;

                await AppConstants.serviceEFLock.WaitAsync();

                FtpServer ftpServer = null;
                try
                { 
                    // First throws when no instrument has this id. The catch only logs it, so the
                    // later ftpServer.Protocol access throws into the outer empty catch, and
                    // nothing is collected.
                    instrument = _context.Instrument.First(x => x.InstrumentId == instrumentModel.InstrumentId);
                    ftpServerGroup = _context.FtpServerGroup.FirstOrDefault(x => x.Id == instrument.FtpServerGroupId);
                    ftpServer = _context.FtpServer.FirstOrDefault(x => x.FtpServerGroupId == ftpServerGroup.Id);
                }
                catch (Exception ex)
                {
                    Log.Logger.Error("Err in CollectFiles 1 : " + ex.Message);
                }
                finally
                {
                    AppConstants.serviceEFLock.Release();
                }

                List<FtpDirectoryListing> files = new List<FtpDirectoryListing>();

                // Files are queued oldest first, and each carries the server and the instrument id
                // the collector needs.
                foreach (var inp in instrumentModel.ForceFileCollect.OrderBy(x => x.DateModified))
                {
                    files.Add(new FtpDirectoryListing()
                    {
                        DirectoryName = inp.DirectoryName,
                        DateModified = inp.DateModified,
                        Name = inp.Name,
                        Size = inp.CurrentSize,
                        FtpServer = ftpServer,
                        InstId = instrumentModel.InstrumentId
                    });
                }

                using (CommonFTPClient client = new CommonFTPClient(ftpServer.Protocol))
                {
                    // A new pull state with Abort 0 and Running 1 is created for this single run,
                    // and the instrument list holds only this instrument.
                    await _ftpPullGroups.CollectFilesInListAsync(false, client, ftpServerGroup,
                        new FtpPullState() { Abort = 0, Running = 1 },
                        files, new List<Instrument> { instrument }, true);

                }

            }
            catch { }
        }

        /// <summary>
        /// Saves a card. An enabled group whose id equals card.Id is updated in place; otherwise,
        /// after a duplicate check, new records are created. The reply is "OK" or the exception
        /// text.
        /// </summary>
        public async Task SaveCard(string queryId,string nameIdentifier, string userName, InstrumentCardViewModel card)
        {
            try
            {
                FtpServer ftpServer = null;

                await AppConstants.serviceEFLock.WaitAsync();
                try
                {
                    // card.Id is compared with FtpServerGroupId, so it is read as a group id here.
                    // A server whose group is disabled is not matched, and its card goes down the
                    // create path.
                    ftpServer = _context.FtpServer.FirstOrDefault(x => !x.FtpServerGroup.Disabled && x.FtpServerGroupId == card.Id);
                }
                catch (Exception ex)
                {
                    Log.Error("Err in SaveCard 1 : " + ex.Message);
                }
                finally
                {
                    AppConstants.serviceEFLock.Release();
                }
              

                if (ftpServer == null)
                {

                    bool alreadyExists = false;
                
                    await AppConstants.serviceEFLock.WaitAsync();
                    try
                    {
                        // The duplicate check runs under its own lock turn. If it throws,
                        // alreadyExists stays false and the save goes ahead.
                        alreadyExists = CheckServerInstrumentAlreadyExists(_context, card);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Err in SaveCard 2 : " + ex.Message);
                    }
                    finally
                    {
                        AppConstants.serviceEFLock.Release();
                    }
                  

                    if (alreadyExists)
                    {
                        await SendInstrAlreadyExists(queryId);
                        return;
                    }



                    // Without OneCardPerServer, each instrument gets its own group and server.
                    // With it, one group and one server hold all the card's instruments.
                    if (!card.OneCardPerServer)
                    {
                        // Errors inside this call are logged per instrument and not rethrown, so
                        // the reply below is still "OK".
                        await AddServerGroupAndInstrument(card);
                    }
                    else
                    {
                        await AddToServerGroup(card);
                    }
                }
                else
                {
                    await ServerFoundSaveCard(card, ftpServer);
                }

                try
                {
                    await _hubConnection.InvokeAsync("SaveCardFeedBack", queryId, "OK");
                }
                catch
                {

                }
            }
            catch (Exception ex)
            {
                try
                {
                    // Errors rethrown by ServerFoundSaveCard or AddToServerGroup end up here, and
                    // their message becomes the reply.
                    await _hubConnection.InvokeAsync("SaveCardFeedBack", queryId, ex.Message);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Copies the card onto an existing server and its group, brings the group's instrument
        /// list in line with the card, saves everything at once, then restarts Modbus polling with
        /// the saved settings.
        /// </summary>
        private async Task ServerFoundSaveCard(InstrumentCardViewModel card, FtpServer ftpServer)
        {

            // With no encrypted value on the card, the card's password is always applied. With
            // one, the password is applied only when it differs from the stored FtpPassword. The
            // three blocks below apply the same rule to the redundant password and the two key
            // pass phrases.
            if (string.IsNullOrEmpty(card.EncryptedPassword))
            {
                ftpServer.Password = card.Password;
            }
            else
            {
                if (ftpServer.FtpPassword != card.Password)
                {
                    ftpServer.Password = card.Password;
                }
            }

            if (string.IsNullOrEmpty(card.R_EncryptedPassword))
            {
                ftpServer.R_Password = card.R_Password;
            }
            else
            {
                if (ftpServer.R_FtpPassword != card.R_Password)
                {
                    ftpServer.R_Password = card.R_Password;
                }
            }

            if (string.IsNullOrEmpty(card.EncryptedProtocolKeyPassPhrase))
            {
                ftpServer.ProtocolKeyPassPhrase = card.ProtocolKeyPassPhrase;
            }
            else
            {
                if (ftpServer.EncryptedProtocolKeyPassPhrase != card.ProtocolKeyPassPhrase)
                {
                    ftpServer.ProtocolKeyPassPhrase = card.ProtocolKeyPassPhrase;
                }
            }

            if (string.IsNullOrEmpty(card.R_EncryptedProtocolKeyPassPhrase))
            {
                ftpServer.R_ProtocolKeyPassPhrase = card.R_ProtocolKeyPassPhrase;
            }
            else
            {
                if (ftpServer.R_EncryptedProtocolKeyPassPhrase != card.R_ProtocolKeyPassPhrase)
                {
                    ftpServer.R_ProtocolKeyPassPhrase = card.R_ProtocolKeyPassPhrase;
                }
            }
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                // First throws when the group is missing. The catch below logs the error and
                // rethrows it, and the lock is still released.
                var ftpServerGroup = _context.FtpServerGroup.First(x => x.Id == ftpServer.FtpServerGroupId);

                // FirstDailyStartDate is recalculated only when daily collection is turned on, or
                // when the hour, minute or day interval changes. Otherwise the stored start date
                // is kept. When Daily is off, none of this runs.
                if (card.Daily)
                {
                    if (!ftpServerGroup.Daily)
                    {
                        // new setting
                        ftpServerGroup.DailyWasSet = true;
                        ftpServerGroup.FirstDailyStartDate = CalcFirstStart(card);
                    }
                    else
                    {
                        // might be change
                        if (ftpServerGroup.DailyHour != card.DailyHour || ftpServerGroup.DailyMin != card.DailyMin || ftpServerGroup.IntervalDay != card.IntervalDay)
                        {
                            // different
                            ftpServerGroup.DailyWasSet = true;
                            ftpServerGroup.FirstDailyStartDate = CalcFirstStart(card);
                        }
                    }
                }

                // Example: IntervalHour 1, IntervalMin 30 and IntervalSec 0 give a 1 h 30 min pull
                // interval.
                ftpServerGroup.FtpPullInterval = new TimeSpan(card.IntervalHour, card.IntervalMin, card.IntervalSec);
                ftpServerGroup.Daily = card.Daily;
                ftpServerGroup.IntervalDay = card.IntervalDay;
                ftpServerGroup.DailyHour = card.DailyHour;
                ftpServerGroup.DailyMin = card.DailyMin;
                ftpServerGroup.Manual = card.Manual;
                // The group takes its name from the card's InstrumentName.
                ftpServerGroup.Name = card.InstrumentName;
                ftpServerGroup.StopCollect = card.StopCollect;



                ftpServer.EncryptedProtocolKeyPassPhrase = card.EncryptedProtocolKeyPassPhrase;
                ftpServer.FtpUser = card.Login;
                ftpServer.NetAddress = card.NetAddress;
                ftpServer.NetPort = card.NetPort;
                ftpServer.UseModbus = card.UseModbus;
                ftpServer.ModbusNetPort = card.ModbusNetPort;
                ftpServer.ModbusSlaveAddress = card.ModbusSlaveAddress;
                ftpServer.SiteId = card.SiteId;
                ftpServer.Timeout = card.Timeout;
                ftpServer.UserId = card.UserId;
                ftpServer.Protocol = card.Protocol;
                ftpServer.ProtocolKey = card.ProtocolKey;
                ftpServer.ProtocolKeyFileName = card.ProtocolFileName;
                ftpServer.ProtocolKeyPassPhrase = card.ProtocolKeyPassPhrase;
                ftpServer.PublicKey = card.PublicKey;
                ftpServer.PublicKeyFileName = card.PublicKeyFileName;

                // The R_ fields hold the redundant connection settings and are copied as-is.
                ftpServer.R_Enable = card.R_Enable;
                ftpServer.R_Tested = card.R_Tested;
                ftpServer.R_EnableIndividualCards = card.R_EnableIndividualCards;
                ftpServer.R_IsOnline = card.R_IsOnline;
                ftpServer.R_IsPrimary = card.R_IsPrimary;
                ftpServer.R_EncryptedProtocolKeyPassPhrase = card.R_EncryptedProtocolKeyPassPhrase;
                ftpServer.R_FtpUser = card.R_Login;
                ftpServer.R_MacAddress = card.R_MacAddress;
                ftpServer.R_NetAddress = card.R_NetAddress;
                ftpServer.R_NetPort = card.R_NetPort;
                ftpServer.R_ProtocolKeyPassPhrase = card.R_ProtocolKeyPassPhrase;
                ftpServer.R_PublicKey = card.R_PublicKey;
                ftpServer.R_PublicKeyFileName = card.R_PublicKeyFileName;




                foreach (var item in card.InstrumentsInfo)
                {

                    // Instruments are matched by group, directory and name. A matching row is
                    // revived by clearing Deleted and takes the card's id, type, MAC and status.
                    // RecStatus is stored as JSON text.
                    var existing = _context.Instrument.FirstOrDefault(x => x.FtpServerGroupId == ftpServer.FtpServerGroupId
                     && x.Directory == item.DirectoryName && x.Name == item.InstrumentName);
                    if (existing == null)
                    {
                        _context.Instrument.Add(new Instrument()
                        {
                            FtpServerGroupId = ftpServer.FtpServerGroupId,
                            Directory = item.DirectoryName,
                            Name = item.InstrumentName,
                            InstrumentId = item.InstrumentId,
                            Type = item.InstrumentType,
                            MacAddr = item.MacAddr,
                            RecStatus = JsonConvert.SerializeObject(item.RecStatus)
                        });
                    }
                    else
                    {
                        existing.Deleted = false;
                        existing.Directory = item.DirectoryName;
                        existing.Name = item.InstrumentName;
                        existing.InstrumentId = item.InstrumentId;
                        existing.Type = item.InstrumentType;
                        existing.MacAddr = item.MacAddr;
                        existing.RecStatus = JsonConvert.SerializeObject(item.RecStatus);
                    }
                }


                // Rows in this group that match no card instrument by directory and name are
                // marked Deleted rather than removed. This query reads from the database, so
                // instruments added above but not yet saved are not in it; they come from the card
                // anyway.
                foreach (var instrument in _context.Instrument.Where(x=> x.FtpServerGroupId == ftpServer.FtpServerGroupId))
                {
                    if(!card.InstrumentsInfo.Any(x=>x.DirectoryName == instrument.Directory && x.InstrumentName == instrument.Name))
                    {
                        instrument.Deleted = true;
                    }
                }


                if (card.ModbusInfo != null)
                {
                    // One Modbus row per server. When there is none, the card's object is added
                    // as-is; when there is one, UpdateInstrumentInfo updates the tracked row from
                    // the card's values.
                    var modbusInfo = _context.ModbusInstrumentInfo.FirstOrDefault(x => x.FtpServerId == ftpServer.Id);
                    if (modbusInfo == null)
                    {
                        _context.ModbusInstrumentInfo.Add(card.ModbusInfo);
                    }
                    else
                    {
                        ModbusInstrumentInfo.UpdateInstrumentInfo(modbusInfo, card.ModbusInfo);
                    }
                }

                // Every change above, to the server, group, instruments and Modbus info, is
                // written in this single save. If anything before it throws, all of it is logged
                // and dropped, and the error is passed on to the caller.
                await _context.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                Log.Error("Err in SaveCard 5 : " + ex.Message);
                throw;
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }

            // This read takes the lock again. A disabled Modbus entry is always
            // stopped and never restarted. An enabled one is stopped first, so polling restarts
            // with the saved settings.
            ModbusInstrumentInfo? modbusInfoToStart = null;
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                modbusInfoToStart = _context.ModbusInstrumentInfo.FirstOrDefault(x => x.FtpServerId == ftpServer.Id);
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }

            if (modbusInfoToStart != null)
            {
                await _modbusMasterService.StopInstrumentInfo(modbusInfoToStart);
                if (modbusInfoToStart.Enable)
                {
                    // UpdateOpcLiveTree is called before polling starts.
                    await _modbusMasterService.UpdateOpcLiveTree();
                   await _modbusMasterService.StartInstrumentInfo(modbusInfoToStart);
                }
            }
        }

        /// <summary>
        /// Creates one group and one server for the whole card, then adds each instrument to that
        /// group. Errors are logged and rethrown, so SaveCard sends their message.
        /// </summary>
        private async Task AddToServerGroup(InstrumentCardViewModel card)
        {
            // DailyWasSet mirrors Daily on a new group, and FirstDailyStartDate is set only when
            // Daily is on.
            var ftpServerGroup = new FtpServerGroup()
            {
                FtpPullInterval = new TimeSpan(card.IntervalHour, card.IntervalMin, card.IntervalSec),
                Daily = card.Daily,
                DailyWasSet = card.Daily,
                IntervalDay = card.IntervalDay,
                DailyHour = card.DailyHour,
                DailyMin = card.DailyMin,
                Manual = card.Manual,
                Name = card.InstrumentName,
                StopCollect = card.StopCollect
            };
            if (card.Daily)
            {
                ftpServerGroup.FirstDailyStartDate = CalcFirstStart(card);
            }

            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                _context.FtpServerGroup.Add(ftpServerGroup);

                var ftpServer = new FtpServer(card);

                ftpServer.FtpServerGroup = ftpServerGroup;

                _context.FtpServer.Add(ftpServer);

                // This save gives the group and the server their ids, which the instrument rows
                // and the Modbus row below need.
                await _context.SaveChangesAsync();




                // The Modbus block sits inside the instrument loop, so card.ModbusInfo is added
                // and started with the first instrument only. With no instruments, no Modbus info is stored.
                foreach (var item in card.InstrumentsInfo)
                {
                    _context.Instrument.Add(new Instrument()
                    {
                        FtpServerGroupId = ftpServerGroup.Id,
                        Directory = item.DirectoryName,
                        Name = item.InstrumentName,
                        InstrumentId = item.InstrumentId,
                        Type = item.InstrumentType,
                        MacAddr = item.MacAddr,
                        RecStatus = JsonConvert.SerializeObject(item.RecStatus)
                    });

                    // Each instrument is saved on its own, so if a later one fails, the earlier
                    // ones are already stored.
                    await _context.SaveChangesAsync();

                    // Once added and saved, card.ModbusInfo is tracked and no longer Detached, so
                    // later iterations skip this block.
                    if (card.ModbusInfo != null && _context.Entry(card.ModbusInfo).State == EntityState.Detached)
                    {
                        card.ModbusInfo.FtpServerId = ftpServer.Id;
                      
                        _context.ModbusInstrumentInfo.Add(card.ModbusInfo);

                        await _context.SaveChangesAsync();


                        if (card.ModbusInfo.Enable)
                        {
                            await _modbusMasterService.UpdateOpcLiveTree();
                            await _modbusMasterService.StartInstrumentInfo(card.ModbusInfo);
                        }

                    }
                }
            }
            catch(Exception ex)
            {
                Log.Error("Err in SaveCard 4 : " + ex.Message);
                throw;
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
            
        }

        /// <summary>
        /// Creates a separate group, server and instrument for each instrument on the card, all
        /// sharing the card's connection and schedule settings. Example: three instruments give
        /// three groups, three servers and three instruments.
        /// </summary>
        private async Task AddServerGroupAndInstrument(InstrumentCardViewModel card)
        {
      
            foreach (var item in card.InstrumentsInfo)
            {
                var ftpServerGroup = new FtpServerGroup()
                {
                    FtpPullInterval = new TimeSpan(card.IntervalHour, card.IntervalMin, card.IntervalSec),
                    Daily = card.Daily,
                    DailyWasSet = card.Daily,
                    IntervalDay = card.IntervalDay,
                    DailyHour = card.DailyHour,
                    DailyMin = card.DailyMin,
                    Manual = card.Manual,
                    Name = card.InstrumentName,
                    StopCollect = card.StopCollect
                };

                if (card.Daily)
                {
                    ftpServerGroup.FirstDailyStartDate = CalcFirstStart(card);

                }

                // The lock is taken and released once per instrument. A failure is logged and the
                // loop goes on, so the instruments before it stay saved.
                await AppConstants.serviceEFLock.WaitAsync();
                try
                {
                    _context.FtpServerGroup.Add(ftpServerGroup);

                    // The group is saved first so that its generated Id can be set as the
                    // instrument's FtpServerGroupId.
                    await _context.SaveChangesAsync();

                    var ftpServer = new FtpServer(card);

                    // Servers created on this path are marked online; servers from
                    // AddToServerGroup are not set here.
                    ftpServer.IsOnline = true;

                    ftpServer.FtpServerGroup = ftpServerGroup;

                    _context.FtpServer.Add(ftpServer);

                    _context.Instrument.Add(new Instrument()
                    {
                        FtpServerGroupId = ftpServerGroup.Id,
                        Directory = item.DirectoryName,
                        Name = item.InstrumentName,
                        InstrumentId = item.InstrumentId,
                        Type = item.InstrumentType,
                        MacAddr = item.MacAddr,
                        RecStatus = JsonConvert.SerializeObject(item.RecStatus)
                    });

                    await _context.SaveChangesAsync();

                    // Modbus info is added only when the card has a ServiceId. The
                    // card.ModbusInfo object is added once, with the first server that saves.
                    if (card.ModbusInfo != null)
                    {
                        if (card.ModbusInfo.ServiceId != null && _context.Entry(card.ModbusInfo).State == EntityState.Detached)
                        {
                            card.ModbusInfo.FtpServerId = ftpServer.Id;

                            _context.ModbusInstrumentInfo.Add(card.ModbusInfo);

                            await _context.SaveChangesAsync();


                            if (card.ModbusInfo.Enable)
                            {
                                await _modbusMasterService.UpdateOpcLiveTree();
                                await _modbusMasterService.StartInstrumentInfo(card.ModbusInfo);
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("Err in SaveCard 3 : " + ex.Message);
                }
                finally
                {
                    AppConstants.serviceEFLock.Release();
                }
               
            }
            
        }

        /// <summary>
        /// Sends the translated duplicate message as the SaveCard reply, in place of "OK".
        /// </summary>
        private async Task SendInstrAlreadyExists(string queryId)
        {
            try
            {
                await _hubConnection.InvokeAsync("SaveCardFeedBack", queryId, _translations.Translate(TranslationKey.INSTRUMENT_WITH_SAME_IP_ADDRESS_AND_PORT_AND_DIRECTORIES_EXIST));
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns true when the card would duplicate a stored server. This works on the context
        /// passed in, not the field, and the caller holds the lock.
        /// </summary>
        private bool CheckServerInstrumentAlreadyExists(ServicesDbContext _context,InstrumentCardViewModel card)
        {
            bool alreadyExists = false;
         


            // First test: a stored server with the same address, port, protocol and login whose
            // group already holds an instrument with any of the card's InstrumentIds.
            var ftpFromDb = _context.FtpServer.Where(x =>
                    x.NetAddress == card.NetAddress &&
                    x.NetPort == card.NetPort &&
                    x.Protocol == card.Protocol &&
                    x.FtpUser == card.Login).Include(r=>r.FtpServerGroup).ThenInclude(r=>r.Instruments);

            foreach(var ftpServer in ftpFromDb)
            {
                foreach(var instrument in card.InstrumentsInfo)
                {
                    if (ftpServer.FtpServerGroup.Instruments.Any(x=> x.InstrumentId == instrument.InstrumentId))
                    {
                        alreadyExists = true;
                        break;
                    }
                }
                if (alreadyExists)
                {
                    break;
                }
            }


            // Second test: a server with redundancy enabled whose redundant address and port equal
            // the card's primary address and port, with the same protocol and login, and whose
            // R_MacAddress equals any card instrument's MacAddr.
            var ftpFromDbRedundant = _context.FtpServer.Where(x =>
                    x.R_Enable &&
                    x.R_NetAddress == card.NetAddress &&
                    x.R_NetPort == card.NetPort &&
                    x.Protocol == card.Protocol &&
                    x.FtpUser == card.Login).Include(r => r.FtpServerGroup).ThenInclude(r => r.Instruments);


            foreach (var ftpServer in ftpFromDbRedundant)
            {
                foreach (var instrument in card.InstrumentsInfo)
                {
                    if (ftpServer.R_MacAddress == instrument.MacAddr)
                    {
                        alreadyExists = true;
                        break;
                    }
                }
                if (alreadyExists)
                {
                    break;
                }
            }


            // A card with no instruments never matches either test and gives false.
            return alreadyExists;
        }

        /// <summary>
        /// Stops collection and Modbus polling for the card, waits 5000 ms, then removes its group
        /// and Modbus row under the lock. Any outcome other than a failed stop is reported under
        /// DeleteCardFeedBack.
        /// </summary>
        public async Task DeleteCard(string queryId,string nameIdentifier, string userName, InstrumentCardViewModel card)
        {

            // StopServer takes serviceEFLock itself and releases it before returning, so it is
            // called before this method waits on the lock.
            await StopServer(queryId,nameIdentifier, userName, card.ServerId);

            await _modbusMasterService.StopInstrumentInfo(card.ModbusInfo);

            // The 5000 ms wait falls between stopping and deleting and does not hold the lock.
            await Task.Delay(5000);

            await AppConstants.serviceEFLock.WaitAsync();
            try
            { 
                try
                {
                    // Runs while this method holds the lock. Its errors are sent back as the
                    // reply, and the live-tree update below still runs.
                    await FindServerAndDelete(queryId, card);

                }
                catch (Exception ex)
                {
                   
                    try
                    {
                        await _hubConnection.InvokeAsync("DeleteCardFeedBack", queryId,
                                       ex.Message);

                    }
                    catch
                    {

                    }
                }


                if(AppConstants.LiveViewEnabled)
                {
                    await _modbusMasterService.UpdateOpcLiveTree();
                }
                

            }
            catch (Exception ex)
            {
                Log.Logger.Error("Err in DeleteCard : " + ex.Message);
                _context.RefreshAll();
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
           

        }

        /// <summary>
        /// Expects the caller to hold serviceEFLock. It replies with the translated not-found text
        /// when either the server or its group is missing.
        /// </summary>
        private async Task FindServerAndDelete(string queryId,InstrumentCardViewModel card)
        {
            FtpServer ftpServer = _context.FtpServer.FirstOrDefault(x => x.Id == card.ServerId);
            if (ftpServer == null)
            {
                try
                {
                    await _hubConnection.InvokeAsync("DeleteCardFeedBack", queryId,
                           _translations.Translate(TranslationKey.NO_CARD_FOUND));

                }
                catch
                {

                }
            }
            else
            {
                // The server id is kept before the group is removed, so the Modbus row can still
                // be found by it.
                var ftpServerId = ftpServer.Id;
                // card found
                var ftpServerGroup = _context.FtpServerGroup.FirstOrDefault(x => x.Id == ftpServer.FtpServerGroupId);
                if (ftpServerGroup == null)
                {
                    try
                    {
                        await _hubConnection.InvokeAsync("DeleteCardFeedBack", queryId,
                           _translations.Translate(TranslationKey.NO_CARD_FOUND));

                    }
                    catch
                    {

                    }
                }
                else
                {     
                  
                    _context.FtpServerGroup.Remove(ftpServerGroup);

                    var modbus = _context.ModbusInstrumentInfo.FirstOrDefault(x => x.FtpServerId == ftpServerId);

                    if (modbus != null)
                    {
                        _context.ModbusInstrumentInfo.Remove(modbus);
                    }


                    // Removing the group and the Modbus row is committed in one save, and "OK" is
                    // sent only after that save succeeds.
                    await _context.SaveChangesAsync();



                    try
                    {
                        await _hubConnection.InvokeAsync("DeleteCardFeedBack", queryId,
                               "OK");

                    }
                    catch
                    {

                    }


                }
            }
        }

        /// <summary>
        /// Renames every instrument with this MAC, and its group, logging a notification for each
        /// rename. It then renames the first instrument whose group has an enabled redundant server
        /// with this MAC.
        /// </summary>
        public async Task UpdateInstrumentName(string queryId,string macAddress, string instrumentName)
        {

          

            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                var instruments = _context.Instrument.Where(x => x.MacAddr == macAddress);


                foreach (var instrument in instruments)
                {
                    if (instrument != null)
                    {
                        // Rows that already have the name are left alone, so neither a
                        // notification nor a save happens for them.
                        if (instrument.Name != instrumentName)
                        {
                            var oldName = instrument.Name;
                            instrument.Name = instrumentName;

                            var group = _context.FtpServerGroup.FirstOrDefault(x => x.Id == instrument.FtpServerGroupId);
                            if (group != null)
                            {
                                group.Name = instrumentName;
                            }

                            // The notification is added through the same context, so the save
                            // below writes it together with the rename.
                            _errorStoreService.AddErrorToDb(new ErrorNotification()
                            {
                                InstrumentName = "MAC " + macAddress,
                                AttemptCollectedTime = DateTime.UtcNow,
                                Message = "Instrument name " + oldName + " changed to : " + instrumentName
                            }, _context);
                            await _context.SaveChangesAsync();
                        } 
                    }
                }

                // Only the first matching instrument is handled on the redundant path. Its
                // notification gives only the new name, not the old one.
                var instrumentFromDuplex = await _context.Instrument.FirstOrDefaultAsync(x => x.FtpServerGroup.FtpServers.Any(y => y.R_Enable && y.R_MacAddress == macAddress));
                if(instrumentFromDuplex != null)
                {
                    if(instrumentFromDuplex.Name != instrumentName)
                    {
                        instrumentFromDuplex.Name = instrumentName;
                        var group = _context.FtpServerGroup.FirstOrDefault(x => x.Id == instrumentFromDuplex.FtpServerGroupId);
                        if (group != null)
                        {
                            group.Name = instrumentName;
                        }

                        _errorStoreService.AddErrorToDb(new ErrorNotification()
                        {
                            InstrumentName = "MAC " + macAddress,
                            AttemptCollectedTime = DateTime.UtcNow,
                            Message = "Instrument name changed to : " + instrumentName
                        }, _context);

                        await _context.SaveChangesAsync();

                    }
                    
                }



            }
            catch (Exception ex)
            {
                Log.Logger.Error("Err in UpdateInstrumentName : " + ex.Message);
                _context.RefreshAll();
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
           

        }

        /// <summary>
        /// Marks the server's group with StopCollect and saves. Modbus polling is stopped as well
        /// when the group has exactly one server, that server is an instrument using Modbus, and
        /// its Modbus row is enabled.
        /// </summary>
        public async Task StopServer(string queryId,string nameIdentifier, string userName, int serverId)
        {
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {

                var serverGroup = _context.FtpServerGroup.Where(x => x.FtpServers.Any(y => y.Id == serverId)).Include(x => x.FtpServers).FirstOrDefault();

                if (serverGroup != null)
                {
                    serverGroup.StopCollect = true;
                    await _context.SaveChangesAsync();

                    // Groups with several servers keep their Modbus polling; only StopCollect is
                    // set on them.
                    if (serverGroup.FtpServers.Count == 1)
                    {
                        var firstServer = serverGroup.FtpServers.First();
                        if (firstServer.IsInstrument)
                        {
                            if (firstServer.UseModbus)
                            {
                                var modbusInfo = _context.ModbusInstrumentInfo.FirstOrDefault(x => x.FtpServerId == serverGroup.FtpServers.First().Id);
                                if (modbusInfo != null)
                                {
                                    if (modbusInfo.Enable)
                                    {
                                        await _modbusMasterService.StopInstrumentInfo(modbusInfo);
                                    }
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Log.Logger.Error("Err in StopServer : " + ex.Message);
                _context.RefreshAll();
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }

                    
        }

        /// <summary>
        /// Mirror of StopServer: clears StopCollect, resets FtpLastSuccessPullTime, saves, and
        /// starts Modbus polling under the same one-server, instrument, Modbus and enabled checks.
        /// </summary>
        public async Task StartServer(string queryId,string nameIdentifier, string userName, int serverId)
        {

            

            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                var serverGroup = _context.FtpServerGroup.Where(x => x.FtpServers.Any(y => y.Id == serverId)).Include(x => x.FtpServers).FirstOrDefault();


                if (serverGroup != null)
                {
                    serverGroup.StopCollect = false;
                    // new DateTime(1, 1, 1) equals DateTime.MinValue.
                    serverGroup.FtpLastSuccessPullTime = new DateTime(1, 1, 1);
                    await _context.SaveChangesAsync();

                    if (serverGroup.FtpServers.Count == 1)
                    {
                        var firstServer = serverGroup.FtpServers.First();
                        if (firstServer.IsInstrument)
                        {
                            if (firstServer.UseModbus)
                            {
                                var modbusInfo = _context.ModbusInstrumentInfo.FirstOrDefault(x => x.FtpServerId == serverGroup.FtpServers.First().Id);
                                if (modbusInfo != null)
                                {
                                    if (modbusInfo.Enable)
                                    {
                                        await _modbusMasterService.StartInstrumentInfo(modbusInfo);
                                    }
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Log.Logger.Error("Err in StartServer : " + ex.Message);
                _context.RefreshAll();
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }

           
        }

        /// <summary>
        /// Assigns or removes servers for a site according to the Selected flags, saves once, and
        /// replies with "OK" or the error text.
        /// </summary>
        public async Task SetSiteDatasources(string queryId, string userName, SiteModel model)
        {
            string result = "OK";
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                foreach (var datasource in model.Datasources)
                {
                    var ftpserver = _context.FtpServer.FirstOrDefault(x => x.Id == datasource.Id);
                    // Example: for site "S1", a selected server gets SiteId "S1". An unselected
                    // server on "S1" is cleared to empty, and an unselected server on another site
                    // keeps its SiteId.
                    if (datasource.Selected)
                    {
                        ftpserver.SiteId = model.Id;
                    }
                    else
                    {
                        if (ftpserver.SiteId == model.Id && !datasource.Selected)
                        {
                            ftpserver.SiteId = string.Empty;
                        }
                    }
                }

                // One save after the loop, so a missing server id, which throws on the SiteId
                // access, leaves every datasource unchanged.
                await _context.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                Log.Logger.Error("Err in SetSiteDatasources : " + ex.Message);
                _context.RefreshAll();
                result = ex.Message;
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
           

            try
            {
                // The error text is sent when the save failed.
                await _hubConnection.InvokeAsync("SetSiteDatasources", queryId,
                               result);

            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns the next local time at DailyHour:DailyMin. Example: at 14:00 with 09:30 set,
        /// today's 09:30 has passed, so tomorrow 09:30 is returned; at 08:00 it returns today
        /// 09:30.
        /// </summary>
        private DateTime CalcFirstStart(InstrumentCardViewModel card)
        {
            // A DailyHour outside 0-23 or a DailyMin outside 0-59 makes this DateTime constructor
            // throw ArgumentOutOfRangeException.
            var now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, card.DailyHour, card.DailyMin, 0);

            // A start time equal to or after the present moment is kept for today; only a time
            // already gone moves to the next day.
            if (now < DateTime.Now)
            {
                return now.AddDays(1);
            }

            return now;
        }


        #endregion


    }
}
