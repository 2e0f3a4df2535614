/*
 * Holds the upload endpoint settings and fills them from defaults and the local machine registry.
 * The constructor and every UpdateConfig call force Domain to loopback, fill an empty Path and
 * PrintPath, set https and the default port when Port is 0, and then overlay ServerPort and
 * Protocol from the registry. Setting DontUpdateConfig skips all of this on later calls, keeping
 * the values that were assigned.
 */
using Evritor.Reviewer.Common;
using Microsoft.Win32;
using System;

namespace ReviewerServices.PushServices
{
    public class PushOptions
    {
        public PushOptions()
        {
            // This runs before any object initializer, so DontUpdateConfig is still false and the
            // defaults are always applied at construction.
            UpdateConfig();
        }

        public string Protocol { get; set; }
        public string Domain { get; set; }
        public int Port { get; set; }
        public string Path { get; set; }
        public string PrintPath { get; set; }
        public bool DontUpdateConfig { get; set; }

        public void UpdateConfig()
        {
            if (!DontUpdateConfig)
            {
                // Domain is overwritten on every refresh, whatever value was assigned before.
                Domain = "127.0.0.1";
                if (string.IsNullOrEmpty(Path))
                {
#pragma warning disable CA1308 // Normalize strings to uppercase
                    Path = "api/imports/single";
#pragma warning restore CA1308 // Normalize strings to uppercase
                }

                if (string.IsNullOrEmpty(PrintPath))
                {
                    PrintPath = "api/printers";
                }

                // Protocol is defaulted only together with Port, so a nonzero Port with no
                // Protocol stays without one unless the registry supplies it.
                if (Port == 0)
                {
                    Protocol = "https";
                    Port = AppConstants.PORT_DEFAULT;
                }

                try
                {
                    var localKey = Registry.LocalMachine;
                    if (Environment.Is64BitOperatingSystem)
                    {
                        // Opens the 64-bit view so that a 32-bit process on a 64-bit system reads
                        // the same values as a 64-bit one.
                        localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                    }

                    var rrePostServices = localKey.OpenSubKey(@"Software\Zallanex-Electric\Reviewer settings");

                    // A missing ServerPort value keeps the port already set; a missing key or a
                    // value outside 0–65535 throws, and the empty catch then keeps it too.
                    if (rrePostServices.GetValue("ServerPort") != null)
                    {
                        Port = Convert.ToUInt16(rrePostServices.GetValue("ServerPort"));
                    }

                    if (rrePostServices.GetValue("Protocol") != null)
                    {
                        // The registry value is used as the URL scheme exactly as stored.
                        Protocol = rrePostServices.GetValue("Protocol").ToString();
                    }
                }
                catch {}
            }
        }
    }
}
