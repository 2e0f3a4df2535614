namespace NormeTra.UaBase
{
    /// <summary>
    /// A message carrying the encoded body of an InvokeServiceRequest.
    /// </summary>
    public class InvokeServiceMessage
    {
        /// <summary>
        /// The body of the InvokeServiceRequest.
        /// </summary>
        public byte[] InvokeServiceRequest;

        /// <summary>
        /// Initializes an instance of the class with default values.
        /// </summary>
        public InvokeServiceMessage()
        {
        }

        /// <summary>
        /// Initializes an instance of the class with the specified values.
        /// </summary>
        /// <param name="InvokeServiceRequest">The body of the InvokeServiceRequest</param>
        public InvokeServiceMessage(byte[] InvokeServiceRequest)
        {
            // The array reference is stored as given, so later changes to it by the caller show
            // through in this message.
            this.InvokeServiceRequest = InvokeServiceRequest;
        }
    }
}
