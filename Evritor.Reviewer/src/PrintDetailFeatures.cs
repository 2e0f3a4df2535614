namespace Evritor.Reviewer
{
    /// <summary>
    /// The print details that can be switched on and off. Each public field is one feature and its
    /// name is the key stored in the global options and in each group's print options, and the key
    /// the formatters look for. "PrintDeviation" is not listed: it is offered only with the auditor
    /// add-on licence and is added apart from these.
    /// </summary>
    public class PrintDetailFeatures
    {
        public const string ChartSpeed = nameof(ChartSpeed);
        public const string InstrumentId = nameof(InstrumentId);
        public const string SampleInterval = nameof(SampleInterval);
        public const string ShowCursor = nameof(ShowCursor);
        public const string ShowMilliseconds = nameof(ShowMilliseconds);
        public const string StartEnd_Time = nameof(StartEnd_Time);
        public const string TimeOfPrint = nameof(TimeOfPrint);
    }
}
