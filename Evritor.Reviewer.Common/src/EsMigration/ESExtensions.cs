using System;
using System.Collections.Concurrent;
using System.Reflection;
using Nest;

namespace Evritor.Reviewer.Common.EsMigration
{
    /// <summary>
    /// Names the kind of a stored document, the value of its "docType" field.
    /// </summary>
    public static class ESExtensions
    {
        private static readonly ConcurrentDictionary<Type, string> _docTypes = new ConcurrentDictionary<Type, string>();

        /// <summary>
        /// The RelationName of the class's ElasticsearchType attribute, for example
        /// "scheduledReportJob"; a class without one is named by its class name with the first
        /// letter in lower case, so Printer gives "printer".
        /// </summary>
        public static string GetDocType<T>()
        {
            return GetDocType(typeof(T));
        }

        public static string GetDocType(Type type)
        {
            return _docTypes.GetOrAdd(type, t =>
            {
                var attribute = t.GetCustomAttribute<ElasticsearchTypeAttribute>(true);
                if (!string.IsNullOrEmpty(attribute?.RelationName))
                {
                    return attribute.RelationName;
                }
                return char.ToLowerInvariant(t.Name[0]) + t.Name.Substring(1);
            });
        }
    }
}
