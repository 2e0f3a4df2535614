using System;

namespace Evritor.Reviewer.Data.Events
{
    /// <summary>
    ///  Class implementing Event Argument interface 
    /// </summary>
    public class WebHostEventArgs : EventArgs
    {
        /// <summary>
        /// Identifies which web-host event was raised for subscribers.
        /// </summary>
        public WebHostEventEnum Type { get; set; }
    }
}
