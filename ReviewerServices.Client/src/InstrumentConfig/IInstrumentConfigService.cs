/*
 * Describes instrument configuration on instrument cards: paged listing and counting, credential
 * checks, directory and file browsing, saving and deleting cards, file collection, and starting or
 * stopping a server by id. All methods but SetHubConnection and UpdateInstrumentName carry a
 * queryId, nameIdentifier and userName, and each async one returns a bare Task, so no result comes
 * back through its return value.
 */
using Microsoft.AspNetCore.SignalR.Client;
using ReviewerServices.Data.Models.ViewModels;
using System.Threading.Tasks;

namespace ReviewerServices.Client.InstrumentConfig
{
    public interface IInstrumentConfigService
    {
        void SetHubConnection(HubConnection hub);
        Task GetCards(string queryId, string nameIdentifier, string userName, int page, int pageSize);
        Task GetCardsCount(string queryId, string nameIdentifier, string userName);
        Task CheckCredential(string queryId, string nameIdentifier, string userName, InstrumentCardViewModel ftpServer);
        void CancelParse(string queryId, string nameIdentifier, string userName);

        Task GetDirectories(string queryId, string nameIdentifier, string userName,
            InstrumentCardViewModel ftpServer);

        Task SaveCard(string queryId, string nameIdentifier, string userName,
            InstrumentCardViewModel card);

        Task DeleteCard(string queryId, string nameIdentifier, string userName,
            InstrumentCardViewModel card);

        Task GetFilesInDirectory(string queryId,
            string nameIdentifier, string userName, InstrumentInfoCardViewModel instrument, int page, int pageSize);

        Task CollectFiles(string queryId,
            string nameIdentifier, string userName, InstrumentInfoCardViewModel instrumentModel);

        Task StartServer(string queryId,
            string nameIdentifier, string userName, int serverId);

        Task StopServer(string queryId,
            string nameIdentifier, string userName, int serverId);

        /// <summary>
        /// Identifies the instrument by MAC address rather than by card or server id, and takes
        /// none of the user identity arguments.
        /// </summary>
        Task UpdateInstrumentName(string queryId, string macAddress, string instrumentName);

    }

}
