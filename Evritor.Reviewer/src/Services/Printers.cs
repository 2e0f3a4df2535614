using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Services.Interfaces;

namespace Evritor.Reviewer.Services
{
    /// <summary>
    /// Implement all printers related functions in the service layer
    /// </summary>
    public class Printers : IPrinters
    {
        private readonly IPrinterData _printerData;
        public Printers(IPrinterData printerData)
        {
            _printerData = printerData; 
        }

        /// <summary>
        /// Returns the data layer's list as is, with no filtering or ordering.
        /// </summary>
        public async Task<List<Printer>> GetAllPrinters()
        {
            return await _printerData.GetPrinters().ConfigureAwait(false); 
        }

        public async Task<string> GetPrintingServiceConnection(string printerName)
        {
            return await _printerData.GetPrintingServiceConnection(printerName).ConfigureAwait(false);
        }

        /// <summary>
        /// Update printers database table with unique printers list
        /// </summary>
        /// <param name="printers"></param>
        public async Task UpdatePrinters(List<Printer> printers)
        {
            // A null list is rejected, while an empty list simply causes no writes.
            if(printers == null)
            {
                throw new ArgumentNullException(nameof(printers)); 
            }

            // Get existing printers details from database
            var existingPrinters = await _printerData.GetPrinters().ConfigureAwait(false);

            // Check if printer name already exists, then perform update operation otherwise perform add operation
            foreach (var printer in printers)
            {
                // Matching is by exact, case-sensitive PrinterName against the list read once
                // before the loop. A name repeated within the input is therefore added twice,
                // because printers added during the loop are not seen.
                if(existingPrinters.Any(x => x.PrinterName == printer.PrinterName)){ 
                    await _printerData.UpdatePrinter(printer).ConfigureAwait(false); 
                }
                else
                {
                    await _printerData.AddPrinter(printer).ConfigureAwait(false); ; 
                }
            }
        }

    }
}
