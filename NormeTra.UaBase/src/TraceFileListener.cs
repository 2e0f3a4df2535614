using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A trace listener that writes to a single output file.
    /// </summary>
    [SuppressMessage("Design", "CA1001:Types that own disposable fields should be disposable")]
    public sealed class TraceFileListener : ITraceListener
    {
        #region ITraceListener Members

        /// <summary>
        /// Opens the output device handled by this listener.
        /// </summary>
        public void Open()
        {
            lock (m_lock)
            {
                // Open always starts a new log and rotates the file that exists.
                Initialize();
            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            lock (m_lock)
            {
                // Any writer left open is released first, so the existing file can be copied and
                // deleted.
                Close();

                // The suffix is stripped and put back on the end, so backups sort next to the
                // current log. For example "app.log.txt" becomes "app.2024-01-02
                // 03.04.05.678.log.txt".
                const string csvSuffix = ".log.txt";
                if (File.Exists(LogFilePath))
                {
                    var prefix = LogFilePath;

                    if (prefix.EndsWith(csvSuffix))
                    {
                        prefix = prefix.Substring(0, prefix.Length - csvSuffix.Length);
                    }

                    var lastestFile = prefix + "." + DateTime.UtcNow.ToString("yyyy-MM-dd HH.mm.ss.fff") + csvSuffix;

                    // Backup names carry the time in milliseconds; while a name is taken, wait and
                    // build a new one so no backup is overwritten.
                    while (File.Exists(lastestFile))
                    {
                        Thread.Sleep(100);
                        lastestFile = prefix + "." + DateTime.UtcNow.ToString("yyyy-MM-dd HH.mm.ss.fff") + csvSuffix;
                    }

                    File.Copy(LogFilePath, lastestFile);

                    // delete file.
                    try
                    {
                        File.Delete(LogFilePath);
                    }
                    catch (Exception)
                    {
                        // When the current log cannot be deleted, for example because it is
                        // locked, logging moves on to "prefix (1).log.txt", "prefix (2).log.txt"
                        // and so on, up to the first name that does not exist.
                        prefix = LogFilePath;

                        if (prefix.EndsWith(csvSuffix))
                        {
                            prefix = prefix.Substring(0, prefix.Length - csvSuffix.Length);
                        }

                        var ii = 1;
                        while (File.Exists(LogFilePath))
                        {
                            Thread.Sleep(100);
                            LogFilePath = prefix + " (" + ii++ + ").log.txt";
                        }
                    }

                    // delete old log file.
                    var file = new FileInfo(LogFilePath);
                    // The pattern matches the current log, its time-stamped backups and its
                    // numbered names, because all of them start with the prefix.
                    var searchPattern = Path.GetFileName(prefix) + "*.*";

                    var oldFiles = new List<string>();

                    foreach (var oldFile in file.Directory.GetFiles(searchPattern))
                    {
                        oldFiles.Add(oldFile.FullName);
                    }

                    // The names differ only in the time stamp after the prefix, so ordinal order
                    // is oldest first, and the front of the list is deleted.
                    oldFiles.Sort();

                    // At most MaxLogFileBackups matching files remain; a file that cannot be
                    // deleted is still taken off the list so the loop always ends.
                    while (oldFiles.Count > MaxLogFileBackups)
                    {
                        try
                        {
                            File.Delete(oldFiles[0]);
                        }
                        catch (Exception)
                        {
                        }

                        oldFiles.RemoveAt(0);
                    }
                }

                m_logFile = new FileInfo(LogFilePath);

                if (!m_logFile.Directory.Exists)
                {
                    Directory.CreateDirectory(m_logFile.DirectoryName);
                }

                // FileShare.Read lets other processes read the log while this listener writes to
                // it.
                m_ostrm = m_logFile.Open(FileMode.Create, FileAccess.Write, FileShare.Read);
                m_writer = new StreamWriter(m_ostrm);

                var headers = new StringBuilder();

                headers.Append(nameof(TraceEntry.Timestamp));
                headers.Append("|");
                headers.Append("ThreadId");
                headers.Append("|");
                headers.Append("ModuleId");
                headers.Append("|");
                headers.Append("TraceLevel");
                headers.Append("|");
                headers.Append(nameof(TraceEntry.Message));
                headers.Append("|");
                headers.Append(nameof(TraceEntry.Exception));

                m_writer.WriteLine(headers.ToString());
                m_writer.WriteLine(string.Empty);
                m_writer.Flush();

                // When the FastTrace option is false this file will be opened and closed for each message.
                // Otherwise it will remain open for improved performance.
                if (!FastTrace)
                {
                    Close();
                }

                // The counter restarts before the start-up entries, so they count toward
                // MaxEntriesPerLog.
                m_count = 0;
                var initMessage = new TraceEntry
                {
                    Timestamp = DateTime.UtcNow,
                    ThreadId = Thread.CurrentThread.ManagedThreadId,
                    ModuleId = 0,
                    Level = TraceLevel.None,
                    Message = "Log created at " + DateTime.UtcNow.ToString() + " UTC with TraceLevel " + TraceBase.DefaultLevel.ToString()
                };

                Output(initMessage);

                var assembly = Assembly.GetEntryAssembly();

                // check for interactive session (GetEntryAssembly returns null).
                if (assembly == null)
                {
                    // Without an entry assembly, the assembly that contains NodeId is logged
                    // instead.
                    assembly = typeof(NodeId).Assembly;
                }

                var assemblyId = (assembly != null) ? assembly.FullName : "null";

                var entryMessage = new TraceEntry
                {
                    Timestamp = DateTime.UtcNow,
                    ThreadId = Thread.CurrentThread.ManagedThreadId,
                    ModuleId = 0,
                    Level = TraceLevel.None,
                    Message = "Entry Assembly: " + assemblyId
                };

                Output(entryMessage);

                assembly = GetType().Assembly;
                assemblyId = (assembly != null) ? assembly.FullName : "null";

                var executingMessage = new TraceEntry
                {
                    Timestamp = DateTime.UtcNow,
                    ThreadId = Thread.CurrentThread.ManagedThreadId,
                    ModuleId = 0,
                    Level = TraceLevel.None,
                    Message = "Stack Assembly: " + assemblyId
                };

                Output(executingMessage);
            }

            // Known modules are written outside the lock, but Output takes the lock for each
            // entry.
            var modules = TraceBase.GetKnownModules();

            foreach (var module in modules)
            {
                Output(module);
            }
        }

        /// <summary>
        /// Writes the specified trace entry.
        /// </summary>
        /// <param name="entry">The entry.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Output(TraceEntry entry)
        {
            lock (m_lock)
            {
                var line = new StringBuilder();

                if (LocalTime)
                {
                    // Timestamps are treated as UTC unless LocalTime is set.
                    line.Append(entry.Timestamp.ToLocalTime().ToString(TimestampFormat));
                }
                else
                {
                    line.Append(entry.Timestamp.ToString(TimestampFormat));
                }

                line.Append("|");
                line.Append(entry.ThreadId.ToString("0000"));
                line.Append("|");
                line.Append(entry.ModuleId.ToString("00"));
                line.Append("|");
                line.Append((int)entry.Level);
                line.Append("|");

                if (entry.StatusCode != CommonStatusCodes.Good)
                {
                    line.Append("[");
                    line.Append(entry.StatusCode);
                    line.Append("] ");
                }

                if (entry.Args == null || entry.Args.Length == 0)
                {
                    line.Append(entry.Message);
                }
                else
                {
                    line.AppendFormat(CultureInfo.InvariantCulture, entry.Message, entry.Args);
                }

                if (entry.Exception != null)
                {
                    line.Append("|");
                    line.Append(entry.Exception.GetType().Name);
                    line.Append("|");
                    line.Append(entry.Exception.Message);
                }

                try
                {
                    // When the fast trace option is false this file will be opened and closed for each message.
                    // Otherwise it will remain open for improved performance.
                    if (!FastTrace)
                    {
                        // With FastTrace off, the file is opened in append mode for this one line
                        // and closed in the finally block, even when the write throws.
                        m_ostrm = m_logFile.Open(FileMode.Append, FileAccess.Write, FileShare.Read);
                        m_writer = new StreamWriter(m_ostrm);
                    }

                    m_writer.WriteLine(line.ToString());
                    m_writer.Flush();
                }
                finally
                {
                    if (!FastTrace)
                    {
                        Close();
                    }
                }

                m_count++;

                // Rotation is checked only once at least 100 entries exist, so any limit below 100
                // acts as 100; a limit of 0 never rotates.
                if (m_count >= 100 && MaxEntriesPerLog > 0)
                {
                    if (m_count >= MaxEntriesPerLog)
                    {
                        // The lock is reentrant for the same thread, so calling Initialize from
                        // inside Output does not deadlock.
                        Initialize();
                    }
                }
            }
        }

        /// <summary>
        /// Closes the output device handled by this listener.
        /// </summary>
        public void Close()
        {
            lock (m_lock)
            {
                if (m_writer != null)
                {
                    // Disposing the writer also closes the stream it wraps; the stream is then
                    // closed directly so it is released either way.
                    m_writer.Dispose();
                    m_writer = null;
                }

                if (m_ostrm != null)
                {
                    m_ostrm.Close();
                    m_ostrm = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to keep the output file open to minimize the overhead of disk operations.
        /// </summary>
        /// <value>
        /// <c>true</c> if [fast trace]; otherwise, <c>false</c>.
        /// </value>
        public bool FastTrace { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to use local time in log entries.
        /// </summary>
        /// <value>
        /// <c>true</c> if [local time]; otherwise, <c>false</c>.
        /// </value>
        public bool LocalTime { get; set; }

        /// <summary>
        /// Gets or sets the format used to format timestamps in log entries.
        /// </summary>
        /// <value>
        /// The timestamp format.
        /// </value>
        [SuppressMessage("Design", "CA1028:EnumStorageShouldBeInt32")]
        public string TimestampFormat { get; set; }
        #endregion

        #region IDisposable Members

        private readonly object m_lock = new object();

        /// <summary>
        /// Releases all resources used by this <see cref="TraceFileListener"/>.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification = "Disposed by Close")]
        [SuppressMessage("Microsoft.Performance", "CA1816:CallGCSuppressFinalizeCorrectly")]
        public void Dispose()
        {
            // Calling Dispose again does nothing.
            if (!disposed)
            {
                Close();
            }

            // set the flag
            disposed = true;
        }

        /// <summary>
        /// Gets or sets the path to the log file.
        /// </summary>
        /// <value>
        /// The path to the output file.
        /// </value>
        public string LogFilePath { get; set; }

        /// <summary>
        /// Gets or sets the number of old log files to keep when the output file is created.
        /// </summary>
        /// <value>
        /// The maximum number of log backups to keep when a new log is created.
        /// </value>
        public byte MaxLogFileBackups { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of entries per log.
        /// </summary>
        /// <value>
        /// The maximum number of entries per log.
        /// </value>
        public uint MaxEntriesPerLog { get; set; }

        #endregion

        #region Private Members

        private bool disposed;
        private FileInfo m_logFile;
        private Stream m_ostrm;
        private TextWriter m_writer;
        private int m_count;
        #endregion
    }
}
