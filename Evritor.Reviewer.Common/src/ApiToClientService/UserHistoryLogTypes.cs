namespace Evritor.Reviewer.Common.ApiToClientService
{
    /// <summary>
    /// Log types of the user history entries the services write themselves. The value is the name
    /// of the matching TranslationKey and ElasticUserHistoryType member, so reports can translate it.
    /// </summary>
    public static class UserHistoryLogTypes
    {
        public const string PrintConfigChange = "PrintConfigChange";
    }
}
