namespace JaldeMex.SutBrick
{
    /// <summary>
    /// may be used to set or update multiple SUT data items at the same time
    /// </summary>
    public class NameValuePair
    {
        /// <summary>
        /// Becomes the value name of the queued item.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Used both as an application value and as a MinMaxAvg sample.
        /// </summary>
        public double Value { get; set; }
    }
}
