/*
 * Declares an Exception subclass with no state of its own, so a catch block can select it only by
 * type.
 */
using System;
using System.Runtime.Serialization;

namespace Evritor.Reviewer.Data.Exceptions
{
    public class AnnotationImportException : Exception
    {
        public AnnotationImportException()
        {
        }

        public AnnotationImportException(string message) : base(message)
        {
        }

        /// <summary>
        /// The inner exception becomes InnerException, which keeps the original cause.
        /// </summary>
        public AnnotationImportException(string message, Exception inner) : base(message, inner)
        {
        }

        protected AnnotationImportException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
