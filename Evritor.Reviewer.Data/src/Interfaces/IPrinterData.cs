/*
 * Declares asynchronous listing, adding and updating of printers. It also declares reading a
 * printing service connection by printer name and updating it by server id and connection id.
 */
using Evritor.Reviewer.Domain;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Data.Interfaces
{
    public interface IPrinterData
    {
        Task<List<Printer>> GetPrinters();
        Task UpdatePrinter(Printer printer);
        Task AddPrinter(Printer printer);
        Task<string> GetPrintingServiceConnection(string printerName);
        Task UpdatePrintingServiceConnection(string serverId, string connectionId);
    }
}
