namespace NormeTra.UaBase
{
    /// <summary>
    /// A message carrying the encoded body of an InvokeServiceResponse.
    /// </summary>
    public class InvokeServiceResponseMessage
    {
        /// <summary>
        /// The body of the InvokeServiceResponse.
        /// </summary>
        public byte[] InvokeServiceResponse;

        /// <summary>
        /// Initializes an instance of the class with default values.
        /// </summary>
        public InvokeServiceResponseMessage()
        {
        }

        /// <summary>
        /// Initializes an instance of the class with the specified values.
        /// </summary>
        /// <param name="InvokeServiceResponse">The body of the InvokeServiceResponse</param>
        public InvokeServiceResponseMessage(byte[] InvokeServiceResponse)
        {
            // The array reference is stored as given, so changes the caller makes to it afterwards
            // are visible through this message.
            this.InvokeServiceResponse = InvokeServiceResponse;
        }
    }
}
