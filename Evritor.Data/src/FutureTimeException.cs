using System;

namespace Evritor.Data
{
    /// <summary>
    /// Raised when a recorded data file starts more than a year in the future.
    /// </summary>
    public class FutureTimeException : Exception
    {
        public FutureTimeException(string message)
            : base(message)
        {
        }
    }
}
