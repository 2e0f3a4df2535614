/*
 * SetConnection takes the API connection, and PrintFile sends raw file bytes with a printer name
 * and a paper size. InitializePaperSizeMap is a separate setup call that takes no arguments.
 */
using Evritor.Reviewer.Common.ClientToApiService;
using Evritor.Reviewer.Common.ClientToApiService.ServicesAddon;
using System.Threading.Tasks;

namespace ReviewerServices.Client.Printing
{
    public interface IPrintingService: IClientToApiServiceBase
    {
        void SetConnection(IClientToApiConnection hub);
        Task GetPrinterList(string queryId, string nameIdentifier, string msg);
        Task<string> GetServerId();
        void InitializePaperSizeMap();
		Task PrintFile(string queryId, string nameIdentifier, string msg, byte[] fileBytes, string printerName, string paperSize);
	}
}
