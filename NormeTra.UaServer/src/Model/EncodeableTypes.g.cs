using NormeTra.UaBase;

namespace NormeTra.UaServer.Model
{
    /// <summary>
    /// A type for the encodeable objects defined in the model design file.
    /// </summary>
    public class EncodeableTypes
    {
        /// <summary>
        /// Registers the encodeable types with the context.
        /// </summary>
        /// <param name="context">The context to use when registering the encodeable types.</param>
        public static void RegisterEncodeableTypes(MessageContext context)
        {
        }
    }
}
