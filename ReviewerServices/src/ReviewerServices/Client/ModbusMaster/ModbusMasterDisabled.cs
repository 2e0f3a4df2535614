/*
 * Implements IModbusMasterService without doing any Modbus work, so code written against the
 * interface runs without touching a device. Most members do nothing and return an already
 * completed task, so awaiting callers continue at once and no reply goes back through the hub.
 * DelSite is the one member with real work. Under the shared EF lock it detaches every FTP server
 * row from the deleted site and saves, then reports OK to the hub with the caller's query id.
 */
using Evritor.Reviewer;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Common.ClientToApiService;
using Evritor.Reviewer.Common.ClientToApiService.ServicesAddon;
using ReviewerServices.Data;
using ReviewerServices.Data.Models;
using ReviewerServices.Data.Models.ViewModels;
using System.Linq;
using System.Threading.Tasks;

namespace ReviewerServices.Client.ModbusMaster
{
    public class ModbusMasterDisabled : ClientToApiServiceBase, IModbusMasterService
    {
        /// <summary>
        /// Used only by DelSite, the one member here that touches the database.
        /// </summary>
        private readonly ServicesDbContext _context;
        public ModbusMasterDisabled(ServicesDbContext context)
        {
            _context = context;
        }
        /// <summary>
        /// Accepts the alarm and does nothing: no acknowledgement reaches an instrument and no
        /// answer is sent back for the query id.
        /// </summary>
        public Task AckAlarm(string queryId, string userName, ModbusInstrumentInfo dataSource, ReviewerModbusAlarmResponse alarm)
        {
            return Task.CompletedTask;
        }

        public Task AddDataSource(string queryId, string userName, ModbusDataSourceModel dataSource)
        {
            return Task.CompletedTask;
        }

        public Task DelDataSource(string queryId, string userName, ModbusDataSourceModel dataSource)
        {
            return Task.CompletedTask;
        }

        public Task DeleteModbusDll(string queryId, string userName, string name)
        {
            return Task.CompletedTask;
        }

        public Task DeleteService(string queryId, string userName, int serviceId)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The lock is taken before the FTP server table is read and is released in finally, so a
        /// failed save cannot leave other holders of serviceEFLock waiting forever.
        /// </summary>
        public async Task DelSite(string queryId, string userName, string siteId)
        {
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                // Rows are detached from the site by setting SiteId to an empty string rather than
                // being deleted. The changes are tracked on the enumerated entities and written by
                // the single save below; if no row matches, the save writes nothing and OK is
                // still sent.
                foreach (var service in _context.FtpServer.Where(x => x.SiteId == siteId)) service.SiteId = string.Empty;
                await _context.SaveChangesAsync();
            }
            finally { AppConstants.serviceEFLock.Release(); }

            // The reply is sent after the lock is released, so hub latency never holds up database
            // work. Any failure, including a missing connection, is ignored, and the database
            // change stands either way.
            try { await _hubConnection.InvokeAsync("DelSite", queryId, "OK"); } catch { }
        }

        public Task GetDataSources(string queryId, string userName, int serviceId, int page, int pageSize)
        {
            return Task.CompletedTask;
        }

        public Task<LiveViewTree> GetLiveTree()
        {
            return null;
        }

        public Task GetLiveTree(string queryId)
        {
            return Task.CompletedTask;
        }

        public Task GetModbusDevices(string queryId, string userName)
        {
            return Task.CompletedTask;
        }

        public Task GetModbusDll(string queryId, string userName)
        {
            return Task.CompletedTask;
        }

        public Task GetServices(string queryId, string reviewerUrl)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Startup and shutdown hooks such as this one, StartRecordedInstruments and
        /// StopModbusThreads complete at once, so awaiting them costs nothing.
        /// </summary>
        public Task InitializeService()
        {
            return Task.CompletedTask;
        }

        public Task<bool> RegisterToReviewerOPCUA(string reviewerUrl)
        {
            return null;
        }

        public Task SaveService(string queryId, string userName, ModbusServiceModel service)
        {
            return Task.CompletedTask;
        }

        public Task SetSiteModbusDatasources(string queryId, string userName, SiteModel model)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Batch start and stop send nothing to the instrument or the hub.
        /// </summary>
        public Task StartBatch(string queryId, string userName, ModbusInstrumentInfo dataSource, int groupNo, string[] texts)
        {
            return Task.CompletedTask;
        }

        public Task StartDataSource(string queryId, string userName, ModbusDataSourceModel dataSource)
        {
            return Task.CompletedTask;
        }

        public Task StartInstrumentInfo(string queryId, string userName, ModbusInstrumentInfo instrumentInfo)
        {
            return Task.CompletedTask;
        }

        public Task StartInstrumentInfo(ModbusInstrumentInfo instrumentInfo)
        {
            return Task.CompletedTask;
        }

        public Task StartRecordedInstruments()
        {
            return Task.CompletedTask;
        }

        public Task StopBatch(string queryId, string userName, ModbusInstrumentInfo dataSource, int groupNo, string[] texts)
        {
            return Task.CompletedTask;
        }

        public Task StopDataSource(string queryId, string userName, ModbusDataSourceModel dataSource)
        {
            return Task.CompletedTask;
        }

        public Task StopInstrumentInfo(string queryId, string userName, ModbusInstrumentInfo instrumentInfo)
        {
            return Task.CompletedTask;
        }

        public Task StopInstrumentInfo(ModbusInstrumentInfo instrumentInfo)
        {
            return Task.CompletedTask;
        }

        public Task StopModbusThreads()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Test requests finish silently, so a caller waiting on a hub answer for its query id gets
        /// none from here.
        /// </summary>
        public Task TestEvritorModbusValue(string queryId, string userName, ModbusInstrumentInfo dataSource)
        {
            return Task.CompletedTask;
        }

        public Task TestEvritorModbusValues(string queryId, string userName, ModbusInstrumentInfo dataSource)
        {
            return Task.CompletedTask;
        }

        public Task TestModbusDataSources(string queryId, string userName, ModbusDataSourceModel dataSource)
        {
            return Task.CompletedTask;
        }

        public Task TestModbusValue(string queryId, string userName, ModbusDataSourceModel dataSource)
        {
            return Task.CompletedTask;
        }

        public Task TestOpcUa(string queryId, string userName, int serviceId)
        {
            return Task.CompletedTask;
        }

        public Task UpdateDataSource(string queryId, string userName, ModbusDataSourceModel dataSource)
        {
            return Task.CompletedTask;
        }

        public Task UpdateModbusOpcua(string queryId, string reviewerUrl)
        {
            return Task.CompletedTask;
        }

        public Task UpdateOpcLiveTree()
        {
            return Task.CompletedTask;
        }

        public Task UpdateService(string queryId, string userName, ModbusServiceModel service)
        {
            return Task.CompletedTask;
        }

        public Task ValidModbusDll(string queryId, string userName, string name)
        {
            return Task.CompletedTask;
        }
    }
}
