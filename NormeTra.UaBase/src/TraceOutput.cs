using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Threading;
using NormeTra.UaSchema;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The shared part of the trace: the registered modules, the default level and the listeners
    /// that receive the entries of every <see cref="TraceBase{T}"/> subsystem.
    /// </summary>
    public static class TraceBase
    {
        #region Public Members
        /// <summary>
        /// Gets or sets the level of every module that has no level of its own.
        /// </summary>
        public static TraceLevel DefaultLevel { get; set; } = TraceLevel.None;

        /// <summary>
        /// Registers a trace subsystem and returns its module id.
        /// </summary>
        /// <param name="traceType">The type of the subsystem (a TraceBase&lt;T&gt;).</param>
        /// <param name="name">The module name.</param>
        /// <returns>The module id that the subsystem passes to Output.</returns>
        public static int InitializeModule(Type traceType, string name)
        {
            lock (s_lock)
            {
                // Ids start at 1; 0 is used by the listeners for their own header entries.
                var module = new ModuleEntry { Id = s_modules.Count + 1, Name = name, TraceType = traceType };
                s_modules.Add(module);

                // Settings applied before the module was first used are applied now.
                if (s_settings != null)
                {
                    ApplyModuleSettings(module, s_settings);
                }

                // A log opened before the module was first used gets the module's header line now.
                if (s_listeners.Count > 0)
                {
                    foreach (var entry in GetKnownModules())
                    {
                        if (entry.ModuleId == module.Id)
                        {
                            Output(entry);
                        }
                    }
                }

                return module.Id;
            }
        }

        /// <summary>
        /// Returns one entry for each registered module, for the header of a log.
        /// </summary>
        public static IList<TraceEntry> GetKnownModules()
        {
            var entries = new List<TraceEntry>();

            lock (s_lock)
            {
                foreach (var module in s_modules)
                {
                    entries.Add(new TraceEntry
                    {
                        Timestamp = DateTime.UtcNow,
                        ProcessId = global::System.Diagnostics.Process.GetCurrentProcess().Id,
                        ThreadId = Thread.CurrentThread.ManagedThreadId,
                        ModuleId = module.Id,
                        Level = TraceLevel.None,
                        Message = "Module " + module.Id.ToString("00") + ": " + module.Name
                    });
                }
            }

            return entries;
        }

        /// <summary>
        /// Applies the trace settings of the configuration to all modules and listeners.
        /// </summary>
        /// <param name="settings">The trace settings.</param>
        /// <param name="traceToConsole">Whether the entries are also written to the console.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static void ApplyGlobalSettings(TraceSettings settings, bool traceToConsole)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            lock (s_lock)
            {
                s_settings = settings;

                foreach (var listener in s_listeners)
                {
                    listener.Close();
                    listener.Dispose();
                }

                s_listeners.Clear();

                // With the master switch off nothing is traced, whatever the levels say.
                DefaultLevel = settings.MasterTraceEnabled ? ToTraceLevel(settings.DefaultTraceLevel, TraceLevel.Error) : TraceLevel.None;

                foreach (var module in s_modules)
                {
                    ApplyModuleSettings(module, settings);
                }

                if (!settings.MasterTraceEnabled)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(settings.TraceFile))
                {
                    var filePath = FilePathUtils.GetAbsoluteFilePath(
                        settings.TraceFile,
                        new FilePathSettings() { SuppressExceptions = true, ReturnValidButMissing = true });

                    if (filePath != null)
                    {
                        var fileListener = new TraceFileListener
                        {
                            LogFilePath = filePath,
                            MaxEntriesPerLog = settings.MaxEntriesPerLog,
                            MaxLogFileBackups = settings.MaxLogFileBackups,
                            FastTrace = settings.FastTrace,
                            LocalTime = settings.LocalTime,
                            TimestampFormat = settings.TimestampFormat
                        };

                        try
                        {
                            fileListener.Open();
                            s_listeners.Add(fileListener);
                        }
                        catch (Exception e)
                        {
                            // A log that cannot be written must not stop the application.
                            Console.Error.WriteLine("Cannot open trace file {0}: {1}", filePath, e.Message);
                            fileListener.Dispose();
                        }
                    }
                }

                if (traceToConsole)
                {
                    var consoleListener = new TraceConsoleListener { TimestampFormat = settings.TimestampFormat };
                    consoleListener.Open();
                    s_listeners.Add(consoleListener);
                }
            }
        }

        /// <summary>
        /// Outputs a message.
        /// </summary>
        public static void Output(int moduleId, TraceLevel level, string message, object[] args)
        {
            Output(new TraceEntry { ModuleId = moduleId, Level = level, Message = message, Args = args });
        }

        /// <summary>
        /// Outputs a message with a status code.
        /// </summary>
        public static void Output(int moduleId, TraceLevel level, uint status, string message, object[] args)
        {
            Output(new TraceEntry { ModuleId = moduleId, Level = level, StatusCode = new StatusCode(status), Message = message, Args = args });
        }

        /// <summary>
        /// Outputs a message with an exception.
        /// </summary>
        public static void Output(int moduleId, TraceLevel level, Exception e, string message, object[] args)
        {
            Output(new TraceEntry { ModuleId = moduleId, Level = level, Exception = e, Message = message ?? e?.Message, Args = args });
        }

        /// <summary>
        /// Outputs a status code with its diagnostics.
        /// </summary>
        public static void Output(int moduleId, TraceLevel level, StatusCode status)
        {
            Output(new TraceEntry { ModuleId = moduleId, Level = level, StatusCode = status, Message = status.ToString(true) });
        }

        /// <summary>
        /// Outputs the lines collected in a data block as one entry.
        /// </summary>
        public static void Output(int moduleId, TraceLevel level, TraceBlock block)
        {
            if (block == null || block.Buffer == null || block.Buffer.Length == 0)
            {
                return;
            }

            Output(new TraceEntry { ModuleId = moduleId, Level = level, Message = block.Buffer.ToString() });
        }
        #endregion

        #region Stack Module
        // Files that name this class where they mean TraceBase<TraceStackModuleInfo> (an alias of
        // that name is hidden by this class) trace through the stack module with these members.

        /// <summary>Whether Error messages are traced.</summary>
        public static bool IncludeError => TraceBase<TraceStackModuleInfo>.IncludeError;

        /// <summary>Whether Warning messages are traced.</summary>
        public static bool IncludeWarning => TraceBase<TraceStackModuleInfo>.IncludeWarning;

        /// <summary>Whether System messages are traced.</summary>
        public static bool IncludeSystem => TraceBase<TraceStackModuleInfo>.IncludeSystem;

        /// <summary>Whether Info messages are traced.</summary>
        public static bool IncludeInfo => TraceBase<TraceStackModuleInfo>.IncludeInfo;

        /// <summary>Whether InterfaceCall messages are traced.</summary>
        public static bool IncludeInterfaceCall => TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall;

        /// <summary>Whether ProgramFlow messages are traced.</summary>
        public static bool IncludeProgramFlow => TraceBase<TraceStackModuleInfo>.IncludeProgramFlow;

        /// <summary>Whether Data messages are traced.</summary>
        public static bool IncludeData => TraceBase<TraceStackModuleInfo>.IncludeData;

        /// <summary>Outputs a Error message.</summary>
        public static void Error(string message, params object[] args) => TraceBase<TraceStackModuleInfo>.Error(message, args);

        /// <summary>Outputs a Error message with a status code.</summary>
        public static void Error(uint status, string message, params object[] args) => TraceBase<TraceStackModuleInfo>.Error(status, message, args);

        /// <summary>Outputs a Error message with an exception.</summary>
        public static void Error(Exception e, string message, params object[] args) => TraceBase<TraceStackModuleInfo>.Error(e, message, args);

        /// <summary>Outputs a status code as Error message.</summary>
        public static void Error(StatusCode status) => TraceBase<TraceStackModuleInfo>.Error(status);

        /// <summary>Outputs a Warning message.</summary>
        public static void Warning(string message, params object[] args) => TraceBase<TraceStackModuleInfo>.Warning(message, args);

        /// <summary>Outputs a Warning message with a status code.</summary>
        public static void Warning(uint status, string message, params object[] args) => TraceBase<TraceStackModuleInfo>.Warning(status, message, args);

        /// <summary>Outputs a Warning message with an exception.</summary>
        public static void Warning(Exception e, string message, params object[] args) => TraceBase<TraceStackModuleInfo>.Warning(e, message, args);

        /// <summary>Outputs a status code as Warning message.</summary>
        public static void Warning(StatusCode status) => TraceBase<TraceStackModuleInfo>.Warning(status);

        /// <summary>Outputs a System message.</summary>
        public static void System(string message, params object[] args) => TraceBase<TraceStackModuleInfo>.System(message, args);

        /// <summary>Outputs a System message with a status code.</summary>
        public static void System(uint status, string message, params object[] args) => TraceBase<TraceStackModuleInfo>.System(status, message, args);

        /// <summary>Outputs a System message with an exception.</summary>
        public static void System(Exception e, string message, params object[] args) => TraceBase<TraceStackModuleInfo>.System(e, message, args);

        /// <summary>Outputs a status code as System message.</summary>
        public static void System(StatusCode status) => TraceBase<TraceStackModuleInfo>.System(status);

        /// <summary>Outputs a Info message.</summary>
        public static void Info(string message, params object[] args) => TraceBase<TraceStackModuleInfo>.Info(message, args);

        /// <summary>Outputs a InterfaceCall message.</summary>
        public static void InterfaceCall(string message, params object[] args) => TraceBase<TraceStackModuleInfo>.InterfaceCall(message, args);

        /// <summary>Outputs a ProgramFlow message.</summary>
        public static void ProgramFlow(string message, params object[] args) => TraceBase<TraceStackModuleInfo>.ProgramFlow(message, args);

        /// <summary>Outputs a Data message.</summary>
        public static void Data(string message, params object[] args) => TraceBase<TraceStackModuleInfo>.Data(message, args);

        /// <summary>Starts a block of data lines that is written as one entry.</summary>
        public static TraceBlock StartDataBlock() => TraceBase<TraceStackModuleInfo>.StartDataBlock();

        /// <summary>Adds a line to a data block.</summary>
        public static void Data(TraceBlock block, string message, params object[] args) => TraceBase<TraceStackModuleInfo>.Data(block, message, args);

        /// <summary>Writes a data block.</summary>
        public static void EndDataBlock(TraceBlock block) => TraceBase<TraceStackModuleInfo>.EndDataBlock(block);
        #endregion

        #region Private Methods
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void Output(TraceEntry entry)
        {
            entry.Timestamp = DateTime.UtcNow;
            entry.ProcessId = global::System.Diagnostics.Process.GetCurrentProcess().Id;
            entry.ThreadId = Thread.CurrentThread.ManagedThreadId;

            // Without arguments the message is written literally, so braces are not read as format
            // placeholders.
            if (entry.Args != null && entry.Args.Length == 0)
            {
                entry.Args = null;
            }

            ITraceListener[] listeners;

            lock (s_lock)
            {
                if (s_listeners.Count == 0)
                {
                    return;
                }

                listeners = s_listeners.ToArray();
            }

            foreach (var listener in listeners)
            {
                try
                {
                    listener.Output(entry);
                }
                catch (Exception e)
                {
                    // A bad format string or a full disk loses the entry, not the caller's work.
                    Console.Error.WriteLine("Trace output failed: {0}", e.Message);
                }
            }
        }

        private static void ApplyModuleSettings(ModuleEntry module, TraceSettings settings)
        {
            // A negative level clears the module's own level, so it follows DefaultLevel.
            TraceLevel level = (TraceLevel)(-1);

            if (!settings.MasterTraceEnabled)
            {
                level = TraceLevel.None;
            }
            else if (settings.ModuleSettings != null)
            {
                foreach (var moduleSettings in settings.ModuleSettings)
                {
                    if (moduleSettings != null && moduleSettings.ModuleName == module.Name)
                    {
                        level = moduleSettings.TraceEnabled ? ToTraceLevel(moduleSettings.TraceLevel, (TraceLevel)(-1)) : TraceLevel.None;
                        break;
                    }
                }
            }

            PropertyInfo property = module.TraceType.GetProperty("Level", BindingFlags.Public | BindingFlags.Static);

            if (property != null)
            {
                property.SetValue(null, level);
            }
        }

        private static TraceLevel ToTraceLevel(UaSchema.TraceLevel level, TraceLevel defaultLevel)
        {
            // The configuration's levels carry the same numbers; Default (negative) keeps the given
            // default.
            if ((int)level < 0)
            {
                return defaultLevel;
            }

            return (TraceLevel)(int)level;
        }
        #endregion

        #region ModuleEntry Class
        private class ModuleEntry
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public Type TraceType { get; set; }
        }
        #endregion

        #region Private Fields
        private static readonly object s_lock = new object();
        private static readonly List<ModuleEntry> s_modules = new List<ModuleEntry>();
        private static readonly List<ITraceListener> s_listeners = new List<ITraceListener>();
        private static TraceSettings s_settings;
        #endregion
    }
}
