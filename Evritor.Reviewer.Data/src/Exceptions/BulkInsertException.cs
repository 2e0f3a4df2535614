using System;
using System.Runtime.Serialization;

namespace Evritor.Reviewer.Data.Exceptions
{
    /// <summary>
    /// A bulk write of samples or messages to the index reported errors, so the import of the file
    /// is incomplete.
    /// </summary>
    public class BulkInsertException : Exception
    {
        public BulkInsertException()
        {
        }

        public BulkInsertException(string message) : base(message)
        {
        }

        public BulkInsertException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Base restores message and inner error; any added field needs restoring here.
        /// </summary>
        protected BulkInsertException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
