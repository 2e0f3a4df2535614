/*
 * Declares instrument card operations. Most calls take a queryId plus the caller's nameIdentifier
 * and userName, and return a plain Task, so these signatures hand no result back directly. Card
 * lists are paged by page and pageSize. A card model is passed whole to the calls that check
 * credentials, list directories, save or delete.
 */
using Evritor.Reviewer.Common.ClientToApiService.ServicesAddon;
using ReviewerServices.Data.Models;
using ReviewerServices.Data.Models.ViewModels;
using System.Threading.Tasks;

namespace ReviewerServices.Client.InstrumentConfig
{
	public interface IInstrumentConfigService : IClientToApiServiceBase
	{
		Task GetCards(string queryId, string nameIdentifier, string userName, int page, int pageSize);
		Task GetAllCards(string queryId);
		Task GetCardsCount(string queryId, string nameIdentifier, string userName);

		Task CheckCredential(string queryId, string nameIdentifier, string userName, InstrumentCardViewModel ftpServer);

		/// <summary>
		/// CancelParse is the only synchronous member and returns void.
		/// </summary>
		void CancelParse(string queryId, string nameIdentifier, string userName);

		Task GetDirectories(string queryId, string nameIdentifier, string userName, InstrumentCardViewModel ftpServer);

		Task SaveCard(string queryId, string nameIdentifier, string userName, InstrumentCardViewModel card);

		Task DeleteCard(string queryId, string nameIdentifier, string userName, InstrumentCardViewModel card);

		Task GetFilesInDirectory(string queryId, string nameIdentifier, string userName, InstrumentInfoCardViewModel instrument, int page, int pageSize);

		Task CollectFiles(string queryId, string nameIdentifier, string userName, InstrumentInfoCardViewModel instrumentModel);

		Task StartServer(string queryId, string nameIdentifier, string userName, int serverId);
		Task StopServer(string queryId, string nameIdentifier, string userName, int serverId);

		/// <summary>
		/// UpdateInstrumentName identifies the instrument by macAddress, not by a card or server
		/// id.
		/// </summary>
		Task UpdateInstrumentName(string queryId, string macAddress, string instrumentName);

		Task SetSiteDatasources(string queryId, string userName, SiteModel model);
	}
}
