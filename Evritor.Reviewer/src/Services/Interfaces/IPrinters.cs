/*
 * Declares reading and updating the printer list and looking up a printing-service connection
 * string by printer name.
 */
using Evritor.Reviewer.Domain;

namespace Evritor.Reviewer.Services.Interfaces
{
    public interface IPrinters
    {
        Task<List<Printer>> GetAllPrinters();
        Task UpdatePrinters(List<Printer> printers);
        Task<string> GetPrintingServiceConnection(string printerName);
    }
}
