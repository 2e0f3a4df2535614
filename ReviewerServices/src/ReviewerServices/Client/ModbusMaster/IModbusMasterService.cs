/*
 * Declares the Modbus master operations. Most calls take a queryId, often with a userName, and
 * return a plain Task, so no result comes back through the signature. Only one GetLiveTree
 * overload and RegisterToReviewerOPCUA return values. Services, data sources, Evritor instrument
 * info, sites and Modbus DLLs each have their own group of calls.
 */
using Evritor.Reviewer;
using Evritor.Reviewer.Common.ClientToApiService.ServicesAddon;
using ReviewerServices.Data.Models;
using ReviewerServices.Data.Models.ViewModels;
using System.Threading.Tasks;

namespace ReviewerServices.Client.ModbusMaster
{
	public interface IModbusMasterService : IClientToApiServiceBase
	{
		/// <summary>
		/// The parameterless overload returns the tree itself, while the queryId overload returns
		/// only a Task.
		/// </summary>
		Task<LiveViewTree> GetLiveTree();

		Task GetLiveTree(string queryId);

		Task UpdateOpcLiveTree();
		Task DeleteService(string queryId, string userName, int serviceId);

		Task UpdateModbusOpcua(string queryId, string reviewerUrl);

		Task GetServices(string queryId, string reviewerUrl);

		Task InitializeService();

		/// <summary>
		/// Returns a bool for the given reviewerUrl. Apart from GetLiveTree, it is the only member
		/// here that returns a value.
		/// </summary>
		Task<bool> RegisterToReviewerOPCUA(string reviewerUrl);

		Task SaveService(string queryId, string userName, ModbusServiceModel service);

		Task UpdateService(string queryId, string userName, ModbusServiceModel service);

		Task TestOpcUa(string queryId, string userName, int serviceId);

		/// <summary>
		/// A service's data sources are read one page at a time, selected by serviceId.
		/// </summary>
		Task GetDataSources(string queryId, string userName, int serviceId, int page, int pageSize); 

		Task AddDataSource(string queryId, string userName, ModbusDataSourceModel dataSource);

		Task DelDataSource(string queryId, string userName, ModbusDataSourceModel dataSource);

		Task UpdateDataSource(string queryId, string userName, ModbusDataSourceModel dataSource);

		Task TestModbusDataSources(string queryId, string userName, ModbusDataSourceModel dataSource);

		Task TestModbusValue(string queryId, string userName, ModbusDataSourceModel dataSource);

		/// <summary>
		/// Evritor variants take instrument info rather than a generic data source model.
		/// </summary>
		Task TestEvritorModbusValue(string queryId, string userName, ModbusInstrumentInfo dataSource);

		Task TestEvritorModbusValues(string queryId, string userName, ModbusInstrumentInfo dataSource);

		Task StartDataSource(string queryId, string userName, ModbusDataSourceModel dataSource);

		Task StopDataSource(string queryId, string userName, ModbusDataSourceModel dataSource);

		// start Modbus data sources in all recorded instruments
		Task StartRecordedInstruments();

		// stop ALL modbus threads
		Task StopModbusThreads();

		// start Modbus instrument info in one instrument
		Task StartInstrumentInfo(string queryId, string userName, ModbusInstrumentInfo instrumentInfo);

		// start Modbus instrument info
		Task StartInstrumentInfo(ModbusInstrumentInfo instrumentInfo);

		// stop Modbus instrument info in one instrument
		Task StopInstrumentInfo(string queryId, string userName, ModbusInstrumentInfo instrumentInfo);

		// stop Modbus instrument info
		Task StopInstrumentInfo(ModbusInstrumentInfo instrumentInfo);

		/// <summary>
		/// Alarm acknowledgement and batch start and stop take the instrument info, not a data
		/// source model. Batch calls also pass a groupNo and the texts.
		/// </summary>
		Task AckAlarm(string queryId, string userName, ModbusInstrumentInfo dataSource, ReviewerModbusAlarmResponse alarm);
		Task StartBatch(string queryId, string userName, ModbusInstrumentInfo dataSource, int groupNo, string[] texts);
		Task StopBatch(string queryId, string userName, ModbusInstrumentInfo dataSource, int groupNo, string[] texts);
		Task GetModbusDevices(string queryId, string userName);

		/// <summary>
		/// These three calls list Modbus DLLs and then validate or delete one by name.
		/// </summary>
		Task GetModbusDll(string queryId, string userName);

		Task ValidModbusDll(string queryId, string userName, string name);

		Task DeleteModbusDll(string queryId, string userName, string name);

        /// <summary>
        /// Setting site data sources takes a whole SiteModel, but deleting a site takes only its
        /// siteId string.
        /// </summary>
        Task SetSiteModbusDatasources(string queryId, string userName, SiteModel model);
        Task DelSite(string queryId, string userName, string siteId);
    }
}
