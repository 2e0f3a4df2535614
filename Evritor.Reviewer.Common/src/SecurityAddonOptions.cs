/*
 * Holds three process-wide, settable names, an index and two type names, each with a default
 * value.
 */
namespace Evritor.Reviewer.Common
{
    public class SecurityAddonOptions
    {
        // Settings information
        public static string Index { get; set; } = "security-addon";
        public static string ConfigType { get; set; } = "config";
        public static string RevisionsType { get; set; } = "revisions";
    }
}
