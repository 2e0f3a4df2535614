/*
 * Holds the Acknowleged and NotAcknowleged counts for notifications.
 */
namespace ReviewerServices.Data.Models.ViewModels
{
    public class NotificationCountResponse
    {
        public int Acknowleged { get; set; }
        public int NotAcknowleged { get; set; }
    }
}
