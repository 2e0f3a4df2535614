using System;

namespace Evritor.Reviewer.Services
{
    /// <summary>
    /// A data file whose values and messages are all stored already: importing it again adds
    /// nothing, so the import reports it as a duplicate and rejects the file.
    /// </summary>
    public class DuplicateDataImportException : Exception
    {
        public DuplicateDataImportException()
        {
        }

        public DuplicateDataImportException(string message) : base(message)
        {
        }
    }
}
