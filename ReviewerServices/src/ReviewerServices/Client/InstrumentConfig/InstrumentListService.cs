/*
 * Builds the view models for the instrument cards. GetAllCards loads all servers through the
 * common server service, and all Modbus instrument info with its groups, batch fields, channels
 * with alarms, and data-source values. AwaitGetCardsFromFtpServers then makes one card per server
 * whose group is enabled and still has an undeleted instrument. Both loads run while holding
 * AppConstants.serviceEFLock, the same lock the scheduler takes around the shared context. An
 * exception inside the locked section is logged and the caller gets an empty list instead.
 */
namespace ReviewerServices.Client.InstrumentConfig
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Evritor.Reviewer.Common;
    using Microsoft.EntityFrameworkCore;
    using ReviewerServices.Data;
    using ReviewerServices.Data.Models;
    using ReviewerServices.Data.Models.ViewModels;
    using ReviewerServices.FtpServices;
    using Serilog;

    /// <summary>
    /// Provides services for managing instrument lists.
    /// </summary>
    public class InstrumentListService : IInstrumentListService
    {
        private readonly ICommonServerService _commonServerService;
        private readonly ServicesDbContext _context;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentListService"/> class.
        /// </summary>
        /// <param name="commonServerService">The common server service.</param>
        /// <param name="context">The services database context.</param>
        public InstrumentListService(ICommonServerService commonServerService, ServicesDbContext context)
        {
            _commonServerService = commonServerService;
            _context = context;
        }

        /// <summary>
        /// Gets all instrument cards.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation. The task result contains the list of instrument cards.</returns>
        public async Task<List<InstrumentCardViewModel>> GetAllCards()
        {
            List<InstrumentCardViewModel> cards = null;
            // GetAllAsync and the Modbus query both run while this lock is held. It is released in
            // finally, even when card building throws.
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                // Assigned first, so every failure path below returns an empty list rather than
                // null.
                cards = new List<InstrumentCardViewModel>();
                var ftpServers = await _commonServerService.GetAllAsync();
                // Loaded eagerly and in full, so each card's ModbusInfo carries its whole tree.
                // Records are matched to servers in memory by FtpServerId.
                var modbusInfos = _context.ModbusInstrumentInfo.Include(x => x.ModbusGroupsInfo).ThenInclude(x => x.ModbusBatchFields).Include(x => x.ModbusGroupsInfo).ThenInclude(x => x.ModbusChannels).ThenInclude(x => x.Alarms).Include(x => x.DataSourceValues).ToList();
                if (ftpServers != null)
                {
                    // When GetAllAsync returns null, the result stays the empty list created
                    // above.
                    cards = AwaitGetCardsFromFtpServers(ftpServers, modbusInfos);
                }
            }
            catch (System.Exception e)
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
        /// FtpServerGroup and its Instruments are dereferenced without null checks, so GetAllAsync
        /// must load them. NetPort, ModbusNetPort, ModbusSlaveAddress, Timeout and R_NetPort are
        /// read with .Value. A null in any of them throws, and GetAllCards then returns an empty
        /// list.
        /// </summary>
        private List<InstrumentCardViewModel> AwaitGetCardsFromFtpServers(IEnumerable<FtpServer> ftpServers, IEnumerable<ModbusInstrumentInfo> modbusInfos)
        {
            var ret = new List<InstrumentCardViewModel>();
            foreach (var ftpServer in ftpServers.Where(x => !x.FtpServerGroup.Disabled))
            {
                var instruments = ftpServer.FtpServerGroup.Instruments.Where(x => !x.Deleted);
                // If several Modbus records share the server Id, only the first is attached.
                var modbusInfo = modbusInfos.FirstOrDefault(x => x.FtpServerId == ftpServer.Id);
                // A server whose group has no instrument with Deleted false produces no card.
                if (instruments.Any())
                {
                    // Id is the group's Id and ServerId is the server's. The name is the group
                    // name if it is not empty, otherwise the single instrument's name when there
                    // is exactly one, otherwise Protocol plus " Server". For example, protocol
                    // SFTP with two instruments and no group name gives "SFTP Server". A last pull
                    // time on or before 1900-01-01 becomes null; any other is converted to local
                    // time. RecStatus is parsed from JSON into a set, and a null RecStatus stays
                    // null.
                    var instCard = new InstrumentCardViewModel
                    {
                        Id = ftpServer.FtpServerGroupId,
                        ServerId = ftpServer.Id,
                        ServerIsOnline = ftpServer.IsOnline,
                        InstrumentName = !string.IsNullOrEmpty(ftpServer.FtpServerGroup.Name) ? ftpServer.FtpServerGroup.Name : instruments.Count() == 1 ? instruments.First().Name : (ftpServer.Protocol + " Server"),
                        InstrumentType = instruments.Count() == 1 ? instruments.First().Type : string.Empty,
                        IsOnline = ftpServer.IsOnline,
                        LastFileTransferTime = ftpServer.FtpServerGroup.FtpLastPullTime <= new System.DateTime(1900, 1, 1) ? null : ftpServer.FtpServerGroup.FtpLastPullTime.ToLocalTime(),
                        CollectIsRunning = !ftpServer.FtpServerGroup.StopCollect,
                        NetAddress = ftpServer.NetAddress,
                        NetPort = ftpServer.NetPort.Value,
                        UseModbus = ftpServer.UseModbus,
                        ModbusNetPort = ftpServer.ModbusNetPort.Value,
                        ModbusSlaveAddress = ftpServer.ModbusSlaveAddress.Value,
                        SiteId = ftpServer.SiteId,
                        Timeout = ftpServer.Timeout.Value,
                        Protocol = ftpServer.Protocol,
                        Login = ftpServer.FtpUser,
                        EncryptedPassword = ftpServer.FtpPassword,
                        EncryptedProtocolKeyPassPhrase = ftpServer.EncryptedProtocolKeyPassPhrase,
                        ProtocolKey = ftpServer.ProtocolKey,
                        ProtocolFileName = ftpServer.ProtocolKeyFileName,
                        InstrumentsInfo = instruments.Select(x => new InstrumentInfoCardViewModel
                        {
                            Id = x.Id,
                            InstrumentId = x.InstrumentId,
                            DirectoryName = x.Directory,
                            InstrumentName = x.Name,
                            InstrumentType = x.Type,
                            MacAddr = x.MacAddr,
                            ServerId = ftpServer.Id,
                            RecStatus = x.RecStatus != null ? Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.HashSet<Evritor.Data.Uhh.FileRecord.RecordingStatus>>(x.RecStatus) : null,
                        }).ToList(),
                        Manual = ftpServer.FtpServerGroup.Manual,
                        FtpPullInterval = ftpServer.FtpServerGroup.FtpPullInterval,
                        Daily = ftpServer.FtpServerGroup.Daily,
                        IntervalDay = ftpServer.FtpServerGroup.IntervalDay,
                        DailyHour = ftpServer.FtpServerGroup.DailyHour,
                        DailyMin = ftpServer.FtpServerGroup.DailyMin,
                        IntervalHour = ftpServer.FtpServerGroup.FtpPullInterval.Hours,
                        IntervalMin = ftpServer.FtpServerGroup.FtpPullInterval.Minutes,
                        IntervalSec = ftpServer.FtpServerGroup.FtpPullInterval.Seconds,
                        PublicKeyFileName = ftpServer.PublicKeyFileName,
                        PublicKey = ftpServer.PublicKey,
                        UserId = ftpServer.UserId,
                        IsInstrument = ftpServer.IsInstrument,
                        StopCollect = ftpServer.FtpServerGroup.StopCollect,
                        RootDirectory = ftpServer.RootDirectory,
                        // Redundant properties
                        R_Enable = ftpServer.R_Enable,
                        R_Tested = ftpServer.R_Tested,
                        R_EnableIndividualCards = ftpServer.R_EnableIndividualCards,
                        R_IsOnline = ftpServer.R_IsOnline,
                        R_IsPrimary = ftpServer.R_IsPrimary,
                        R_NetAddress = ftpServer.R_NetAddress,
                        R_MacAddress = ftpServer.R_MacAddress,
                        R_NetPort = ftpServer.R_NetPort.Value,
                        R_Login = ftpServer.R_FtpUser,
                        R_EncryptedPassword = ftpServer.R_FtpPassword,
                        R_EncryptedProtocolKeyPassPhrase = ftpServer.R_EncryptedProtocolKeyPassPhrase,
                        R_PublicKey = ftpServer.R_PublicKey,
                        R_PublicKeyFileName = ftpServer.R_PublicKeyFileName,
                    };
                    // Without a matching Modbus record, ModbusInfo keeps the view model's default
                    // value.
                    if (modbusInfo != null)
                    {
                        instCard.ModbusInfo = modbusInfo;
                    }
                    ret.Add(instCard);
                }
            }
            return ret;
        }
    }
}
