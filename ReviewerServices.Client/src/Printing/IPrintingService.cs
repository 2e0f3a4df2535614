/*
 * Describes printing given a SignalR hub: listing printers, sending file bytes to a named printer
 * with a paper size, and reading a server id.
 */
using Microsoft.AspNetCore.SignalR.Client;
using System.Threading.Tasks;

namespace ReviewerServices.Client.Printing
{
    public interface IPrintingService
    {
        void SetHubConnection(HubConnection hub);

        Task GetPrinterList(string queryId, string nameIdentifier, string msg);

        Task <string> GetServerId();

        void InitializePaperSizeMap();

        Task PrintFile(string queryId, string nameIdentifier, string msg, byte[] fileBytes, string printerName, string paperSize);

    }
}
