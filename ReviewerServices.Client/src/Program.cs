/*
 * Runs the client either as an interactive console test or as a Windows service, depending on
 * whether a visible console window exists. With a visible console, Main awaits WindowService's
 * start-and-stop test using the command-line arguments; otherwise it passes a new WindowService to
 * ServiceBase.Run.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading.Tasks;

namespace ReviewerServices.Client
{
    internal class Program
    {
        [DllImport("kernel32.dll")]
        private static extern IntPtr GetConsoleWindow();

        [DllImport("user32.dll")]
        private static extern bool IsWindowVisible(IntPtr hWnd);

        private static async Task Main(string[] args)
        {
            if (HaveVisibleConsole())
            {
                await new WindowService(false).TestOnStartAndOnStop(args);
            }
            else
            {
                ServiceBase.Run(new WindowService(false));
            }
        }

        /// <summary>
        /// Will detect console if available
        /// See https://stackoverflow.com/questions/51346569/determine-if-current-execution-is-in-a-virtual-console
        /// </summary>
        /// <returns>true if console visible</returns>
        public static bool HaveVisibleConsole()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // With no console attached, GetConsoleWindow returns a zero handle, and
                // IsWindowVisible then reports false, so Main takes the service path.
                IntPtr consoleWindow = GetConsoleWindow();
                return IsWindowVisible(consoleWindow);
            }
            else
            {
                //Console.WindowWidth is not supported on Linux/MacOS and would throw an exception
                return Console.WindowHeight > 0;
            }
        }
   }
}
