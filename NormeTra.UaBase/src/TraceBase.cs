using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The base class of the trace for a subsystem.
    /// </summary>
    /// <remarks>
    /// Contains api that let programmers output trace messages for subsystems with
    /// different trace levels.
    /// </remarks>
    public class TraceBase<T> where T : TraceModuleInfo, new()
    {
        #region Public Members

        /// <summary>
        /// Gets or sets output level.
        /// </summary>
        /// <value>
        /// The output level.
        /// </value>
        public static TraceLevel Level
        {
            // Until a level has been assigned, the subsystem follows the shared default, so
            // changing the default later still affects every subsystem that was never set
            // explicitly.
            get { return s_isLevelSet ? s_level : TraceBase.DefaultLevel; }
            set
            {
                // A negative level means "no own level": it clears the override and the getter
                // falls back to the shared default again.
                if ((int)value >= 0)
                {
                    s_level = value;
                    s_isLevelSet = true;
                }
                else
                {
                    // The stored value is not read while the flag is false; it is reset only to
                    // keep the state tidy.
                    s_level = TraceLevel.None;
                    s_isLevelSet = false;
                }
            }
        }

        /// <summary>
        /// Whether errors should be traced.
        /// </summary>
        /// <value>
        /// Indicates if output level includes errors
        /// </value>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        public static bool IncludeError => Level >= TraceLevel.Error;

        /// <summary>
        /// Outputs the specified error message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="args">The arguments.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public static void Error(string message, params object[] args)
        {
            // The level check comes before the call, so the message is not formatted and the
            // arguments are not touched when errors are filtered out.
            if (Level >= TraceLevel.Error)
            {
                TraceBase.Output(s_moduleId, TraceLevel.Error, message, args);
            }
        }

        /// <summary>
        /// Outputs specified error message with a status code.
        /// </summary>
        /// <param name="status">The status code value.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The arguments.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public static void Error(uint status, string message, params object[] args)
        {
            if (Level >= TraceLevel.Error)
            {
                TraceBase.Output(s_moduleId, TraceLevel.Error, status, message, args);
            }
        }

        /// <summary>
        /// Outputs specified error message with an exception.
        /// </summary>
        /// <param name="e">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The arguments.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public static void Error(Exception e, string? message, params object[] args)
        {
            if (Level >= TraceLevel.Error)
            {
                // The message may be null here; only the exception then carries the text.
                TraceBase.Output(s_moduleId, TraceLevel.Error, e, message, args);
            }
        }

        /// <summary>
        /// Outputs specified error message with a <see cref="Status.StatusCode" />.
        /// </summary>
        /// <param name="status">The status code.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public static void Error(StatusCode status)
        {
            if (Level >= TraceLevel.Error)
            {
                TraceBase.Output(s_moduleId, TraceLevel.Error, status);
            }
        }

        /// <summary>
        /// Whether warnings should be traced.
        /// </summary>
        /// <value>
        /// Indicates if output level includes warnings
        /// </value>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        public static bool IncludeWarning => Level >= TraceLevel.Warning;

        /// <summary>
        /// Outputs the specified warning message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="args">The arguments.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public static void Warning(string message, params object[] args)
        {
            // Warnings pass only when the level is Warning or higher, which also includes every
            // level that passes Error.
            if (Level >= TraceLevel.Warning)
            {
                TraceBase.Output(s_moduleId, TraceLevel.Warning, message, args);
            }
        }

        /// <summary>
        /// Outputs specified warning message with a status code.
        /// </summary>
        /// <param name="status">The status code value.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The arguments.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public static void Warning(uint status, string message, params object[] args)
        {
            if (Level >= TraceLevel.Warning)
            {
                TraceBase.Output(s_moduleId, TraceLevel.Warning, status, message, args);
            }
        }

        /// <summary>
        /// Outputs specified warning message with an exception.
        /// </summary>
        /// <param name="e">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The arguments.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public static void Warning(Exception e, string? message, params object[] args)
        {
            if (Level >= TraceLevel.Warning)
            {
                TraceBase.Output(s_moduleId, TraceLevel.Warning, e, message, args);
            }
        }

        /// <summary>
        /// Outputs specified warning message with a <see cref="Status.StatusCode" />.
        /// </summary>
        /// <param name="status">The status code.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public static void Warning(StatusCode status)
        {
            if (Level >= TraceLevel.Warning)
            {
                TraceBase.Output(s_moduleId, TraceLevel.Warning, status);
            }
        }

        /// <summary>
        /// Whether system message should be traced.
        /// </summary>
        /// <value>
        /// Indicates if output level includes system message.
        /// </value>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        public static bool IncludeSystem => Level >= TraceLevel.System;

        /// <summary>
        /// Outputs a system trace with the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="args">The arguments.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public static void System(string message, params object[] args)
        {
            // The levels are ordered, so one comparison covers all less verbose levels as well.
            if (Level >= TraceLevel.System)
            {
                TraceBase.Output(s_moduleId, TraceLevel.System, message, args);
            }
        }

        /// <summary>
        /// Outputs a system trace with the specified message and status code.
        /// </summary>
        /// <param name="status">The status code value.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The arguments.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public static void System(uint status, string message, params object[] args)
        {
            if (Level >= TraceLevel.System)
            {
                TraceBase.Output(s_moduleId, TraceLevel.System, status, message, args);
            }
        }

        /// <summary>
        /// Outputs a system trace with the specified message and exception.
        /// </summary>
        /// <param name="e">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The arguments.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public static void System(Exception e, string message, params object[] args)
        {
            if (Level >= TraceLevel.System)
            {
                TraceBase.Output(s_moduleId, TraceLevel.System, e, message, args);
            }
        }

        /// <summary>
        /// Outputs a system trace with the specified message and <see cref="Status.StatusCode" />.
        /// </summary>
        /// <param name="status">The status code.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public static void System(StatusCode status)
        {
            if (Level >= TraceLevel.System)
            {
                TraceBase.Output(s_moduleId, TraceLevel.System, status);
            }
        }

        /// <summary>
        /// Whether info message should be traced.
        /// </summary>
        /// <value>
        /// Indicates if output level includes info message.
        /// </value>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        public static bool IncludeInfo => Level >= TraceLevel.Info;

        /// <summary>
        /// Outputs a info trace with the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="args">The arguments.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public static void Info(string message, params object[] args)
        {
            if (Level >= TraceLevel.Info)
            {
                TraceBase.Output(s_moduleId, TraceLevel.Info, message, args);
            }
        }

        /// <summary>
        /// Whether Interface call should be traced.
        /// </summary>
        /// <value>
        /// Indicates if output level includes Interface calls.
        /// </value>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        public static bool IncludeInterfaceCall => Level >= TraceLevel.InterfaceCall;

        /// <summary>
        /// Outputs a interface traces.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="args">The arguments.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public static void InterfaceCall(string message, params object[] args)
        {
            // Interface calls sit above Info, so enabling them also enables Info, System, Warning
            // and Error.
            if (Level >= TraceLevel.InterfaceCall)
            {
                TraceBase.Output(s_moduleId, TraceLevel.InterfaceCall, message, args);
            }
        }

        /// <summary>
        /// Whether program flow should be traced.
        /// </summary>
        /// <value>
        /// Indicates if output level includes program flow.
        /// </value>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        public static bool IncludeProgramFlow => Level >= TraceLevel.ProgramFlow;

        /// <summary>
        /// Outputs a program flow trace.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="args">The arguments.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public static void ProgramFlow(string message, params object[] args)
        {
            // Program flow is more verbose than interface calls and is checked the same way.
            if (Level >= TraceLevel.ProgramFlow)
            {
                TraceBase.Output(s_moduleId, TraceLevel.ProgramFlow, message, args);
            }
        }

        /// <summary>
        /// Whether data should be traced.
        /// </summary>
        /// <value>
        /// Indicates if output level includes data.
        /// </value>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        public static bool IncludeData => Level >= TraceLevel.Data;

        /// <summary>
        /// Outputs a data flow trace.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="args">The arguments.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public static void Data(string message, params object[] args)
        {
            // Data is checked last in order of verbosity and produces the most output.
            if (Level >= TraceLevel.Data)
            {
                TraceBase.Output(s_moduleId, TraceLevel.Data, message, args);
            }
        }

        /// <summary>
        /// Starts the trace block.
        /// </summary>
        public static TraceBlock StartDataBlock()
        {
            // Each block gets its own buffer, so lines from different blocks never mix before they
            // are written.
            return new TraceBlock() { Buffer = new StringBuilder() };
        }

        /// <summary>
        /// Outputs a data flow trace.
        /// </summary>
        /// <param name="block">The block.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The arguments.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public static void Data(TraceBlock block, string message, params object[] args)
        {
            // Lines below the Data level are dropped, so a block started while Data is off stays
            // empty.
            if (Level >= TraceLevel.Data)
            {
                // Without arguments the message is appended literally, so braces in it are not
                // read as format placeholders.
                if (args != null && args.Length > 0)
                {
                    block.Buffer.AppendFormat(message, args);
                }
                else
                {
                    block.Buffer.Append(message);
                }

                // Every call ends its own line, so a block written out holds one line per Data
                // call.
                block.Buffer.AppendLine();
            }
        }

        /// <summary>
        /// Outputs the trace block.
        /// </summary>
        /// <param name="block">The block.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public static void EndDataBlock(TraceBlock block)
        {
            if (Level >= TraceLevel.Data)
            {
                // The whole buffer is handed over as a single entry, so its lines stay together in
                // the log.
                TraceBase.Output(s_moduleId, TraceLevel.Data, block);
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// This flag tells an explicit level apart from the shared default; it is false until the
        /// setter receives a non-negative value.
        /// </summary>
        private static bool s_isLevelSet;
        private static TraceLevel s_level = TraceLevel.None;

        /// <summary>
        /// Every closed generic type has its own static field, so each subsystem registers once
        /// with its own module id, named by its module info.
        /// </summary>
        private static readonly int s_moduleId = TraceBase.InitializeModule(typeof(TraceBase<T>), new T().Name);
        #endregion
    }

    /// <summary>
    /// An object that is used to group lines of text together into a log entry.
    /// </summary>
    public class TraceBlock
    {
        #region Public Members

        /// <summary>
        /// Gets or sets the buffer.
        /// </summary>
        /// <value>
        /// The buffer.
        /// </value>
        internal StringBuilder Buffer { get; set; }
        #endregion
    }
}
