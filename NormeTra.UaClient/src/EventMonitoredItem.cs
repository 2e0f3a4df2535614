using NormeTra.UaBase;


namespace NormeTra.UaClient
{
    /// <summary>
    ///  A monitored item for an Object's EventNotifier attribute.
    /// </summary>
    public class EventMonitoredItem : MonitoredItem
    {
        /// <summary>
        /// Creates a new object.
        /// </summary>
        public EventMonitoredItem(NodeId nodeId)
        {
            // Initialize clears NodeId, so the node id must be set afterwards or it would be
            // overwritten with null.
            Initialize();
            NodeId = nodeId;
        }

        private void Initialize()
        {
            NodeId = null;
            // Events are received through the EventNotifier attribute, not the Value attribute.
            AttributeId = Attributes.EventNotifier;

            // By default every event reports its time, type and message; callers can add to or
            // replace this filter.
            Filter = new ItemEventFilter();
            Filter.SelectClauses.Add("Time");
            Filter.SelectClauses.Add("EventType");
            Filter.SelectClauses.Add("Message");

        }

        /// <summary>
        /// Filter
        /// </summary>
        public ItemEventFilter Filter { get; set; }

        /// <summary>
        /// Contains filter errors
        /// </summary>
        /// <returns>filter errors</returns>
        public EventFilterResult FilterErrors { get; internal set; }



        /// <summary>
        /// Saves the monitored item to an encoder.
        /// </summary>
        /// <param name="encoder">The encoder to use.</param>
        public override void SaveAll(IEncoder encoder)
        {
            base.SaveAll(encoder);

            // The filter error fields are written under the standard namespace and popped again,
            // so later fields go back to the enclosing namespace.
            encoder.PushNamespace("http://opcfoundation.org/UA/");
            encoder.WriteEncodeable("LastFilterError", LastFilterError, typeof(EventFilterResult));
            encoder.PopNamespace();

            Filter.SaveAll(encoder);

            encoder.PushNamespace("http://opcfoundation.org/UA/");
            encoder.WriteEncodeable("FilterErrors", FilterErrors, typeof(EventFilterResult));
            encoder.PopNamespace();

        }

        /// <summary>
        /// Loads the monitored item from an encoder.
        /// </summary>
        /// <param name="decoder">The encoder to use.</param>
        public override void LoadAll(IDecoder decoder)
        {
            base.LoadAll(decoder);

            decoder.PushNamespace("http://opcfoundation.org/UA/");
            LastFilterError = (EventFilterResult)decoder.ReadEncodeable("LastFilterError", typeof(EventFilterResult));
            decoder.PopNamespace();

            // The existing Filter instance is loaded into rather than replaced, so Filter must be
            // non-null before LoadAll is called.
            Filter.LoadAll(decoder);

            decoder.PushNamespace("http://opcfoundation.org/UA/");
            FilterErrors = (EventFilterResult)decoder.ReadEncodeable("FilterErrors", typeof(EventFilterResult));
            decoder.PopNamespace();
        }
    }
}
