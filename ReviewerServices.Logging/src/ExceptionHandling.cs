/*
 * Builds a text summary of an exception: its message, full type name and immediate inner message,
 * optionally followed by its stack trace.
 */
using System;
using System.Text;

namespace ReviewerServices.Logging
{
	public static class ExceptionHandling
	{
        public static string Describe(this Exception exception, bool includeStackTrace = false)
        {
            if (exception == null)
            {
                throw new ArgumentNullException(nameof(exception));
            }

            StringBuilder sb = new StringBuilder();

            // An aggregate adds no text of its own; each inner exception is described recursively
            // on its own line, so nested aggregates flatten.
            if (exception is AggregateException)
            {
                foreach (Exception ex in ((AggregateException)exception).InnerExceptions)
                {
                    sb.Append(Describe(ex, includeStackTrace)); sb.Append("\n");
                }
            }
            else
            {
                sb.Append(exception.Message);
                sb.Append("; ");
                sb.Append(exception.GetType().FullName);
                // Only the immediate inner message is added, not its type or deeper causes.
                if (exception.InnerException != null)
                {
                    sb.Append("; ");
                    sb.Append(exception.InnerException.Message);
                }
                if (includeStackTrace)
                {
                    sb.Append("{ \n");
                    sb.Append(exception.StackTrace);
                    sb.Append(" }\n");
                }
            }
            return sb.ToString();
        }
	}
}
