/*
 * Handles instrument-card requests that arrive over SignalR. Each handler reads or writes FTP
 * server, server group and instrument records, or queries a remote server through a
 * protocol-specific IFtpServerService, then reports back by invoking a "...FeedBack" hub method
 * tagged with the caller's queryId. Cards are built by joining each enabled server with its group
 * and non-deleted instruments, and saving a card either updates the group found by the card's Id
 * or creates new groups, servers and instruments. Every use of the shared ServicesDbContext is
 * bracketed by AppConstants.serviceEFLock, and methods that take the lock call each other only
 * outside the held section. Most failures are logged or swallowed, so callers learn the outcome
 * only from the feedback messages.
 */
using CoreFtp.Infrastructure;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using ReviewerServices.Client.CollectData;
using ReviewerServices.Data;
using ReviewerServices.Data.Extensions;
using ReviewerServices.Data.Models;
using ReviewerServices.Data.Models.ViewModels;
using ReviewerServices.FtpServices;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ReviewerServices.Client.InstrumentConfig
{
   /// <summary>
   /// Replies go through _hubConnection, which is inherited from SignalrServiceBase. Every public
   /// handler echoes its queryId in the feedback call so the caller can match the reply to its
   /// request. Of the caller fields, only userName is used, and only in the file-listing log lines.
   /// </summary>
   public class InstrumentConfigService : SignalrServiceBase, IInstrumentConfigService
   {
      /// <summary>
      /// Maps a protocol string to the IFtpServerService that speaks it. Each call site passes the
      /// same Protocol value it gives to CommonFTPClient, so the service and the client agree on
      /// the protocol.
      /// </summary>
      private readonly Func<string, IFtpServerService> _serviceAccessor;
      private readonly ICommonServerService _commonServerService;
      private readonly IErrorStoreService _errorStoreService;
      private readonly IFtpPullGroups _ftpPullGroups;
      private readonly IUhhFilename _uhhFilename;
      /// <summary>
      /// A single context shared by all handlers. Every query and SaveChangesAsync against it in
      /// this class runs while AppConstants.serviceEFLock is held.
      /// </summary>
      private readonly ServicesDbContext _context;
      private readonly ITranslations _translations;


      public InstrumentConfigService(Func<string, IFtpServerService> serviceAccessor, ICommonServerService commonServerService,
         IErrorStoreService errorStoreService, IFtpPullGroups ftpPullGroups, IUhhFilename uhhFilename, ServicesDbContext context,
         ITranslations translations)
      {
         _serviceAccessor = serviceAccessor;
         _commonServerService = commonServerService;
         _errorStoreService = errorStoreService;
         _ftpPullGroups = ftpPullGroups;
         _uhhFilename = uhhFilename;
         _context = context;
         _translations = translations;
      }

      public async Task GetCards(string queryId, string nameIdentifier, string userName, int page, int pageSize)
      {
         try
         {
            List<InstrumentCardViewModel> cards = await GetAllCards();
            // Cards are ordered newest group id first, then paged. For example, page 2 with
            // pageSize 10 skips 10 and takes the next 10, giving cards 11–20. A page of 0 or less
            // gives a negative Skip, which LINQ treats as skipping nothing.
            var datas = cards.OrderByDescending(x => x.Id).Skip((page - 1) * pageSize).Take(pageSize);
            // Total is the count of all cards, not of the page, so the client can work out how
            // many pages there are.
            PageableResult<InstrumentCardViewModel> results = new() { Total = cards.Count, Data = datas };
            try
            {
               await _hubConnection.InvokeAsync("GetCardsFeedBack", queryId, JsonConvert.SerializeObject(results));
            }
            catch { }
         }
         catch { }
      }

      public async Task GetCardsCount(string queryId, string nameIdentifier, string userName)
      {
         try
         {
            List<InstrumentCardViewModel> cards = await GetAllCards();
            try
            {
               // Builds the full card list just to count it. If GetAllCards failed, the count sent
               // is 0.
               await _hubConnection.InvokeAsync("GetCardsCountFeedBack", queryId, cards.Count);
            }
            catch { }
         }
         catch { }
      }

      /// <summary>
      /// Returns an empty list, never null, when the lookup fails, because cards is replaced with a
      /// new list before anything inside the try can throw. The error is only logged.
      /// </summary>
      private async Task<List<InstrumentCardViewModel>> GetAllCards()
      {
         List<InstrumentCardViewModel> cards = null;
         // WaitAsync sits outside the try, so the finally releases the lock only after it was
         // actually acquired.
         await AppConstants.serviceEFLock.WaitAsync();
         try
         {
            cards = new List<InstrumentCardViewModel>();
            var dbFtpServers = await _commonServerService.GetAllAsync();
            if (dbFtpServers != null)
            {
               cards = AwaitGetCardsFromFtpServers(dbFtpServers);
            }
         }
         catch (Exception e)
         {
            Log.Logger.Error("Err in GetAllCards : " + e.Message);
         }
         finally
         {
            AppConstants.serviceEFLock.Release();
         }
         return cards;
      }

      /// <summary>
      /// Runs synchronously over entities that GetAllAsync has already loaded. It reads
      /// FtpServerGroup and its Instruments on each server, so those must be reachable from the
      /// returned objects.
      /// </summary>
      private List<InstrumentCardViewModel> AwaitGetCardsFromFtpServers(IEnumerable<FtpServer> ftpServers)
      {
         List<InstrumentCardViewModel> cards = new();
         // Servers in a disabled group produce no card. Neither does a group whose instruments are
         // all deleted, because of the Any check below.
         foreach (var ftpServer in ftpServers.Where(x => !x.FtpServerGroup.Disabled))
         {
            // This is a deferred query, so Any, Count and First each run the Deleted filter again
            // over the group's instruments.
            var instruments = ftpServer.FtpServerGroup.Instruments.Where(x => !x.Deleted);
            if (instruments.Any())
            {
               // Id is the group id, not the server id. SaveCard depends on this, because it
               // matches card.Id against FtpServerGroupId.
               var card = new InstrumentCardViewModel()
               {
                  Id = ftpServer.FtpServerGroupId,
                  ServerId = ftpServer.Id,
                  ServerIsOnline = ftpServer.IsOnline
               };
               // The name falls back in three steps. A non-empty group name wins. Otherwise a
               // single instrument lends its own name. Otherwise the name becomes the protocol
               // plus " Server", e.g. a group with no name and three instruments on protocol
               // "SFTP" is shown as "SFTP Server".
               card.InstrumentName = !string.IsNullOrEmpty(ftpServer.FtpServerGroup.Name) ? ftpServer.FtpServerGroup.Name : instruments.Count() == 1 ? instruments.First().Name : ftpServer.Protocol + " Server";
               card.InstrumentType = instruments.Count() == 1 ? instruments.First().Type : ftpServer.Protocol + " Server";
               card.IsOnline = ftpServer.IsOnline;
               // A pull time at or before the code's cutoff is treated as never pulled and shown
               // as null. Later times are converted to local time.
               card.LastFileTransferTime = ftpServer.FtpServerGroup.FtpLastPullTime > new DateTime(1900, 1, 1) ? ftpServer.FtpServerGroup.FtpLastPullTime.ToLocalTime() : null;
               // CollectIsRunning and StopCollect are opposite views of the same group flag. Both
               // are sent so the client has each form.
               card.CollectIsRunning = !ftpServer.FtpServerGroup.StopCollect;
               card.NetAddress = ftpServer.NetAddress;
               card.NetPort = (int)ftpServer.NetPort;
               card.Timeout = (int)ftpServer.Timeout;
               card.Protocol = ftpServer.Protocol;
               card.Login = ftpServer.FtpUser;
               // Passes the stored password and passphrase through unchanged. ServerFoundSaveCard
               // later treats an empty EncryptedPassword coming back from the client as a request
               // to take the plain Password.
               card.EncryptedPassword = ftpServer.FtpPassword;
               card.EncryptedProtocolKeyPassPhrase = ftpServer.EncryptedProtocolKeyPassPhrase;
               card.ProtocolKey = ftpServer.ProtocolKey;
               card.ProtocolFileName = ftpServer.ProtocolKeyFileName;
               card.InstrumentsInfo = instruments.Select(x => new InstrumentInfoCardViewModel
               {
                  Id = x.Id,
                  InstrumentId = x.InstrumentId,
                  DirectoryName = x.Directory,
                  InstrumentName = x.Name,
                  InstrumentType = x.Type,
                  MacAddr = x.MacAddr,
                  ServerId = ftpServer.Id,
               }).ToList();
               card.Manual = ftpServer.FtpServerGroup.Manual;
               card.FtpPullInterval = ftpServer.FtpServerGroup.FtpPullInterval;
               card.Daily = ftpServer.FtpServerGroup.Daily;
               card.IntervalDay = ftpServer.FtpServerGroup.IntervalDay;
               card.DailyHour = ftpServer.FtpServerGroup.DailyHour;
               card.DailyMin = ftpServer.FtpServerGroup.DailyMin;
               // Splits the pull interval into its components. TimeSpan.Hours excludes whole days,
               // so an interval of 1:30:15 gives 1, 30 and 15, while a 26-hour interval gives
               // IntervalHour 2.
               card.IntervalHour = ftpServer.FtpServerGroup.FtpPullInterval.Hours;
               card.IntervalMin = ftpServer.FtpServerGroup.FtpPullInterval.Minutes;
               card.IntervalSec = ftpServer.FtpServerGroup.FtpPullInterval.Seconds;
               card.PublicKeyFileName = ftpServer.PublicKeyFileName;
               card.PublicKey = ftpServer.PublicKey;
               card.UserId = ftpServer.UserId;
               card.IsInstrument = ftpServer.IsInstrument;
               card.StopCollect = ftpServer.FtpServerGroup.StopCollect;
               card.RootDirectory = ftpServer.RootDirectory;
               cards.Add(card);
            }
         }
         return cards;
      }

      /// <summary>
      /// Logs in and out with the card's settings and sends true with "OK", or false with the
      /// exception message. A null card throws into the outer empty catch, so no feedback is sent
      /// in that case.
      /// </summary>
      public async Task CheckCredential(string queryId, string nameIdentifier, string userName, InstrumentCardViewModel ftpServer)
      {
         try
         {
            if (ftpServer == null)
            {
               throw new ArgumentNullException("Missing argument");
            }

            IFtpServerService _ftpServerService = _serviceAccessor(ftpServer.Protocol);
            using var client = new CommonFTPClient(ftpServer.Protocol);
            {
               try
               {
                  // The FtpServer is built from the card, not loaded from the database, so unsaved
                  // edits on the card are what get tested.
                  await _ftpServerService.LoginToInstrumentFtp(client, new FtpServer(ftpServer));
                  await _ftpServerService.LogoutAsync(client);
                  try
                  {
                     await _hubConnection.InvokeAsync("CheckCredentialFeedBack", queryId, true, "OK");
                  }
                  catch { }
               }
               catch (FtpException ex)
               {
                  // Logs out on failure too, so a half-opened session is closed before the client
                  // is disposed by the using declaration.
                  await _ftpServerService.LogoutAsync(client);
                  try
                  {
                     await _hubConnection.InvokeAsync("CheckCredentialFeedBack", queryId, false, ex.Message);
                  }
                  catch { }
               }
               catch (Exception ex)
               {
                  await _ftpServerService.LogoutAsync(client);
                  try
                  {
                     await _hubConnection.InvokeAsync("CheckCredentialFeedBack", queryId, false, ex.Message);
                  }
                  catch { }
               }
            }
         }

         catch { }
      }

      /// <summary>
      /// Forwards the queryId to the shared server service. Any error is swallowed, and no feedback
      /// is sent.
      /// </summary>
      public void CancelParse(string queryId, string nameIdentifier, string userName)
      {
         try
         {
            _commonServerService.CancelParse(queryId);
         }
         catch { }
      }


      public async Task GetDirectories(string queryId, string nameIdentifier, string userName, InstrumentCardViewModel ftpServer)
      {
         try
         {
            if (ftpServer == null)
            {
               throw new ArgumentNullException("Missing argument");
            }

            // Stops any parse already running in the server service before a new listing begins.
            _commonServerService.CancelParse(string.Empty);
            IFtpServerService _ftpServerService = _serviceAccessor(ftpServer.Protocol);
            using var client = new CommonFTPClient(ftpServer.Protocol);
            {
               IEnumerable<DirectoryListModel> datas;
               try
               {
                  // The hub connection and queryId are passed along, so the server service can
                  // send its own progress messages for this query.
                  var listing = await _ftpServerService.GetFileListAsync(client, new FtpServer(ftpServer), ftpServer.RootDirectory, _hubConnection, queryId);
                  // Reads instrument identities out of the listed files. Each result carries the
                  // Directory used below to attach instruments to their folder.
                  var instruments = await _ftpServerService.GetInstrumentListFromFilesOnServerAsync(client, listing, true, _hubConnection, ftpServer.Id, queryId, true);
                  await _ftpServerService.LogoutAsync(client);
                  // One entry per directory: Size is the sum of its files' sizes and DateModified
                  // the newest file time. UhhFile is true if any file name ends in ".uhh" in any
                  // letter case. For example, a folder holding "a.UHH" (100 bytes) and "b.txt" (50
                  // bytes) gives Size 150 and UhhFile true.
                  datas = listing.GroupBy(x => x.DirectoryName).Select(g => new DirectoryListModel
                  {
                     DirectoryName = g.Key,
                     Size = g.Sum(y => y.Size),
                     DateModified = g.Max(y => y.DateModified),
                     UhhFile = g.Any(y => y.Name.ToLowerInvariant().EndsWith(".uhh")),
                     Instruments = instruments.Where(i => i.Directory == g.Key).Select(inst => new InstrumentInfoCardViewModel
                     {
                        InstrumentId = inst.InstId,
                        DirectoryName = inst.Directory,
                        InstrumentName = inst.InstrumentName,
                        InstrumentType = inst.Model,
                        MacAddr = inst.MacAddr
                     })
                  });
                  try
                  {
                     // The query is lazy and is enumerated here during serialization, after the
                     // logout. It only reads the in-memory listing and instrument lists.
                     await _hubConnection.InvokeAsync("GetDirectoriesFeedBack", queryId, JsonConvert.SerializeObject(datas));
                  }
                  catch { }
               }
               catch
               {
                  try
                  {
                     // On any listing error the client still receives an answer: an empty JSON
                     // array.
                     await _hubConnection.InvokeAsync("GetDirectoriesFeedBack", queryId, JsonConvert.SerializeObject(new List<DirectoryListModel>()));
                  }
                  catch { }
               }
            }
         }
         catch { }
      }

      /// <summary>
      /// Answers with one page of the files that belong to the instrument, or with a null payload
      /// when the server cannot be found or something throws.
      /// </summary>
      public async Task GetFilesInDirectory(string queryId, string nameIdentifier, string userName, InstrumentInfoCardViewModel instrument, int page, int pageSize)
      {
         Log.Logger.Warning("GetFilesInDirectory called by : " + userName);
         try
         {
            // Reading a property forces a NullReferenceException for a null instrument. The outer
            // catch then logs the error and sends the null feedback.
            _ = instrument.InstrumentId;
            FtpServer dbFtpServer = null;
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
               // The lookup compares the server Id with instrument.ServerId, which carries the
               // server id set when the cards are built.
               dbFtpServer = _context.FtpServer.FirstOrDefault(x => x.Id == instrument.ServerId);
            }
            catch (Exception e)
            {
               Log.Logger.Error("Err in GetFilesInDirectory : " + e.Message);
            }
            finally
            {
               AppConstants.serviceEFLock.Release();
            }
            // A failed lookup has only been logged, so dbFtpServer is also null after an exception
            // and the client gets the null reply.
            if (dbFtpServer != null)
            {
               await GetFilesInFoundServer(dbFtpServer, queryId, nameIdentifier, userName, instrument, page, pageSize);
            }
            else
            {
               try
               {
                  await _hubConnection.InvokeAsync("GetFilesInDirectoryFeedBack", queryId, null);
               }
               catch { }
            }
         }
         catch (Exception e)
         {
            Log.Logger.Error("Err in GetFilesInDirectory 1 : " + e.Message);
            try
            {
               await _hubConnection.InvokeAsync("GetFilesInDirectoryFeedBack", queryId, null);
            }
            catch { }
         }
      }

      /// <summary>
      /// Lists every file under the server root, keeps the ones tied to this instrument, pages
      /// them, and then adds the last-pull details stored in UhhFile rows.
      /// </summary>
      private async Task GetFilesInFoundServer(FtpServer ftpServer, string queryId, string nameIdentifier, string userName, InstrumentInfoCardViewModel instrument,
         int page, int pageSize)
      {
         Log.Logger.Warning("GetFilesInDirectory called by : " + userName + " - ftpServer found");
         List<InstrumentFileModel> dataResult = new();
         var _ftpServerService = _serviceAccessor(ftpServer.Protocol);
         using (var client = new CommonFTPClient(ftpServer.Protocol))
         {
            // GetParent is applied to the instrument's folder, and the listing is narrowed to
            // directories starting with that value, so sibling folders under the same parent are
            // searched as well.
            var parentDirecory = instrument.DirectoryName.GetParent();
            // Null is passed instead of the hub connection, so the listing here reports no
            // progress to the client.
            var allFileList = await _ftpServerService.GetFileListAsync(client, ftpServer, ftpServer.RootDirectory, null, queryId);
            // Files are taken newest first, which sets the order of the paged result.
            foreach (var file in allFileList.OrderByDescending(x => x.DateModified)
               .Where(x => x.DirectoryName.StartsWith(parentDirecory)))
            {
               string modelId = _uhhFilename.InstrumentId(file.Name);
               // A 12-character id is cut to its last six characters before matching; any other
               // length is used whole. For example, "ABCDEF123456" becomes "123456", and the file
               // is kept if the instrument's MacAddr ends with "123456".
               string mac = modelId.Length == 12 ? modelId.Substring(6, 6) : modelId;
               if (instrument.MacAddr.EndsWith(mac))
               {
                  var model = new InstrumentFileModel()
                  {
                     DirectoryName = file.DirectoryName,
                     CurrentSize = file.Size,
                     Name = file.Name,
                     DateModified = file.DateModified
                  };
                  dataResult.Add(model);
               }
            }
            // Logs out before the database work, so the lock below is never held while the remote
            // session is open.
            await _ftpServerService.LogoutAsync(client);
         }
         // Page 1 with pageSize 20 yields matched files 1–20. Total below still reports all
         // matches.
         var datas = dataResult.Skip((page - 1) * pageSize).Take(pageSize);
         await AppConstants.serviceEFLock.WaitAsync();
         try
         {
            // Loads every UhhFile row for the instrument once, then matches by file name in memory
            // instead of querying per file.
            var allUhh = _context.UhhFile.Where(x => x.Instrument.InstrumentId == instrument.InstrumentId).ToList();
            if (allUhh != null)
            {
               // datas is a lazy Skip/Take over dataResult, so it yields the same objects again
               // when serialized. The LastUpload and LastSize values set here therefore appear in
               // the result.
               foreach (var file in datas)
               {
                  var uhhFile = allUhh.FirstOrDefault(x => x.Name == file.Name);
                  if (uhhFile != null)
                  {
                     file.LastUpload = uhhFile.LastFtpPull;
                     file.LastSize = uhhFile.LastFtpPullSize;
                  }
               }
            }
         }
         catch (Exception e)
         {
            Log.Logger.Error("GetFilesInDirectory called by : " + userName + " - error " + e.Message);
         }
         finally
         {
            AppConstants.serviceEFLock.Release();
         }
         PageableResult<InstrumentFileModel> result = new() { Total = dataResult.Count, Data = datas };
         try
         {
            await _hubConnection.InvokeAsync("GetFilesInDirectoryFeedBack", queryId, JsonConvert.SerializeObject(result));
         }
         catch { }
      }

      /// <summary>
      /// Forces collection of the files the client picked. It resolves the instrument, its group
      /// and that group's first server, then hands a listing built from the picks to the pull-group
      /// collector.
      /// </summary>
      public async Task CollectFiles(string queryId, string nameIdentifier, string userName, InstrumentInfoCardViewModel instrumentModel)
      {
         try
         {
            Instrument dIns = null;
            FtpServerGroup dbFtpServerGroup = null;
            await AppConstants.serviceEFLock.WaitAsync();
            FtpServer dbFtpServer = null;
            try
            {
               // First throws when no instrument has this id. The error is only logged, and
               // dbFtpServer stays null, so the method then ends in the outer empty catch without
               // collecting.
               dIns = _context.Instrument.First(x => x.InstrumentId == instrumentModel.InstrumentId);
               dbFtpServerGroup = _context.FtpServerGroup.FirstOrDefault(x => x.Id == dIns.FtpServerGroupId);
               dbFtpServer = _context.FtpServer.FirstOrDefault(x => x.FtpServerGroupId == dbFtpServerGroup.Id);
            }
            catch (Exception e)
            {
               Log.Logger.Error("Err in CollectFiles 1 : " + e.Message);
            }
            finally
            {
               AppConstants.serviceEFLock.Release();
            }
            List<FtpDirectoryListing> files = new();
            // The picks are queued oldest first, so files are collected in the order they were
            // written.
            foreach (var file in instrumentModel.ForceFileCollect.OrderBy(x => x.DateModified))
            {
               files.Add(new FtpDirectoryListing()
               {
                  DirectoryName = file.DirectoryName,
                  DateModified = file.DateModified,
                  Name = file.Name,
                  Size = file.CurrentSize,
                  FtpServer = dbFtpServer,
                  InstId = instrumentModel.InstrumentId,
               });
            }
            using (var client = new CommonFTPClient(dbFtpServer.Protocol))
            {
               // A fresh pull state is passed with Abort 0 and Running 1. The final true and the
               // single-instrument list are passed through to the collector as they stand.
               await _ftpPullGroups.CollectFilesInListAsync(client, dbFtpServerGroup, new
                  FtpPullState() { Abort = 0, Running = 1 }, files, new() { dIns }, true);
            }
         }
         catch { }
      }

      /// <summary>
      /// Updates the group-backed card when card.Id matches an enabled group's server. Otherwise it
      /// creates new records, unless the address, port, protocol, login and one of the instrument
      /// ids are already known.
      /// </summary>
      public async Task SaveCard(string queryId, string nameIdentifier, string userName, InstrumentCardViewModel card)
      {
         try
         {
            FtpServer ftpServer = null;
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
               // The id from the card is matched against the server's group id here, because
               // GetAllCards fills card.Id with the group id. A server in a disabled group is not
               // found, and the save then goes down the add-new path.
               ftpServer = _context.FtpServer.FirstOrDefault(x => !x.FtpServerGroup.Disabled && x.FtpServerGroupId == card.Id);
            }
            catch (Exception e)
            {
               Serilog.Log.Error("Err in SaveCard 1 : " + e.Message);
            }
            finally
            {
               AppConstants.serviceEFLock.Release();
            }
            // A null here also follows a failed lookup, because that error was only logged.
            if (ftpServer == null)
            {
               // Can't find it so maybe we are adding a new one
               // first check if NewIP + Port + User + protocol are OK
               bool alreadyExists = false;
               await AppConstants.serviceEFLock.WaitAsync();
               try
               {
                  // The duplicate check runs under its own lock section, separate from the earlier
                  // lookup.
                  alreadyExists = CheckServerInstrumentAlreadyExists(_context, card);
               }
               catch (Exception e)
               {
                  Serilog.Log.Error("Err in SaveCard 2 : " + e.Message);
               }
               finally
               {
                  AppConstants.serviceEFLock.Release();
               }

               if (alreadyExists)
               {
                  // A duplicate gets a translated message on SaveCardFeedBack instead of "OK", and
                  // nothing is written.
                  await SendInstrAlreadyExists(queryId);
                  return;
               }

               // With OneCardPerServer false, each instrument gets its own group and server
               // record. With it true, one group and one server hold all the card's instruments.
               if (!card.OneCardPerServer)
               {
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
               // "OK" is sent whenever the helpers return. Their database errors are logged inside
               // them and not rethrown, so "OK" does not prove the save succeeded.
               await _hubConnection.InvokeAsync("SaveCardFeedBack", queryId, "OK");
            }
            catch { }
         }
         catch { }
      }

      /// <summary>
      /// Copies the card onto an existing server and its group. It also brings the group's
      /// instruments in line with card.InstrumentsInfo, updating or adding matches and marking the
      /// rest as Deleted.
      /// </summary>
      private async Task ServerFoundSaveCard(InstrumentCardViewModel card, FtpServer ins)
      {
         // An empty encrypted value from the client means the plain password on the card should be
         // applied. A non-empty one is compared with the stored value before Password is set.
         if (string.IsNullOrEmpty(card.EncryptedPassword))
         {
            // Means we pressed Check to not encrypt the password
            ins.Password = card.Password;
         }
         else if (ins.FtpPassword != card.Password)
         {
            ins.Password = card.Password;
         }

         if (string.IsNullOrEmpty(card.EncryptedProtocolKeyPassPhrase))
         {
            // Means we pressed Check to not encrypt the password
            ins.ProtocolKeyPassPhrase = card.ProtocolKeyPassPhrase;
         }
         else if (ins.EncryptedProtocolKeyPassPhrase != card.ProtocolKeyPassPhrase)
         {
            ins.ProtocolKeyPassPhrase = card.ProtocolKeyPassPhrase;
         }

         await AppConstants.serviceEFLock.WaitAsync();
         try
         {
            var ftpServerGroup = _context.FtpServerGroup.First(x => x.Id == ins.FtpServerGroupId);

            // FirstDailyStartDate is recomputed only when daily mode is newly switched on or when
            // its hour, minute or day interval changes. Saving an unchanged daily card keeps the
            // existing start.
            if (card.Daily)
            {
               // if daily, set Daily
               if (!ftpServerGroup.Daily)
               {
                  // It was interval before, and now it changed to Daily mode - Set first start date
                  ftpServerGroup.DailyWasSet = true;
                  ftpServerGroup.FirstDailyStartDate = CalcFirstStart(card);
               }
               else if (ftpServerGroup.DailyHour != card.DailyHour
                  || ftpServerGroup.DailyMin != card.DailyMin
                  || ftpServerGroup.IntervalDay != card.IntervalDay)
               {
                  // Modified in daily mode - Set first start date again
                  ftpServerGroup.DailyWasSet = true;
                  ftpServerGroup.FirstDailyStartDate = CalcFirstStart(card);
               }
            }

            // The interval is rebuilt from its three parts. Components outside their usual ranges
            // still work, because the TimeSpan constructor normalizes them: 0 hours and 90 minutes
            // becomes 1:30:00.
            ftpServerGroup.FtpPullInterval = new TimeSpan(card.IntervalHour, card.IntervalMin, card.IntervalSec);
            ftpServerGroup.Daily = card.Daily;
            ftpServerGroup.IntervalDay = card.IntervalDay;
            ftpServerGroup.DailyHour = card.DailyHour;
            ftpServerGroup.DailyMin = card.DailyMin;
            ftpServerGroup.Manual = card.Manual;
            ftpServerGroup.Name = card.InstrumentName;
            ftpServerGroup.StopCollect = card.StopCollect;

            ins.EncryptedProtocolKeyPassPhrase = card.EncryptedProtocolKeyPassPhrase;
            ins.FtpUser = card.Login;
            ins.NetAddress = card.NetAddress;
            ins.NetPort = card.NetPort;
            ins.Timeout = card.Timeout;
            ins.UserId = card.UserId;
            ins.Protocol = card.Protocol;
            ins.ProtocolKey = card.ProtocolKey;
            ins.ProtocolKeyFileName = card.ProtocolFileName;
            ins.ProtocolKeyPassPhrase = card.ProtocolKeyPassPhrase;
            ins.PublicKey = card.PublicKey;
            ins.PublicKeyFileName = card.PublicKeyFileName;
            // An instrument is matched by group, directory and name together. Renaming an
            // instrument on the card therefore adds a new row, and the loop below marks the old
            // row as Deleted.
            foreach (var item in card.InstrumentsInfo)
            {
               // Change instruments
               var inst = _context.Instrument.FirstOrDefault(x => x.FtpServerGroupId == ins.FtpServerGroupId && x.Directory == item.DirectoryName && x.Name == item.InstrumentName);
               // A previously deleted instrument that reappears on the card is found again here
               // and restored through Deleted = false.
               if (inst == null)
               {
                  _context.Instrument.Add(new()
                  {
                     FtpServerGroupId = ins.FtpServerGroupId,
                     Directory = item.DirectoryName,
                     Name = item.InstrumentName,
                     InstrumentId = item.InstrumentId,
                     Type = item.InstrumentType,
                     MacAddr = item.MacAddr
                  });
               }
               else
               {
                  inst.Deleted = false;
                  inst.Directory = item.DirectoryName;
                  inst.Name = item.InstrumentName;
                  inst.InstrumentId = item.InstrumentId;
                  inst.Type = item.InstrumentType;
                  inst.MacAddr = item.MacAddr;
               }
            }
            // The query reads from the database, so instruments added in the loop above and not
            // yet saved are not visited here.
            foreach (var instrument in _context.Instrument.Where(x => x.FtpServerGroupId == ins.FtpServerGroupId))
            {
               // Check if any was deleted
               if (!card.InstrumentsInfo.Any(x => x.DirectoryName == instrument.Directory
                  && x.InstrumentName == instrument.Name))
               {
                  instrument.Deleted = true;
               }
            }
            // All server, group and instrument changes are written in this one SaveChangesAsync.
            // If it fails, none of them are stored and the error is only logged.
            await _context.SaveChangesAsync();
         }
         catch (Exception e)
         {
            Serilog.Log.Error("Err in SaveCard 5 : " + e.Message);
         }
         finally
         {
            AppConstants.serviceEFLock.Release();
         }
      }

      /// <summary>
      /// Creates one group and one server from the card, then adds all the card's instruments under
      /// that group. With no instruments, the group is saved but produces no card in GetAllCards.
      /// </summary>
      private async Task AddToServerGroup(InstrumentCardViewModel card)
      {
         FtpServerGroup svrGrp = new()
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
            // A new daily group always starts with a computed first run and DailyWasSet matching
            // Daily.
            svrGrp.FirstDailyStartDate = CalcFirstStart(card);
         }
         await AppConstants.serviceEFLock.WaitAsync();
         try
         {
            _context.FtpServerGroup.Add(svrGrp);
            var dbFtpServer = new FtpServer(card);
            dbFtpServer.FtpServerGroup = svrGrp;
            _context.FtpServer.Add(dbFtpServer);
            // The first save is needed so the database assigns svrGrp.Id before the instruments
            // reference it as FtpServerGroupId.
            await _context.SaveChangesAsync();

            foreach (var item in card.InstrumentsInfo)
            {
               _context.Instrument.Add(new()
               {
                  FtpServerGroupId = svrGrp.Id,
                  Directory = item.DirectoryName,
                  Name = item.InstrumentName,
                  InstrumentId = item.InstrumentId,
                  Type = item.InstrumentType,
                  MacAddr = item.MacAddr
               });
            }
            await _context.SaveChangesAsync();
         }
         catch (Exception e)
         {
            Serilog.Log.Error("Err in SaveCard 4 : " + e.Message);
         }
         finally
         {
            AppConstants.serviceEFLock.Release();
         }
      }

      /// <summary>
      /// Creates a separate group and server for each instrument on the card, taking and releasing
      /// the lock per instrument. If one item fails, it is logged and the loop goes on with the
      /// next. An empty list creates nothing.
      /// </summary>
      private async Task AddServerGroupAndInstrument(InstrumentCardViewModel card)
      {
         foreach (var item in card.InstrumentsInfo)
         {
            FtpServerGroup svrGrp = new()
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
               svrGrp.FirstDailyStartDate = CalcFirstStart(card);
            }
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
               _context.FtpServerGroup.Add(svrGrp);
               // The group is saved first so that svrGrp.Id is assigned before the instrument row
               // uses it.
               await _context.SaveChangesAsync();
               var dbFtpServer = new FtpServer(card);
               // Servers created this way start marked online; AddToServerGroup leaves IsOnline as
               // the FtpServer constructor sets it.
               dbFtpServer.IsOnline = true;
               dbFtpServer.FtpServerGroup = svrGrp;
               _context.FtpServer.Add(dbFtpServer);

               _context.Instrument.Add(new()
               {
                  FtpServerGroupId = svrGrp.Id,
                  Directory = item.DirectoryName,
                  Name = item.InstrumentName,
                  InstrumentId = item.InstrumentId,
                  Type = item.InstrumentType,
                  MacAddr = item.MacAddr
               });
               await _context.SaveChangesAsync();
            }
            catch (Exception e)
            {
               Serilog.Log.Error("Err in SaveCard 3 : " + e.Message);
            }
            finally
            {
               AppConstants.serviceEFLock.Release();
            }
         }
      }

      private async Task SendInstrAlreadyExists(string queryId)
      {
         try
         {
            // Reports the duplicate through the same SaveCardFeedBack method as a successful save.
            // The client tells them apart only by the message text.
            await _hubConnection.InvokeAsync("SaveCardFeedBack", queryId, _translations.Translate(TranslationKey.InstrAlreadyExists, "none"));
         }
         catch { }
      }

      /// <summary>
      /// Returns true when a stored server shares the card's address, port, protocol and login and
      /// that server's group holds any instrument whose id appears on the card. Deleted instruments
      /// and disabled groups are included in the check.
      /// </summary>
      private bool CheckServerInstrumentAlreadyExists(ServicesDbContext _context, InstrumentCardViewModel card)
      {
         bool res = false;
         // The Include and ThenInclude load each server's group and instruments, which the Any
         // check below reads.
         var dbFtpServers = _context.FtpServer.Where(x => x.NetAddress == card.NetAddress
         && x.NetPort == card.NetPort && x.Protocol == card.Protocol && x.FtpUser == card.Login).Include(r => r.FtpServerGroup).ThenInclude(r => r.Instruments);
         foreach (var dbFtpServer in dbFtpServers)
         {
            var instruments = card.InstrumentsInfo.GetEnumerator();
            while (instruments.MoveNext())
            {
               var instrument = instruments.Current;
               if (dbFtpServer.FtpServerGroup.Instruments.Any(x => x.InstrumentId == instrument.InstrumentId)) // Card already exists
               {
                  res = true;
                  // The break only leaves the instrument loop; the check after it also stops the
                  // outer loop once a match is found.
                  break;
               }
            }
            if (res)
            {
               break;
            }
         }
         return res;
      }

      /// <summary>
      /// Stops collection for the card's server first, then deletes its group. Only failures inside
      /// FindServerAndDelete are reported to the client.
      /// </summary>
      public async Task DeleteCard(string queryId, string nameIdentifier, string userName, InstrumentCardViewModel card)
      {
         // First Stop
         await StopServer(queryId, nameIdentifier, userName, card.ServerId);
         // Waits five seconds between setting StopCollect and removing the records.
         await Task.Delay(5000);

         await AppConstants.serviceEFLock.WaitAsync();
         try
         {
            // Make sure that it was deleted
            try
            {
               await FindServerAndDelete(queryId, card);
            }
            catch (Exception e)
            {
               try
               {
                  // The exception text is sent as the DeleteCardFeedBack payload, in place of "OK"
                  // or the translated failure message.
                  await _hubConnection.InvokeAsync("DeleteCardFeedBack", queryId, e.Message);
               }
               catch { }
               return;
            }
         }
         catch (Exception e)
         {
            Serilog.Log.Logger.Error("Err in DeleteCard : " + e.Message);
            // RefreshAll is called on the context whenever an unexpected error escapes. The same
            // pattern is used in the other handlers.
            _context.RefreshAll();
         }
         finally
         {
            AppConstants.serviceEFLock.Release();
         }
      }


      /// <summary>
      /// Must be called with serviceEFLock already held. It finds the server by card.ServerId, then
      /// removes that server's group with a single SaveChangesAsync.
      /// </summary>
      private async Task FindServerAndDelete(string queryId, InstrumentCardViewModel card)
      {
         var dbFtpServer = _context.FtpServer.FirstOrDefault(x => x.Id == card.ServerId);
         if (dbFtpServer == null)
         {
            try
            {
               // A missing server or group gets a translated failure message, and nothing is
               // removed.
               await _hubConnection.InvokeAsync("DeleteCardFeedBack", queryId, _translations.Translate(TranslationKey.FailedToDeleteCardCall, "none"));
            }
            catch { }
            return;
         }
         var dbFtpServerGroup = _context.FtpServerGroup.FirstOrDefault(x => x.Id == dbFtpServer.FtpServerGroupId);
         if (dbFtpServerGroup == null)
         {
            try
            {
               await _hubConnection.InvokeAsync("DeleteCardFeedBack", queryId, _translations.Translate(TranslationKey.FailedToDeleteCardCall, "none"));
            }
            catch { }
            return;
         }

         // Only the group entity is removed here. What happens to its servers and instruments
         // depends on how the relationships are configured in the model.
         _context.FtpServerGroup.Remove(dbFtpServerGroup);
         await _context.SaveChangesAsync();
         try
         {
            await _hubConnection.InvokeAsync("DeleteCardFeedBack", queryId, "OK");
         }
         catch { }
      }

      /// <summary>
      /// Renames the first instrument whose MAC matches, together with its group, and logs the
      /// change through the error store. Nothing is written when the name is unchanged or no
      /// instrument matches.
      /// </summary>
      public async Task UpdateInstrumentName(string queryId, string macAddress, string instrumentName)
      {
         await AppConstants.serviceEFLock.WaitAsync();
         try
         {
            // The MAC must match exactly as stored, so the same address written in another letter
            // case or format is not found.
            var dInstrument = await _context.Instrument.FirstOrDefaultAsync(x => x.MacAddr == macAddress);
            if (dInstrument != null && dInstrument.Name != instrumentName)
            {
               dInstrument.Name = instrumentName;
               var dFtpServerGroup = _context.FtpServerGroup.FirstOrDefault(x => x.Id == dInstrument.FtpServerGroupId);
               if (dFtpServerGroup != null)
               {
                  dFtpServerGroup.Name = instrumentName;
               }

               // The entry is added on the same context, so the rename and the log record are
               // saved together in the next SaveChangesAsync.
               _errorStoreService.AddErrorToDb(new()
               {
                  InstrumentName = "MAC " + macAddress,
                  AttemptCollectedTime = DateTime.UtcNow,
                  Message = "Instrument name changed to : " + instrumentName
               }, _context);
               await _context.SaveChangesAsync();
            }
         }
         catch (Exception e)
         {
            Serilog.Log.Logger.Error("Err in UpdateInstrumentName : " + e.Message);
            _context.RefreshAll();
         }
         finally
         {
            AppConstants.serviceEFLock.Release();
         }
      }

      /// <summary>
      /// Sets StopCollect on the group containing the given server. An unknown server id changes
      /// nothing and sends no feedback.
      /// </summary>
      public async Task StopServer(string queryId, string nameIdentifier, string userName, int serverId)
      {
         await AppConstants.serviceEFLock.WaitAsync();
         try
         {
            // Groups are found through their FtpServers, so any server id in a group stops the
            // whole group.
            var group = _context.FtpServerGroup.Where(x => x.FtpServers.Any(y => y.Id == serverId)).FirstOrDefault();
            if (group != null)
            {
               group.StopCollect = true;
               await _context.SaveChangesAsync();
            }
         }
         catch (Exception e)
         {
            Serilog.Log.Logger.Error("Err in StopServer : " + e.Message);
            _context.RefreshAll();
         }
         finally
         {
            AppConstants.serviceEFLock.Release();
         }
      }

      /// <summary>
      /// Clears StopCollect on the group that owns the server and resets its last successful pull
      /// time.
      /// </summary>
      public async Task StartServer(string queryId, string nameIdentifier, string userName, int serverId)
      {
         await AppConstants.serviceEFLock.WaitAsync();
         try
         {
            var group = _context.FtpServerGroup.Where(x => x.FtpServers.Any(y => y.Id == serverId)).FirstOrDefault();
            if (group != null)
            {
               group.StopCollect = false;
               // This value equals DateTime.MinValue, so the group counts as never having pulled
               // successfully.
               group.FtpLastSuccessPullTime = new DateTime(1, 1, 1);
               await _context.SaveChangesAsync();
            }
         }
         catch (Exception e)
         {
            Serilog.Log.Logger.Error("Err in StartServer : " + e.Message);
            _context.RefreshAll();
         }
         finally
         {
            AppConstants.serviceEFLock.Release();
         }
      }

      /// <summary>
      /// Returns today at DailyHour:DailyMin in local time, or tomorrow at that time if the moment
      /// has already passed.
      /// </summary>
      private DateTime CalcFirstStart(InstrumentCardViewModel card)
      {
         // Set first start date
         var now = DateTime.Now;
         // Out-of-range values such as DailyHour 24 make the DateTime constructor throw. Each
         // caller catches this inside its own try block, or lets it reach the outer catch in
         // SaveCard.
         var fst = new DateTime(now.Year, now.Month, now.Day, card.DailyHour, card.DailyMin, 0);
         // For example, at 14:30 with DailyHour 9 and DailyMin 0, today's 09:00 has passed, so the
         // result is tomorrow at 09:00. With DailyHour 18, the result is today at 18:00.
         if (fst < now)
         {
            // Already passed, so first start will be tomorrow
            return fst.AddDays(1);
         }
         else
         {
            return fst;
         }
      }
   }
}
