/*
 * Exposes the HTTP endpoints under api/printoptions for reading and changing print settings, the
 * print header image and the printer list. Read requests resolve the current user from the HTTP
 * context and pass it to IPrinting. Each write first checks the signed request model's IsValid
 * flag and only then calls IPrinting or IPrinterData. OkIfValid builds the response from the
 * model's validation state, so validation errors added inside an action still reach the caller.
 * SetPrinters merges incoming printers into the stored set by PrinterName.
 */
using Evritor.Reviewer.Api.Constants;
using Evritor.Reviewer.Api.Controllers.Addons;
using Evritor.Reviewer.Api.Extensions;
using Evritor.Reviewer.Api.Models;
using Evritor.Reviewer.Api.Models.Binding;
using Evritor.Reviewer.Api.Models.Queries;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Exports;
using Evritor.Reviewer.Services;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Linq;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Api.Controllers
{
    [Route("api/printoptions")]
    [Authorize]
    public class PrintOptionsController : ReviewerController
    {
        /// <summary>
        /// Options, header image and printer-list reads go through _printing; _printerData is read
        /// and written only by SetPrinters.
        /// </summary>
        private readonly IPrinting _printing;
        private readonly IPrinterData _printerData;
        private readonly IServiceUser _serviceUser;
        private readonly Microsoft.AspNetCore.Http.IHttpContextAccessor _httpContextAccessor;
        private readonly ITranslations _translations;

        public PrintOptionsController(IPrinting printing, IPrinterData printerData, IServiceUser serviceUser, Microsoft.AspNetCore.Http.IHttpContextAccessor httpContextAccessor, ITranslations translations)
        {
            this._printing = printing;
            this._serviceUser = serviceUser;
            this._printerData = printerData;
            this._httpContextAccessor = httpContextAccessor;
            this._translations = translations;
        }

        [HttpGet]
        [AllowAnonymous]
        public async Task<IActionResult> GetPrintOptions([FromComplexQuery]PrintOptionsQuery query)
        {
            // Stays default when the query is missing or invalid, and OkIfValid then reports the
            // query's validation state instead of options.
            Evritor.Reviewer.Domain.PrintOptions printOptions = default(Evritor.Reviewer.Domain.PrintOptions);
            if (query != null && query.IsValid)
            {
                // The same resolved user goes into the domain query and is also passed separately
                // to GetPrintOptions.
                ReviewerUser user= await IHttpContextAccessorExtension.CurrentUser(_httpContextAccessor).ConfigureAwait(false);
                printOptions = await _printing.GetPrintOptions(query.ToDomainModel(user), user).ConfigureAwait(false);
            }

            return OkIfValid(query, printOptions);
        }

        [Route("generalPrintOptions")]
        [HttpPost]
        [Authorize(Roles = "canmanagesettings")]
        [MustFeature("canmanagesettings", AuthenticationType.MANAGE_PRINT_OPTIONS, "Update print options", false, true)]
        public async Task<IActionResult> SetPrintOptions([FromBody] PrintOptionsSigned printOptionsSigned)
        {
            // Read before the validity check, but converted and saved only when the signed wrapper
            // is valid.
            Evritor.Reviewer.Api.Models.PrintOptions printOptions = printOptionsSigned.PrintOptions;
            if (printOptionsSigned.IsValid)
            {
                await _printing.SetPrintOptions(printOptions.ToDomainModel()).ConfigureAwait(false);
            }

            return OkIfValid(printOptionsSigned);
        }

        [Route("groupPrintOptions")]
        [HttpPost]
        [Authorize(Roles = "caneditgroupsettings")]

        [MustFeature("caneditgroupsettings", AuthenticationType.MANAGE_PRINT_OPTIONS, "Update group settings", false, true)]
        public async Task<IActionResult> SetGroupPrintOptions([FromBody] PrintOptionsSigned printOptionsSigned)
        {
            // Runs the same save path as SetPrintOptions; only the required role and the feature
            // description differ.
            Evritor.Reviewer.Api.Models.PrintOptions printOptions = printOptionsSigned.PrintOptions;
            if (printOptionsSigned.IsValid)
            {
                await _printing.SetPrintOptions(printOptions.ToDomainModel()).ConfigureAwait(false);
            }

            return OkIfValid(printOptionsSigned);
        }

        [HttpPost]
        [Route("image")]
        [Authorize(Roles = "canmanagesettings")]
        [MustFeature("canmanagesettings", AuthenticationType.MANAGE_PRINT_OPTIONS, "Set print header image", false, true)]
        public async Task<IActionResult> SetPrintHeaderImage([FromBody] PrintHeaderImageSigned printHeaderImageSigned)
        {
            Evritor.Reviewer.Api.Models.PrintHeaderImage printHeaderImage = printHeaderImageSigned.PrintHeaderImage;
            if (printHeaderImageSigned.IsValid)
            {
              ReviewerUser user=  await IHttpContextAccessorExtension.CurrentUser(_httpContextAccessor).ConfigureAwait(false);
                // The base64 check runs only after the wrapper has passed validation. On failure,
                // an error is added against EncodedImage, so OkIfValid below reports it and
                // nothing is saved.
                if (printHeaderImage.IsBase64Encoded())
                {
                    await _printing.SetPrintHeaderImage(printHeaderImage.ToDomainModel(user)).ConfigureAwait(false);
                }
                else
                {
                    printHeaderImageSigned.AddValidationError("EncodedImage", "--", "The image data was not a valid base64 encoded file");
                }
            }

            return OkIfValid(printHeaderImageSigned);
        }

        [Route("printerList")]
        [HttpGet]
        public async Task<IActionResult> GetPrinterList(string uId)
        {
            var printerList = await _printing.GetPrinterList(uId).ConfigureAwait(false);
            // A null list from the service is treated as a failure and gets a translated
            // CannotRetrieveDetails message. An empty list is still returned as 200 OK.
            if (printerList == null)
            {
                return NotOk(_translations.Translate(TranslationKey.CannotRetrieveDetails, "none"));
            }

            return new OkObjectResult(printerList);
        }

        [Route("printerList")]
        [HttpPost]
        [MustFeature("canmanagesettings", AuthenticationType.MANAGE_PRINT_OPTIONS, "Update printers", false, true)]
        [Authorize(Roles = "canmanagesettings")]
        public async Task<IActionResult> SetPrinters([FromBody] PrintersSigned printersSigned)
        {
            // Returns early through OkIfValid so the validation errors reach the caller and no
            // printer data is touched.
            if (!printersSigned.IsValid)
            {
                return OkIfValid(printersSigned);
            }

            // Stored printers are loaded once before the loop and matched by exact PrinterName.
            // Example: stored A and B, incoming B and C gives an update for B and an add for C,
            // and A is left as is. Two incoming entries with the same new name are both added,
            // because the loaded list is not refreshed inside the loop.
            var existingPrinters = await _printerData.GetPrinters().ConfigureAwait(false);
            foreach (var printer in printersSigned.Printers)
            {
                if (existingPrinters.Any(x => x.PrinterName == printer.PrinterName))
                {
                    await _printerData.UpdatePrinter(printer.ToDomainModel()).ConfigureAwait(false);
                }
                else
                {
                    await _printerData.AddPrinter(printer.ToDomainModel()).ConfigureAwait(false);
                }
            }
            // Plain 200 with no body once every printer has been updated or added.
            return new OkResult();
        }
    }
}
