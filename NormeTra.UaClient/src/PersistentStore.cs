/*
 * Holds two namespace tables, one for the server and one for storage. The constructor creates
 * both, so neither starts null, and callers may replace either one.
 */
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    public class PersistentStore
    {
        public PersistentStore()
        {
            ServerNamespaceUris = new NamespaceTable();
            StorageNamespaceUris = new NamespaceTable();
        }

        public NamespaceTable ServerNamespaceUris
        {
            get;
            set;
        }
        public NamespaceTable StorageNamespaceUris
        {
            get;
            set;
        }
    }
}
