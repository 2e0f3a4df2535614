/*
 * Middleware that rewrites requests under /license-manager/ into a language subfolder chosen from
 * Accept-Language, falling back to en.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System.Linq;

namespace NextGen.LicenseManager.Api.Extensions
{
    public static class LMStaticFilesExtensions
    {
        public static void UseLicenseManagerStaticFiles(this IApplicationBuilder app)
        {
            app.Use(async (context, next) =>
            {
                if (context.Request.Path.Value.Contains("/license-manager/"))
                { //the license-manager wwwroot root folder has various languages, each in its own subfolder
                    // Tags are sorted by quality, with a missing q counting as 1. For "de;q=0.5,
                    // fr-CH" this gives fr-CH first, then de.
                    var langs = context.Request.GetTypedHeaders().AcceptLanguage?.OrderByDescending(x => x.Quality ?? 1).Select(x => x.Value.ToString()).ToArray() ?? System.Array.Empty<string>();
                    string lang = "en";
                    if (langs?.Any() == true && langs.First().Length >= 2)
                        lang = langs.First().Substring(0, 2);
                    // Only the first two letters of the top tag are tried, so "ja-JP" or "*" ends
                    // up as en.
                    if (!new[] { "en", "ko", "nl", "it", "fr", "es", "de", "zh", "pt" }.Any(x => x == lang))
                        lang = "en";
                    // For example, "/license-manager/app.js" becomes "/license-manager/fr/app.js".
                    // This middleware has to run before the file-serving middleware for the
                    // rewrite to take effect.
                    context.Request.Path = context.Request.Path.Value.Replace("/license-manager/", $"/license-manager/{lang}/");
                }
                await next().ConfigureAwait(false);
            });
        }
    }
}
