/*
 * Declares key translation, with the language defaulting to "none", and per-language CSV delimiter
 * lookup.
 */
using Evritor.Reviewer.Services.Enumerations;

namespace Evritor.Reviewer.Services.Interfaces
{
    public interface ITranslations
    {
        string Translate(TranslationKey translationKey, string language = "none");
        string GetCsvDelimiter(string language);
    }
}
