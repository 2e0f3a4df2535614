/*
 * Empty class with only a parameterless constructor and no state.
 */
using ReviewerServices.Data.Models;

namespace ReviewerServices.Client.ModbusMaster
{
    public class ClientConfiguration
    {
        public ClientConfiguration() { }
    }
}
