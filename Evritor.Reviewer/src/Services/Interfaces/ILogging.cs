using System.Threading.Tasks;

namespace Evritor.Reviewer.Services.Interfaces
{
    /// <summary>
    /// Abstracts interface to the .NET standard logging features.
    /// </summary>
    public interface ILogging
    {
        /// <summary>
        /// Inserts a log message into the system's log.
        /// </summary>
        /// <typeparam name="T">The type of the calling method's object.</typeparam>
        /// <param name="source">An instance of the calling method's object.</param>
        /// <param name="message">The message string.</param>
        /// <returns><see cref="Task"/></returns>
        Task LogInformation<T>(T source, string message);

        /// <summary>
        /// Inserts a log message into the system's log.
        /// </summary>
        /// <typeparam name="T">The type of source that called the method.</typeparam>
        /// <param name="source">Reference that called the method.</param>
        /// <param name="message">The message string.</param>
        /// <returns><see cref="Task"/></returns>
        Task LogWarning<T>(T source, string message);
    }
}
