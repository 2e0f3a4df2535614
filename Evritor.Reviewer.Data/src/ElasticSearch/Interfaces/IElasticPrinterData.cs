/*
 * Declares the asynchronous store contract for printers and printing-service records. Several
 * lookups return KeyValuePairs that pair a record with its document id.
 */
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Nest;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Data.ElasticSearch.Interfaces
{
    public interface IElasticPrinterData
    {
        Task AddPrinter(Printer printer);

        /// <summary>
        /// The key is the document id that UpdatePrinter needs alongside the printer.
        /// </summary>
        Task<KeyValuePair<string, Printer>> GetPrinter(string printerName);

        Task UpdatePrinter(Printer printer, string printerId);

        Task<IReadOnlyCollection<Printer>> GetPrinters();

        Task<List<KeyValuePair<string, Printer>>> GetAllPrinters();

        Task<KeyValuePair<string, PrintingService>> GetPrintingService(string servicesId);

        /// <summary>
        /// Maps a server id to the printing-service document id used by UpdatePrintingService.
        /// </summary>
        Task<string> GetPrintingServiceId(string serverId);

        Task UpdatePrintingService(string printerServiceId, string connectionId);

        Task AddPrintingService(string serverId, string connectionId);
    }
}
