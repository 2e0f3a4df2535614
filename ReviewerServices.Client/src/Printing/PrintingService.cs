/*
 * Lists installed printers, prints PDF bytes to a named printer under a time limit, reports the
 * outcome over SignalR, and supplies a persistent server identifier. PrintFile runs
 * PrintFileProcess on a thread-pool task and races it against a 20-second delay. If the print
 * finishes first, DealWithPrintTaskResponse reports the result; if the delay wins, CouldNotPrint
 * reports a printer timeout; exceptions go to PrintFailed. PrintFileProcess looks the paper name
 * up in _paperSizeMap, so InitializePaperSizeMap must run before any print, and only once.
 * GetServerId caches its value in a static field and guards database access with the shared
 * AppConstants.serviceEFLock.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.EntityFrameworkCore;
using PdfiumLight;
using ReviewerServices.Client.Printing;
using Newtonsoft.Json;
using ReviewerServices.Data;
using ReviewerServices.Data.Models;
using Serilog;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Services.Interfaces;
using Evritor.Reviewer.Services.Enumerations;

namespace ReviewerServices.Client.Printing
{
    public class PrintingService : SignalrServiceBase, IPrintingService
    {
        /// <summary>
        /// Static, so every instance shares it. Once set, GetServerId returns it without touching
        /// the database.
        /// </summary>
        private static string ServerId;
        private readonly ILogger _logger;
        private readonly ServicesDbContext _context;
        private readonly ITranslations _translations;
        /// <summary>
        /// Stays empty until InitializePaperSizeMap fills it with the keys A4, A3, Letter and
        /// Ledger.
        /// </summary>
        private readonly Dictionary<string, PaperSize> _paperSizeMap = new Dictionary<string, PaperSize>();


        public PrintingService(ServicesDbContext context, ITranslations translations)
        {
            _logger = Log.Logger;
            _context = context;
            _translations = translations;
        }


        /// <summary>
        /// msg is only logged. Each installed printer name is wrapped in a Printer object, and the
        /// list goes to GetPrinterListFeedBack as JSON.
        /// </summary>
        public async Task GetPrinterList(string queryId, string nameIdentifier, string msg)
        {
            _logger.Information("GetPrinterList : " + msg);
            var strPrntrs = PrinterSettings.InstalledPrinters;
            List<Printer> printersList = new List<Printer>();
            for (int i = 0; i < strPrntrs.Count; i++)
            {
                printersList.Add(new Printer { PrinterName = strPrntrs[i] });
            }
            try
            {
                await _hubConnection.InvokeAsync(
                          "GetPrinterListFeedBack"
                        , queryId
                        , JsonConvert.SerializeObject(printersList)
                        );
            }
            catch
            {

            }
        }

        /// <summary>
        /// Print File Process
        /// </summary>
        /// <param name="queryId"></param>
        /// <param name="nameIdentifier"></param>
        /// <param name="msg"></param>
        /// <param name="fileBytes"></param>
        /// <param name="printerName"></param>
        /// <param name="paperSize"></param>
        private void PrintFileProcess(string queryId, string nameIdentifier, string msg, byte[] fileBytes, string printerName, string paperSize)
        {
            // With null bytes nothing is printed and the method returns normally, so the calling
            // task completes without a fault.
            if (fileBytes != null)
            {
                _logger.Information(String.Format("Printing {0} {1} bytes to {2}", msg, fileBytes.Length, printerName));

                var settings = new PrinterSettings
                {
                    PrinterName = printerName,
                    Copies = 1
                };
                // Zero margins and landscape apply to every page. The indexer throws
                // KeyNotFoundException for a name that is not mapped, for example "Legal", or for
                // any name before InitializePaperSizeMap has run, and this makes the print task
                // fault.
                var pdfPageSettings = new PageSettings(settings)
                {
                    Margins = new Margins(0, 0, 0, 0),
                    PaperSize = _paperSizeMap[paperSize],
                    Landscape = true,
                };
                // The PDF is read straight from memory, and the document and print document are
                // disposed once Print returns.
                using (var doc = new PdfDocument(new MemoryStream(fileBytes)))
                using (var printDoc = doc.CreatePrintDocument())
                {
                    printDoc.PrinterSettings = settings;
                    printDoc.DefaultPageSettings = pdfPageSettings;
                    // StandardPrintController prints without the progress dialog that the default
                    // controller shows, which matters for a background service.
                    printDoc.PrintController = new StandardPrintController();
                    // Print runs synchronously on the calling thread, which is why PrintFile wraps
                    // this method in its own task and applies a timeout.
                    printDoc.Print();
                }
            }
        }

        /// <summary>
        /// Deal With Print Task Response
        /// </summary>
        /// <param name="task"></param>
        /// <param name="queryId"></param>
        /// <param name="nameIdentifier"></param>
        /// <returns></returns>
        private async Task DealWithPrintTaskResponse(Task task, string queryId, string nameIdentifier)
        {
            // This is only reached after WhenAny chose printTask, so the task has already
            // finished. If it faulted, Wait rethrows its error wrapped in AggregateException, and
            // PrintFile's catch hands that to PrintFailed.
            task.Wait();
            if (task.IsCompleted)
            {
                _logger.Information("Print command successful.");
                // The outcome is always logged, but feedback is only sent when the request carried
                // a nameIdentifier.
                if (!string.IsNullOrEmpty(nameIdentifier))
                {
                    try
                    {
                        // PrintFeedBack receives queryId, nameIdentifier, a success flag and a
                        // translated message.
                        await _hubConnection.InvokeAsync(
                             "PrintFeedBack"
                            , queryId
                            , nameIdentifier
                            , true
                            , _translations.Translate(TranslationKey.CommandExecutionSuccess, "none")
                            );
                    }
                    catch
                    {
                    }
                }
            }
            else if (task.IsCanceled)
            {
                _logger.Information("Document print was canceled.");
                if (!string.IsNullOrEmpty(nameIdentifier))
                {
                    try
                    {
                        await _hubConnection.InvokeAsync(
                             "PrintFeedBack"
                            , queryId
                            , nameIdentifier
                            , false
                            , _translations.Translate(TranslationKey.CommandExecutionUnsuc, "none")
                            );
                    }
                    catch
                    {

                    }
                }
            }
            else if (task.IsFaulted)
            {
                _logger.Information("Print command unsuccessful : '" + task.Exception.Message + "'");
                if (!string.IsNullOrEmpty(nameIdentifier))
                {
                    try
                    {
                        await _hubConnection.InvokeAsync(
                            "PrintFeedBack"
                            , queryId
                            , nameIdentifier
                            , false
                            , _translations.Translate(TranslationKey.CommandExecutionFailed, "none")
                            );
                    }
                    catch
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Could Not Print
        /// </summary>
        /// <param name="queryId"></param>
        /// <param name="nameIdentifier"></param>
        /// <returns></returns>
        private async Task CouldNotPrint(string queryId, string nameIdentifier)
        {
            // Reached when the 20-second delay finishes first. The print task is not cancelled, so
            // it may still print later, and that outcome is never reported.
            _logger.Information("Unable to print (printer timeout)");
            if (!string.IsNullOrEmpty(nameIdentifier))
            {
                try
                {
                    await _hubConnection.InvokeAsync(
                          "PrintFeedBack"
                        , queryId
                        , nameIdentifier
                        , false
                        , _translations.Translate(TranslationKey.PrinterConnFailCheckStatus, "none")
                        );
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Print Failed
        /// </summary>
        /// <param name="queryId"></param>
        /// <param name="nameIdentifier"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        private async Task PrintFailed(string queryId, string nameIdentifier, Exception e)
        {
            // Logs the full exception, including its stack trace, followed by its message.
            _logger.Error(String.Format("Printing unsuccessful. Exception: {0}. Message: {1}", e, e.Message));
            if (!string.IsNullOrEmpty(nameIdentifier))
            {
                try
                {
                    await _hubConnection.InvokeAsync(
                         "PrintFeedBack"
                        , queryId
                        , nameIdentifier
                        , false
                        , _translations.Translate(TranslationKey.CommandExecutionFailed, "none")
                        );
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Print File 
        /// </summary>
        /// <param name="queryId"></param>
        /// <param name="nameIdentifier"></param>
        /// <param name="msg"></param>
        /// <param name="fileBytes"></param>
        /// <param name="printerName"></param>
        /// <param name="paperSize"></param>
        /// <returns></returns>
        public async Task PrintFile(string queryId, string nameIdentifier, string msg, byte[] fileBytes, string printerName, string paperSize)
        {
            // With null bytes no task is started and no feedback of any kind is sent.
            if (fileBytes != null)
            {
                _logger.Information(String.Format("Printing {0} {1} bytes to {2}", msg, fileBytes.Length, printerName));
                try
                {
                    // The timeout is in milliseconds and is passed to Task.Delay below.
                    int timeout = 20000; // 20 seconds
                    var printTask = Task.Run(() => PrintFileProcess(queryId, nameIdentifier, msg, fileBytes, printerName, paperSize));
                    // WhenAny returns whichever task finishes first, and comparing it with
                    // printTask tells a finished print apart from the timeout.
                    if (await Task.WhenAny(printTask, Task.Delay(timeout)) == printTask)
                    {
                        await DealWithPrintTaskResponse(printTask, queryId, nameIdentifier);
                    }
                    else
                    {
                        await CouldNotPrint(queryId, nameIdentifier);
                    }
                }
                catch (Exception e)
                {
                    // Catches errors rethrown by DealWithPrintTaskResponse's Wait and reports a
                    // generic failure to the client.
                    await PrintFailed(queryId, nameIdentifier, e);
                }
            }
        }


        /// <summary>
        /// Initialize PaperSizeMap with values
        /// </summary>
        public void InitializePaperSizeMap()
        {
            //RawKind  9
            PaperSize a4PaperSize = new PaperSize("A4", 824, 1169)
            {
                RawKind = 9
            };
            //RawKind  8
            PaperSize a3PaperSize = new PaperSize("A3", 1169, 1654)
            {
                RawKind = 8
            };
            //RawKind 1
            PaperSize letterPaperSize = new PaperSize("Letter", 850, 1100)
            {
                RawKind = 1
            };
            //RawKind 4
            PaperSize ledgerPaperSize = new PaperSize("Ledger", 1700, 1100)
            {
                RawKind = 4
            };

            // PaperSize widths and heights are in hundredths of an inch, so Letter at 850 by 1100
            // is 8.5 by 11 inches. The RawKind values match the PaperKind numbers for those sizes.
            // Dictionary.Add throws on a duplicate key, so a second call to this method fails on
            // this line.
            _paperSizeMap.Add("A4", a4PaperSize);
            _paperSizeMap.Add("A3", a3PaperSize);
            _paperSizeMap.Add("Letter", letterPaperSize);
            _paperSizeMap.Add("Ledger", ledgerPaperSize);
        }

        public async Task<string> GetServerId()
        {
            // Fast path taken once any earlier call on any instance has cached an identifier.
            if (!string.IsNullOrEmpty(ServerId))
            {
                return ServerId;
            }
            string serverId = string.Empty;
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                // Uses the first stored row if there is one. Otherwise it creates a new GUID and
                // saves it, so later runs reuse the same identifier.
                var psid = await _context.PrintServer.ToListAsync();
                if (psid.Any())
                {
                    serverId = psid[0].ServerId;
                }
                else
                {
                    serverId = Guid.NewGuid().ToString();
                    _context.PrintServer.Add(new PrintServer { ServerId = serverId });
                    await _context.SaveChangesAsync();
                }

                // The identifier is cached only on success. After an exception the method returns
                // whatever serverId held at that point: an empty string, or a new GUID that may
                // not have been saved.
                ServerId = serverId;
            }
            catch (Exception e)
            {
                Log.Logger.Error("Err in GetServerId : " + e.Message);
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
            return serverId;
        }

    }
}
