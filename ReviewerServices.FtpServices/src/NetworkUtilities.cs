/*
 * Checks whether an instrument answers an ICMP ping and records the outcome on its FtpServer. The
 * FtpServer overload calls the address overload, which calls InstrumentPing. It then sets
 * IsOnline, or WasOnline when collecting, to match the result; saving that change is left to the
 * caller.
 */
using CoreFtp;
using ReviewerServices.Data.Models;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using Microsoft.EntityFrameworkCore;

namespace ReviewerServices.FtpServices
{
    public class NetworkUtilities : INetworkUtilities
    {

        public bool InstrumentIsNotThere(FtpServer server, bool collecting = false)
        {
            if (server == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // NetPort and Timeout must have values; a null one throws InvalidOperationException
            // before any ping is sent.
            var ret = this.InstrumentIsNotThere(server.NetAddress, server.NetPort!.Value, server.Timeout!.Value);

            if (!collecting)
            {
                if (server.IsOnline && ret)
                {
                    server.IsOnline = false;
                }
                // Together the two checks set the flag to the opposite of ret: an unanswered ping
                // turns IsOnline from true to false.
                if (!server.IsOnline && !ret)
                {
                    server.IsOnline = true;
                }
            }
            else
            {
                if (server.WasOnline && ret)
                {
                    server.WasOnline = false;
                }
                if (!server.WasOnline && !ret)
                {
                    server.WasOnline = true;
                }
            }

            return ret;
        }

        public bool InstrumentIsNotThere(string netAddress, int netPort, int timeout)
        {
            // Inverts the ping result, so true means no reply arrived within the timeout.
            if (InstrumentPing(netAddress, timeout))
            {
                return false;
            }
            else {
                return true;
            }
        }


        private bool InstrumentPing(string netAddress, int timeout)
        {
            var pingSender = new System.Net.NetworkInformation.Ping();
            var options = new System.Net.NetworkInformation.PingOptions();
            options.DontFragment = true;
            const string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
            var buffer = System.Text.Encoding.ASCII.GetBytes(data);
            try
            {
                // Timeout is in milliseconds; any exception, such as an unresolvable host name,
                // counts as unreachable.
                var reply = pingSender.Send(netAddress, timeout, buffer, options);
                if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
