/*
 * Sets up the middleware that serves the reviewer's static web content. UseReviewerStaticFiles
 * adds three steps in order: a rewrite step that buffers HTML responses, default-document mapping,
 * and the static file handler with its cache and charset headers. Because the rewrite step is
 * added first, it wraps the pages produced by the two later steps. UseComponentsStaticFiles
 * rewrites component requests to a language subfolder chosen from the Accept-Language header, so
 * it must be added before the middleware that serves those files.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Primitives;
using Microsoft.Net.Http.Headers;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Api.Extensions
{
  public static class StaticFileExtensions
  {
    public static void UseReviewerStaticFiles(this IApplicationBuilder app, string rootFolder)
    {
      // Replace root folder
      app.Use(async (context, nextMiddleware) =>
      {
        // Only paths ending in ".html" (any case) or exactly "/" are buffered. "/" is included
        // because the default-files step later maps it to the index page. For example,
        // "/Index.HTML" matches but "/app/" does not.
        if (context.Request.Path.HasValue &&
          (context.Request.Path.Value.ToLowerInvariant().EndsWith(".html") ||
          context.Request.Path.Value == "/"))
        {
          using (var memory = new MemoryStream())
          {
            var originalStream = context.Response.Body;

            // Downstream middleware writes into memory. The finally block puts the real stream
            // back even if downstream throws.
            context.Response.Body = memory;

            try
            {
              await nextMiddleware().ConfigureAwait(false);
            }
            finally
            {
              context.Response.Body = originalStream;
            }

            // A 304, a missing content type or a non-HTML response is copied through byte for byte
            // without rewriting.
            if (context.Response.StatusCode == StatusCodes.Status304NotModified || context.Response.ContentType == null || !context.Response.ContentType.StartsWith("text/html"))
            {
              memory.Seek(0, SeekOrigin.Begin);
              await memory.CopyToAsync(originalStream).ConfigureAwait(false);
            }
            else
            {
              memory.Seek(0, SeekOrigin.Begin);
              string page = new StreamReader(memory).ReadToEnd();

              if (context.Response.ContentType.StartsWith("text/html"))
              {
                page = page.Replace("%%_rootFolder_%%", rootFolder);
                // Singleline lets the dot match newlines, so multi-line comments are removed. The
                // lazy match stops at the first "-->", so in "<!--a-->x<!--b-->" the "x" is kept.
                page = Regex.Replace(page, @"<!--.*?-->", string.Empty, RegexOptions.Singleline);
              }

              // The page is re-encoded as UTF-8 whatever encoding the reader detected.
              byte[] buffer = Encoding.UTF8.GetBytes(page);
              await originalStream.WriteAsync(buffer, 0, buffer.Length).ConfigureAwait(false);
            }
          }
        }
        else
        {
          await nextMiddleware().ConfigureAwait(false);
        }
      });

      // Default Files
      app.UseDefaultFiles();

      FileExtensionContentTypeProvider provider = new FileExtensionContentTypeProvider();
      // Without this mapping, the provider has no content type for .nupkg and the static file
      // handler would not serve those files.
      provider.Mappings.Add(".nupkg", "application/octet-stream");

      // Static Files
      app.UseStaticFiles(new StaticFileOptions()
      {
        ContentTypeProvider = provider,
        OnPrepareResponse = (ctx) =>
        {
          // The existing Cache-Control header is removed first, so the response carries only the
          // 600-second value.
          if (ctx.Context.Response.Headers.ContainsKey("Cache-Control"))
            ctx.Context.Response.Headers.Remove("Cache-Control");
          ctx.Context.Response.Headers.Append("Cache-Control", "public,max-age=600");
          ctx.Context.Response.Headers.Append("Pragma", "public,max-age=600");
          ctx.Context.Response.Headers.Remove("Content-Length");
          StringValues responseType;
          if (ctx.Context.Response.Headers.TryGetValue("Content-Type", out responseType))
          {
            // Non-image types get a charset suffix. For example, "text/css" becomes
            // "text/css;charset=utf-8".
            if (!responseType[0].StartsWith("image"))
            {
              ctx.Context.Response.Headers.Remove("Content-Type");
              ctx.Context.Response.Headers.Append("Content-Type", responseType[0] + ";charset=utf-8");
            }
          }

        }
      });

    }

    public static void UseComponentsStaticFiles(this IApplicationBuilder app)
    {
      app.Use(async (context, next) =>
      {
        if (context.Request.Path.Value.Contains(@"/NextGen/components/"))
        {
          var acceptLangaugeHeader = context.Request.GetTypedHeaders().AcceptLanguage;
          // Languages are ordered by quality, with a missing q counted as 1. For "fr;q=0.5, de",
          // "de" comes first.
          var languages = acceptLangaugeHeader?.OrderByDescending(x => x.Quality ?? 1).Select(x => x.Value.ToString()).ToArray()
                      ?? Array.Empty<string>();
          string firstLanguage = languages.FirstOrDefault() ?? "en";
          // Only the first two characters are kept, so "pt-BR" becomes "pt". The comparison is
          // case-sensitive, so "EN-us" gives "EN", which is not listed and falls back to "en".
          string requested_lang = firstLanguage.Length >= 2 ? firstLanguage.Substring(0, 2) : firstLanguage;
          string[] component_languages = { "en", "ko", "nl", "it", "fr", "es", "de", "zh", "pt" };
          if (!component_languages.Any(x => x == requested_lang))
            requested_lang = "en"; // Requested language isn't available, fall back to English.
          // For example, "/NextGen/components/x.js" with German becomes
          // "/NextGen/components/de/x.js". Every occurrence of "/components/" in the path is
          // rewritten.
          context.Request.Path = context.Request.Path.Value.Replace(@"/components/", @"/components/" + requested_lang + "/");
        }
        await next.Invoke().ConfigureAwait(false);
      });
    }
  }
}
