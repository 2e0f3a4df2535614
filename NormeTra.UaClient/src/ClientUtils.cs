/*
 * Declares an empty class whose only constructor does nothing.
 */
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    public class ClientUtils
    {
        public ClientUtils()
        {
        }
    }
}
