using System;
using System.Diagnostics.CodeAnalysis;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Contains information about a trace module.
    /// </summary>
    /// <remarks>
    /// Each subsystem derives its own module info and sets <see cref="Name"/> in its constructor;
    /// <see cref="TraceBase{T}"/> registers the subsystem under that name.
    /// </remarks>
    public class TraceModuleInfo
    {
        /// <summary>
        /// Gets or sets the name of the module.
        /// </summary>
        /// <remarks>
        /// The name is matched against <c>ModuleTraceSettings.ModuleName</c> of the configuration.
        /// </remarks>
        public string Name { get; set; }

        #region Static Members
        // Callers may name a module info class for the trace calls (like
        // TraceServerModuleInfo.Error(...)); a static member cannot tell which class was named,
        // so these trace through the stack module (see TraceBase).

        /// <summary>Whether Error messages are traced.</summary>
        public static bool IncludeError => TraceBase.IncludeError;

        /// <summary>Whether Warning messages are traced.</summary>
        public static bool IncludeWarning => TraceBase.IncludeWarning;

        /// <summary>Whether System messages are traced.</summary>
        public static bool IncludeSystem => TraceBase.IncludeSystem;

        /// <summary>Whether Info messages are traced.</summary>
        public static bool IncludeInfo => TraceBase.IncludeInfo;

        /// <summary>Whether InterfaceCall messages are traced.</summary>
        public static bool IncludeInterfaceCall => TraceBase.IncludeInterfaceCall;

        /// <summary>Whether ProgramFlow messages are traced.</summary>
        public static bool IncludeProgramFlow => TraceBase.IncludeProgramFlow;

        /// <summary>Whether Data messages are traced.</summary>
        public static bool IncludeData => TraceBase.IncludeData;

        /// <summary>Outputs a Error message.</summary>
        public static void Error(string message, params object[] args) => TraceBase.Error(message, args);

        /// <summary>Outputs a Error message with a status code.</summary>
        public static void Error(uint status, string message, params object[] args) => TraceBase.Error(status, message, args);

        /// <summary>Outputs a Error message with an exception.</summary>
        public static void Error(Exception e, string message, params object[] args) => TraceBase.Error(e, message, args);

        /// <summary>Outputs a status code as Error message.</summary>
        public static void Error(StatusCode status) => TraceBase.Error(status);

        /// <summary>Outputs a Warning message.</summary>
        public static void Warning(string message, params object[] args) => TraceBase.Warning(message, args);

        /// <summary>Outputs a Warning message with a status code.</summary>
        public static void Warning(uint status, string message, params object[] args) => TraceBase.Warning(status, message, args);

        /// <summary>Outputs a Warning message with an exception.</summary>
        public static void Warning(Exception e, string message, params object[] args) => TraceBase.Warning(e, message, args);

        /// <summary>Outputs a status code as Warning message.</summary>
        public static void Warning(StatusCode status) => TraceBase.Warning(status);

        /// <summary>Outputs a System message.</summary>
        public static void System(string message, params object[] args) => TraceBase.System(message, args);

        /// <summary>Outputs a System message with a status code.</summary>
        public static void System(uint status, string message, params object[] args) => TraceBase.System(status, message, args);

        /// <summary>Outputs a System message with an exception.</summary>
        public static void System(Exception e, string message, params object[] args) => TraceBase.System(e, message, args);

        /// <summary>Outputs a status code as System message.</summary>
        public static void System(StatusCode status) => TraceBase.System(status);

        /// <summary>Outputs a Info message.</summary>
        public static void Info(string message, params object[] args) => TraceBase.Info(message, args);

        /// <summary>Outputs a InterfaceCall message.</summary>
        public static void InterfaceCall(string message, params object[] args) => TraceBase.InterfaceCall(message, args);

        /// <summary>Outputs a ProgramFlow message.</summary>
        public static void ProgramFlow(string message, params object[] args) => TraceBase.ProgramFlow(message, args);

        /// <summary>Outputs a Data message.</summary>
        public static void Data(string message, params object[] args) => TraceBase.Data(message, args);

        /// <summary>Starts a block of data lines that is written as one entry.</summary>
        public static TraceBlock StartDataBlock() => TraceBase.StartDataBlock();

        /// <summary>Adds a line to a data block.</summary>
        public static void Data(TraceBlock block, string message, params object[] args) => TraceBase.Data(block, message, args);

        /// <summary>Writes a data block.</summary>
        public static void EndDataBlock(TraceBlock block) => TraceBase.EndDataBlock(block);
        #endregion
    }

    /// <summary>
    /// The general trace of the stack, used where no dedicated subsystem applies.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    public class Trace : TraceBase<TraceStackModuleInfo> { }

    /// <summary>
    /// Trace levels that gate whole groups of messages, such as the audit messages.
    /// </summary>
    public static class TraceLevels
    {
        /// <summary>
        /// Only state changes (like a secure channel being created) are written.
        /// </summary>
        public const TraceLevel StateChangeOnly = TraceLevel.Info;

        /// <summary>
        /// State changes and interface calls (like a secure channel being renewed) are written.
        /// </summary>
        public const TraceLevel InterfaceCallOnly = TraceLevel.InterfaceCall;
    }

    /// <summary>
    /// The levels of the trace output, ordered from the least to the most verbose.
    /// </summary>
    public enum TraceLevel
    {
        /// <summary>
        /// Nothing is traced.
        /// </summary>
        None = 0,

        /// <summary>
        /// Errors.
        /// </summary>
        Error = 1,

        /// <summary>
        /// Warnings and errors.
        /// </summary>
        Warning = 2,

        /// <summary>
        /// System messages.
        /// </summary>
        System = 3,

        /// <summary>
        /// Information messages.
        /// </summary>
        Info = 4,

        /// <summary>
        /// Calls of interface methods.
        /// </summary>
        InterfaceCall = 5,

        /// <summary>
        /// Constructors.
        /// </summary>
        Constructor = 6,

        /// <summary>
        /// The program flow.
        /// </summary>
        ProgramFlow = 7,

        /// <summary>
        /// Data, the most verbose level.
        /// </summary>
        Data = 8
    }

    /// <summary>
    /// A listener that receives the trace entries, for example a file or the console.
    /// </summary>
    public interface ITraceListener : System.IDisposable
    {
        /// <summary>
        /// Opens the listener before the first entry is written.
        /// </summary>
        void Open();

        /// <summary>
        /// Writes one trace entry.
        /// </summary>
        /// <param name="entry">The entry.</param>
        void Output(TraceEntry entry);

        /// <summary>
        /// Closes the listener.
        /// </summary>
        void Close();
    }
}
