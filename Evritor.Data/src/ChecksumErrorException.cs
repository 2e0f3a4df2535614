using System;

namespace Evritor.Data
{
    /// <summary>
    /// Raised when the checksum stored in a recorded data file does not match the bytes read.
    /// </summary>
    public class ChecksumErrorException : ParserException
    {
        public ChecksumErrorException(string message)
            : base(message)
        {
        }
    }
}
