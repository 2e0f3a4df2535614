using Nest;

namespace Evritor.Reviewer.Common.EsMigration
{
    /// <summary>
    /// Base of the stored documents. Since Elasticsearch 7 an index has a single mapping type, so
    /// the kind of each document is kept in its own "docType" field, written from the class: the
    /// same name ESExtensions.GetDocType gives for that class.
    /// </summary>
    public abstract class BaseRecord : IBaseRecord
    {
        /// <summary>
        /// Always the name of this document's class; a value read back from the index is ignored.
        /// </summary>
        [Keyword]
        public string DocType
        {
            get => ESExtensions.GetDocType(GetType());
            set { }
        }
    }
}
