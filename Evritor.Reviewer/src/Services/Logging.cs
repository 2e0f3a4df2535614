using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.Extensions.Logging;

namespace Evritor.Reviewer.Services
{
    /// <summary>
    /// The application's custom <see cref="ILogging"/> implementation.
    /// </summary>
    public class Logging : ILogging
    {
        /// <summary>
        /// Caches one logger per runtime type, so each type's category is created by the factory
        /// only once.
        /// </summary>
        private readonly Dictionary<Type, ILogger> _loggers;
        private readonly ILoggerFactory _loggerFactory;

        /// <summary>
        /// Constructor for <see cref="Evritor.Reviewer.Services.Logging"/>.
        /// </summary>
        /// <param name="loggerFactory">The <see cref="ILoggerFactory"/> created from the system logging options.</param>
        public Logging(ILoggerFactory loggerFactory)
        {
            _loggerFactory = loggerFactory;
            _loggers = new Dictionary<Type, ILogger>();
        }

        /// <summary>
        /// Inserts a log message into the system's log.
        /// </summary>
        /// <typeparam name="T">The type of the calling method's object.</typeparam>
        /// <param name="source">An instance of the calling method's object.</param>
        /// <param name="message">The message string.</param>
        /// <returns>A completed task on success.</returns>
        public Task LogInformation<T>(T source, string message)
        {
            if (source == null)
            {
                // Only reference or nullable sources can reach this; a value-type T is never null.
                throw new ArgumentNullException("Missing argument");
            }

            // The category comes from the runtime type of source, not from T, so a subclass logs
            // under its own name.
            ILogger logger = GetLogger(source.GetType());
            logger.LogInformation(message);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Inserts a log message into the system's log.
        /// </summary>
        /// <typeparam name="T">The type of source that called the method.</typeparam>
        /// <param name="source">Reference that called the method.</param>
        /// <param name="message">The message string.</param>
        /// <returns>A completed task on success.</returns>
        public Task LogWarning<T>(T source, string message)
        {
            if (source == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // The category comes from the runtime type of source, not from T, so a subclass logs
            // under its own name.
            ILogger logger = GetLogger(source.GetType());
            logger.LogWarning(message);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns the cached logger for the type, creating and storing it on first use.
        /// </summary>
        private ILogger GetLogger(Type type)
        {
            ILogger logger = null;

            if (!_loggers.TryGetValue(type, out logger))
            {
                logger = _loggerFactory.CreateLogger(type);
                _loggers.Add(type, logger);
            }
            return logger;
        }
    }
}
