using System;
using System.Collections.Generic;
using System.Globalization;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region ITranslationManager Interface
    /// <summary>
    /// Translates texts and status codes into the locales a client prefers.
    /// </summary>
    public interface ITranslationManager
    {
        /// <summary>
        /// Returns the text in the best of the preferred locales; the text itself if it has no translation.
        /// </summary>
        LocalizedText Translate(IList<string> preferredLocales, LocalizedText text);

        /// <summary>
        /// Returns the status code with its text in the best of the preferred locales.
        /// </summary>
        StatusCode Translate(IList<string> preferredLocales, StatusCode statusCode);
    }
    #endregion

    #region ResourceManager Class
    /// <summary>
    /// Keeps the texts of the server per key and locale: texts with a key (LocalizedText.Key) and
    /// the texts of status codes (keyed by their code).
    /// </summary>
    public class ResourceManager : ITranslationManager
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty resource manager for a server application.
        /// </summary>
        public ResourceManager(ApplicationInstanceBase application)
        {
            if (application == null) throw new ArgumentNullException(nameof(application));

            m_translations = new Dictionary<string, Dictionary<string, string>>();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Adds the text of a status code in a locale.
        /// </summary>
        public void Add(uint statusCode, string locale, string text)
        {
            Add(GetStatusCodeKey(statusCode), locale, text);
        }

        /// <summary>
        /// Adds the text of a key in a locale.
        /// </summary>
        public void Add(string key, string locale, string text)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));

            lock (m_translations)
            {
                Dictionary<string, string> texts = null;

                if (!m_translations.TryGetValue(key, out texts))
                {
                    m_translations[key] = texts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                }

                texts[locale ?? String.Empty] = text;
            }
        }
        #endregion

        #region ITranslationManager Members
        /// <inheritdoc/>
        public LocalizedText Translate(IList<string> preferredLocales, LocalizedText text)
        {
            if (text == null)
            {
                return null;
            }

            string locale = null;
            string translation = null;

            if (text.Key != null && TryTranslate(text.Key, preferredLocales, out locale, out translation))
            {
                return new LocalizedText(text.Key, locale, Format(translation, text.Args));
            }

            if (text.Args != null && text.Args.Length > 0 && text.Text != null)
            {
                return new LocalizedText(text.Key, text.Locale, Format(text.Text, text.Args));
            }

            return text;
        }

        /// <inheritdoc/>
        public StatusCode Translate(IList<string> preferredLocales, StatusCode statusCode)
        {
            Diagnostics diagnostics = statusCode.Diagnostics;

            // a text of its own is translated when it has a key.
            if (diagnostics != null && !LocalizedText.IsNullOrEmpty(diagnostics.LocalizedText))
            {
                LocalizedText translated = Translate(preferredLocales, diagnostics.LocalizedText);

                if (ReferenceEquals(translated, diagnostics.LocalizedText))
                {
                    return statusCode;
                }

                return new StatusCode(statusCode.Code, diagnostics.SymbolicId, diagnostics.NamespaceUri, translated, diagnostics.AdditionalInfo, diagnostics.InnerStatus);
            }

            string locale = null;
            string translation = null;

            if (!TryTranslate(GetStatusCodeKey(statusCode.Code), preferredLocales, out locale, out translation))
            {
                return statusCode;
            }

            if (diagnostics == null)
            {
                return new StatusCode(statusCode.Code, null, null, new LocalizedText(locale, translation), null, StatusCodes.Good);
            }

            return new StatusCode(statusCode.Code, diagnostics.SymbolicId, diagnostics.NamespaceUri, new LocalizedText(locale, translation), diagnostics.AdditionalInfo, diagnostics.InnerStatus);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Finds the text of a key in the first preferred locale that has one (exact locale first,
        /// then the same language), otherwise in any locale.
        /// </summary>
        private bool TryTranslate(string key, IList<string> preferredLocales, out string locale, out string text)
        {
            locale = null;
            text = null;

            lock (m_translations)
            {
                Dictionary<string, string> texts = null;

                if (!m_translations.TryGetValue(key, out texts) || texts.Count == 0)
                {
                    return false;
                }

                if (preferredLocales != null)
                {
                    foreach (string preferred in preferredLocales)
                    {
                        if (String.IsNullOrEmpty(preferred))
                        {
                            continue;
                        }

                        if (texts.TryGetValue(preferred, out text))
                        {
                            locale = preferred;
                            return true;
                        }

                        string language = GetLanguage(preferred);

                        foreach (KeyValuePair<string, string> entry in texts)
                        {
                            if (String.Equals(GetLanguage(entry.Key), language, StringComparison.OrdinalIgnoreCase))
                            {
                                locale = entry.Key;
                                text = entry.Value;
                                return true;
                            }
                        }
                    }
                }

                // no preferred locale: the server's default (en-US), else the first text added.
                if (texts.TryGetValue("en-US", out text))
                {
                    locale = "en-US";
                    return true;
                }

                foreach (KeyValuePair<string, string> entry in texts)
                {
                    locale = entry.Key;
                    text = entry.Value;
                    return true;
                }

                return false;
            }
        }

        private static string GetLanguage(string locale)
        {
            int index = locale.IndexOf('-');
            return (index > 0) ? locale.Substring(0, index) : locale;
        }

        private static string Format(string text, object[] args)
        {
            if (args == null || args.Length == 0 || text == null)
            {
                return text;
            }

            try
            {
                return String.Format(CultureInfo.InvariantCulture, text, args);
            }
            catch (FormatException)
            {
                return text;
            }
        }

        private static string GetStatusCodeKey(uint statusCode)
        {
            // the sub code bits (info bits) do not change the text.
            return "StatusCode:" + (statusCode & 0xFFFF0000).ToString("X8", CultureInfo.InvariantCulture);
        }
        #endregion

        #region Private Fields
        private readonly Dictionary<string, Dictionary<string, string>> m_translations;
        #endregion
    }
    #endregion
}
