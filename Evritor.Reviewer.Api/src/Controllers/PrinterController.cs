/*
 * Serves the api/printers endpoints to callers authenticated by the SharedSecret or Bearer scheme:
 * listing printers, saving a printer selection, downloading a stored print file as PDF and
 * starting a reprint. Printer data goes through IPrinters. Print entries, looked up by group and
 * batch id, come from IPrinting, which also does the reprint.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Evritor.Reviewer.Api.Models;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.Extensions.Http;
using Microsoft.IdentityModel.Tokens;
using Nordemex.Bridge.Reviewer;

namespace Evritor.Reviewer.Api.Controllers
{
    using Domain = Evritor.Reviewer.Domain;
    using Microsoft.AspNetCore.WebUtilities;
    using System.Net.Http.Headers;
    using Evritor.Data;
    using Evritor.Reviewer.Data.ElasticSearch.DataModels;

    [Route("api/printers")]
    [Authorize(AuthenticationSchemes = "SharedSecret,Bearer")]
    public class PrinterController : ReviewerController
    {
        private readonly IPrinters _printers;
        private readonly IImports _imports;
        private readonly IPrinting _printing;

        public PrinterController(IPrinters printers, IImports imports, IPrinting printing)
        {
            _printers = printers;
            _imports = imports;
            _printing = printing;
        }

        [HttpGet]
        public async Task<IActionResult> GetAllPrinters()
        {
            var printers = await _printers.GetAllPrinters().ConfigureAwait(false);
            return Ok(printers);
        }

        [HttpPost]
        public async Task<IActionResult> SelectPrinters([FromBody] PrintersSelection selection)
        {
            // A null or invalid selection is not saved; OkIfValid then builds the response from
            // that same selection.
            if (selection != null && selection.IsValid)
            {
                await _printers.UpdatePrinters(selection.ToDomainModel()).ConfigureAwait(false);
            }
            return OkIfValid(selection);
        }

        [Route("exportAsPdf")]
        [HttpPost]
        public async Task<IActionResult> ExportAsPdf([FromBody] Domain.PrintEntry printEntry)
        {
            // A null body passes null ids to the lookup instead of failing here.
            var printEntries = await _printing.GetPrintEntryById(printEntry?.GroupId, printEntry?.BatchId).ConfigureAwait(false);
            if (printEntries != null && printEntries.Any())
            {
                // Only the first matching entry's file is read from disk and sent with a fixed
                // download name; when nothing matches, an empty Ok is returned.
                var fileStream = System.IO.File.ReadAllBytes(printEntries.First().FilePath);
                return new FileContentResult(fileStream, "application/pdf")
                {
                    FileDownloadName = "group-sample.pdf"
                };
            }

            return Ok();
        }

        [HttpGet]
        [Route("reprint")]
        public async Task<IActionResult> Reprint(string groupId, string batchId)
        {
            var printEntries = await _printing.GetPrintEntryById(groupId, batchId).ConfigureAwait(false);
            if (printEntries != null && printEntries.Any())
            {
                // Only the first matching entry is reprinted, using its file path and group id;
                // the response is Ok whether or not anything matched.
                await _printing.Reprint(printEntries.FirstOrDefault()?.FilePath, printEntries.FirstOrDefault()?.GroupId).ConfigureAwait(false);
            }

            return Ok();
        }

    }
}
