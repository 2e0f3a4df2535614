/*
 * Runs an ASP.NET Core web host either as a Windows service or from a console when the process is
 * interactive. Main picks the mode, and console mode drives OnStart and OnStop through a key loop.
 * OnStart reads the port from the registry, checks that it is free, then builds and starts the
 * host, storing it in a shared field that OnStop later stops.
 */
using System;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Hosting;

using Evritor.Reviewer.Common;
using Evritor.Reviewer.Api.Hosting;

namespace Evritor.Reviewer.ServiceHost
{
    public static class Program
    {
        /// <summary>
        /// Service entry point
        /// </summary>
        public static void Main(string[] args)
        {
            // Interactive means a console launch rather than one by the service control manager.
            if (Environment.UserInteractive)
            {
                var service = new ReviewerService();
                service.TestOnStartAndOnStop(args);
            }
            else
            {
                ServiceBase[] ServicesToRun = new ServiceBase[] { new ReviewerService() };
                ServiceBase.Run(ServicesToRun);
            }
        }
    }

    public class ReviewerService : ServiceBase
    {
        /// <summary>
        /// Static and null until OnStart builds the host; OnStop skips shutdown while it is null.
        /// </summary>
        private static IWebHost host;

        public  ReviewerService()
        {
            ServiceName = "ReviewerServices.Reviewer";
        }

        protected override void OnStart(string[] args)
        {
            var portNumber = Utils.ReadPortFromRegistryKey("Software\\Zallanex-Electric\\Reviewer settings", "ServerPort");

            Utils.WriteInfoToWindowsEventLog($"Testing TCP Port number {portNumber}");
            try
            {
                if (Utils.IsPortAlreadyTaken(portNumber))
                {
                    Utils.WriteToWindowsEventLog($"Could not start Reviewer, port {portNumber} is already taken by another process");
                    // The host is never built here, so the later OnStop call finds it null.
                    Stop();
                }
                else
                {
                    Utils.WriteInfoToWindowsEventLog($"Port {portNumber} is free, Can start Data Reviewer");
                    host = ReviewerWebHostBuilder.BuildWebHost(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), null);
                    // Not awaited, so OnStart returns while the host keeps running; only
                    // exceptions thrown synchronously reach the catch below.
                    host.RunAsync();
                }
            }
            catch (Exception ex)
            {
                Utils.WriteToWindowsEventLog("An issue has occurred while  running reviewer service, Issue:" + ex.Message);
            }
        }

        internal void TestOnStartAndOnStop(string[] args)
        {
            var stop = false;
            OnStart(args);
            Console.WriteLine("Press Q to stop, R to restart...");
            while (!stop)
            {
                var key = Console.ReadKey();
                if (key.Key == ConsoleKey.R)
                {
                    // Fire-and-forget, so the loop keeps reading keys while the restart runs.
                    _ = Task.Run(async () => await ReviewerWebHostBuilder.Restart().ConfigureAwait(false));
                }
                else
                {
                    // Any key other than R or Q leaves the loop running.
                    stop = key.Key == ConsoleKey.Q;
                }
            }

            OnStop();
        }

        protected override void OnStop()
        {
            if (host != null)
            {
                // Blocks until the host has finished shutting down.
                host.StopAsync().Wait();
            }
        }
    }
}
