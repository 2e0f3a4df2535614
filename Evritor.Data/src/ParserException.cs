using System;

namespace Evritor.Data
{
    /// <summary>
    /// Raised when a recorded data file or stream cannot be parsed.
    /// </summary>
    public class ParserException : Exception
    {
        public ParserException(string message)
            : base(message)
        {
        }

        public ParserException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
