using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A class that represents a QualifiedName that is not mapped to a NamespaceTable.
    /// </summary>
    /// <remarks>
    /// A QualifiedName can contain a NamespaceIndex. This index is specific to a NamespaceTable,
    /// which maps indexes to URIs and vice versa. When a QualifiedName is used outside the context
    /// of a NamespaceTable (e.g. scripting, serialization) it is possible that the mapping changes
    /// because the set of namespaces changed. An AbsoluteName is a QualifiedName where the index has
    /// been replaced by the its URI. As such the AbsoluteName class should only be used when working
    /// in a context where the associated NamespaceTable could change between operations.
    /// </remarks>
    [SuppressMessage("Microsoft.Usage", "CA2240:ImplementISerializableCorrectly")]
    public class AbsoluteName
    {
        /// <summary>
        /// Gets the URI for the namespace containing the Name.
        /// </summary>
        /// <value>The namespace URI.</value>
        public string NamespaceUri { get; private set; }

        /// <summary>
        /// Gets the persistent name of the object.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; private set; }

        /// <summary>
        /// Initializes an instance with the specified name in the base namespace.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public AbsoluteName(string name)
        {
            Name = name;
            // A name without an explicit namespace belongs to the base OPC UA namespace URI.
            NamespaceUri = "http://opcfoundation.org/UA/";
        }

        /// <summary>
        /// Initializes an instance with the specified name and namespace.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public AbsoluteName(string name, string namespaceUri)
        {
            Name = name;
            NamespaceUri = namespaceUri;
        }

        /// <summary>
        /// Converts an absolute name to a qualified name.
        /// </summary>
        public QualifiedName ToQualifiedName(IList<string> namespaceUris)
        {
            return ToQualifiedName(this, namespaceUris);
        }

        /// <summary>
        /// Converts an absolute name to a qualified name.
        /// </summary>
        public static QualifiedName ToQualifiedName(AbsoluteName input, IList<string> namespaceUris)
        {
            if (namespaceUris == null)
            {
                throw new ArgumentNullException(nameof(namespaceUris));
            }

            if (input == null)
            {
                // A null input maps to the null qualified name instead of throwing; only an
                // unmapped URI throws.
                return QualifiedName.Null;
            }

            var index = namespaceUris.IndexOf(input.NamespaceUri);

            if (index < 0)
            {
                throw new ArgumentException("Cannot map URI to a namespace index: " + namespaceUris, nameof(namespaceUris));
            }
                
            // The index of the URI in the list becomes the namespace index, so the result is valid
            // only for that list in that order.
            return new QualifiedName(input.Name, (ushort)index);
        }

        /// <summary>
        /// Converts an absolute name to a qualified name.
        /// </summary>
        public static QualifiedName[] ToQualifiedNames(IList<AbsoluteName> input, IList<string> namespaceUris)
        {
            if (input == null || input.Count == 0)
            {
                // Null and empty input both produce an empty array, never null.
                return new QualifiedName[0];
            }

            QualifiedName[] names = new QualifiedName[input.Count];

            for (int ii = 0; ii < input.Count; ii++)
            {
                names[ii] = ToQualifiedName(input[ii], namespaceUris);
            }

            return names;
        }

        /// <summary>
        /// Converts an absolute name to a qualified name.
        /// </summary>
        public static QualifiedName[][] ToQualifiedNames(IList<AbsoluteName[]> input, IList<string> namespaceUris)
        {
            if (input == null || input.Count == 0)
            {
                return new QualifiedName[0][];
            }

            QualifiedName[][] activities = new QualifiedName[input.Count][];

            for (int ii = 0; ii < input.Count; ii++)
            {
                activities[ii] = ToQualifiedNames(input[ii], namespaceUris);
            }

            return activities;
        }

        /// <summary>
        /// Converts an absolute name to as string.
        /// </summary>
        public static string ToString(AbsoluteName input, NamespaceTable namespaceUris)
        {
            if (namespaceUris == null)
            {
                throw new ArgumentNullException(nameof(namespaceUris));
            }

            if (input == null)
            {
                // A null name prints as an empty string.
                return string.Empty;
            }

            var index = namespaceUris.IndexOf(input.NamespaceUri);

            if (index < 0)
            {
                throw new ArgumentException("Cannot map URI to a namespace index: " + namespaceUris, nameof(namespaceUris));
            }
                
            return new QualifiedName(input.Name, (ushort)index).ToString();
        }

        /// <summary>
        /// Empty array.
        /// </summary>
        public static AbsoluteName[] EmptyArray { get; } = new AbsoluteName[0];

        /// <summary>
        /// Converts an array of QualfiedNames to a path string.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1820:TestForEmptyStringsUsingStringLength")]
        public static string ToString(params QualifiedName[] browseNames)
        {
            StringBuilder builder = new StringBuilder();

            if (browseNames != null)
            {
                for (int ii = 0; ii < browseNames.Length; ii++)
                {
                    if (ii > 0)
                    {
                        builder.Append('/');
                    }

                    // Segments are joined with '/' and no leading slash; the overload for
                    // AbsoluteName lists adds a leading slash before every segment.
                    builder.Append(browseNames[ii]);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Converts an array of QualfiedNames to a path string.
        /// </summary>
        public static string ToString(IList<AbsoluteName> input, NamespaceTable namespaceUris)
        {
            if (input == null || input.Count == 0)
            {
                return string.Empty;
            }

            // build qualified name path.
            StringBuilder builder = new StringBuilder();

            for (int ii = 0; ii < input.Count; ii++)
            {
                // Every segment is preceded by '/', so one name "A" becomes "/A".
                builder.Append('/');
                builder.Append(ToString(input[ii], namespaceUris));
            }

            return builder.ToString();
        }

        /// <summary>
        /// Converts an array of QualfiedNames to a path string.
        /// </summary>
        public static string[] ToString(IList<AbsoluteName[]> input, NamespaceTable namespaceUris)
        {
            if (input == null || input.Count == 0)
            {
                return new string[0];
            }

            // build qualified name path.
            string[] activities = new string[input.Count];

            for (int ii = 0; ii < input.Count; ii++)
            {
                activities[ii] = ToString(input[ii], namespaceUris);
            }

            return activities;
        }

        /// <summary>
        /// Converts an array of QualfiedNames to a path string.
        /// </summary>
        public static string ToString(IList<QualifiedName> browsePath)
        {
            // build qualified name path.
            StringBuilder builder = new StringBuilder();

            if (browsePath != null)
            {
                for (int ii = 0; ii < browsePath.Count; ii++)
                {
                    if (ii > 0)
                    {
                        builder.Append('/');
                    }

                    builder.Append(browsePath[ii]);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Converts an string to a browse path.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1820:TestForEmptyStringsUsingStringLength")]
        public static QualifiedName[] ToQualifiedNames(string browsePath)
        {
            return ToQualifiedNames(browsePath, null, null);
        }

        /// <summary>
        /// Converts an string to a browse path.
        /// </summary>
        public static QualifiedName[] ToQualifiedNames(string browsePath, StringTable sourceTable, StringTable targetTable)
        {
            var paths = new List<QualifiedName>();

            int start = 0;

            for (int ii = 0; ii < browsePath.Length; ii++)
            {
                if (browsePath[ii] == '/')
                {
                    // Repeated '/' characters are skipped, so "//A" gives the same names as "/A".
                    while (start < ii && browsePath[start] == '/') { start++; }

                    if (ii - start == 0)
                    {
                        continue;
                    }

                    string segment = browsePath.Substring(start, ii - start);

                    QualifiedName name = QualifiedName.Parse(segment, sourceTable, targetTable);
                    paths.Add(name);

                    start = ii;
                    continue;
                }
            }

            // A last segment of a single character is not added, because the test needs at least
            // two characters after start.
            if (start < browsePath.Length - 1)
            {
                while (browsePath[start] == '/') { start++; }

                string segment = browsePath.Substring(start, browsePath.Length-start);

                QualifiedName name = QualifiedName.Parse(segment, sourceTable, targetTable);
                paths.Add(name);
            }

            return paths.ToArray();
        }
    }
}
