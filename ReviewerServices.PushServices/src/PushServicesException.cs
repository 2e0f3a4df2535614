using System;

namespace ReviewerServices.PushServices
{
    /// <summary>
    /// The web service answered an upload with an error for the file itself.
    /// </summary>
    public class PushServicesException : Exception
    {
        public PushServicesException(string message) : base(message)
        {
        }
    }
}
