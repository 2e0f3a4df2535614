/*
 * Plain holder for an integer session timeout and a double subscription lifetime.
 */
namespace ReviewerServices.Client.ModbusMaster
{
    public class ClientSettings
    {
        public int SessionTimeout { get; set; }
        public double SubscriptionLifetime { get; set; }
    }
}
