using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Helpers for values of the built-in types: deep copy and comparison, conversion between the
    /// built-in types, default values and the checks of a value against a data type.
    /// </summary>
    public static class TypeUtils
    {
        #region Public Fields
        /// <summary>
        /// The UTF8 encoding (without a byte order mark) used for strings on the wire.
        /// </summary>
        public static readonly Encoding UTF8 = new UTF8Encoding(false);
        #endregion

        #region Clone
        /// <summary>
        /// Makes a deep copy of a value. Immutable values are returned as they are; arrays are
        /// copied element by element.
        /// </summary>
        public static object Clone(object value)
        {
            // A null in a nested array stays null in the copy.
            if (value == null)
            {
                return null;
            }

            // Strings are immutable, so the same instance is shared.
            if (value is string)
            {
                return value;
            }

            if (value is Array array)
            {
                Type elementType = array.GetType().GetElementType();

                // Primitive and enum elements hold no references, so the shallow Array.Clone
                // already yields an independent copy.
                if (elementType.IsPrimitive || elementType.IsEnum)
                {
                    return array.Clone();
                }

                int[] lengths = new int[array.Rank];

                for (int ii = 0; ii < lengths.Length; ii++)
                {
                    lengths[ii] = array.GetLength(ii);
                }

                // The copy keeps the source element type and every dimension length, so a
                // string[,] stays a string[,].
                Array copy = Array.CreateInstance(elementType, lengths);

                if (array.Rank == 1)
                {
                    for (int ii = 0; ii < array.Length; ii++)
                    {
                        copy.SetValue(Clone(array.GetValue(ii)), ii);
                    }
                }
                else
                {
                    int[] indexes = new int[array.Rank];

                    for (int ii = 0; ii < array.Length; ii++)
                    {
                        int remainder = ii;

                        // Row-major decomposition of the flat index, last dimension fastest. For
                        // lengths {2,3}, ii = 4 gives indexes[1] = 4 % 3 = 1, then remainder 1, so
                        // indexes[0] = 1 % 2 = 1, which is element [1,1].
                        for (int jj = indexes.Length - 1; jj >= 0; jj--)
                        {
                            indexes[jj] = remainder % lengths[jj];
                            remainder /= lengths[jj];
                        }

                        copy.SetValue(Clone(array.GetValue(indexes)), indexes);
                    }
                }

                return copy;
            }

            if (value is XmlNode node)
            {
                return node.CloneNode(true);
            }

            // Everything that is not a string, array or XML node and implements ICloneable is
            // copied by its own Clone.
            if (value is ICloneable cloneable)
            {
                return cloneable.Clone();
            }

            // value types and other immutable objects.
            return value;
        }
        #endregion

        #region IsEqual
        /// <summary>
        /// Compares two values deeply: arrays and lists element by element, encodeable objects
        /// with IsEqual, variants and data values by their contents.
        /// </summary>
        public static bool IsEqual(object value1, object value2)
        {
            // This also covers both values being null.
            if (Object.ReferenceEquals(value1, value2))
            {
                return true;
            }

            // a null value equals an empty variant.
            if (value1 is Variant v1 && value2 == null)
            {
                return v1.IsNull;
            }

            if (value2 is Variant v2 && value1 == null)
            {
                return v2.IsNull;
            }

            if (value1 == null || value2 == null)
            {
                // a null equals the null value of a built-in type and an empty array.
                return IsNullValue(value1 ?? value2);
            }

            if (value1 is Variant variant1)
            {
                if (value2 is Variant variant2)
                {
                    if (variant1.IsNull || variant2.IsNull)
                    {
                        return variant1.IsNull && variant2.IsNull;
                    }

                    // The TypeInfo must match as well, so an Int32 5 and an Int64 5 wrapped in
                    // variants are unequal.
                    return variant1.TypeInfo.Equals(variant2.TypeInfo) && IsEqual(variant1.Value, variant2.Value);
                }

                return IsEqual(variant1.Value, value2);
            }

            if (value1 is IEncodeable encodeable1)
            {
                IEncodeable encodeable2 = value2 as IEncodeable;
                return encodeable2 != null && encodeable1.IsEqual(encodeable2);
            }

            if (value1 is DataValue dataValue1)
            {
                DataValue dataValue2 = value2 as DataValue;

                if (dataValue2 == null)
                {
                    return false;
                }

                // Timestamps and picoseconds must match exactly as well as the status and the
                // value.
                return dataValue1.StatusCode == dataValue2.StatusCode
                    && dataValue1.SourceTimestamp == dataValue2.SourceTimestamp
                    && dataValue1.SourcePicoseconds == dataValue2.SourcePicoseconds
                    && dataValue1.ServerTimestamp == dataValue2.ServerTimestamp
                    && dataValue1.ServerPicoseconds == dataValue2.ServerPicoseconds
                    && IsEqual(dataValue1.WrappedValue, dataValue2.WrappedValue);
            }

            if (value1 is ExtensionObject extension1)
            {
                ExtensionObject extension2 = value2 as ExtensionObject;

                if (extension2 == null)
                {
                    return false;
                }

                // When either body is encodeable, the TypeIds are not compared; the bodies alone
                // decide.
                if (extension1.Body is IEncodeable || extension2.Body is IEncodeable)
                {
                    return IsEqual(extension1.Body, extension2.Body);
                }

                return IsEqual(extension1.TypeId, extension2.TypeId) && IsEqual(extension1.Body, extension2.Body);
            }

            if (value1 is XmlNode xml1)
            {
                XmlNode xml2 = value2 as XmlNode;
                // XML is compared as text, so a change in whitespace or attribute order makes the
                // nodes unequal.
                return xml2 != null && xml1.OuterXml == xml2.OuterXml;
            }

            if (value1 is Array array1 && value2 is Array array2)
            {
                // Lengths are checked before the loop, so the && loop below stops on both
                // enumerators at the same point.
                if (array1.Rank != array2.Rank || array1.Length != array2.Length)
                {
                    return false;
                }

                for (int ii = 0; ii < array1.Rank; ii++)
                {
                    if (array1.GetLength(ii) != array2.GetLength(ii))
                    {
                        return false;
                    }
                }

                IEnumerator enumerator1 = array1.GetEnumerator();
                IEnumerator enumerator2 = array2.GetEnumerator();

                while (enumerator1.MoveNext() && enumerator2.MoveNext())
                {
                    // Element types are not compared: int[] {1} equals object[] {1}, but int[] {1}
                    // does not equal long[] {1L}, because a boxed int never equals a boxed long.
                    if (!IsEqual(enumerator1.Current, enumerator2.Current))
                    {
                        return false;
                    }
                }

                return true;
            }

            // Strings are excluded because they enumerate as chars. An array and a list with the
            // same elements also meet here and compare equal.
            if (!(value1 is string) && value1 is IEnumerable enumerable1 && !(value2 is string) && value2 is IEnumerable enumerable2)
            {
                IEnumerator enumerator1 = enumerable1.GetEnumerator();
                IEnumerator enumerator2 = enumerable2.GetEnumerator();

                while (true)
                {
                    bool more1 = enumerator1.MoveNext();
                    bool more2 = enumerator2.MoveNext();

                    if (more1 != more2)
                    {
                        return false;
                    }

                    if (!more1)
                    {
                        return true;
                    }

                    if (!IsEqual(enumerator1.Current, enumerator2.Current))
                    {
                        return false;
                    }
                }
            }

            return value1.Equals(value2);
        }
        /// <summary>
        /// Returns true for the values that stand for null: the null node ids, names, texts, XML and
        /// extension objects, and empty arrays or lists.
        /// </summary>
        private static bool IsNullValue(object value)
        {
            switch (value)
            {
                case NodeId nodeId: return NodeId.IsNull(nodeId);
                case ExpandedNodeId expandedNodeId: return NodeId.IsNull(expandedNodeId);
                case QualifiedName qualifiedName: return QualifiedName.IsNull(qualifiedName);
                case LocalizedText localizedText: return localizedText.Text == null && localizedText.Locale == null;
                case XmlString xml: return XmlString.IsNull(xml);
                case ExtensionObject extension: return extension.Body == null && NodeId.IsNull(extension.TypeId);
                case string _: return false;
                case ICollection collection: return collection.Count == 0;
            }

            return false;
        }
        #endregion

        #region Format
        /// <summary>
        /// Formats a value for a trace or a text: arrays and lists as {a|b|c}, null as (null).
        /// </summary>
        public static string Format(IFormatProvider formatProvider, object value)
        {
            StringBuilder buffer = new StringBuilder();
            Format(buffer, formatProvider, value);
            return buffer.ToString();
        }

        private static void Format(StringBuilder buffer, IFormatProvider formatProvider, object value)
        {
            if (value == null)
            {
                buffer.Append("(null)");
                return;
            }

            // Bytes print as hex digits with no separators, so {0x01, 0xAB} gives "01AB". This
            // test comes before IEnumerable so they are not printed as {1|171}.
            if (value is byte[] bytes)
            {
                foreach (byte element in bytes)
                {
                    buffer.AppendFormat(CultureInfo.InvariantCulture, "{0:X2}", element);
                }

                return;
            }

            // XmlNode is enumerable over its children, so it is handled before the list case.
            if (value is XmlNode node)
            {
                buffer.Append(node.OuterXml);
                return;
            }

            // An empty list prints "{}", and null elements print "(null)" inside the braces.
            if (!(value is string) && value is IEnumerable enumerable)
            {
                buffer.Append('{');
                bool first = true;

                foreach (object element in enumerable)
                {
                    if (!first)
                    {
                        buffer.Append('|');
                    }

                    Format(buffer, formatProvider, element);
                    first = false;
                }

                buffer.Append('}');
                return;
            }

            if (value is IFormattable formattable)
            {
                buffer.Append(formattable.ToString(null, formatProvider));
                return;
            }

            buffer.Append(value);
        }
        #endregion

        #region Built-in Types
        /// <summary>
        /// Returns true if the built-in type is numeric.
        /// </summary>
        public static bool IsNumericType(BuiltInType builtInType)
        {
            switch (builtInType)
            {
                case BuiltInType.SByte:
                case BuiltInType.Byte:
                case BuiltInType.Int16:
                case BuiltInType.UInt16:
                case BuiltInType.Int32:
                case BuiltInType.UInt32:
                case BuiltInType.Int64:
                case BuiltInType.UInt64:
                case BuiltInType.Float:
                case BuiltInType.Double:
                // The abstract Number, Integer and UInteger types count as numeric too.
                case BuiltInType.Number:
                case BuiltInType.Integer:
                case BuiltInType.UInteger:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true if a scalar of the built-in type is held by a .NET value type (so it has a
        /// default value other than null).
        /// </summary>
        public static bool IsValueType(BuiltInType builtInType)
        {
            switch (builtInType)
            {
                case BuiltInType.Boolean:
                case BuiltInType.SByte:
                case BuiltInType.Byte:
                case BuiltInType.Int16:
                case BuiltInType.UInt16:
                case BuiltInType.Int32:
                case BuiltInType.UInt32:
                case BuiltInType.Int64:
                case BuiltInType.UInt64:
                case BuiltInType.Float:
                case BuiltInType.Double:
                case BuiltInType.DateTime:
                case BuiltInType.Guid:
                case BuiltInType.StatusCode:
                // Enumeration is held as an Int32. ByteString is not a value type because it is
                // held as a byte[].
                case BuiltInType.Enumeration:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the built-in type a data type is encoded with. The standard data type ids of the
        /// built-in and abstract types equal their BuiltInType value; other types are followed up
        /// their supertypes in the type table.
        /// </summary>
        public static BuiltInType GetBuiltInType(NodeId dataTypeId, ITypeTable typeTree)
        {
            NodeId typeId = dataTypeId;

            while (!NodeId.IsNull(typeId))
            {
                if (typeId.NamespaceIndex == 0 && typeId.IdType == IdType.Numeric)
                {
                    uint id = (uint)typeId.Identifier;

                    // Ids 1 through Enumeration in namespace 0 map straight onto BuiltInType,
                    // including the abstract Number, Integer, UInteger and Enumeration. Id 0 is
                    // excluded, so it never yields Null this way.
                    if (id > 0 && id <= (uint)BuiltInType.Enumeration)
                    {
                        return (BuiltInType)id;
                    }
                }

                // Without a type table only the direct id check is done, so a subtype of a
                // built-in type resolves to Null.
                if (typeTree == null)
                {
                    break;
                }

                // The walk ends when FindSuperType returns a null id, and then the result is
                // BuiltInType.Null.
                typeId = typeTree.FindSuperType(typeId);
            }

            return BuiltInType.Null;
        }

        /// <summary>
        /// Returns the built-in type a data type is encoded with, for the standard built-in types.
        /// </summary>
        public static BuiltInType GetBuiltInType(NodeId dataTypeId)
        {
            return GetBuiltInType(dataTypeId, null);
        }
        #endregion

        #region Default Values
        /// <summary>
        /// Returns the default scalar value of a built-in type, typed with that built-in type.
        /// </summary>
        public static Variant GetDefaultValue(BuiltInType builtInType)
        {
            object value = GetDefaultScalar(builtInType);

            if (value == null)
            {
                return Variant.Null;
            }

            // Enumeration values are held as Int32, so the variant is typed Int32 rather than
            // Enumeration.
            if (builtInType == BuiltInType.Enumeration)
            {
                builtInType = BuiltInType.Int32;
            }

            return new Variant(value, new TypeInfo(builtInType, ValueRanks.Scalar));
        }

        /// <summary>
        /// Returns an empty array of a built-in type with the value rank (one dimension if the
        /// rank allows any).
        /// </summary>
        public static Variant GetDefaultArray(BuiltInType builtInType, int valueRank)
        {
            if (builtInType == BuiltInType.Enumeration)
            {
                builtInType = BuiltInType.Int32;
            }

            // Ranks above one get all-zero lengths: rank 2 gives a 0 x 0 array. Every other rank,
            // including Scalar and Any, gets a one-dimensional empty array.
            if (valueRank > ValueRanks.OneDimension)
            {
                int[] dimensions = new int[valueRank];
                return new Variant(CreateArray(builtInType, dimensions), new TypeInfo(builtInType, valueRank));
            }

            return new Variant(CreateArray(builtInType, new int[] { 0 }), new TypeInfo(builtInType, ValueRanks.OneDimension));
        }

        /// <summary>
        /// Returns the default value of a data type with a value rank: an empty array for arrays,
        /// else the default scalar of the data type's built-in type.
        /// </summary>
        public static object GetDefaultValue(NodeId dataTypeId, int valueRank, ITypeTable typeTree)
        {
            BuiltInType builtInType = GetBuiltInType(dataTypeId, typeTree);

            // These ranks allow a scalar, so the scalar default wins. For types without one, such
            // as String or ByteString, that is null.
            if (valueRank == ValueRanks.Scalar || valueRank == ValueRanks.ScalarOrOneDimension || valueRank == ValueRanks.Any)
            {
                return GetDefaultScalar(builtInType);
            }

            if (builtInType == BuiltInType.Enumeration)
            {
                builtInType = BuiltInType.Int32;
            }

            // Only zero and positive ranks get here. Math.Max turns OneOrMoreDimensions into one
            // empty dimension, and rank 2 gives new int[2], a 0 x 0 array.
            return CreateArray(builtInType, new int[Math.Max(valueRank, 1)]);
        }

        private static object GetDefaultScalar(BuiltInType builtInType)
        {
            switch (builtInType)
            {
                case BuiltInType.Boolean: return false;
                case BuiltInType.SByte: return (sbyte)0;
                case BuiltInType.Byte: return (byte)0;
                case BuiltInType.Int16: return (short)0;
                case BuiltInType.UInt16: return (ushort)0;
                case BuiltInType.Int32: return 0;
                case BuiltInType.Enumeration: return 0;
                case BuiltInType.UInt32: return 0u;
                case BuiltInType.Int64: return 0L;
                case BuiltInType.UInt64: return 0UL;
                case BuiltInType.Float: return 0f;
                case BuiltInType.Double: return 0d;
                case BuiltInType.DateTime: return DateTime.MinValue;
                case BuiltInType.Guid: return Uuid.Empty;
                case BuiltInType.NodeId: return NodeId.Null;
                case BuiltInType.ExpandedNodeId: return ExpandedNodeId.Null;
                case BuiltInType.StatusCode: return new StatusCode(StatusCodes.Good);
                case BuiltInType.QualifiedName: return QualifiedName.Null;
                case BuiltInType.LocalizedText: return LocalizedText.Null;
            }

            return null;
        }

        /// <summary>
        /// Creates an array of the system type that holds the built-in type.
        /// </summary>
        public static Array CreateArray(BuiltInType builtInType, int[] dimensions)
        {
            Type elementType = TypeInfo.GetSystemType(builtInType, ValueRanks.Scalar);
            return Array.CreateInstance(elementType, dimensions);
        }
        #endregion

        #region Data Type Checks
        /// <summary>
        /// Checks that the array dimensions fit the value rank: none given always fits; otherwise
        /// a fixed rank needs one length per dimension, OneOrMoreDimensions at least one, and
        /// ScalarOrOneDimension at most one.
        /// </summary>
        public static bool ValidateArrayDimensions(int valueRank, IList<uint> arrayDimensions)
        {
            if (arrayDimensions == null || arrayDimensions.Count == 0)
            {
                return true;
            }

            switch (valueRank)
            {
                // Any dimensions given for a scalar are a mismatch.
                case ValueRanks.Scalar:
                    return false;

                case ValueRanks.Any:
                case ValueRanks.OneOrMoreDimensions:
                    return true;

                case ValueRanks.ScalarOrOneDimension:
                    return arrayDimensions.Count == 1;
            }

            // A fixed rank needs exactly one length per dimension, so rank 2 with {3} fails. Zero
            // and negative ranks not listed above never match.
            return valueRank > 0 && arrayDimensions.Count == valueRank;
        }

        /// <summary>
        /// Checks a value against a data type and a value rank. Returns the type info of the value
        /// when it is an instance of the data type, else null. A null value fits any data type.
        /// </summary>
        public static TypeInfo IsInstanceOfDataType(object value, NodeId expectedDataTypeId, int expectedValueRank, NamespaceTable namespaceUris, ITypeTable typeTree)
        {
            if (value is Variant variant)
            {
                value = variant.Value;
            }

            if (value == null)
            {
                return TypeInfo.Unknown;
            }

            // From here a null result means "no match", while TypeInfo.Unknown above means a null
            // value that fits any type. Callers must tell the two apart.
            TypeInfo typeInfo = TypeInfo.Construct(value);

            // a byte[] may stand for a Byte array.
            if (typeInfo.BuiltInType == BuiltInType.ByteString && typeInfo.ValueRank == ValueRanks.Scalar)
            {
                BuiltInType expected = GetBuiltInType(expectedDataTypeId, typeTree);

                // This applies only when the expected rank allows an array. A scalar Byte
                // expectation still rejects a byte[].
                if (expected == BuiltInType.Byte && expectedValueRank != ValueRanks.Scalar)
                {
                    return new TypeInfo(BuiltInType.Byte, ValueRanks.OneDimension);
                }
            }

            if (!IsValueRankMatch(typeInfo.ValueRank, expectedValueRank))
            {
                return null;
            }

            BuiltInType expectedType = GetBuiltInType(expectedDataTypeId, typeTree);

            if (IsBuiltInTypeMatch(typeInfo.BuiltInType, expectedType))
            {
                return typeInfo;
            }

            // an array of variants fits when every element fits.
            if (typeInfo.BuiltInType == BuiltInType.Variant && value is Array array)
            {
                foreach (object element in array)
                {
                    object elementValue = (element is Variant v) ? v.Value : element;

                    if (elementValue != null && !IsBuiltInTypeMatch(TypeInfo.Construct(elementValue).BuiltInType, expectedType))
                    {
                        return null;
                    }
                }

                return typeInfo;
            }

            return null;
        }

        private static bool IsValueRankMatch(int actualValueRank, int expectedValueRank)
        {
            switch (expectedValueRank)
            {
                case ValueRanks.Any: return true;
                case ValueRanks.Scalar: return actualValueRank == ValueRanks.Scalar;
                case ValueRanks.ScalarOrOneDimension: return actualValueRank == ValueRanks.Scalar || actualValueRank == ValueRanks.OneDimension;
                // OneOrMoreDimensions accepts any true array rank, one and up, and never a scalar.
                case ValueRanks.OneOrMoreDimensions: return actualValueRank >= ValueRanks.OneDimension;
            }

            // Fixed ranks need an exact match: a 2-D array does not fit rank 1.
            return actualValueRank == expectedValueRank;
        }

        private static bool IsBuiltInTypeMatch(BuiltInType actualType, BuiltInType expectedType)
        {
            if (actualType == expectedType)
            {
                return true;
            }

            switch (expectedType)
            {
                // BaseDataType (and unknown types) accept any value.
                case BuiltInType.Null:
                case BuiltInType.Variant:
                    return true;

                case BuiltInType.Number:
                    return IsNumericType(actualType);

                case BuiltInType.Integer:
                    return actualType == BuiltInType.SByte || actualType == BuiltInType.Int16 || actualType == BuiltInType.Int32 || actualType == BuiltInType.Int64;

                case BuiltInType.UInteger:
                    return actualType == BuiltInType.Byte || actualType == BuiltInType.UInt16 || actualType == BuiltInType.UInt32 || actualType == BuiltInType.UInt64;

                // Enumeration values are carried as Int32, so only Int32 fits.
                case BuiltInType.Enumeration:
                    return actualType == BuiltInType.Int32;
            }

            return false;
        }
        #endregion

        #region Cast
        /// <summary>
        /// Converts a value of a known type info to the target built-in type (arrays and matrices
        /// element by element).
        /// </summary>
        public static object Cast(object source, TypeInfo sourceType, BuiltInType targetType)
        {
            if (source == null)
            {
                return null;
            }

            // When the built-in types already match, the source is returned unchanged, so the
            // caller shares the same instance.
            if (sourceType != null && sourceType.BuiltInType == targetType)
            {
                // a byte string requested as a byte array (and back) needs no conversion.
                return source;
            }

            return Cast(source, targetType);
        }

        /// <summary>
        /// Converts a value to the target built-in type (arrays and matrices element by element).
        /// Throws InvalidCastException when the value cannot be converted.
        /// </summary>
        public static object Cast(object source, BuiltInType targetType)
        {
            if (source == null)
            {
                return null;
            }

            if (source is Variant variant)
            {
                return Cast(variant.Value, targetType);
            }

            if (source is Matrix matrix)
            {
                // Elements are converted and then rebuilt with the original dimensions, so the
                // shape survives the cast.
                Array elements = (Array)Cast(matrix.Elements, targetType);
                return new Matrix(elements, targetType, matrix.Dimensions);
            }

            // a byte string is a scalar.
            if (source is byte[] bytes)
            {
                if (targetType == BuiltInType.ByteString || targetType == BuiltInType.Byte)
                {
                    return bytes;
                }

                // Other targets treat the bytes as one value: a String target gives Base64, and a
                // Guid target needs exactly 16 bytes.
                return CastScalar(bytes, targetType);
            }

            if (source is Array array)
            {
                Type elementType = TypeInfo.GetSystemType(targetType, ValueRanks.Scalar);
                // The result is always one-dimensional with array.Length elements, so a
                // multi-dimensional source comes back flattened in row-major order.
                Array result = Array.CreateInstance(elementType, array.Length);
                int index = 0;

                foreach (object element in array)
                {
                    result.SetValue(CastScalar(element, targetType), index++);
                }

                return result;
            }

            return CastScalar(source, targetType);
        }

        private static object CastScalar(object source, BuiltInType targetType)
        {
            if (source == null)
            {
                return null;
            }

            if (source is Variant variant)
            {
                source = variant.Value;

                if (source == null)
                {
                    return null;
                }
            }

            // Enums become Int32 first, so a String target yields the number as text, such as "3",
            // and not the member name.
            if (source is Enum)
            {
                source = Convert.ToInt32(source, CultureInfo.InvariantCulture);
            }

            // Except when the target is StatusCode, a status code takes part as its raw uint code,
            // so numeric and string targets see the code itself.
            if (source is StatusCode statusCode && targetType != BuiltInType.StatusCode)
            {
                source = statusCode.Code;
            }

            switch (targetType)
            {
                case BuiltInType.Boolean:
                {
                    if (source is string text)
                    {
                        text = text.Trim();

                        // "1" and "0" are checked here; other text is lower-cased first, so "True"
                        // and "TRUE" are accepted by XmlConvert. Anything else throws
                        // FormatException.
                        if (text == "1") return true;
                        if (text == "0") return false;
                        return XmlConvert.ToBoolean(text.ToLowerInvariant());
                    }

                    // Numbers convert as non-zero true and zero false.
                    return Convert.ToBoolean(source, CultureInfo.InvariantCulture);
                }

                // Convert throws OverflowException, not InvalidCastException, for values out of
                // the target's range. A double source is rounded to the nearest even integer, so
                // 2.5 becomes 2 and 3.5 becomes 4.
                case BuiltInType.SByte: return Convert.ToSByte(ToNumber(source), CultureInfo.InvariantCulture);
                case BuiltInType.Byte: return Convert.ToByte(ToNumber(source), CultureInfo.InvariantCulture);
                case BuiltInType.Int16: return Convert.ToInt16(ToNumber(source), CultureInfo.InvariantCulture);
                case BuiltInType.UInt16: return Convert.ToUInt16(ToNumber(source), CultureInfo.InvariantCulture);
                case BuiltInType.Int32:
                case BuiltInType.Enumeration: return Convert.ToInt32(ToNumber(source), CultureInfo.InvariantCulture);
                case BuiltInType.UInt32: return Convert.ToUInt32(ToNumber(source), CultureInfo.InvariantCulture);
                case BuiltInType.Int64: return Convert.ToInt64(ToNumber(source), CultureInfo.InvariantCulture);
                case BuiltInType.UInt64: return Convert.ToUInt64(ToNumber(source), CultureInfo.InvariantCulture);
                case BuiltInType.Float: return Convert.ToSingle(ToNumber(source), CultureInfo.InvariantCulture);
                case BuiltInType.Double: return Convert.ToDouble(ToNumber(source), CultureInfo.InvariantCulture);

                case BuiltInType.String:
                {
                    switch (source)
                    {
                        case string text: return text;
                        case bool value: return XmlConvert.ToString(value);
                        // RoundtripKind keeps the DateTimeKind, so a UTC value keeps its "Z"
                        // suffix.
                        case DateTime value: return XmlConvert.ToString(value, XmlDateTimeSerializationMode.RoundtripKind);
                        // XmlConvert writes infinities as "INF" and "-INF" and keeps the full
                        // round-trip precision.
                        case float value: return XmlConvert.ToString(value);
                        case double value: return XmlConvert.ToString(value);
                        case byte[] value: return Convert.ToBase64String(value);
                        // Only the text is kept; the locale is dropped.
                        case LocalizedText value: return value.Text;
                        case QualifiedName value: return value.ToString();
                        case IFormattable value: return value.ToString(null, CultureInfo.InvariantCulture);
                    }

                    return source.ToString();
                }

                case BuiltInType.DateTime:
                {
                    if (source is DateTime) return source;
                    // Parsed text is converted to UTC.
                    if (source is string text) return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.Utc);
                    break;
                }

                case BuiltInType.Guid:
                {
                    if (source is Uuid) return source;
                    if (source is Guid guid) return new Uuid(guid);
                    if (source is string text) return new Uuid(text);
                    // Byte arrays of any other length fall through to the InvalidCastException
                    // below.
                    if (source is byte[] bytes && bytes.Length == 16) return new Uuid(new Guid(bytes));
                    break;
                }

                case BuiltInType.ByteString:
                {
                    if (source is byte[]) return source;
                    if (source is ByteString byteString) return (byte[])byteString;
                    if (source is Uuid uuid) return uuid.ToByteArray();
                    if (source is Guid guid) return guid.ToByteArray();
                    // Text is read as Base64, the same form the String case writes, and Convert
                    // throws FormatException on invalid input.
                    if (source is string text) return Convert.FromBase64String(text);
                    break;
                }

                case BuiltInType.XmlElement:
                {
                    if (source is XmlString) return source;
                    if (source is XmlElement element) return new XmlString(element);
                    if (source is string text) return new XmlString(text);
                    break;
                }

                case BuiltInType.NodeId:
                {
                    if (source is NodeId) return source;
                    // Absolute expanded ids fall through to the InvalidCastException below.
                    if (source is ExpandedNodeId expandedNodeId && !expandedNodeId.IsAbsolute) return new NodeId(expandedNodeId.IdType, expandedNodeId.Identifier, expandedNodeId.NamespaceIndex);
                    if (source is string text) return NodeId.Parse(text);
                    if (source is uint id) return new NodeId(id);
                    break;
                }

                case BuiltInType.ExpandedNodeId:
                {
                    if (source is ExpandedNodeId) return source;
                    if (source is NodeId nodeId) return new ExpandedNodeId(nodeId.IdType, nodeId.Identifier, nodeId.NamespaceIndex);
                    if (source is string text) return ExpandedNodeId.Parse(text);
                    if (source is uint id) return new ExpandedNodeId(id, (ushort)0);
                    break;
                }

                case BuiltInType.StatusCode:
                {
                    if (source is StatusCode) return source;
                    if (source is uint code) return new StatusCode(code);
                    // Text goes through ToNumber, so hex such as "0x10" is accepted and becomes
                    // code 16.
                    if (source is string text) return new StatusCode(Convert.ToUInt32(ToNumber(text), CultureInfo.InvariantCulture));
                    if (source is IConvertible) return new StatusCode(Convert.ToUInt32(source, CultureInfo.InvariantCulture));
                    break;
                }

                case BuiltInType.QualifiedName:
                {
                    if (source is QualifiedName) return source;
                    if (source is string text) return QualifiedName.Parse(text);
                    break;
                }

                case BuiltInType.LocalizedText:
                {
                    if (source is LocalizedText) return source;
                    if (source is string text) return new LocalizedText(text);
                    break;
                }

                case BuiltInType.ExtensionObject:
                {
                    if (source is ExtensionObject) return source;
                    if (source is IEncodeable encodeable) return new ExtensionObject(encodeable);
                    break;
                }

                case BuiltInType.DataValue:
                {
                    if (source is DataValue) return source;
                    break;
                }

                case BuiltInType.DiagnosticInfo:
                {
                    if (source is DiagnosticInfo) return source;
                    break;
                }

                case BuiltInType.Variant:
                {
                    // The variant is built with no explicit type info.
                    return new Variant(source, (TypeInfo)null);
                }

                // For abstract or unresolved targets the value keeps its own type.
                case BuiltInType.Null:
                case BuiltInType.Number:
                case BuiltInType.Integer:
                case BuiltInType.UInteger:
                {
                    return source;
                }
            }

            // Types without a conversion for the target end up here, for example a DataValue
            // requested as String.
            throw new InvalidCastException(String.Format(CultureInfo.InvariantCulture, "Cannot convert a {0} to {1}.", source.GetType().Name, targetType));
        }

        /// <summary>
        /// Prepares a value for a numeric conversion: text is parsed with the invariant culture
        /// (decimal or 0x hex), booleans become 1 or 0.
        /// </summary>
        private static object ToNumber(object source)
        {
            if (source is string text)
            {
                text = text.Trim();

                if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                {
                    // Hex text is read as UInt64, so it cannot give a negative value: "0xFF"
                    // becomes 255UL, and a later Convert.ToSByte throws OverflowException instead
                    // of returning -1.
                    return UInt64.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                }

                // Int64 is tried first and UInt64 second, so "18446744073709551615" still parses
                // as an integer. Only text that is neither, such as "1.5", falls through to
                // Double.Parse, which throws FormatException on anything else.
                if (Int64.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long integer))
                {
                    return integer;
                }

                if (UInt64.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out ulong unsignedInteger))
                {
                    return unsignedInteger;
                }

                return Double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            if (source is bool value)
            {
                // Booleans map to 1 and 0 so they can reach every numeric type.
                return value ? 1 : 0;
            }

            // Non-convertible values are rejected here as InvalidCastException before Convert is
            // called.
            if (!(source is IConvertible))
            {
                throw new InvalidCastException(String.Format(CultureInfo.InvariantCulture, "Cannot convert a {0} to a number.", source.GetType().Name));
            }

            return source;
        }
        #endregion
    }
}
