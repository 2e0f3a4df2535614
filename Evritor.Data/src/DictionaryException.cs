using System;

namespace Evritor.Data
{
    /// <summary>
    /// Raised when a message translation dictionary cannot be loaded or holds no entry for a language or key.
    /// </summary>
    public class DictionaryException : Exception
    {
        public DictionaryException(string message)
            : base(message)
        {
        }

        public DictionaryException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
