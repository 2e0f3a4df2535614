/*
 * Uploads a local file as multipart form data to an HTTP endpoint built from PushOptions and
 * returns the response body on success. Each upload refreshes the options, reads the whole file
 * into memory to compute an MD5 checksum, rewinds the stream, and posts the file, the checksum and
 * an optional user id. Checksums go into the shared IMemoryCache under file name and size for five
 * minutes and are reused only when the cached bytes match. Failed responses become exceptions: 404
 * gives ReviewerNotRunningException, and other statuses go through ThrowAnException. Every
 * exception is logged and then rethrown to the caller.
 */
using ReviewerServices.FtpServices;
using ReviewerServices.Logging;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using ReviewerServices.Data.HttpHandler;

namespace ReviewerServices.PushServices
{
    public class HttpUploadService : IHttpUploadService
    {
        private readonly IErrorStoreService errorStoreService;
        /// <summary>
        /// The options instance is kept and changed in place by UpdateConfig on every upload, so
        /// later registry changes reach this service.
        /// </summary>
        private readonly PushOptions pushOptions;
        private readonly ILogger logger;
        /// <summary>
        /// Entries are keyed "name-size" and hold a tuple of the file bytes and their lowercase hex
        /// hash.
        /// </summary>
        private readonly IMemoryCache cache;

        /// <summary>
        /// Only pushOptions is null-checked here; cache and errorStoreService are stored as given.
        /// </summary>
        public HttpUploadService(IOptions<PushOptions> pushOptions, IMemoryCache cache, IErrorStoreService errorStoreService)
        {
            if (pushOptions is null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            this.errorStoreService = errorStoreService;
            this.pushOptions = pushOptions.Value;
            // The static Serilog logger is read once here, so a logger assigned to Log.Logger
            // later is not seen by this instance.
            this.logger = Log.Logger;
            this.cache = cache;
        }

        /// <summary>
        /// A null or empty userId leaves the userId field out of the form, while a null filePath
        /// throws before any network work.
        /// </summary>
        public async Task<string> UploadAsync(string filePath, string userId, bool useCustomValidatorHandler = true)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException(nameof(filePath));
            }

            var (pushUrl, visuUrl) = this.GetpushOptionsFromConfiguration();

            // The client's base address is the server root, but the post below uses the absolute
            // pushUrl, which includes the configured path.
            using (ReviewerHttpClient client = new ReviewerHttpClient(new Uri(visuUrl), useCustomValidatorHandler))
            {
                client.Timeout = TimeSpan.FromMinutes(3);

                // The boundary embeds the current local time in invariant format, so it changes
                // from call to call.
                using (MultipartFormDataContent content = new MultipartFormDataContent($"Upload----{DateTime.Now.ToString(CultureInfo.InvariantCulture)}"))
                {
                    using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        using (MD5 md5Hash = MD5.Create())
                        {
                            // The size comes from the file system, separately from the bytes read
                            // below, and is used only in the cache key.
                            var fileSize = new FileInfo(filePath).Length;

                            // Add a checksum so the server can verify
                            var checksum = this.GetMd5Hash(md5Hash, Path.GetFileName(filePath), fileSize, StreamToByteArray(fileStream));

                            // Puts the stream back at its start so the multipart content sends the
                            // file from its first byte.
                            fileStream.Position = 0;

                            content.Add(new StreamContent(fileStream), "File", Path.GetFileName(filePath));
                            // The checksum is sent as the ASCII bytes of the hex string, e.g. 32
                            // characters for MD5's 16 bytes.
                            content.Add(new StreamContent(new MemoryStream(Encoding.ASCII.GetBytes(checksum))), "checksum");

                            if (!string.IsNullOrEmpty(userId))
                            {
                                content.Add(new StringContent(userId), "userId");
                            }

                            this.logger.Information("POST file " + filePath + " checksum " + checksum);

                            try
                            {
                                // post the content
                                using (HttpResponseMessage message = await client.PostAsync(new Uri(pushUrl), content).ConfigureAwait(false))
                                {
                                    if (message.IsSuccessStatusCode)
                                    {
                                        // On success the body is returned as raw text without any
                                        // parsing.
                                        return await message.Content.ReadAsStringAsync().ConfigureAwait(false);
                                    }
                                    else
                                    {
                                        // A 404 is read as the server not running, not as a bad
                                        // path.
                                        if (WebSiteIsStoppedInIis(message))
                                        {
                                            throw new ReviewerNotRunningException("Unable to upload " + Path.GetFileName(filePath) + " because Reviewer is stopped on " + pushUrl + " (return status is : '" + message.StatusCode.ToString() + "')");
                                        }

                                        throw await this.ThrowAnException(message, filePath)
                                            .ConfigureAwait(false);
                                    }
                                }
                            }
                            catch (Exception exception)
                            {
                                // Both transport errors and the exceptions raised above end up
                                // here; the inner exception's message is preferred, e.g. the
                                // socket error inside an HttpRequestException.
                                var errorMessage = "Unable to upload " + Path.GetFileName(filePath) + ". ";

                                errorMessage += (exception.InnerException != null) ? exception.InnerException.Message : exception.Message;

                                this.logger.Error(errorMessage);

                                throw exception;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a non-success response to an exception by comparing the lowercased status name, so
        /// a 401 gives "unauthorized" and raises ReviewerNotRunningException.
        /// </summary>
        private async Task<Exception> ThrowAnException(HttpResponseMessage message, string filePath)
        {
            if (message.StatusCode.ToString().ToLowerInvariant() == "unauthorized")
            {
                this.logger.Error($"Unable to upload {Path.GetFileName(filePath)}; status code {message.StatusCode}");
                throw new ReviewerNotRunningException($"Unable to upload {Path.GetFileName(filePath)}; status code {message.StatusCode}");
            }

            if (message.StatusCode.ToString().ToLowerInvariant() == "invalidfile")
            {
                this.logger.Error($"Unable to upload {Path.GetFileName(filePath)}; status code {message.StatusCode}");
                throw new ReviewerNotRunningException($"Unable to upload {Path.GetFileName(filePath)}; status code {message.StatusCode}");
            }

            // A non-empty body is parsed as JSON and its "error" property is put into the message;
            // a body that is not valid JSON makes DeserializeObject throw instead.
            var response = await message.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (!string.IsNullOrEmpty(response))
            {
                dynamic error = JsonConvert.DeserializeObject(response);
                this.logger.Error($"Unable to upload {Path.GetFileName(filePath)}; Error is {error.error}");
                throw new PushServicesException($"POST failed with status code {message.StatusCode} error {error.error}");
            }
            else
            {
                this.logger.Error("Unable to upload " + Path.GetFileName(filePath) + "; Error is unkown");
                throw new PushServicesException($"POST failed with status code {message.StatusCode} unknown error");
            }
        }

        private (string pushUrl, string visuUrl) GetpushOptionsFromConfiguration()
        {
            pushOptions.UpdateConfig();
            return (
                pushUrl: $"{pushOptions.Protocol}://{pushOptions.Domain}:{pushOptions.Port}/{pushOptions.Path}",
                visuUrl: $"{pushOptions.Protocol}://{pushOptions.Domain}:{pushOptions.Port}/"
            );
        }

        /// <summary>
        /// Only status 404 counts; every other failure status returns false.
        /// </summary>
        private static bool WebSiteIsStoppedInIis(HttpResponseMessage message)
        {
            return message.StatusCode == HttpStatusCode.NotFound;
        }

        /// <summary>
        /// Returns an MD5 hash for a given fileName, filesize and array of bytes.
        /// </summary>
        /// <param name="hash">The hash algorithm object which generates an hash.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileSize">Size of the file.</param>
        /// <param name="data">Data of the file.</param>
        /// <returns>A string which contains an MD5 hash.</returns>
        private string GetMd5Hash(HashAlgorithm hash, string fileName, long fileSize, byte[] data)
        {
            if (hash == null)
            {
                throw new ArgumentNullException(nameof(hash));
            }

            if (fileName == null)
            {
                throw new ArgumentNullException(nameof(fileName));
            }

            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }


            // The cache key is the file name and size; the stored content is compared as well, so a
            // different file with the same name and length gets its own checksum.
            string value;
            if (this.cache.TryGetValue(FormattableString.Invariant($"{fileName}-{fileSize}"), out (byte[] Data, string Hash) entry)
                && entry.Data != null && entry.Data.SequenceEqual(data))
            {
                value = entry.Hash;
                this.logger.Information($"Using cached hash for {fileName}");
            }
            else
            {
                // Only the file bytes are hashed; the name and size serve only as the cache key.
                byte[] buff = hash.ComputeHash(data);

                StringBuilder builder = new StringBuilder();
                foreach (var item in buff)
                {
                    // Each byte becomes two lowercase hex digits, e.g. 0x0A gives "0a".
                    builder.Append(item.ToString("x2", CultureInfo.InvariantCulture));
                }
                value = builder.ToString();

                // Absolute expiration drops the entry 300 seconds after it is set, however often
                // it is read.
                var options = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(TimeSpan.FromSeconds(300));

                // The entry keeps the byte array itself, so the memory held grows with file size
                // until the entry expires.
                this.cache.Set(FormattableString.Invariant($"{fileName}-{fileSize}"), (data, value), options);
            }

            return value;
        }

        /// <summary>
        /// Copies a seekable stream from its current position to the end, one byte at a time, and
        /// then restores the original position.
        /// </summary>
        private static byte[] StreamToByteArray(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            var backup = new List<byte>();
            var oldpos = stream.Position;

            // The loop stops on Position and Length rather than on ReadByte's -1, so it needs a
            // stream that supports both.
            while (stream.Position < stream.Length)
            {
                backup.Add((byte)stream.ReadByte());
            }

            stream.Position = oldpos;

            return backup.ToArray();
        }
    }
}
