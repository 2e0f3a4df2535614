using System;

namespace ReviewerServices.PushServices
{
    /// <summary>
    /// The web service is not there to take uploads (site stopped, or the service not let in);
    /// the file stays queued for a later try.
    /// </summary>
    public class ReviewerNotRunningException : Exception
    {
        public ReviewerNotRunningException(string message) : base(message)
        {
        }
    }
}
