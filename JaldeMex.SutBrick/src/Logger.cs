namespace JaldeMex.SutBrick
{
    /// <summary>
    /// for writing information on several log levels
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// signature of a logging method for different log levels as needed
        /// </summary>
        public delegate void LogMethod(string msg);

        /// <summary>
        /// clients may set custom log method here to get feedback from this assembly
        /// e.g. for warnings (loglevel 3)
        /// </summary>
        public static LogMethod WarnLogger = null;

        /// <summary>
        /// clients may set custom log method here to get feedback from this assembly
        /// e.g. for errors (loglevel 2)
        /// </summary>
        public static LogMethod ErrorLogger = null;

        /// <summary>
        /// clients may set custom log method here to get feedback from this assembly
        /// e.g. for information (loglevel 4)
        /// </summary>
        public static LogMethod InfoLogger = null;

        /// <summary>
        /// clients may set custom log method here to get feedback from this assembly
        /// e.g. for errors of highest severity (loglevel 1)
        /// </summary>
        public static LogMethod FatalLogger = null;

        /// <summary>
        /// pass message to custom log method of client library
        /// </summary>
        internal static void Warn(string msg)
        {
            // The delegate is read twice, so a client that clears it from another thread in
            // between could trigger a NullReferenceException.
            if (WarnLogger != null)
            {
                WarnLogger(msg);
            }
        }

        /// <summary>
        /// pass message to custom log method of client library
        /// </summary>
        internal static void Error(string msg)
        {
            if (ErrorLogger != null)
            {
                // Whatever the client's method throws goes back to the caller; callers inside
                // catch blocks here get no further protection.
                ErrorLogger(msg);
            }
        }

        /// <summary>
        /// pass message to custom log method of client library
        /// </summary>
        internal static void Info(string msg)
        {
            // Info messages are dropped silently unless a client has set InfoLogger.
            if (InfoLogger != null)
            {
                InfoLogger(msg);
            }
        }

        /// <summary>
        /// pass message to custom log method of client library
        /// </summary>
        internal static void Fatal(string msg)
        {
            if (FatalLogger != null)
            {
                // No internal caller is shown for Fatal; it exists only for clients that want that
                // level.
                FatalLogger(msg);
            }
        }
    }
}
