using System;

namespace Evritor.Data
{
    /// <summary>
    /// Raised when a recorded data file holds content that breaks its format; data read before the fault stays usable.
    /// </summary>
    public class RecordedDataFileInvalidException : ParserException
    {
        public RecordedDataFileInvalidException(string message)
            : base(message)
        {
        }

        public RecordedDataFileInvalidException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
