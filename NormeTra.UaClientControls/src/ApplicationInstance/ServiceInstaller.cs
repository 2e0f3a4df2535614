using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Text;

namespace NormeTra.UaBase
{
    using TraceLog = TraceBase<TraceStackModuleInfo>;

    /// <summary>
    /// How the service control manager starts an installed service.
    /// </summary>
    public enum StartMode
    {
        /// <summary>Started by the system at boot.</summary>
        Auto,

        /// <summary>Started on request only.</summary>
        Manual,

        /// <summary>Cannot be started.</summary>
        Disabled
    }

    /// <summary>
    /// Installs, starts and removes Windows services through the service control manager.
    /// </summary>
    /// <remarks>
    /// The service control manager exists on Windows only; elsewhere every method reports failure,
    /// which the callers log (and throw unless silent).
    /// </remarks>
    public static class ServiceInstaller
    {
        #region Public Methods
        /// <summary>
        /// Installs a service.
        /// </summary>
        /// <param name="servicePath">The full path of the executable.</param>
        /// <param name="serviceName">The name of the service.</param>
        /// <param name="displayName">The name shown in the service list.</param>
        /// <param name="description">The description; may be null.</param>
        /// <param name="startMode">The start mode.</param>
        /// <param name="userName">The account the service runs as; null for LocalSystem.</param>
        /// <param name="password">The password of the account.</param>
        /// <param name="startOnBoot">In: start the service once installed. Out: whether it is running.</param>
        /// <returns>True if the service was installed.</returns>
        public static bool InstallService(
            string servicePath,
            string serviceName,
            string displayName,
            string description,
            StartMode startMode,
            string userName,
            string password,
            ref bool startOnBoot)
        {
            if (!IsWindows)
            {
                TraceLog.Error("Cannot install service '{0}': there is no service control manager on this platform.", serviceName);
                startOnBoot = false;
                return false;
            }

            StringBuilder arguments = new StringBuilder();

            arguments.AppendFormat("create {0} binPath= {1}", Quote(serviceName), Quote("\"" + servicePath + "\""));
            arguments.AppendFormat(" DisplayName= {0}", Quote(String.IsNullOrEmpty(displayName) ? serviceName : displayName));

            switch (startMode)
            {
                case StartMode.Auto: { arguments.Append(" start= auto"); break; }
                case StartMode.Disabled: { arguments.Append(" start= disabled"); break; }
                default: { arguments.Append(" start= demand"); break; }
            }

            if (!String.IsNullOrEmpty(userName))
            {
                arguments.AppendFormat(" obj= {0} password= {1}", Quote(userName), Quote(password ?? String.Empty));
            }

            if (!RunServiceControl(arguments.ToString()))
            {
                startOnBoot = false;
                return false;
            }

            if (!String.IsNullOrEmpty(description))
            {
                RunServiceControl(String.Format("description {0} {1}", Quote(serviceName), Quote(description)));
            }

            if (startOnBoot)
            {
                startOnBoot = StartService(serviceName);
            }

            return true;
        }

        /// <summary>
        /// Removes a service, stopping it first when it runs.
        /// </summary>
        /// <param name="serviceName">The name of the service.</param>
        /// <returns>True if the service was removed.</returns>
        public static bool UnInstallService(string serviceName)
        {
            if (!IsWindows)
            {
                TraceLog.Error("Cannot uninstall service '{0}': there is no service control manager on this platform.", serviceName);
                return false;
            }

            StopService(serviceName);

            return RunServiceControl("delete " + Quote(serviceName));
        }

        /// <summary>
        /// Starts an installed service and waits until it runs.
        /// </summary>
        /// <param name="serviceName">The name of the service.</param>
        /// <returns>True if the service runs.</returns>
        public static bool StartService(string serviceName)
        {
            if (!IsWindows)
            {
                TraceLog.Error("Cannot start service '{0}': there is no service control manager on this platform.", serviceName);
                return false;
            }

            try
            {
                using (ServiceController controller = new ServiceController(serviceName))
                {
                    if (controller.Status != ServiceControllerStatus.Running)
                    {
                        controller.Start();
                        controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                TraceLog.Error(e, "Could not start service '{0}'.", serviceName);
                return false;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Stops a service when it runs; a service that is missing or stopped is left alone.
        /// </summary>
        private static void StopService(string serviceName)
        {
            try
            {
                using (ServiceController controller = new ServiceController(serviceName))
                {
                    if (controller.Status != ServiceControllerStatus.Stopped)
                    {
                        controller.Stop();
                        controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                    }
                }
            }
            catch (Exception e)
            {
                TraceLog.Warning("Could not stop service '{0}': {1}", serviceName, e.Message);
            }
        }

        /// <summary>
        /// Runs the service control program (sc.exe) and reports whether it succeeded.
        /// </summary>
        private static bool RunServiceControl(string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("sc.exe", arguments);
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = true;

            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                if (process.ExitCode != 0)
                {
                    TraceLog.Error("sc.exe {0} failed ({1}): {2}", arguments, process.ExitCode, output.Trim());
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Quotes an argument of sc.exe.
        /// </summary>
        private static string Quote(string value)
        {
            return "\"" + value.Replace("\"", "\\\"") + "\"";
        }

        /// <summary>
        /// Whether the process runs on Windows, the only platform with a service control manager.
        /// </summary>
        private static bool IsWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }
        #endregion
    }
}
