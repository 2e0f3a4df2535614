/*
 * Declares an Exception subclass with no fields of its own, so handlers tell it apart only by its
 * type.
 */
using System;
using System.Runtime.Serialization;

namespace Evritor.Reviewer.Data.Exceptions
{
    public class FilePathNameException : Exception
    {
        public FilePathNameException()
        {
        }

        public FilePathNameException(string message) : base(message)
        {
        }

        /// <summary>
        /// The message and the cause pass to Exception unchanged.
        /// </summary>
        public FilePathNameException(string message, Exception inner) : base(message, inner)
        {
        }

        protected FilePathNameException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
