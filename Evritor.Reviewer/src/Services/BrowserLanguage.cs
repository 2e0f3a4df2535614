namespace Evritor.Reviewer.Services
{
    /// <summary>
    /// The language the browser last reported through api/setup/setLanguage. It is one value for
    /// the whole web service, used wherever a translation, export or print is asked for without a
    /// language of its own; it stays null until a browser has reported one.
    /// </summary>
    public static class BrowserLanguage
    {
        public static string CurrentBrowserLanguage { get; set; }
    }
}
