/*
 * Maps printer and printing-service records between the domain Printer type and the Elasticsearch
 * layer. Lookups by printer name return a pair: Value holds the stored record, or null when
 * absent, and Key identifies that document for updates. AddPrinter inserts or updates by name,
 * while UpdatePrinter requires an existing record. The domain ServerId and the stored ServicesId
 * name the same value, which links a printer to its printing service.
 */
namespace Evritor.Reviewer.Data;

using System.Data;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;

public class PrinterData : IPrinterData
{
    private readonly IElasticPrinterData _elasticPrinterData;

    public PrinterData(IElasticPrinterData elasticPrinterData)
    {
        _elasticPrinterData = elasticPrinterData;
    }

    public async Task<List<Printer>> GetPrinters()
    {
        var printers = await _elasticPrinterData.GetPrinters().ConfigureAwait(false);
        // The domain ServerId is filled from the stored ServicesId.
        return printers.Select(x => new Printer
        {
            PrinterName = x.PrinterName,
            Selected = x.Selected,
            ServerId = x.ServicesId,
        }).ToList();
    }

    /// <summary>
    /// Uses two lookups in order: the printer by name, then its service by the printer's
    /// ServicesId. An empty string, not null, means either lookup found nothing.
    /// </summary>
    public async Task<string> GetPrintingServiceConnection(string printerName)
    {
        var printer = await _elasticPrinterData.GetPrinter(printerName).ConfigureAwait(false);
        if (printer.Value == null)
        {
            return string.Empty;
        }

        var service = await _elasticPrinterData.GetPrintingService(printer.Value.ServicesId).ConfigureAwait(false);
        if (service.Value == null)
        {
            return string.Empty;
        }

        return service.Value.ConnectionId;
    }

    public async Task AddPrinter(Printer printer)
    {
        if (printer == null)
        {
            throw new ArgumentNullException("Missing argument");
        }

        var elasticPrinter = new ElasticSearch.DataModels.Printer
        {
            PrinterName = printer.PrinterName,
            Selected = printer.Selected,
            ServicesId = printer.ServerId,
        };
        // Looks up the name first so a name that is already stored updates that document through
        // its Key instead of adding a second record.
        var existingPrinter = await _elasticPrinterData.GetPrinter(printer.PrinterName).ConfigureAwait(false);
        if (existingPrinter.Value == null)
        {
            await _elasticPrinterData.AddPrinter(elasticPrinter).ConfigureAwait(false);
        }
        else
        {
            await _elasticPrinterData.UpdatePrinter(elasticPrinter, existingPrinter.Key).ConfigureAwait(false);
        }
    }
    
    public async Task UpdatePrinter(Printer printer)
    {
        if (printer == null)
        {
            throw new ArgumentNullException("Missing argument");
        }

        var printerEs = await _elasticPrinterData.GetPrinter(printer.PrinterName).ConfigureAwait(false);
        if (printerEs.Value == null)
        {
            throw new DataException($"Printer not found for name {printer.PrinterName}");
        }

        // The fetched record is edited in place rather than rebuilt, so its other fields go back
        // to the store unchanged.
        printerEs.Value.PrinterName = printer.PrinterName;
        printerEs.Value.ServicesId = printer.ServerId;
        printerEs.Value.Selected = printer.Selected;
        await _elasticPrinterData.UpdatePrinter(printerEs.Value, printerEs.Key).ConfigureAwait(false);
    }

    /// <summary>
    /// A non-empty id from GetPrintingServiceId means the service exists and only its connection is
    /// updated. A null or empty id adds a new service for serverId.
    /// </summary>
    public async Task UpdatePrintingServiceConnection(string serverId, string connectionId)
    {
        var serviceId = await _elasticPrinterData.GetPrintingServiceId(serverId).ConfigureAwait(false);
        if (!String.IsNullOrEmpty(serviceId))
        {
            await _elasticPrinterData.UpdatePrintingService(serviceId, connectionId).ConfigureAwait(false);
        }
        else
        {
            await _elasticPrinterData.AddPrintingService(serverId, connectionId).ConfigureAwait(false);
        }
    }
}
