using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.ServiceProcess;
using NormeTra.UaBase;
using NormeTra.UaSchema;

using FileStream = System.IO.FileStream;
using FileMode = System.IO.FileMode;
using FileAccess = System.IO.FileAccess;
using FileInfo = System.IO.FileInfo;
using StreamWriter = System.IO.StreamWriter;
using System.IO;
using System.Text;
using System.Xml.Linq;
using System.Linq;
using System.Globalization;

namespace NormeTra.UaBase
{
    using TraceLog = TraceBase<TraceStackModuleInfo>;

    /// <summary>
    /// A helper class for Windows Applications.
    /// </summary>
    public class ApplicationInstance : ApplicationInstanceBase
    {
        #region CommandDescription Class

        /// <summary>
        /// Describes a command line argument supported by the application.
        /// </summary>
        protected class CommandDescription
        {
            #region Public Properties

            /// <summary>
            /// Gets or sets the name of the command.
            /// </summary>
            /// <value>The name.</value>
            public string Name { get; set; }

            /// <summary>
            /// Gets or sets the command description.
            /// </summary>
            /// <value>The description.</value>
            public string Description { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether this <see cref="CommandDescription"/> is required.
            /// </summary>
            /// <value>
            ///     <c>true</c> if required; otherwise, <c>false</c>.
            /// </value>
            public bool ValueRequired { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether this <see cref="CommandDescription"/> allows a value.
            /// </summary>
            /// <value>
            ///     <c>true</c> if this argument allows a value; if false the value will be ignored. 
            /// </value>
            public bool ValueAllowed { get; set; }
            #endregion

            #region Constructors
            /// <summary>
            /// Initializes an instance of the <see cref="CommandDescription"/> class.
            /// </summary>
            /// <param name="name">The name.</param>
            /// <param name="valueRequired">if set to <c>true</c> [value required].</param>
            /// <param name="valueAllowed">if set to <c>true</c> [value allowed].</param>
            /// <param name="description">The description.</param>
            public CommandDescription(string name, bool valueRequired, bool valueAllowed, string description)
            {
                Name = name;
                ValueRequired = valueRequired;
                ValueAllowed = valueAllowed;
                Description = description;
            }
            #endregion
        }
        #endregion

        #region WindowsService Class

        /// <summary>
        /// Runs the application as a Windows service.
        /// </summary>
        protected class WindowsService : ServiceBase
        {
            /// <summary>
            /// Initializes the program.
            /// </summary>
            /// <param name="server">The server base.</param>
            /// <param name="application">The application instance.</param>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            public WindowsService(
                ServerBase server,
                ApplicationInstanceBase application,
                WaitCallback callback,
                object userData)
            {
                // The application is required because its name is needed for the event log source
                // and by the server on start; server and callback may be null.
                if (application == null) throw new ArgumentNullException(nameof(application));

                m_application = application;
                m_server = server;
                m_callback = callback;
                m_userData = userData;

                // The name is passed through MakeValidFileName so the event source contains no
                // characters invalid in a file name.
                EventLog.Source = "OPC UA [" + FilePathUtils.MakeValidFileName(m_application.ApplicationName) + "]";
            }

            /// <summary>
            /// When implemented in a derived class, executes when a Start command is sent to the service by the Service Control Manager (SCM) or when the operating system starts (for a service that starts automatically). Specifies actions to take when the service starts.
            /// </summary>
            /// <param name="args">Data passed by the start command.</param>
            protected override void OnStart(string[] args)
            {
                // Start-up runs on a separate thread so OnStart returns at once and the service
                // control manager does not time out waiting for the server.
                Thread thread = new Thread(OnBackgroundStart);
                // A background thread does not keep the process alive after the service is
                // stopped.
                thread.IsBackground = true;
                thread.Start(null);
            }

            /// <summary>
            /// When implemented in a derived class, executes when a Stop command is sent to the service by the Service Control Manager (SCM). Specifies actions to take when a service stops running.
            /// </summary>
            protected override void OnStop()
            {
                // Only the server is stopped; the callback and user data are not told.
                if (m_server != null)
                {
                    m_server.Stop();
                }
            }

            /// <summary>
            /// Starts up port services.
            /// </summary>
            /// <param name="state">The state.</param>
            private void OnBackgroundStart(object state)
            {
                // Exceptions are logged to the event log and trace but not rethrown, so a failed
                // start leaves the service process running without a server.
                try
                {
                    if (m_server != null)
                    {
                        // start services.
                        m_server.Start(m_application);
                    }

                    // log a message
                    EventLog.WriteEntry("Started Service: " + FilePathUtils.MakeValidFileName(m_application.ApplicationName), EventLogEntryType.Information);

                    if (m_callback != null)
                    {
                        m_callback(m_userData);
                    }
                }
                catch (Exception e)
                {
                    StatusCode error = new StatusCode(e, StatusCodes.BadConfigurationError, "Could not start UA Service.");

                    // log error
                    EventLog.WriteEntry(error.Message, EventLogEntryType.Error);

                    // log the error.
                    TraceLog.Error(error);
                }
            }

            private readonly ServerBase m_server;
            private readonly ApplicationInstanceBase m_application;
            private readonly WaitCallback m_callback;
            private readonly object m_userData;
        }
        #endregion

        #region BuiltInCommands Class

        /// <summary>
        /// The set of built in commands that the application supports.
        /// </summary>
        protected static class BuiltInCommands
        {
            public const string Service = "/service";
            public const string Install = "/install";
            public const string Uninstall = "/uninstall";
            public const string Silent = "/silent";
            public const string ConfigFile = "/configfile";
            public const string OpcTcpPort = "/opctcpport";
            public const string ApplicationCertificateStore = "/ownstorepath";
            public const string Help = "/help";
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the application configuration.
        /// </summary>
        public ApplicationInstance()
        {
            SecurityProvider = new WindowsSecurityProvider();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the parsed command line.
        /// </summary>
        /// <value>The command line.</value>
        protected Dictionary<string, string> CommandLine
        {
            get
            {
                // Created lazily so readers never see null, even before ParseCommandLine has run.
                if (m_commandLine == null)
                {
                    m_commandLine = new Dictionary<string, string>();
                }

                return m_commandLine;
            }

            private set
            {
                m_commandLine = value;
            }
        }
    
        /// <summary>
        /// Parses the command line.
        /// </summary>
        /// <param name="ignoreUnknownArguments">if set to <c>true</c> unrecognized arguments are ignored.</param>
        protected void ParseCommandLine(bool ignoreUnknownArguments)
        {
            CommandLine = new Dictionary<string, string>();

            if (DisableCommandLineProcessing)
            {
                // nothing to do.
                TraceLog.Info("Processing Command Line skipped because DisableCommandLineProcessing=true");
                return;
            }

            string[] args = System.Environment.GetCommandLineArgs();

            TraceLog.Info("Processing Command Line: {0}", TypeUtils.Format(CultureInfo.InvariantCulture, args));

            if (args.Length > 1)
            {
                ParseCommandLine(ignoreUnknownArguments, args);
            }
        }

        /// <summary>
        /// Parses the command line.
        /// </summary>
        /// <param name="ignoreUnknownArguments">if set to <c>true</c> unrecognized arguments are ignored.</param>
        /// <param name="args">The command line arguments.</param>
        private void ParseCommandLine(bool ignoreUnknownArguments, params string[] args)
        {
            // parse the command line.
            for (int ii = 1; ii < args.Length; ii++)
            {
                string arg = args[ii];

                if (String.IsNullOrEmpty(arg))
                {
                    continue;
                }

                int index = args[ii].IndexOf(':');

                // Splits at the first colon only, and only when the colon is neither the first nor
                // the last character. "/configfile:C:\cfg.xml" gives key "/configfile" and value
                // "C:\cfg.xml". "/configfile:" and ":x" are kept whole as keys with an empty
                // value.
                if (index != -1 && index > 0 && index < arg.Length - 1)
                {
                    // Keys are lowercased so lookups with the lowercase BuiltInCommands constants
                    // match; values keep their case. A repeated switch overwrites the earlier one.
                    CommandLine[arg.Substring(0, index).ToLower()] = arg.Substring(index + 1);
                }
                else
                {
                    CommandLine[arg.ToLower()] = String.Empty;
                }
            }

            // check if we running in non-user interactive mode.
            if (!Environment.UserInteractive)
            {
                // A process without a user desktop, such as a service, is always treated as
                // silent. The value is null, but only the presence of the key is tested.
                CommandLine["/silent"] = null;
            }

            // get silent flag.
            bool silent = CommandLine.ContainsKey("/silent");

            // check for any invalid arguments.
            string errorMessage = ValidateArguments(ignoreUnknownArguments, CommandLine);

            if (!String.IsNullOrEmpty(errorMessage))
            {
                TraceLog.Error(StatusCodes.BadInvalidArgument, errorMessage);

                // With silent set, invalid arguments are only logged. The early return then skips
                // the /configfile handling below, so a config file given next to a bad argument is
                // not picked up.
                if (!silent)
                {
                    throw new StatusException(StatusCodes.BadInvalidArgument, errorMessage);
                }

                // ignore invalid arguments if silent.
                return;
            }

            // check for a new configuration file.
            string configFile = null;

            if (CommandLine.TryGetValue("/configfile", out configFile))
            {
                // Relative paths are resolved to absolute ones. In silent mode a path that cannot
                // be resolved yields null instead of throwing, and the current settings are kept.
                configFile = FilePathUtils.GetAbsoluteFilePath(configFile, new FilePathSettings { SuppressExceptions = silent });

                if (configFile != null)
                {
                    // wait until configuration is loaded later.
                    ApplicationSettings = null;
                }
            }
        }

        /// <summary>
        /// Validates the arguments.
        /// </summary>
        /// <param name="ignoreUnknownArguments">if set to <c>true</c> unrecognized arguments are ignored.</param>
        /// <param name="args">The parsed command line.</param>
        /// <returns>
        /// Null if all is well otherwise its an error message.
        /// </returns>
        protected virtual string ValidateArguments(bool ignoreUnknownArguments, Dictionary<string, string> args)
        {
            CommandDescription[] commands = GetCommandDescriptions();

            // /help is reported through the error path, so ParseCommandLine throws the help text
            // as a StatusException, or only logs it when silent.
            if (args.ContainsKey("/help"))
            {
                return GetHelpString(commands);
            }

            StringBuilder buffer = new StringBuilder();

            // All problems are gathered and joined with CRLF, so one run reports every bad
            // argument at once.
            foreach (KeyValuePair<string, string> argument in args)
            {
                CommandDescription argumentDescription = null;

                for (int ii = 0; ii < commands.Length; ii++)
                {
                    if (String.Compare(commands[ii].Name, argument.Key, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        argumentDescription = commands[ii];
                        break;
                    }
                }

                if (argumentDescription == null)
                {
                    if (!ignoreUnknownArguments)
                    {
                        if (buffer.Length > 0)
                        {
                            buffer.Append("\r\n");
                        }

                        buffer.AppendFormat("Unrecognized argument: {0}", argument.Key);
                    }

                    continue;
                }

                // A switch that needs a value but was given none, such as "/configfile" alone, was
                // stored with an empty value and is rejected here.
                if (argumentDescription.ValueRequired && String.IsNullOrEmpty(argument.Value))
                {
                    if (buffer.Length > 0)
                    {
                        buffer.Append("\r\n");
                    }

                    buffer.AppendFormat("{0} requires a value to be specified (syntax {0}:<value>).", argument.Key);
                    continue;
                }

                if (!argumentDescription.ValueAllowed && !String.IsNullOrEmpty(argument.Value))
                {
                    if (buffer.Length > 0)
                    {
                        buffer.Append("\r\n");
                    }

                    buffer.AppendFormat("{0} does not allow a value to be specified.", argument.Key);
                }
            }

            // An empty string means the arguments are valid; the caller tests it with
            // IsNullOrEmpty.
            return buffer.ToString();
        }

        /// <summary>
        /// Gets the built in command descriptions.
        /// </summary>
        protected virtual CommandDescription[] GetCommandDescriptions()
        {
            return s_SupportedCommands;
        }

        /// <summary>
        /// Gets the help string.
        /// </summary>
        /// <param name="commands">The list of supported commands.</param>
        /// <returns>A string displayed as a balloon or in the console window with instructions.</returns>
        protected virtual string GetHelpString(CommandDescription[] commands)
        {
            StringBuilder buffer = new StringBuilder();

            buffer.Append("These are the supported arguments:\r\n");

            for (int ii = 0; ii < commands.Length; ii++)
            {
                CommandDescription command = commands[ii];

                buffer.Append("\r\n");

                // Output looks like "/configfile:<value> Specifies ..." for required values and
                // "/x[:<value>] ..." for optional ones.
                if (command.ValueRequired)
                {
                    buffer.AppendFormat("{0}:<value> {1}", command.Name, command.Description);
                    continue;
                }

                if (command.ValueAllowed)
                {
                    buffer.AppendFormat("{0}[:<value>] {1}", command.Name, command.Description);
                    continue;
                }

                buffer.AppendFormat("{0} {1}", command.Name, command.Description);
            }

            buffer.Append("\r\n");

            return buffer.ToString();
        }

        /// <summary>
        /// Process the built in command
        /// </summary>
        /// <param name="silent">if set to <c>true</c> suppresses error messages.</param>
        /// <param name="args">The command line arguments.</param>
        /// <returns>True if the command was handled.</returns>
        protected virtual bool ProcessCommand(bool silent, Dictionary<string, string> args)
        {
            // Only the first matching command runs, in the order /service, /install, /uninstall.
            // Returning true tells Start to end without starting the server.
            try
            {
                if (CommandLine.ContainsKey(BuiltInCommands.Service))
                {
                    string serviceName = null;

                    // ApplicationSettings must already be loaded here; only InstallationSettings
                    // may be null.
                    if (ApplicationSettings.InstallationSettings != null)
                    {
                        serviceName = ApplicationSettings.InstallationSettings.ServiceName;
                    }

                    if (!String.IsNullOrEmpty(serviceName))
                    {
                        // start the service.
                        if (ServiceInstaller.StartService(serviceName))
                        {
                            TraceLog.Info("Service started '{0}'.", serviceName);
                        }
                        else
                        {
                            TraceLog.Error("Could not start service: '{0}'.", serviceName);
                        }
                    }
                    else
                    {
                        TraceLog.Error("No ServiceName specified in the InstallationSettings.");
                    }

                    // /service asks the service control manager to start the installed service.
                    // This process itself does not run as the service on this path.
                    return true;
                }

                if (CommandLine.ContainsKey(BuiltInCommands.Install))
                {
                    Install(silent);
                    return true;
                }

                if (CommandLine.ContainsKey(BuiltInCommands.Uninstall))
                {
                    Uninstall(silent);
                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                StringBuilder message = new StringBuilder();
                message.Append("Could not process the command line arguments. ");

                // When not silent, any failure becomes a BadInvalidArgument StatusException that
                // wraps the cause. When silent it is logged and true is still returned, so Start
                // stops quietly.
                if (!silent)
                {
                    throw new StatusException(e, StatusCodes.BadInvalidArgument, message.ToString());
                }

                TraceLog.Error(e, message.ToString());
            }

            return true;
        }

        #endregion
   

        #region Public Properties
        /// <summary>
        /// Gets the default instance.
        /// </summary>
        /// <value>The default.</value>
        public static ApplicationInstance Default
        {
            get { return s_Default; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to automatically start the service.
        /// </summary>
        /// <value><c>True</c> if the do not start service; otherwise, <c>false</c>.</value>
        public bool NoAutoStartService { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the command line processing is disabled.
        /// </summary>
        /// <value><c>True</c> if the command line processing is disabled; otherwise, <c>false</c>.</value>
        public bool DisableCommandLineProcessing { get; set; } = false;

        #endregion

        #region ApplicationInstance members

        /// <summary>
        /// Starts the specified server.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <param name="silent">if set to <c>true</c> [silent].</param>
        public override void Start(
            ServerBase server,
            WaitCallback callback,
            object userData,
            bool silent = false)
        {
            try
            {
                // Tick counting is set up before anything else, since later steps may log or time
                // work.
                Utils.InitializeTickCounting();

                if (ProtocolFactory == null)
                {
                    CreateDefaultProtocolFactory();
                }

                if (SecurityProvider == null)
                {
                    CreateDefaultSecurityProvider();
                }

                // parse the command line.
                ParseCommandLine(true);

                // A caller's silent=true cannot be overridden by the command line; the command
                // line can only add silence.
                if (!silent)
                {
                    silent = CommandLine.ContainsKey("/silent");
                }

                // check if configuration file needs saving.
                ConfigurationDirty = false;

                // load the configuration.
                if (ApplicationSettings == null)
                {
                    // Skipped when settings are already present, unless ParseCommandLine cleared
                    // them because /configfile was given.
                    LoadConfiguration(silent, server != null);
                }

                if (TraceLog.IncludeInterfaceCall)
                {
                    TraceLog.InterfaceCall("=> ApplicationInstanceBase.Start");
                }

                CallApplicationSettingsLoaded();

                // process any commands built into the application.
                if (TraceLog.IncludeProgramFlow)
                {
                    TraceLog.ProgramFlow("=> Calling ProcessCommand");
                }

                // Install, uninstall and service-start commands end Start here, before the
                // configuration is checked or the server is started.
                if (ProcessCommand(silent, CommandLine))
                {
                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("<= Calling ProcessCommand");
                    }

                    return;
                }

                if (TraceLog.IncludeProgramFlow)
                {
                    TraceLog.ProgramFlow("<= Calling ProcessCommand");
                }

                // check the configuration.
                if (TraceLog.IncludeProgramFlow)
                {
                    TraceLog.ProgramFlow("=> Calling CheckConfiguration");
                }

                // CheckConfiguration must run before the licence check and server start; it may
                // mark the configuration dirty, which is then saved once.
                CheckConfiguration(silent);

                if (TraceLog.IncludeProgramFlow)
                {
                    TraceLog.ProgramFlow("<= Calling CheckConfiguration");
                }

                // save the configuration if any changes were made.
                if (ConfigurationDirty)
                {
                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("=> Calling ChangesCompleted");
                    }

                    ChangesCompleted();

                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("<= Calling ChangesCompleted");
                    }
                }

                ConfigurationLoaded = true;

                // check license status
                ApplicationLicense license;
                
                // The licence check is told whether a server is being started. Only a Demo result
                // triggers the demo handling; other results fall through and start normally.
                if (LicenceManager.CheckLicense(null, server != null, ProductUri, out license) == LicenseActivationStatus.Demo)
                {
                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("=> Calling ApplicationInDemoMode");
                    }

                    ApplicationInDemoMode(license);

                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("<= Calling ApplicationInDemoMode");
                    }
                }
                // use atleast 25 threads
                System.Threading.ThreadPool.GetMinThreads(out int wMT, out int cPT);
                // Raises only the worker-thread minimum, to at least 25, and keeps the
                // completion-port minimum unchanged. A higher existing minimum is left alone.
                System.Threading.ThreadPool.SetMinThreads(Math.Max(wMT, 25), cPT);

#pragma warning disable CA1416 // This call site is reachable on all platforms. 'WindowsService' is unsupported on: 'ios', 'maccatalyst', 'tvos'
                // Runs as a Windows service only on Windows, when no user is interactive and
                // auto-start is not disabled. ServiceBase.Run blocks until the service stops, so the callback here
                // is invoked by the service thread instead.
                if (!NoAutoStartService && !Environment.UserInteractive && Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    // Start as a service
                    StartWindowsService(server, this, callback, userData);
                }
                else
                {
                    if (server != null)
                    {
                        server.Start(this);
                    }

                    // IsStarted is set only after the server has started; an exception from
                    // server.Start leaves it false.
                    IsStarted = true;

                    // start the GDSHandler
                    StartGdsHandlerIfConfigured();

                    // invoke the callback.
                    if (callback != null)
                    {
                        callback(userData);
                    }
                }
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'WindowsService' is unsupported on: 'ios', 'maccatalyst', 'tvos'
            }
            finally
            {
                if (TraceLog.IncludeInterfaceCall)
                {
                    TraceLog.InterfaceCall("<= ApplicationInstanceBase.Start");
                }
            }
        }

        /// <summary>
        /// Starts the service for Windows.
        /// </summary>
        /// <param name="server">The server base.</param>
        /// <param name="application">The application instance.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
#if NET
        [System.Runtime.Versioning.SupportedOSPlatform("windows")]
#endif
        protected virtual void StartWindowsService(
            ServerBase server,
            ApplicationInstanceBase application,
            WaitCallback callback,
            object userData)
        {
            ServiceBase.Run(new WindowsService(server, application, callback, userData));
        }

        /// <summary>
        /// Performs application specific logic if the application is running in demo mode.
        /// </summary>
        /// <param name="license">The license.</param>
        protected override void ApplicationInDemoMode(ApplicationLicense license)
        {
            // The About dialog is shown only to an interactive user without a debugger, since a
            // modal dialog would block a service or a debug session.
            if (!Debugger.IsAttached && Environment.UserInteractive)
            {
                using (Process process = Process.GetCurrentProcess())
                {
                    // need to ignore the case when VS is running.
                    string path = process.MainModule.FileName;

                    // Designer host processes load this code too; showing a modal dialog there
                    // would block the IDE.
                    if (path.EndsWith(@"\Common7\IDE\devenv.exe", StringComparison.OrdinalIgnoreCase) ||
                        path.EndsWith(@"\Common7\IDE\XDesProc.exe", StringComparison.OrdinalIgnoreCase) ||
                        path.EndsWith(@"\Blend\XDesProc.exe", StringComparison.OrdinalIgnoreCase))
                    {
                        return;
                    }
                }

                using (AboutDlg dialog = new AboutDlg(license))
                {
                    dialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Create the default WindowsSecurityProvider.
        /// </summary>
        protected override void CreateDefaultSecurityProvider()

        {
            if (TraceLog.IncludeProgramFlow)
            {
                TraceLog.ProgramFlow("=> ApplicationInstance.CreateDefaultSecurityProvider");
            }

            try
            {
                SecurityProvider = new WindowsSecurityProvider();
            }
            finally
            {
                if (TraceLog.IncludeProgramFlow)
                {
                    TraceLog.ProgramFlow("<= ApplicationInstance.CreateDefaultSecurityProvider");
                }
            }
        }

        /// <summary>
        /// Loads the configuration.
        /// </summary>
        /// <param name="silent">if set to <c>true</c> [silent].</param>
        /// <param name="isServer">if set to <c>true</c> [is server].</param>
        public override void LoadConfiguration(bool silent, bool isServer)
        {
            // discard any previous content.
            ApplicationSettings = null;

            // look for the configfile argument
            string configFile = null;

            if (CommandLine == null)
            {
                CommandLine = new Dictionary<string, string>();
            }

            // If /configfile is present but the file cannot be loaded, the default lookup in the
            // base class is used instead.
            if (CommandLine.TryGetValue("/configfile", out configFile))
            {
                // attempt to found the actual configuration file.
                if (LoadConfigurationFromFile(configFile, silent))
                {
                    return;
                }
            }

            // use default behavior.
            base.LoadConfiguration(silent, isServer);
        }
        #endregion
     
        #region Windows Service Members

#pragma warning disable CA1416 // This call site is reachable on all platforms. 'WindowsService' is unsupported on: 'ios', 'maccatalyst', 'tvos'
        /// <summary>
        /// Processes the command line to install the service (or server instance).
        /// </summary>
        public void Install()
        {
            if (TraceLog.IncludeProgramFlow)
            {
                TraceLog.ProgramFlow("=> ApplicationInstanceBase.Install");
            }

            try
            {
                // Any earlier arguments are discarded, so only the synthetic "/install" below is
                // processed.
                CommandLine = new Dictionary<string, string>();

                // load the configuration.
                if (ApplicationSettings == null)
                {
                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("=> Calling LoadConfiguration");
                    }

                    // First load is silent so a missing default configuration does not abort
                    // before the arguments are parsed.
                    LoadConfiguration(true, false);

                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("<= Calling LoadConfiguration");
                    }
                }

                // The empty first entry stands in for the executable path, which ParseCommandLine
                // skips.
                ParseCommandLine(true, new string[] { "", "/install" });

                // need to load the configuration again incase a non-default configuration file is inthe command line.
                if (ApplicationSettings == null)
                {
                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("=> Calling LoadConfiguration");
                    }

                    // This second load is not silent, so a failure here is reported.
                    LoadConfiguration(false, false);

                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("<= Calling LoadConfiguration");
                    }
                }

                if (TraceLog.IncludeInterfaceCall)
                {
                    TraceLog.InterfaceCall("=> ApplicationInstanceBase.Install");
                }

                // process the /install command line.
                ProcessCommand(false, CommandLine);
            }
            finally
            {
                if (TraceLog.IncludeProgramFlow)
                {
                    TraceLog.ProgramFlow("<= ApplicationInstanceBase.Install");
                }
            }
        }

        /// <summary>
        /// processes the command line to uninstall the service (or server instance).
        /// </summary>
        public void Uninstall()
        {
            if (TraceLog.IncludeProgramFlow)
            {
                TraceLog.ProgramFlow("=> ApplicationInstanceBase.Uninstall");
            }

            try
            {
                // Any earlier arguments are discarded, so only the synthetic "/uninstall" below is
                // processed.
                CommandLine = new Dictionary<string, string>();

                // load the configuration.
                if (ApplicationSettings == null)
                {
                    LoadConfiguration(true, false);
                }

                // The empty first entry stands in for the executable path, which ParseCommandLine
                // skips.
                ParseCommandLine(true, new string[] { "", "/uninstall" });

                // need to load the configuration again incase a non-default configuration file is inthe command line.
                if (ApplicationSettings == null)
                {
                    LoadConfiguration(false, false);
                }

                if (TraceLog.IncludeInterfaceCall)
                {
                    TraceLog.InterfaceCall("=> ApplicationInstanceBase.Uninstall");
                }

                // process the /uninstall command line.
                ProcessCommand(false, CommandLine);
            }
            finally
            {
                if (TraceLog.IncludeProgramFlow)
                {
                    TraceLog.ProgramFlow("<= ApplicationInstanceBase.Uninstall");
                }
            }
        }

        /// <summary>
        /// Installs the application instance.
        /// </summary>
        /// <param name="silent">if set to <c>true</c> silent error handling.</param>
        public void Install(bool silent)
        {
            if (TraceLog.IncludeProgramFlow)
            {
                TraceLog.ProgramFlow("=> ApplicationInstanceBase.Install");
            }

            try
            {
                // ensure the process object is not null.
                if (ProtocolFactory == null)
                {
                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("=> Calling CreateDefaultProtocolFactory");
                    }

                    // create a default
                    CreateDefaultProtocolFactory();

                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("<= Calling CreateDefaultProtocolFactory");
                    }
                }

                // ensure the provider is not null.
                if (SecurityProvider == null)
                {
                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("=> Calling CreateDefaultSecurityProvider");
                    }

                    // create a default
                    CreateDefaultSecurityProvider();

                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("<= Calling CreateDefaultSecurityProvider");
                    }
                }

                // ApplicationSettings must be loaded before Install is called; missing
                // installation settings fall back to defaults.
                InstallationSettings settings = ApplicationSettings.InstallationSettings;

                if (settings == null)
                {
                    settings = new InstallationSettings();
                }

                // allow derived classes to do their own initialization.
                if (TraceLog.IncludeProgramFlow)
                {
                    TraceLog.ProgramFlow("=> Calling PreInstallProcessing");
                }

                // Runs before the certificate flag and configuration check, so derived classes can
                // still change the settings used by the following steps.
                PreInstallProcessing(silent, settings);

                if (TraceLog.IncludeProgramFlow)
                {
                    TraceLog.ProgramFlow("<= Calling PreInstallProcessing");
                }

                // update application certificate if configured.
                AutoCreateCertificate = settings.GenerateCertificateIfNone;

                // check the configuration.
                if (TraceLog.IncludeProgramFlow)
                {
                    TraceLog.ProgramFlow("=> Calling CheckConfiguration");
                }

                CheckConfiguration(silent);

                if (TraceLog.IncludeProgramFlow)
                {
                    TraceLog.ProgramFlow("<= Calling CheckConfiguration");
                }

                // exchange certificates with the LDS.
                if (!settings.DisableLdsCertificateExchange)
                {
                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("=> Calling ExchangeLdsCertificates");
                    }

                    ExchangeLdsCertificates();

                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("<= Calling ExchangeLdsCertificates");
                    }
                }

                // open firewall ports.
                if (settings.ConfigureFirewall)
                {
                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("=> Calling OpenFirewallPorts");
                    }

                    OpenFirewallPorts(settings);

                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("<= Calling OpenFirewallPorts");
                    }
                }

                // install service.
                if (settings.InstallAsService)
                {
                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("=> Calling InstallService");
                    }

                    InstallService(silent, settings);

                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("<= Calling InstallService");
                    }
                }

                // update file permissions.
                if (settings.SetFilePermissions)
                {
                    // get the users to grant access.
                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("=> Calling SetFilePermissions");
                    }

                    SetFilePermissions(silent, settings);

                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("<= Calling SetFilePermissions");
                    }
                }

                // save the configuration if any changes were made.
                if (ConfigurationDirty)
                {
                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("=> Calling ChangesCompleted");
                    }

                    ChangesCompleted();

                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("<= Calling ChangesCompleted");
                    }
                }

                // allow derived classes to do their own post install processing.
                if (TraceLog.IncludeProgramFlow)
                {
                    TraceLog.ProgramFlow("=> Calling PostInstallProcessing");
                }

                PostInstallProcessing(silent, settings);

                if (TraceLog.IncludeProgramFlow)
                {
                    TraceLog.ProgramFlow("<= Calling PostInstallProcessing");
                }
            }
            finally
            {
                if (TraceLog.IncludeProgramFlow)
                {
                    TraceLog.ProgramFlow("<= ApplicationInstanceBase.Install");
                }
            }
        }

        /// <summary>
        /// Exchange server certificate with local discovery server (LDS).
        /// The server application certificate gets added to the trust list of LDS.
        /// The LDS certificate gets added to the trusted store of the server.
        /// Procedure will only be processed if Endpoints list is not empty.
        /// </summary>
        protected virtual void ExchangeLdsCertificates()
        {
            if (TraceLog.IncludeProgramFlow)
            {
                TraceLog.ProgramFlow("=> ApplicationInstanceBase.ExchangeLdsCertificates");
            }

            try
            {
                // Only applications with endpoints, that is servers, exchange certificates with
                // the discovery server.
                if (Endpoints != null && Endpoints.Count > 0)
                {
                    // add server certificate to LDS.
                    if (ApplicationCertificate != null)
                    {
                        // The store is disposed after the add; a null store means no location
                        // could be found, and the step is skipped.
                        using (ICertificateStore ownerStore = FindTrustedStoreForLDS())
                        {
                            if (ownerStore != null)
                            {
                                ownerStore.Add(ApplicationCertificate, true, false, null);
                            }
                        }
                    }

                    // add LDS certificate to trusted store of server application.
                    if (TrustedStore != null)
                    {
                        // Null when every lookup fails; then nothing is added to the trusted
                        // store.
                        ICertificate ldsCertificate = FindCertificateForLDS();

                        if (ldsCertificate != null)
                        {
                            TrustedStore.Add(ldsCertificate, true, false, null);
                        }
                    }
                }
            }
            finally
            {
                if (TraceLog.IncludeProgramFlow)
                {
                    TraceLog.ProgramFlow("<= ApplicationInstanceBase.ExchangeLdsCertificates");
                }
            }
        }

        /// <summary>
        /// Allows derived classes to do their own pre-install processing.
        /// </summary>
        /// <param name="silent">if set to <c>true</c> silent error handling.</param>
        /// <param name="settings">The installation settings.</param>
        protected virtual void PreInstallProcessing(bool silent, InstallationSettings settings)
        {
        }

        /// <summary>
        /// Allows derived classes to do their own post-install processing.
        /// </summary>
        /// <param name="silent">if set to <c>true</c> silent error handling.</param>
        /// <param name="settings">The installation settings.</param>
        protected virtual void PostInstallProcessing(bool silent, InstallationSettings settings)
        {
        }

        /// <summary>
        /// Gets the first matching setting in the ini-File found. 
        /// </summary>
        /// <param name="section">The section the setting is located in the ini-file.</param>
        /// <param name="key">The key of the setting in the ini-file.</param>
        /// <returns>The first setting for this section and key found in the ini-file or <see langword="null"/> if not found.</returns>
        private string GetIniSetting(string section, string key)
        {
            // define variables
            string ldsSettingFound = null;

            // try to read settings from ini-File
            string iniPath = FilePathUtils.GetAbsoluteFilePath("%CommonApplicationData%\\OPC Foundation\\UA\\Discovery\\ualds.ini", new FilePathSettings { SuppressExceptions = true });

            // A missing ini file yields null, so callers fall through to their next source.
            if (iniPath != null)
            {
                // try to read ini settings for key
                using (TextReader iniFile = new StreamReader(iniPath))
                {
                    // read the first line
                    string readLine = readLine = iniFile.ReadLine();

                    // define variable for current section in ini-File
                    string currentSection = "General";

                    // read ini File line by line until null is returned or setting found
                    while (readLine != null)
                    {
                        // trim empty spaces left and right for current readline
                        readLine = readLine.Trim();

                        // check for possible comments at begin of line
                        if (readLine.StartsWith("#"))
                        {
                            // read next line
                            readLine = iniFile.ReadLine();
                            continue;
                        }

                        // check for possible section at begin of line
                        if (readLine.StartsWith("[") &&
                            readLine.EndsWith("]"))
                        {
                            // get the section name
                            currentSection = readLine.Substring(1, readLine.Length - 2).Trim();
                        }
                        // check for keyed setting if section matches ours:
                        else if (currentSection == section)
                        {
                            // Exactly one '=' is required, so a value that itself contains '=' is
                            // not matched.
                            string[] iniLine = readLine.Split('=');

                            // check that current line has a key and a value assigned
                            if (iniLine.Length == 2 &&
                                // check for value for key
                                iniLine[0].Trim() == key)
                            {
                                // Get the value for the defined key
                                ldsSettingFound = iniLine[1].Trim();

                                // The first match wins; later duplicates in the same section are
                                // ignored.
                                break;
                            }
                        }

                        // read next line from file
                        readLine = iniFile.ReadLine();
                    }
                }
            }

            // remove possible quotes from setting
            if (!string.IsNullOrEmpty(ldsSettingFound) &&
                ldsSettingFound.Length > 1 &&
                ldsSettingFound.StartsWith("\"") &&
                ldsSettingFound.EndsWith("\""))
            {
                // remove left and right quotes
                ldsSettingFound = ldsSettingFound.Remove(ldsSettingFound.Length - 1, 1);
                ldsSettingFound = ldsSettingFound.Remove(0, 1);
            }

            return ldsSettingFound;
        }

        /// <summary>
        /// Gets store settings (path, thumbprint, ...) of named element in XML configuration file. 
        /// </summary>
        /// <param name="storeName">Name of the certificate store (XML element) from which to read the store data (path, thumbprint, ...) in configuration file</param>
        /// <param name="subjectName">out param containing the SubjectName found in the XML configuration file for the named certificate store (XML element)</param>
        /// <param name="thumbprint">out param containing the Thumbprint found in the XML configuration file for the named certificate store (XML element)</param>
        /// <returns>Path to store specified by store name if path could be determined in XML config file. Otherwise <see langword="null"/>.</returns>
        private string StorePathAndDataFromXmlConfig(string storeName, out string subjectName, out string thumbprint)
        {
            subjectName = null;
            thumbprint = null;

            // try to read store settings from XML config file
            string xmlConfigPath = FilePathUtils.GetAbsoluteFilePath("%CommonApplicationData%\\OPC Foundation\\Config\\Opc.Ua.DiscoveryServer.Config.xml", new FilePathSettings { SuppressExceptions = true });

            // A missing configuration file gives null with a warning, and the caller moves on to
            // its next source.
            if (xmlConfigPath == null)
            {
                TraceLog.Warning("Could not find the LDS configuration file.");
                return null;
            }

            try
            {
                // read element from configuration
                var certStoreDescendants = XElement.Load(xmlConfigPath).Descendants(XName.Get(storeName, "http://opcfoundation.org/UA/SDK/Configuration.xsd")).Select(e => e);

                if (certStoreDescendants == null)
                {
                    TraceLog.Warning("Could not read the " + storeName + " element from LDS configuration file.");
                    return null;
                }

                // First() throws when no element exists, as does a missing StorePath child. Both
                // are caught below and give null.
                string storePath = certStoreDescendants.First().Element(XName.Get("StorePath", "http://opcfoundation.org/UA/SDK/Configuration.xsd")).Value;
                XElement certElement = certStoreDescendants.First();
                if (certElement != null)
                {
                    var subjectNameElement = certElement.Element(XName.Get("SubjectName", "http://opcfoundation.org/UA/SDK/Configuration.xsd"));

                    if (subjectNameElement != null)
                    {
                        subjectName = subjectNameElement.Value;
                    }

                    var thumbprintElement = certElement.Element(XName.Get("Thumbprint", "http://opcfoundation.org/UA/SDK/Configuration.xsd"));

                    if (thumbprintElement != null)
                    {
                        thumbprint = thumbprintElement.Value;
                    }
                }
                // SubjectName and Thumbprint stay null when their elements are absent; only the
                // store path is required.
                return storePath;
            }
            catch (Exception ex)
            {
                TraceLog.Warning(ex, "Could not parse LDS configuration file.");
                return null;
            }
        }

        /// <summary>
        /// Gets the path of a named element from the XML configuraiton file. 
        /// </summary>
        /// <param name="storeName">Name of the store XML element</param>
        /// <returns>Path to store specified by store name if path could be determined in XML config file. Otherwise <see langword="null"/>.</returns>
        private string StorePathFromXmlConfig(string storeName)
        {
            // define (ignored) variables for parameter data of StorePathAndDataFromXmlConfig method
            string subjectName = null;
            string thumbprint = null;

            // call the main method to return the path of XML element
            return StorePathAndDataFromXmlConfig(storeName, out subjectName, out thumbprint);
        }

        /// <summary>
        /// Returns the ICertificateStore with the trusted certificate store for local discovery server.
        /// </summary>
        protected ICertificateStore FindTrustedStoreForLDS()
        {
            // define certPath
            string certPath = null;

            // Try to find configured trust list path in custom installation settings
            InstallationSettings settings = ApplicationSettings.InstallationSettings;

            if (settings != null)
            {
                if (!String.IsNullOrEmpty(settings.LdsTrustedCertificateStore))
                {
                    certPath = settings.LdsTrustedCertificateStore;
                    // remove "\certs" at end of path as store is needed, not the certificates within:
                    if (certPath.EndsWith("\\certs"))
                    {
                        certPath = certPath.Remove(certPath.Length - 6);
                    }

                    if (TraceLog.IncludeData)
                    {
                        TraceLog.Data("Found trusted store path for LDS in configuration: {0}", certPath);
                    }
                }

            }

            // if nothing specified in installation settings:
            // try to read settings from ini-File
            if (certPath == null)
            {
                certPath = GetIniSetting("PKI", "TrustListPath");

                if (certPath != null)
                {
                    // remove "\certs" at end of path as store is needed, not the certificates within:
                    if (certPath.EndsWith("\\certs"))
                    {
                        certPath = certPath.Remove(certPath.Length - 6);
                    }

                    if (TraceLog.IncludeData)
                    {
                        TraceLog.Data("Found trusted store path for LDS in ini file: {0}", certPath);
                    }
                }
            }

            // if nothing found in ini file: try gathering setting from XML config of LDS
            if (certPath == null)
            {
                certPath = StorePathFromXmlConfig("TrustedPeerCertificates");

                if (certPath != null)
                {
                    // Logged as a warning, not as data, because finding the path in the XML file
                    // is a fallback case.
                    TraceLog.Warning("Found trusted store path for LDS in XML configuration file: {0}", certPath);
                }
            }

            // if nothing found in ini file or installation settings use default:
            if (certPath == null)
            {
                certPath = FilePathUtils.GetAbsoluteFilePath("%CommonApplicationData%\\OPC Foundation\\UA\\pki\\trusted", new FilePathSettings { SuppressExceptions = true });

                if (TraceLog.IncludeData)
                {
                    TraceLog.Data("Use default location for trusted store path for LDS: {0}", certPath);
                }
            }

            // try to create cert store
            if (certPath != null)
            {
                // The returned store must be disposed by the caller. Null is returned only when
                // even the default path cannot be resolved.
                return SecurityProvider.CreateCertificateStore(certPath, true);
            }

            return null;
        }

        /// <summary>
        /// Returns the ICertificateStore with the certificate used by local discovery server.
        /// </summary>
        protected ICertificate FindCertificateForLDS()
        {
            string certPath;
            ICertificate cert = null;

            // Try to open certificate from configured path:
            InstallationSettings settings = ApplicationSettings.InstallationSettings;

            if (settings != null)
            {
                if (!String.IsNullOrEmpty(settings.LdsApplicationCertificateFile))
                {
                    certPath = settings.LdsApplicationCertificateFile;
                    try
                    {
                        cert = SecurityUtils.LoadCertificate(File.ReadAllBytes(certPath));
                        if (TraceLog.IncludeData)
                        {
                            TraceLog.Data("Found certificate of LDS using configured file : {0}", certPath);
                        }

                    }
                    catch (Exception ex)
                    {
                        TraceLog.Warning(ex, "Error when reading configured certificate file of LDS : {0}", certPath);
                    }
                }
            }

            // if nothing in installation settings configured:
            // try to read settings from ini-File to get cert path
            if (cert == null)
            {
                certPath = GetIniSetting("PKI", "CertificateFile");

                if (certPath != null)
                {
                    try
                    {
                        cert = SecurityUtils.LoadCertificate(File.ReadAllBytes(certPath));

                        if (TraceLog.IncludeData)
                        {
                            TraceLog.Data("Found certificate of LDS using ini file : {0}", certPath);
                        }

                    }
                    catch (Exception ex)
                    {
                        TraceLog.Warning(ex, "Error when reading certificate file of LDS configured in ini file.");
                    }
                }
            }

            // if nothing found in ini file: try gathering setting from XML config of LDS
            if (cert == null)
            {
                // define variables for parameter data of StorePathAndDataFromXmlConfig method
                string subjectName = null;
                string thumbprint = null;

                // call the main method to return the path of XML element
                string certStorePath = StorePathAndDataFromXmlConfig("ApplicationCertificate", out subjectName, out thumbprint);

                if (!string.IsNullOrEmpty(certStorePath))
                {
                    try
                    {
                        using (ICertificateStore certStore = SecurityProvider.CreateCertificateStore(certStorePath, true))
                        {
                            // Subject name and thumbprint come from the XML file and may be null.
                            cert = certStore.Find(subjectName, thumbprint);
                            TraceLog.Warning("Found certificate of LDS using XML config file. Potentially unreleased beta version of LDS is used.");
                        }
                    }
                    catch (Exception ex)
                    {
                        TraceLog.Warning(ex, "Error when reading certificate file of LDS configured in XML config file.");
                    }
                }
            }
            // if nothing found in settings or ini file use default location in cert store:
            if (cert == null)
            {
                try
                {
                    certPath = FilePathUtils.GetAbsoluteFilePath("%CommonApplicationData%\\OPC Foundation\\UA\\pki\\own", new FilePathSettings { SuppressExceptions = true });

                    if (certPath != null)
                    {
                        using (ICertificateStore certStore = SecurityProvider.CreateCertificateStore(certPath, true))
                        {
                            // The default store is searched by this subject name.
                            cert = certStore.Find("UA Local Discovery Server");

                            if (TraceLog.IncludeData)
                            {
                                TraceLog.Data("Found certificate of LDS using default values : {0}", certPath);
                            }
                        }
                    }
                    // last ressort: Try old default location of LDS v1.01
                    if (cert == null)
                    {
                        string oldCertPath = FilePathUtils.GetAbsoluteFilePath("%CommonApplicationData%\\OPC Foundation\\UA\\Discovery\\pki\\own\\ualdscert.der", new FilePathSettings { SuppressExceptions = true });

                        if (File.Exists(oldCertPath))
                        {
                            cert = SecurityUtils.LoadCertificate(File.ReadAllBytes(oldCertPath));

                            if (TraceLog.IncludeData)
                            {
                                TraceLog.Data("Found certificate of LDS using default values : {0}", oldCertPath);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    TraceLog.Warning(ex, "Error when reading certificate file of LDS using default values.");
                }
            }

            // Null when no source yields a certificate.
            return cert;
        }

        /// <summary>
        /// Installs the service.
        /// </summary>
        /// <param name="silent">if set to <c>true</c> silent error handling.</param>
        /// <param name="settings">The installation settings.</param>
        protected virtual void InstallService(bool silent, InstallationSettings settings)
        {
            string serviceName = settings.ServiceName;

            // Without a service name nothing is installed; this throws unless silent.
            if (String.IsNullOrEmpty(serviceName))
            {
                string message = "No ServiceName specified in the InstallationSettings.";

                TraceLog.Error(message);

                if (!silent)
                {
                    throw new StatusException(StatusCodes.BadConfigurationError, message);
                }

                return;
            }

            TraceLog.Info("Installing Service: {0}", serviceName);

            // get start mode.
            StartMode startMode = StartMode.Manual;

            switch (settings.ServiceStartMode)
            {
                case NormeTra.UaSchema.ServiceStartMode.AutoStart: { startMode = StartMode.Auto; break; }
                case NormeTra.UaSchema.ServiceStartMode.Disabled: { startMode = StartMode.Disabled; break; }
            }
            // get the executable path.
            string path = ApplicationSettings.ExecutableFile;

            if (String.IsNullOrEmpty(path))
            {
                // Falls back to the running executable when the settings name none.
                path = Environment.GetCommandLineArgs()[0];
            }

            FileInfo executable = new FileInfo(path);

            if (!executable.Exists)
            {
                string error = "Service Executable Not Found: " + executable.FullName;

                TraceLog.Error(error);

                if (!silent)
                {
                    throw new StatusException(StatusCodes.BadConfigurationError, error);
                }

                return;
            }

            // Passed by reference to the installer; it starts as true only for auto start.
            bool startOnBoot = startMode == StartMode.Auto;

            // install the service.
            if (!ServiceInstaller.InstallService(
                executable.FullName,
                serviceName,
                ApplicationSettings.ApplicationName,
                settings.ServiceDescription,
                startMode,
                null,
                null,
                ref startOnBoot))
            {
                string error = "Install Service Failed: " + serviceName;

                TraceLog.Error(error);

                if (!silent)
                {
                    throw new StatusException(StatusCodes.BadConfigurationError, error);
                }

                return;
            }

            TraceLog.Info("Service Installed: {0} {1}", serviceName, startMode);
        }

        /// <summary>
        /// Gets the access rules.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns></returns>
        protected virtual List<AccessRule> GetAccessRules(InstallationSettings settings)
        {
            // get the users to grant access.
            AccountInfo users = null;

            // A group that cannot be resolved is logged and replaced by the default below.
            if (!String.IsNullOrEmpty(settings.UsersGroup))
            {
                users = AccountInfo.Create(settings.UsersGroup);

                if (users == null)
                {
                    TraceLog.Warning("Windows account group/user does not exist: " + settings.UsersGroup);
                }
            }

            // grant access to default users group if none specified.
            if (users == null)
            {
                // Well-known SID of the built-in Users group.
                users = AccountInfo.Create("S-1-5-32-545");
            }

            // get the administrators to grant access.
            AccountInfo administrators = null;

            if (!String.IsNullOrEmpty(settings.AdministratorsGroup))
            {
                administrators = AccountInfo.Create(settings.AdministratorsGroup);

                if (administrators == null)
                {
                    TraceLog.Warning("Windows account group/user does not exist: " + settings.AdministratorsGroup);
                }
            }

            // grant access to default administrator group if none specified.
            if (administrators == null)
            {
                // Well-known SID of the built-in Administrators group.
                administrators = AccountInfo.Create("S-1-5-32-544");
            }

            // grant access to default system account.
            AccountInfo system = null;

            // The LocalSystem account (well-known SID S-1-5-18) gets run rights only when the
            // application is installed as a service.
            if (settings.InstallAsService)
            {
                system = AccountInfo.Create("S-1-5-18");
            }

            // build list of access rules.
            List<AccessRule> rules = new List<AccessRule>();

            if (users != null)
            {
                // Users may run the application, and administrators may administer it.
                rules.Add(new AccessRule() { Identity = users.GetIdentityReference(), Right = AccessRight.Run });
            }

            if (administrators != null)
            {
                rules.Add(new AccessRule() { Identity = administrators.GetIdentityReference(), Right = AccessRight.Administer });
            }

            if (administrators.Sid != "S-1-5-32-544")
            {
                administrators = AccountInfo.Create(settings.AdministratorsGroup);
                rules.Add(new AccessRule() { Identity = administrators.GetIdentityReference(), Right = AccessRight.Administer });
            }

            if (system != null)
            {
                rules.Add(new AccessRule() { Identity = system.GetIdentityReference(), Right = AccessRight.Run });
            }

            return rules;
        }

        /// <summary>
        /// Sets the file permissions.
        /// </summary>
        /// <param name="silent">if set to <c>true</c> silent error handling.</param>
        /// <param name="settings">The installation settings.</param>
        protected virtual void SetFilePermissions(bool silent, InstallationSettings settings)
        {
            if (TraceLog.IncludeInfo)
            {
                TraceLog.Info("Set File Permissions with SetFilePermissions() is not implemented.");
            }
        }

        /// <summary>
        /// Opens the firewall ports needed by the service.
        /// </summary>
        /// <param name="settings">The firewall settings.</param>
        protected virtual void OpenFirewallPorts(InstallationSettings settings)
        {
            TraceLog.Info("Configuring firewall with OpenFirewallPorts() is not implemented.");
        }

        /// <summary>
        /// Closes the firewall ports used by the service.
        /// </summary>
        /// <param name="settings">The firewall settings.</param>
        protected virtual void CloseFirewallPorts(InstallationSettings settings)
        {
            TraceLog.Info("Configuring firewall with CloseFirewallPorts() is not implemented.");
        }

        /// <summary>
        /// Uninstalls the application instance.
        /// </summary>
        /// <param name="silent">if set to <c>true</c> silent error handling.</param>
        public void Uninstall(bool silent)
        {
            if (TraceLog.IncludeProgramFlow)
            {
                TraceLog.ProgramFlow("=> ApplicationInstanceBase.Uninstall");
            }


            try
            {
                // ApplicationSettings must be loaded before Uninstall is called; missing
                // installation settings fall back to defaults.
                InstallationSettings settings = ApplicationSettings.InstallationSettings;

                if (settings == null)
                {
                    settings = new InstallationSettings();
                }

                // allow derived classes to do their own initialization.
                if (TraceLog.IncludeProgramFlow)
                {
                    TraceLog.ProgramFlow("=> Calling PreUninstallProcessing");
                }

                PreUninstallProcessing(silent, settings);

                if (TraceLog.IncludeProgramFlow)
                {
                    TraceLog.ProgramFlow("<= Calling AppliPreUninstallProcessingcat");
                }

                // do not create a new certificate.
                AutoCreateCertificate = false;

                // check the configuration.
                if (TraceLog.IncludeProgramFlow)
                {
                    TraceLog.ProgramFlow("=> Calling CheckConfiguration");
                }

                CheckConfiguration(silent);

                if (TraceLog.IncludeProgramFlow)
                {
                    TraceLog.ProgramFlow("<= Calling CheckConfiguration");
                }

                // uninstall service.
                if (settings.InstallAsService)
                {
                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("=> Calling UninstallService");
                    }

                    UninstallService(silent, settings);

                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("<= Calling UninstallService");
                    }
                }

                // close firewall ports.
                if (settings.ConfigureFirewall)
                {
                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("=> Calling CloseFirewallPorts");
                    }

                    CloseFirewallPorts(settings);

                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("<= Calling CloseFirewallPorts");
                    }
                }
                
                // The certificate is removed from the discovery server before it may be deleted
                // from the local store below, while ApplicationCertificate is still available.
                if (!settings.DisableLdsCertificateExchange)
                {
                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("=> Calling RemoveCertificateFromLds");
                    }

                    RemoveCertificateFromLds();

                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("<= Calling RemoveCertificateFromLds");
                    }
                }

                // remove the certificate from the store
                if (settings.DeleteCertificateOnUninstall && ApplicationCertificate != null)
                {
                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("=> Delete certificate");
                    }

                    // Opens the store the certificate was loaded from, so the same thumbprint is
                    // removed there and then from the trust list.
                    using (ICertificateStore store = SecurityProvider.CreateCertificateStore(
                        ApplicationCertificate.StorePath,
                        false))
                    {
                        store.Remove(ApplicationCertificate.Thumbprint);

                        TraceLog.Info("Deleted Certificate: {0}", ApplicationCertificate.SubjectName);

                        if (TrustedStore != null)
                        {
                            TrustedStore.Remove(ApplicationCertificate.Thumbprint);
                            TraceLog.Info("Deleted Certificate from Trust List: {0}", ApplicationCertificate.SubjectName);
                        }
                    }

                    if (TraceLog.IncludeProgramFlow)
                    {
                        TraceLog.ProgramFlow("<= Delete certificate");
                    }
                }

                // allow derived classes to do their own post uninstall processing.
                if (TraceLog.IncludeProgramFlow)
                {
                    TraceLog.ProgramFlow("=> Calling PostUninstallProcessing");
                }

                PostUninstallProcessing(silent, settings);

                if (TraceLog.IncludeProgramFlow)
                {
                    TraceLog.ProgramFlow("<= Calling PostUninstallProcessing");
                }
            }
            finally
            {
                if (TraceLog.IncludeProgramFlow)
                {
                    TraceLog.ProgramFlow("<= ApplicationInstanceBase.Uninstall");
                }
            }
        }

#pragma warning restore CA1416 // This call site is reachable on all platforms. 'WindowsService' is unsupported on: 'ios', 'maccatalyst', 'tvos'

        /// <summary>
        /// Removes server certificate from LDS.
        /// Procedure will only be processed if Endpoints list is not empty.
        /// </summary>
        protected virtual void RemoveCertificateFromLds()
        {
            if (TraceLog.IncludeProgramFlow)
            {
                TraceLog.ProgramFlow("=> ApplicationInstanceBase.RemoveCertificateFromLds");
            }

            try
            {
                // remove certificate from LDS.
                if (Endpoints != null && Endpoints.Count > 0 && ApplicationCertificate != null)
                {
                    using (ICertificateStore ldsOwnerStore = FindTrustedStoreForLDS())
                    {
                        if (ldsOwnerStore != null)
                        {
                            ldsOwnerStore.Remove(ApplicationCertificate.Thumbprint);
                        }
                        
                        return;
                    }
                }
            }
            finally
            {
                if (TraceLog.IncludeProgramFlow)
                {
                    TraceLog.ProgramFlow("<= ApplicationInstanceBase.RemoveCertificateFromLds");
                }
            }
        }

        /// <summary>
        /// Allows derived classes to do their own pre-uninstall processing.
        /// </summary>
        /// <param name="silent">if set to <c>true</c> silent error handling.</param>
        /// <param name="settings">The installation settings.</param>
        protected virtual void PreUninstallProcessing(bool silent, InstallationSettings settings)
        {
        }

        /// <summary>
        /// Allows derived classes to do their own post-uninstall processing.
        /// </summary>
        /// <param name="silent">if set to <c>true</c> silent error handling.</param>
        /// <param name="settings">The installation settings.</param>
        protected virtual void PostUninstallProcessing(bool silent, InstallationSettings settings)
        {
        }

        /// <summary>
        /// Remove the service.
        /// </summary>
        /// <param name="silent">if set to <c>true</c> silent error handling.</param>
        /// <param name="settings">The installation settings.</param>
        protected virtual void UninstallService(bool silent, InstallationSettings settings)
        {
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'WindowsService' is unsupported on: 'ios', 'maccatalyst', 'tvos'
            string serviceName = settings.ServiceName;

            // Without a service name nothing is uninstalled; this throws unless silent.
            if (String.IsNullOrEmpty(serviceName))
            {
                string message = "No ServiceName specified in the InstallationSettings.";

                // log message
                TraceLog.Error(message);

                if (!silent)
                {
                    throw new StatusException(StatusCodes.BadConfigurationError, message);
                }

                return;
            }

            TraceLog.Info("Uninstalling Service: {0}", serviceName);

            // uninstall the service
            if (!ServiceInstaller.UnInstallService(serviceName))
            {
                string error = "Uninstall Service Failed: " + serviceName;

                TraceLog.Error(error);

                if (!silent)
                {
                    throw new StatusException(StatusCodes.BadConfigurationError, error);
                }
            }

            // Also reached after a failed uninstall in silent mode.
            TraceLog.Info("Service Uninstall: {0}", serviceName);
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'WindowsService' is unsupported on: 'ios', 'maccatalyst', 'tvos'
        }
        #endregion

        #region Private Fields

        private static readonly ApplicationInstance s_Default = new ApplicationInstance();

        /// <summary>
        /// The commands that the application support.
        /// </summary>
        /// <remarks>Each command line argument can have an optional value (the first value is ignored).</remarks>
        private static readonly CommandDescription[] s_SupportedCommands = new CommandDescription[] {
            new CommandDescription(BuiltInCommands.Service, false, false, "Starts the application as a service (/service [/silent] [/configFile:<filepath>])."),
            new CommandDescription(BuiltInCommands.Install, false, false, "Installs the application (/install [/silent] [/configFile:<filepath>])."),
            new CommandDescription(BuiltInCommands.Uninstall, false, false, "Uninstalls the application (/uninstall [/silent] [/configFile:<filepath>])."),
            new CommandDescription(BuiltInCommands.Silent, false, false, "Performs operations without prompting user to confirm or displaying errors."),
            new CommandDescription(BuiltInCommands.ConfigFile, true, true, "Specifies the installation configuration file."),
            new CommandDescription(BuiltInCommands.OpcTcpPort, true, true, "Overrides the port used for the first opc.tcp endpoint."),
            new CommandDescription(BuiltInCommands.ApplicationCertificateStore, true, true, "Specifies the path to the certificate store containing the application certificate.")
        };

        /// <summary>
        /// The list of built-in commands.
        /// </summary>
        private Dictionary<string, string> m_commandLine;
        #endregion
    }
}
