/*
 * Exposes HTTP endpoints under api/imports for listing, downloading and uploading sample files,
 * and hands the real work to the injected IImports service. Each upload endpoint opens every
 * posted form file as a stream and passes it to IImports.ImportSampleFile with its name, content
 * type, length and a user id. The progress endpoint also builds a FileProgressResult from the HTTP
 * context accessor, hands its ReportProgress callback to every import, and returns that same
 * object as the response. The convert endpoint checks that the first posted file decodes as an
 * image, then reads it again and returns its bytes as base64.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Evritor.Reviewer.Api.Models;
using Evritor.Reviewer.Api.Controllers.Addons;
using AspNetCore.Identity.ElasticSearch;
using Serilog;
using Evritor.Reviewer.Api.Hosting;
using Evritor.Reviewer.Api.Models.Results;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Services.Interfaces;
using Evritor.Reviewer.Api.Extensions;

namespace Evritor.Reviewer.Api.Controllers
{
    /// <summary>
    /// Every action must pass either the SharedSecret or the Bearer scheme; most actions then add a
    /// role requirement of their own.
    /// </summary>
    [Route("api/imports")]
    [Authorize(AuthenticationSchemes = "SharedSecret,Bearer")]
    public class ImportsController : ReviewerController
    {
        private readonly IImports _imports;
        /// <summary>
        /// Used only by the progress endpoint, both to build the FileProgressResult and to resolve
        /// the current user.
        /// </summary>
        private readonly IHttpContextAccessor _httpContextAccessor;

        public ImportsController(IImports imports, IHttpContextAccessor httpContextAccessor)
        {
            _imports = imports;
            _httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// Lists the matching sample files, passing false as the last argument; the download
        /// endpoint passes true to the same call.
        /// </summary>
        [HttpGet]
        [Authorize(Roles = "canaccesshistorydownloaduhhfiles")]
        public async Task<List<Domain.SampleFile>> GetSampleFiles(string groupId, DateTime start, DateTime end)
        {
            if (groupId is null)
                throw new ArgumentNullException(nameof(groupId));

            return await _imports.GetSampleFiles(groupId, start, end, false).ConfigureAwait(false);
        }

        [HttpGet("downloadSampleFile")]
        [Authorize(Roles = "canaccesshistorydownloaduhhfiles")]
        public async Task<IActionResult> DownloadSampleFile(string groupId, DateTime start, DateTime end)
        {
            if (groupId is null)
                throw new ArgumentNullException(nameof(groupId));

            // Several files may match, but only the location of the first one is exported.
            var sampleFiles = await _imports.GetSampleFiles(groupId, start, end, true).ConfigureAwait(false);
            if (sampleFiles != null && sampleFiles.Any())
            {
                var export = await _imports.ExportSampleFile(sampleFiles.ToList().FirstOrDefault()?.FileLocation).ConfigureAwait(false);
                return File(export?.Content, export?.FileName, export?.ContentType);
            }

            // When nothing matches, the response is an empty 200 rather than a file.
            return Ok();
        }


        [HttpPost]
        [RequestSizeLimit(int.MaxValue)]
        [Authorize(Roles = "canmanualimport")]
        public async Task ImportSampleFile(ICollection<IFormFile>? files, string userId)
        {
            // A null collection imports nothing. Otherwise files are imported one after another,
            // each awaited before the next, so an exception stops the remaining files.
            if (files is null)
                return;

            foreach (var file in files)
            {
                // The using declaration disposes each stream at the end of its loop iteration.
                using var fileStream = file.OpenReadStream();

                await _imports.ImportSampleFile(
                    fileStream,
                    file.FileName,
                    file.ContentType,
                    file.Length,
                    userId
                ).ConfigureAwait(false);
            }
        }

        [HttpPost("single")]
        [RequestSizeLimit(int.MaxValue)]
        [Authorize(Roles = "canmanualimport")]
        public async Task<IActionResult> ImportSingleSampleFile(IFormFile? file, string userId)
        {
            // A missing file and a failed import are both reported through NotOk rather than by
            // throwing.
            if (file is null)
                return NotOk(new ResultMessage<string>("file is null"));

            using var fileStream = file.OpenReadStream();

            try
            {
                await _imports.ImportSampleFile(
                    fileStream,
                    file.FileName,
                    file.ContentType,
                    file.Length,
                    userId
                ).ConfigureAwait(false);

                return Ok();
            }
            catch (Exception e)
            {
                // The inner exception's message is preferred, so a wrapping exception reports its
                // underlying cause.
                return NotOk(new ResultMessage<string>((e.InnerException ?? e).Message));
            }
        }

        [HttpPost("convert")]
        [RequestSizeLimit(int.MaxValue)]
        public string ConvertFileToBase64(ICollection<IFormFile>? files)
        {
            if (files != null && files.Count > 0)
            {
                using var file = files.First().OpenReadStream();
                try
                {
                    // Serves only as a check: Image.FromStream throws on data that is not a
                    // decodable image, and Graphics.FromImage throws on indexed pixel formats.
                    // Either failure lands in the catch block.
                    _ = Graphics.FromImage(Image.FromStream(file));

                    // A second stream is opened because decoding has already consumed the first
                    // one.
                    using var bFile = files.First().OpenReadStream();
                    {
                        byte[] image = new byte[bFile.Length];
                        bFile.Read(image, 0, image.Length);
                        return Convert.ToBase64String(image);
                    }
                }
                catch
                {
                    //fall through
                }
            }

            return string.Empty;
        }

        [HttpPost("progress")]
        [RequestSizeLimit(int.MaxValue)]
        [Authorize(Roles = "canmanualimport")]
        [MustFeature("canmanualimport", ElasticUserHistoryType.CanManualImport, "Uhh file manual upload", false, false)]
        public async Task<IActionResult> ImportSampleFileWithProgress([FromForm] FileImportSigned? filesSigned)
        {
            // Passes only when the form model is non-null and its Files is non-null; otherwise it
            // throws with a fresh Guid.
            if (filesSigned is not { Files: not null })
                throw new HttpStatusCodeException(Guid.NewGuid(), "files was null");
            
            var files = filesSigned.Files;

            var fileProgressResult = new FileProgressResult(_httpContextAccessor);
            var user = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);

            try
            {
                foreach (var file in files)
                {
                    using var fileStream = file.OpenReadStream();

                    // This overload takes a progress callback and returns whether the import
                    // succeeded. Path.GetFileName keeps only the last segment, so
                    // "folder/sample.bin" becomes "sample.bin".
                    var result = await _imports.ImportSampleFile(
                        fileStream,
                        Path.GetFileName(file.FileName),
                        file.ContentType,
                        file.Length,
                        fileProgressResult.ReportProgress,
                        user.Id
                    ).ConfigureAwait(false);


                    // The empty catch keeps a logging failure from aborting the loop or turning a
                    // finished import into an error.
                    try
                    {
                        if (result)
                        {
                            Log.Logger.Information($"Manual import - {Path.GetFileName(file.FileName)} size {file.Length} user {user.UserName}");
                        }
                        else
                        {
                            Log.Logger.Information($"Manual import - Unable to upload {Path.GetFileName(file.FileName)}");
                        }
                    }
                    catch { }
                }
                return fileProgressResult;
            }
            catch (Exception e)
            {
                // Any import failure is rethrown with a new Guid and keeps the original exception
                // as its inner exception.
                throw new HttpStatusCodeException(Guid.NewGuid(), e.Message, e);
            }
        }
    }
}
