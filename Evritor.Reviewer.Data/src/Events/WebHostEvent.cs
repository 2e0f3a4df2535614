using System;

namespace Evritor.Reviewer.Data.Events
{
    public class WebHostEvent : IWebHostEvent
    {
        /// <summary>
        /// Static, so every instance raises to the same shared set of subscribers.
        /// </summary>
        public static event EventHandler Event;

        /// <summary>
        /// Does nothing when no handler is subscribed.
        /// </summary>
        public virtual void OnWebHostEvent(WebHostEventArgs e) //Raising the event
        {
            // Make a temporary copy of the event to avoid possibility of
            // a race condition if the last subscriber unsubscribes
            // immediately after the null check and before the event is raised.
            EventHandler handler = Event;

            // Event will be null if there are no subscribers
            if (handler != null)
            {
                // Use the () operator to raise the event.
                handler(this, e);
            }
        }
    }
}
