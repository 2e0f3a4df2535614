/*
 * Lists installed printers and prints PDF bytes to a named printer, reporting outcomes over the
 * inherited hub connection with translated messages. InitializePaperSizeMap must run before
 * printing, because PrintFileProcess looks up the paper size by name in the map it fills.
 * PrintFile runs PrintFileProcess on a worker task, races it against a 20-second delay, and routes
 * the outcome to DealWithPrintTaskResponse, CouldNotPrint or PrintFailed, each of which sends
 * PrintFeedBack only when nameIdentifier is non-empty. GetServerId returns one identifier per
 * database, creating and storing it on first use and caching it in a static field.
 */
using System.Drawing.Printing;
using Microsoft.EntityFrameworkCore;
using Serilog;
using PdfiumLight;
using ReviewerServices.Data;
using ReviewerServices.Data.Models;
using Newtonsoft.Json;
using Evritor.Reviewer.Services.Interfaces;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Services.Enumerations;
using System.IO;
using System;
using System.Threading.Tasks;
using Evritor.Reviewer.Common.ClientToApiService.ServicesAddon;
using Evritor.Reviewer.Common.ClientToApiService;

namespace ReviewerServices.Client.Printing;

public class PrintingService : ClientToApiServiceBase,IPrintingService
{

    /// <summary>
    /// Filled by InitializePaperSizeMap; the keys are the paper-size names that callers pass to
    /// PrintFile.
    /// </summary>
    private readonly Dictionary<string, PaperSize> _paperSizeMap = new Dictionary<string, PaperSize>();
    private readonly ILogger _logger;
    /// <summary>
    /// Static, so once GetServerId has set it, the cached identifier is shared by every
    /// PrintingService instance in the process.
    /// </summary>
    private static string ServerId;
    private readonly ServicesDbContext _context;
    private readonly ITranslations _translations;

    public PrintingService(ServicesDbContext context, ITranslations translations)
    {
        _logger = Log.Logger;
        _context = context;
        _translations = translations;
    }

    public async Task GetPrinterList(string queryId, string nameIdentifier, string msg)
    {
        _logger.Information("GetPrinterList : " + msg);
        // Installed printers are read from Windows' print spooler; elsewhere there are none.
        PrinterSettings.StringCollection printers = OperatingSystem.IsWindows() ? PrinterSettings.InstalledPrinters : new PrinterSettings.StringCollection(new string[0]);

        List<Printer> list = new List<Printer>();
        for (int i = 0; i < printers.Count; i++) {
            // Each entry carries only the printer name; on non-Windows the reply is an empty JSON
            // array.
            list.Add(new Printer { PrinterName = printers[i] });
        }
        try
        {
            await _hubConnection.InvokeAsync("GetPrinterListFeedBack", queryId, JsonConvert.SerializeObject(list));
        }
        catch { }
    }


    private void PrintFileProcess(string queryId, string nameIdentifier, string msg, byte[] fileBytes, string printerName, string paperSize) {
        if (fileBytes != null) {
            _logger.Information($"Printing {msg} {fileBytes.Length} bytes to {printerName}");
            PrinterSettings printerSettings = new PrinterSettings
            {
                PrinterName = printerName,
                Copies = 1
            };

            PageSettings pageSettings = new PageSettings(printerSettings)
            {
                Margins = new Margins(0, 0, 0, 0),
                PaperSize = _paperSizeMap[paperSize],
                Landscape = true
            };

            // The PDF is read from an in-memory stream over fileBytes; both the document and the
            // print document are disposed once Print returns.
            using (PdfDocument document = new PdfDocument(new MemoryStream(fileBytes))) {

                using (PrintDocument printDocument = document.CreatePrintDocument()) {
                    //Applying custom printer and page settings on document .Not default ones
                    printDocument.PrinterSettings = printerSettings;
                    printDocument.DefaultPageSettings = pageSettings;

                    // StandardPrintController prints without the status dialog that PrintDocument
                    // shows by default.
                    printDocument.PrintController = new StandardPrintController();
                    printDocument.Print();
                }
            }
        }
    }


    private async Task DealWithPrintTaskResponse(Task task, string queryId, string nameIdentifier) {
        // Wait rethrows a fault as an AggregateException, which propagates out to PrintFile's
        // catch and PrintFailed; a normal finish takes the first branch.
        task.Wait();
        if (task.IsCompleted){
            _logger.Information("Print command successful.");
            if (!String.IsNullOrEmpty(nameIdentifier)) {
                try
                {
                    await _hubConnection.InvokeAsync("PrintFeedBack", queryId, nameIdentifier, true, _translations.Translate(TranslationKey.PRINT_SUCCESSFUL, "none"));
                }
                catch { }
            }
        }
        else if (task.IsCanceled){
            
            _logger.Information("Document print was canceled.");
            if (!String.IsNullOrEmpty(nameIdentifier)) {
                try
                {
                    await _hubConnection.InvokeAsync("PrintFeedBack", queryId, nameIdentifier, false, _translations.Translate(TranslationKey.PRINT_CANCEL, "none"));
                }
                catch { }
            }
        }
        else if (task.IsFaulted){
            _logger.Information("Print command unsuccessful : '" + task.Exception.Message + "'");
            if (!String.IsNullOrEmpty(nameIdentifier)) {
                try
                {
                    await _hubConnection.InvokeAsync("PrintFeedBack", queryId, nameIdentifier, false, _translations.Translate(TranslationKey.PRINT_FAILED, "none"));
                }
                catch { }
            }
        }
    }

    private async Task CouldNotPrint(string queryId, string nameIdentifier) {
        _logger.Information("Unable to print (printer timeout)");
        if (!String.IsNullOrEmpty(nameIdentifier)) {
            try
            {
                await _hubConnection.InvokeAsync("PrintFeedBack", queryId, nameIdentifier, false, _translations.Translate(TranslationKey.PRINT_FAILED_TIMEOUT, "none"));
            }
            catch { }
        }
    }

    private async Task PrintFailed(string queryId,string nameIdentifier,Exception e) {
        _logger.Error($"Printing unsuccessful. Exception: {e}. Message: {e.Message}");
        if (!String.IsNullOrEmpty(nameIdentifier)) {
            try
            {
                await _hubConnection.InvokeAsync("PrintFeedBack", queryId, nameIdentifier, false, _translations.Translate(TranslationKey.PRINT_FAILED, "none"));
            }
            catch { }
        }
    }


    public async Task PrintFile(string queryId, string nameIdentifier, string msg, byte[] fileBytes, string printerName, string paperSize)
    {
        // Null fileBytes does nothing and sends no feedback.
        if (fileBytes != null) {
            _logger.Information($"Printing {msg} {fileBytes.Length} bytes to {printerName}");
            try {
                //adding timeout to avoid issues like flexy's busy ready on later product
                //so time fo 20 seconds is alloted to print,if print has done within time its ok
                //else send unsuccessful message back to server
                int timeout = 20000;
                // Task.Run moves the blocking Print call off the caller so that the timeout can be
                // observed.
                Task task = Task.Run(() => PrintFileProcess(queryId,nameIdentifier, msg, fileBytes, printerName, paperSize));
                // If the 20000 ms delay finishes first, CouldNotPrint is reported; the print task
                // is not cancelled and may still complete afterwards.
                if (await Task.WhenAny(task, Task.Delay(timeout)) == task) {
                    await DealWithPrintTaskResponse(task, queryId, nameIdentifier);
                }
                else {
                    await CouldNotPrint(queryId, nameIdentifier);
                }
            }
            catch (Exception e) {
                await PrintFailed(queryId,nameIdentifier,e);
            }
        }
    }

    public void InitializePaperSizeMap()
    {
        // PaperSize width and height are in hundredths of an inch, so A4 here is 8.24 by 11.69
        // inches; RawKind ties each custom size to the matching PaperKind.
        PaperSize a4 = new PaperSize("A4", 824, 1169)
        {
            RawKind = (int)PaperKind.A4
        };
        PaperSize a3 = new PaperSize("A3", 1169, 1654);
        
        a3.RawKind = (int)PaperKind.A3;
        PaperSize letter = new PaperSize("Letter", 850, 1100);
        letter.RawKind = (int)PaperKind.Letter;
        PaperSize ledger = new PaperSize("Ledger", 1700, 1100);
        ledger.RawKind = (int)PaperKind.Ledger;
        // Dictionary.Add throws ArgumentException on a repeated key, so this method can run only
        // once per instance.
        _paperSizeMap.Add("A4", a4);
        _paperSizeMap.Add("A3", a3);
        _paperSizeMap.Add("Letter", letter);
        _paperSizeMap.Add("Ledger", ledger);
    }

    public async Task<string> GetServerId()
    {
        string Id = string.Empty;
        // The cache is checked without taking the lock; after the first successful call, no
        // database access occurs.
        if (!string.IsNullOrEmpty(ServerId)){
            return ServerId;
        }
        await AppConstants.serviceEFLock.WaitAsync();
        try {
            List<PrintServer> serverData = await _context.PrintServer.ToListAsync();
            if (serverData.Any())
            {
                // If several rows exist, only the first one is used.
                Id = serverData[0].ServerId;
            }
            else
            {
                // When no row is stored, a new GUID is generated and saved, so later calls and
                // restarts reuse it.
                Id = Guid.NewGuid().ToString();
                _context.PrintServer.Add(new PrintServer
                {
                    ServerId = Id
                });
                await _context.SaveChangesAsync();
            }
            // Set only on success; if the query or the save throws, the field stays unset and the
            // returned Id may be empty or a GUID that was never saved.
            ServerId = Id;
        }
        catch (Exception e){
            Log.Logger.Error("Err in GetServerId : " + e.Message);
        }
        finally {
            AppConstants.serviceEFLock.Release();
        }
        return Id;
    }
}
