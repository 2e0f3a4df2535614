/*
 * Declares operations for instrument cards and for Modbus services, datasources, devices and
 * device DLLs, many of them keyed by a uId string and nearly all asynchronous. Cards can be
 * counted, listed page by page or all at once, saved and deleted. Services have set, test, update
 * and delete calls, and datasources have test, set, delete, start and stop calls, all returning a
 * string. Alarm acknowledgement and batch start and stop return a uint. Site-level calls set
 * datasources from a SiteModel or delete a site by id.
 */
using Reviewer.Modbus.Templates;
using ReviewerServices.Data.Models;
using ReviewerServices.Data.Models.ViewModels;
using Task = System.Threading.Tasks.Task;

namespace Evritor.Reviewer.Services.Interfaces
{
    public interface IInstrumentConfigService
    {
        public  Task<int> GetCardCount(string uId);
        /// <summary>
        /// Paged counterpart of GetAllCardList; page and pageSize choose the slice wrapped in the
        /// PageableResult.
        /// </summary>
        public Task<PageableResult<InstrumentCardViewModel>> GetCardList(string uId, int page, int pageSize);
        public Task<List<InstrumentCardViewModel>> GetAllCardList(string uId);
        public  Task<ModbusInstrumentInfo> CheckCredential(InstrumentCardViewModel instrument);
        public Task CancelParse(string Uid, string queryId);
        public Task<List<DirectoryListModel>> GetDirectories(InstrumentCardViewModel instrument);
        public Task<string> SaveCard(InstrumentCardViewModel instrument);
        public Task<string> DeleteCard(InstrumentCardViewModel instrument);
        public Task<PageableResult<InstrumentFileModel>> GetFilesInDirectory(InstrumentInfoCardViewModel instrument, int page, int pageSize);
        /// <summary>
        /// Unlike most members this is synchronous and returns nothing, so the caller gets no
        /// result from it.
        /// </summary>
        public void CollectFiles(InstrumentInfoCardViewModel instrument);
        /// <summary>
        /// StopServer and StartServer address a server by uId and an integer serverId and are
        /// synchronous.
        /// </summary>
        public void StopServer(string uId, int serverId);
        public void StartServer(string uId, int serverId);

        /// <summary>
        /// Takes a MAC address string rather than a uId.
        /// </summary>
        public Task<bool> IsOnline(string macAddr);

        public Task<bool> UpdateModbusopcua(string uId);
        public  Task<List<ModbusServiceModel>> GetModbusServices(string uId);
        public Task<LiveViewTree> GetLiveViewTree(string uId);
        public Task<string> SetModbusServices(string uId,ModbusServiceModel service);
        public  Task<string> TestModbusServices(string uId, int serviceId);
        public  Task<string> DelModbusServices(string uId, int serviceId);
        public  Task<string> UpdateModbusServices(string uId, ModbusServiceModel service);

        public  Task<string> TestModbusDatasource(string uId,ModbusDataSourceModel datasource);
        public Task<string> TestModbusValue(string uId,ModbusDataSourceModel datasource);
        /// <summary>
        /// Tests one value, while TestEvritorModbusValues returns a full instrument response.
        /// </summary>
        public  Task<string> TestEvritorModbusValue(string uId, ModbusInstrumentInfo datasource);
        public  Task<ReviewerModbusInstrumentResponse> TestEvritorModbusValues(string uId, ModbusInstrumentInfo datasource);
        public Task<string> SetModbusDatasource(string uId, ModbusDataSourceModel datasource);
        public  Task<string> DelModbusDatasource(string uId, ModbusDataSourceModel datasource);
        public  Task<string> StartModbusDatasource(string uId, ModbusDataSourceModel datasource);
        public  Task<string> StopModbusDatasource(string uId,ModbusDataSourceModel datasource);
        public Task<uint> AckAlarm(ModbusInstrumentInfo datasource, ReviewerModbusAlarmResponse alarm);
        /// <summary>
        /// StartBatch and StopBatch take a group number and an array of texts and return a uint.
        /// </summary>
        public Task<uint> StartBatch(ModbusInstrumentInfo datasource, int groupNo, string[] texts);
        public Task<uint> StopBatch(ModbusInstrumentInfo datasource, int groupNo, string[] texts);
        public Task<List<ModbusDevice>> GetModbusDevices(string uId);
        public Task<List<ModbusDeviceDll>> GetModbusDeviceDll(string uId);
        public Task<bool> ValidModbusDeviceDll(string uId, string name);
        public Task<bool> DeleteModbusDeviceDll(string uId, string name);
        /// <summary>
        /// SetSiteDatasources and SetSiteModbusDatasources both take a whole SiteModel, while
        /// DelSite takes only the site id.
        /// </summary>
        public Task<string> SetSiteDatasources(SiteModel model);
        public Task<string> SetSiteModbusDatasources(SiteModel model);
        public Task<string> DelSite(string siteId);

    }
}
