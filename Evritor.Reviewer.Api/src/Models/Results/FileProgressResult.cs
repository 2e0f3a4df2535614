/*
 * Streams progress updates into the current HTTP response as plain text, one JSON object plus a
 * comma per update. The constructor takes the response from the context accessor and sets its
 * content type, so it has to run before any body is written. ReportProgress can be called
 * repeatedly, and ExecuteResultAsync appends a closing end marker.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Evritor.Reviewer.Api.Models.Results
{
    public class FileProgressResult : IActionResult, IDisposable
    {
        private readonly HttpResponse _response;
        private readonly SemaphoreSlim _responseLock;

        public FileProgressResult(IHttpContextAccessor httpContextAccessor)
        {
            if (httpContextAccessor == null) { throw new ArgumentNullException("Missing argument"); }

            // A count of one lets only one ReportProgress write at a time, so the bytes of two
            // updates never interleave.
            _responseLock = new SemaphoreSlim(1);
            _response = httpContextAccessor.HttpContext.Response;
            _response.Headers.Add("Content-Type", "text/plain");
        }
        public async Task ReportProgress(int progress, string fileName, string status, string result, bool showVisualizer)
        {
            await _responseLock.WaitAsync().ConfigureAwait(false);

            try
            {
                JsonSerializerSettings settings = new JsonSerializerSettings();
                settings.StringEscapeHandling = StringEscapeHandling.EscapeHtml;
                // Every field is formatted as a string, so progress 42 becomes "42" and true
                // becomes "True".
                var response = new
                {
                    progress = $"{progress}",
                    fileName = $"{fileName}",
                    status = $"{status}",
                    result = $"{result}",
                    showVisualizer = $"{showVisualizer}"
                };
                // The trailing comma separates updates, so the body as a whole is not one valid
                // JSON document.
                string json = JsonConvert.SerializeObject(response, settings) + ",";
                await _response.WriteAsync(json).ConfigureAwait(false);

                _response.Body.Flush();
            }
            finally
            {
                // Releasing in finally keeps a failed write from blocking every later caller.
                _responseLock.Release();
            }
        }
        public async Task ExecuteResultAsync(ActionContext context)
        {
            await _response.WriteAsync($"{{ \"progress\": \"end\" }},").ConfigureAwait(false);
            _response.Body.Flush();
        }

        #region IDisposable Support
        private bool disposedValue = false;
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        #endregion
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
