namespace Evritor.Reviewer.Data
{
    /// <summary>
    /// One result held in CacheService's cache, under its key.
    /// </summary>
    public class CacheResult
    {
    }
}
