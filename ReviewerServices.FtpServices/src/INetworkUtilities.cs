/*
 * Declares a reachability check, either by address, port and timeout or by FtpServer.
 */
using ReviewerServices.Data.Models;

namespace ReviewerServices.FtpServices;

public interface INetworkUtilities
{
    bool InstrumentIsNotThere(string netAddress, int netPort, int timeout);
    bool InstrumentIsNotThere(FtpServer server, bool collecting = false);
}
