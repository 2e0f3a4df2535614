/*
 * Stores printers and printing-service records as documents in the organisation's metadata index
 * and finds them by DocType or by field terms. Printers come back paired with their document ids,
 * so a caller can pass that id to UpdatePrinter. GetPrinter filters the full printer list in
 * memory. Printing services are matched on ServicesId, and GetPrintingServiceId or
 * GetPrintingService supplies the id that UpdatePrintingService needs. Both add methods stamp the
 * record with the current UTC time before inserting it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evritor.Reviewer.Common.EsMigration;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;

using Nest;
using static Evritor.Reviewer.Data.ElasticSearch.ElasticSearchExtentions;

namespace Evritor.Reviewer.Data.ElasticSearch;

/// <inheritdoc />
public class ElasticPrinterData : IElasticPrinterData
{
    private readonly IElasticClient _elastic;

    private readonly string _metadataIndex;

    private readonly int _maxElasticResults;

    public ElasticPrinterData(IElasticClient elastic, IElasticIndexing indexing, IDataConfiguration dataConfiguration)
    {
        if (indexing == null)
            throw new ArgumentNullException(nameof (indexing));

        if (dataConfiguration == null)
            throw new ArgumentNullException("Missing argument");

        this._elastic = elastic;

        this._metadataIndex = indexing.GetMetadataIndex(dataConfiguration.OrganisationId);

        this._maxElasticResults = dataConfiguration.MaxElasticResults;
    }

    public async Task<KeyValuePair<string, Printer>> GetPrinter(string printerName)
    {
        // Loads every printer and matches PrinterName in memory; with no match, FirstOrDefault
        // yields a default pair whose key and value are both null.
        var printers = await GetAllPrinters();

        return printers.FirstOrDefault(x => x.Value.PrinterName == printerName);
    }

    public async Task<List<KeyValuePair<string, Printer>>> GetAllPrinters()
    {
        // Selects documents whose DocType term is "printer"; the search is capped at 9999 hits
        // rather than _maxElasticResults.
        ElasticQuery<Printer> printerQuery = query => query.Term(printer => printer.DocType, "printer");

        ISearchResponse<Printer> printers = await _elastic.SearchAsync<Printer>(searchDescriptor =>
        {
            return searchDescriptor.Index(_metadataIndex)
                .Query(x => printerQuery(x)).Size(9999);
        }).ConfigureAwait(false);

        // Each hit's document id is kept next to its source so a caller can later update that
        // exact document.
        var result = new List<KeyValuePair<string, Printer>>();
        foreach (var h in printers.Hits)
        {
            result.Add(new KeyValuePair<string, Printer>(h.Id, h.Source));
        }

        return result;
    }

    /// <inheritdoc />
    public async Task<IReadOnlyCollection<Printer>> GetPrinters()
    {
        // Returns only printers whose Selected flag is true, limited to _maxElasticResults
        // documents.
        ElasticQuery<Printer> printerQuery =
            query => query.Term(printer => printer.Selected, true);

        return await _elastic.SearchDocuments(_metadataIndex, printerQuery, _maxElasticResults)
            .ConfigureAwait(false);
    }

    public async Task<KeyValuePair<string, PrintingService>> GetPrintingService(string servicesId)
    {
        ElasticQuery<PrintingService> printingServiceQuery = query => query.Term(s => s.ServicesId, servicesId);

        // Requires both the PrintingService doc type and the ServicesId term, and asks for a
        // single hit.
        ISearchResponse<PrintingService> printingService = await _elastic.SearchAsync<PrintingService>(searchDescriptor =>
                searchDescriptor.Index(_metadataIndex)
                    .Query(x => x.Term(t => t.DocType, ESExtensions.GetDocType<PrintingService>()) && printingServiceQuery(x)).Size(1))
            .ConfigureAwait(false);

        // When nothing matches, both the id and the document are null.
        return new KeyValuePair<string, PrintingService>(printingService.Hits.FirstOrDefault()?.Id,
            printingService.Documents.FirstOrDefault());
    }

    public async Task AddPrinter(Printer printer)
    {
        if (printer == null)
            throw new ArgumentNullException("Missing argument");

        // Overwrites any timestamp the caller set, on the caller's own object.
        printer.TimeStamp = DateTime.Now.ToUniversalTime();

        await _elastic.InsertDocument(_metadataIndex, printer).ConfigureAwait(false);
    }

    public async Task UpdatePrinter(Printer printer, string printerId)
    {
        if (printer == null)
            throw new ArgumentNullException("Missing argument");


        // Sends a partial document holding only Selected, so the printer's other fields are not
        // written.
        await _elastic.UpdateDocument<Printer>(printerId, _metadataIndex, new {printer.Selected}).ConfigureAwait(false);
    }

    public async Task<string> GetPrintingServiceId(string serverId)
    {
        ElasticQuery<PrintingService> printingServiceQuery =
            query => query.Term(printingService => printingService.ServicesId, serverId);

        var hit = await _elastic.RetrieveHit(_metadataIndex, printingServiceQuery).ConfigureAwait(false);

        // Returns an empty string rather than null when no record matches, unlike
        // GetPrintingService, whose key is null in that case.
        return hit is null ? string.Empty : hit.Id;
    }

    public async Task UpdatePrintingService(string printingServiceId, string connectionId)
    {
        // Partial update that changes only ConnectionId on the document with this id.
        await _elastic.UpdateDocument<PrintingService>(printingServiceId, _metadataIndex, new {ConnectionId = connectionId})
            .ConfigureAwait(false);
    }

    public async Task AddPrintingService(string serverId, string connectionId)
    {
        // No lookup for an existing record with the same ServicesId is done here.
        PrintingService printingService = new()
        {
            ServicesId = serverId, ConnectionId = connectionId,
            TimeStamp = DateTime.Now.ToUniversalTime()
        };

        await _elastic.InsertDocument(_metadataIndex, printingService).ConfigureAwait(false);
    }
}
