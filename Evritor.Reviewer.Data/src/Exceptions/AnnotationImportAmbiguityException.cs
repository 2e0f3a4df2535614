/*
 * Declares an Exception subclass that adds no state; each constructor only forwards its arguments
 * to the matching Exception constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Evritor.Reviewer.Data.Exceptions
{
    public class AnnotationImportAmbiguityException : Exception
    {
        public AnnotationImportAmbiguityException()
        {
        }

        public AnnotationImportAmbiguityException(string message) : base(message)
        {
        }

        public AnnotationImportAmbiguityException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// This protected constructor lets Exception restore the message and inner exception from
        /// SerializationInfo during deserialization.
        /// </summary>
        protected AnnotationImportAmbiguityException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
