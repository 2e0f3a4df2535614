/*
 * Exposes one process-wide logger factory and creates loggers whose category is named after T.
 */
using Microsoft.Extensions.Logging;
namespace ReviewerServices.FtpServices;

public static class Logging
{
    public static ILoggerFactory LoggerFactory { get; } = new LoggerFactory();

    public static ILogger CreateLogger<T>()
    {
        return LoggerFactory.CreateLogger<T>();
    }
}
