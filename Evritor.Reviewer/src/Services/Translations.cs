/*
 * Returns interface text for a translation key in a requested language. The constructor fills a
 * table once, from two-letter language codes to key-to-text maps. Translate and GetCsvDelimiter
 * then fall back to the browser language, then "en", and use only the first two letters of the
 * code.
 */
using System.Collections.Generic;
using System.Globalization;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.Interfaces;

namespace Evritor.Reviewer.Services
{
    public partial class Translations : ITranslations
    {
        /// <summary>
        /// Outer keys are two-letter codes such as "en"; each inner map holds one language's texts.
        /// </summary>
        private Dictionary<string, Dictionary<TranslationKey, string>> _translations;

        public Translations()
        {
            LoadTranslations();
        }

        public string Translate(TranslationKey translationKey, string language = "none")
        {
            if (string.IsNullOrEmpty(language) || language == "none")
            {
                language = BrowserLanguage.CurrentBrowserLanguage ?? "en";
            }

            try
            {
                // Only the prefix is used, so "pt-BR" reads the "pt" map; a one-letter code throws
                // here and reaches the catch.
                var dict = _translations[language.Substring(0, 2)];
                return dict[translationKey];
            }
            catch
            {
                // An unknown language, a missing key or a too-short code all end here, returning
                // the key name with a marker instead of throwing.
                return translationKey.ToString() + " !MISSING DICTIONARY!";
            }
        }

        /// <summary>
        /// The list separator of the language's culture, which keeps the CSV columns apart from
        /// the decimal commas of languages that write numbers with a comma. The language is picked
        /// as Translate picks it; an unknown one gives ",".
        /// </summary>
        public string GetCsvDelimiter(string language)
        {
            if (string.IsNullOrEmpty(language) || language == "none")
            {
                language = BrowserLanguage.CurrentBrowserLanguage ?? "en";
            }

            try
            {
                return CultureInfo.GetCultureInfo(language.Substring(0, 2)).TextInfo.ListSeparator;
            }
            catch
            {
                return ",";
            }
        }

        private void LoadTranslations()
        {
            // Every language's texts are built up front, so lookups never load anything later.
            _translations = new()
            {
                    { "en", LoadEnglish() },
                    { "ko", LoadKorean() },
                    { "nl", LoadDutch() },
                    { "it", LoadItalian() },
                    { "fr", LoadFrench() },
                    { "es", LoadSpanish() },
                    { "de", LoadGerman() },
                    { "zh", LoadChinese() },
                    { "pt", LoadPortugese() }
            };
        }
    }
}
