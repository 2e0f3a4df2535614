using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Misc. utility functions.
    /// </summary>
    public static class Utils
    {
        #region Public Members

        /// <summary>The URI scheme of UA TCP.</summary>
        public const string UriSchemeOpcTcp = "opc.tcp";

        /// <summary>The URI scheme of HTTP.</summary>
        public const string UriSchemeHttp = "http";

        /// <summary>The URI scheme of HTTPS.</summary>
        public const string UriSchemeHttps = "https";

        /// <summary>
        /// Gets the base time for the Ticks value.
        /// </summary>
        /// <value>The base time.</value>
        public static long TimeBase => s_TimeBase.Ticks;

        /// <summary>
        /// Increments an identifier.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <returns>The new identifier.</returns>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        public static uint IncrementIdentifier(ref long identifier)
        {
            // When the counter has reached uint.MaxValue it is reset to 0 first, so the cast
            // result wraps to 1 and never returns 0 after the wrap.
            Interlocked.CompareExchange(ref identifier, 0, uint.MaxValue);
            return (uint)Interlocked.Increment(ref identifier);
        }

        /// <summary>
        /// Increments an identifier.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <returns>The new identifier.</returns>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        public static int IncrementIdentifier(ref int identifier)
        {
            // When the counter is at int.MaxValue it is reset so the increment returns 1 rather
            // than overflowing to a negative number.
            Interlocked.CompareExchange(ref identifier, 0, int.MaxValue);
            return Interlocked.Increment(ref identifier);
        }

        /// <summary>
        /// Returns a number of millisecond from a monotonically increasing clock.
        /// </summary>
        public static long GetTickCount()
        {
            // This stays 0 until InitializeTickCounting has started the stopwatch.
            return s_stopwatch.ElapsedMilliseconds;
        }

        /// <summary>
        /// Initializes the tick counting.
        /// </summary>
        public static void InitializeTickCounting()
        {
            // Calling this more than once does nothing once the stopwatch runs, so the tick base
            // is never reset.
            if (!s_stopwatch.IsRunning)
            { 
                s_stopwatch.Start();
            }
        }
        
        /// <summary>
        /// Returns the time zone.
        /// </summary>
        /// <returns>The time zone.</returns>
        public static TimeZoneDataType GetTimeZoneInfo()
        {
            // The offset is given in minutes for the current moment and already includes daylight
            // saving. UTC+5:30 gives 330.
            return new TimeZoneDataType
            {
                Offset = (short)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes,
                DaylightSavingInOffset = true
            };
        }

        /// <summary>
        /// Extracts an object from a collection of extensions.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="extensions">The extensions.</param>
        /// <param name="elementName">The name for the XML element containing the extension.</param>
        /// <returns>
        /// The object parse. Null if the object could not be parsed.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static T? ParseExtension<T>(System.Collections.Generic.IDictionary<XmlQualifiedName, byte[]> extensions, XmlQualifiedName elementName)
        {
            if (extensions == null || extensions.Count == 0)
            {
                return default;
            }

            // Without an element name, the key is derived from the type, and the XmlSerializer
            // reads the type's own root element instead of a given one.
            var useEnvelope = elementName == null || elementName.IsEmpty;

            if (useEnvelope)
            {
                elementName = EncodeableFactory.GetXmlName(typeof(T));
            }

            byte[]? xml = null;

            if (!extensions.TryGetValue(elementName, out xml))
            {
                return default;
            }

            using (var istrm = new MemoryStream(xml))
            {
                // Types marked for data contracts, or without XML attributes, are read with the
                // DataContractSerializer under the given element name.
                if (!UsesXmlSerialization(typeof(T)))
                {
                    return (T)new DataContractSerializer(typeof(T), elementName.Name, elementName.Namespace).ReadObject(istrm);
                }

                if (useEnvelope)
                {
                    var serializer = new XmlSerializer(typeof(T));
                    return (T)serializer.Deserialize(istrm);
                }
                else
                {
                    var root = new XmlRootAttribute();
                    root.ElementName = elementName.Name;
                    root.Namespace = elementName.Namespace;
                    // A custom root lets the XmlSerializer read an element whose name differs from
                    // the type's own root.
                    root.IsNullable = true;

                    var serializer = new XmlSerializer(typeof(T), root);
                    return (T)serializer.Deserialize(istrm);
                }
            }
        }

        /// <summary>
        /// Updates an object in a collection of extensions.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="extensions">The extensions.</param>
        /// <param name="elementName">The name for the XML element containing the extension.</param>
        /// <param name="value">The value to add to the extensions.</param>
        /// <remarks>
        /// Extensions must be serializable.
        /// </remarks>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static void UpdateExtension<T>(System.Collections.Generic.IDictionary<XmlQualifiedName, byte[]> extensions, XmlQualifiedName elementName, object value)
        {
            if (extensions == null) { throw new ArgumentNullException(nameof(extensions)); }

            // Only a null name falls back to the type's name; an empty name is used as given.
            var useEnvelope = elementName == null || elementName.IsEmpty;

            if (elementName == null)
            {
                elementName = EncodeableFactory.GetXmlName(typeof(T));
            }

            using (var ostrm = new MemoryStream())
            {
                // A null value removes the entry.
                if (value != null)
                {
                    if (!UsesXmlSerialization(typeof(T)))
                    {
                        (useEnvelope ? new DataContractSerializer(typeof(T)) : new DataContractSerializer(typeof(T), elementName.Name, elementName.Namespace)).WriteObject(ostrm, value);
                    }
                    else
                    {
                        using (var writer = new XmlTextWriter(ostrm, null))
                        {
                            writer.Formatting = Formatting.Indented;
                            writer.Indentation = 2;

                            var serializer = useEnvelope
                                ? new XmlSerializer(typeof(T))
                                : new XmlSerializer(typeof(T), new XmlRootAttribute { ElementName = elementName.Name, Namespace = elementName.Namespace, IsNullable = true });
                            serializer.Serialize(writer, value);
                        }
                    }
                }
                // An entry with the same name is replaced.
                if (value == null)
                {
                    extensions.Remove(elementName);
                }
                else
                {
                    extensions[elementName] = ostrm.ToArray();
                }
            }
        }

        private static bool UsesXmlSerialization(Type systemType)
        {
            if (systemType == null)
            {
                return false;
            }

            // The first matching attribute decides; a type with no data contract or XML attribute
            // is treated as a data contract type.
            var attributes = systemType.GetCustomAttributes(true);

            if (attributes != null)
            {
                for (var ii = 0; ii < attributes.Length; ii++)
                {
                    if (attributes[ii] is DataContractAttribute)
                    {
                        return false;
                    }

                    if (attributes[ii] is CollectionDataContractAttribute)
                    {
                        return false;
                    }

                    if (attributes[ii] is XmlTypeAttribute)
                    {
                        return true;
                    }

                    if (attributes[ii] is XmlRootAttribute)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion
        #region Public Functions

        /// <summary>
        /// Performs a match on a string using wildchar characters.
        /// </summary>
        /// <remarks>
        /// Supports the following wildchars * [] !... / ? #
        /// http://man.linuxquestions.org/index.php?query=fnmatch&section=0&manpath=Linux+Man+Pages
        /// </remarks>
        public static bool Match(string target, string pattern, bool caseSensitive)
        {
            // An empty pattern matches everything, even an empty target; a non-empty pattern never
            // matches an empty target.
            if (pattern == null || pattern.Length == 0) { return true; }
            if (target == null || target.Length == 0) { return false; }

            // A whole-string equal match is checked first, so a target that is identical to the
            // pattern matches even when it contains wildcard characters.
            if (caseSensitive)
            {
                if (target == pattern)
                {
                    return true;
                }
            }
            else if (target.ToUpperInvariant() == pattern.ToUpperInvariant())
            {
                return true;
            }

            int s = 0;
            int t = 0;

            while (t < target.Length && s < pattern.Length)
            {
                char p = ConvertCase(pattern[s++], caseSensitive);

                if (s > pattern.Length)
                {
                    return t >= target.Length;
                }

                switch (p)
                {
                    case '*':
                    {
                        while (t < target.Length)
                        {
                            // '*' tries the remaining pattern against every suffix, from the
                            // longest to the shortest, which is exponential in the worst case.
                            if (Match(target.Substring(t++), pattern.Substring(s), caseSensitive))
                            {
                                return true;
                            }
                        }

                        // The last try lets '*' match nothing. "a*" against "a" therefore comes
                        // down to matching the empty pattern.
                        return Match(target, pattern.Substring(s), caseSensitive);
                    }

                    case '?':
                    {
                        if (t >= target.Length)
                        {
                            return false;
                        }

                        if (s >= pattern.Length && t < target.Length-1)
                        {
                            return false;
                        }

                        t++;
                        break;
                    }

                    // '[' takes one target character and checks it against a set such as "[a-c]",
                    // or, after '!', against its complement.
                    case '[':
                    {
                        char c1 = ConvertCase(target[t++], caseSensitive);

                        if (t > target.Length)
                        {
                            return false;
                        }

                        char p1 = '\0';

                        // In a negated set, any match of a single character or a range makes the
                        // whole pattern fail.
                        if (pattern[s] == '!')
                        {
                            s++;

                            char c2 = ConvertCase(pattern[s++], caseSensitive);

                            while (s < pattern.Length)
                            {
                                if (c2 == ']') { break; }

                                if (c2 == '-')
                                {
                                    c2 = ConvertCase(pattern[s], caseSensitive);

                                    if (s > pattern.Length || c2 == ']')
                                    {
                                        return false;
                                    }

                                    if (c1 >= p1 && c1 <= c2)
                                    {
                                        return false;
                                    }
                                }

                                p1 = c2;

                                if (c1 == c2)
                                {
                                    return false;
                                }

                                c2 = ConvertCase(pattern[s++], caseSensitive);
                            }
                        }
                        else
                        {
                            char c2 = ConvertCase(pattern[s++], caseSensitive);

                            while (s < pattern.Length)
                            {
                                if (c2 == ']') { return false; }

                                if (c2 == '-')
                                {
                                    c2 = ConvertCase(pattern[s], caseSensitive);

                                    if (s > pattern.Length || c2 == ']')
                                    {
                                        return false;
                                    }

                                    if (c1 >= p1 && c1 <= c2)
                                    {
                                        break;
                                    }
                                }

                                p1 = c2;

                                if (c1 == c2) { break; }

                                c2 = ConvertCase(pattern[s++], caseSensitive);
                            }

                            while (s < pattern.Length && pattern[s++] != ']') /* wait for end */;
                        }

                        break;
                    }

                    // '#' matches a single decimal digit.
                    case '#':
                    {
                        char t1 = target[t++];

                        if (Char.IsDigit(t1))
                        {
                            continue;
                        }

                        return false;
                    }

                    default:
                    {
                        char t1 = ConvertCase(target[t++], caseSensitive);

                        if (t1 != p)
                        {
                            return false;
                        }

                        if (s >= pattern.Length && t < target.Length - 1)
                        {
                            return false;
                        }

                        break;
                    }
                }
            }

            // Trailing '*' characters may match nothing; otherwise both target and pattern must be
            // used up.
            while (s < pattern.Length && pattern[s] == '*') { s++; }

            return t >= target.Length && s >= pattern.Length;
        }

        /// <summary>
        /// Case is ignored by comparing the upper-invariant form of both characters.
        /// </summary>
        private static char ConvertCase(char c, bool caseSensitive)
        {
            if (!caseSensitive)
            {
                return Char.ToUpperInvariant(c);
            }

            return c;
        }

        /// <summary>
        /// Creates a deep copy of a value.
        /// </summary>
        /// <remarks>
        /// Collections have to be instances of System.Array, or implement IList or IDictionary.
        /// </remarks>
        /// <param name="value">Value to clone.</param>
        /// <returns>
        /// <para>
        /// If the source is null, returns null. 
        /// Primitive types (Byte, ..., UInt64, Boolean, DateTime, String, Guid)  can be immutable and are returned as a shallow copy.
        /// Types implementing ICloneable return a value returned from the IClonable.Clone method.
        /// Collections are deep copied shallow copy by default. Or in case the IList or  IDictionary implementation has a constructor accepting ICollection or IDictionary,
        /// the new collection is constructed based on the old.
        /// Types having a method of the form &lt;T&gt; Clone(T), &lt;T&gt; Clone&lt;T&gt;(Func&lt;T,T>), &lt;T&gt; ShallowCopy(T) or &lt;T&gt; ShallowCopy&lt;T&gt;(Func&lt;T,T>) are cloned by calling the method.
        /// Other objects are returned as shallow copy. To support a new object type, implement the ICloneable interface.
        /// </para>
        /// </returns>
        public static object Clone(object value)
        {
            return TypeUtils.Clone(value);
        }

        /// <summary>
        /// Determines whether the specified objects are equal. Objects are compared using <see cref="Equals(object)"/> method, if implemented. If the objects equality is uncertain, compares the their internal state.
        /// </summary>
        public static bool IsEqual(object value1, object value2)
        {
            return TypeUtils.IsEqual(value1, value2);
        }

        /// <summary>
        /// Gets the default XML reader settings for reading xml files in stack.
        /// </summary>
        /// <returns></returns>
        public static XmlReaderSettings DefaultXmlReaderSettings()
        {
            // DTD processing is prohibited, so a document that holds a DTD throws instead of
            // expanding entities.
            return new XmlReaderSettings {DtdProcessing = DtdProcessing.Prohibit, ValidationType = ValidationType.None};
        }
        #endregion
        #region Private Members

        /// <summary>
        /// The year 1601 is the epoch of the Windows file-time and OPC UA DateTime encoding.
        /// </summary>
        private static readonly DateTime s_TimeBase = new DateTime(1601, 1, 1);
        private static readonly Stopwatch s_stopwatch = new Stopwatch();

        #endregion
    }
}
