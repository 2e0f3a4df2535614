using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The OPC UA type of a value: its built-in type and its value rank (not the reflection type
    /// of the same name).
    /// </summary>
    public class TypeInfo : IFormattable
    {
        #region Constructors
        /// <summary>
        /// Creates an unknown type info (Null, scalar).
        /// </summary>
        public TypeInfo()
        {
            // Unknown is built from this constructor, so callers detect an unmapped type by
            // BuiltInType == Null.
            m_builtInType = BuiltInType.Null;
            m_valueRank = ValueRanks.Scalar;
        }

        /// <summary>
        /// Creates a type info with a built-in type and a value rank.
        /// </summary>
        public TypeInfo(BuiltInType builtInType, int valueRank)
        {
            // The pair is stored as given, with no check that the rank is valid.
            m_builtInType = builtInType;
            m_valueRank = valueRank;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The built-in type.
        /// </summary>
        public BuiltInType BuiltInType => m_builtInType;

        /// <summary>
        /// The value rank (see <see cref="ValueRanks"/>).
        /// </summary>
        public int ValueRank => m_valueRank;

        /// <summary>
        /// A type info for a value of unknown type.
        /// </summary>
        public static TypeInfo Unknown => s_unknown;
        #endregion

        #region Construct
        /// <summary>
        /// Returns the type info of a value from its runtime type; null gives <see cref="Unknown"/>.
        /// </summary>
        public static TypeInfo Construct(object value)
        {
            // A null value has no runtime type, so it maps to Unknown rather than throwing.
            if (value == null)
            {
                return Unknown;
            }

            // A Matrix carries its own type info, dimensions included, so that info is used
            // instead of its runtime type.
            if (value is Matrix matrix)
            {
                return matrix.TypeInfo;
            }

            TypeInfo typeInfo = Construct(value.GetType());

            // a multi-dimensional array keeps its rank.
            if (value is Array array && array.Rank > 1 && typeInfo.BuiltInType != BuiltInType.Null)
            {
                return new TypeInfo(typeInfo.BuiltInType, array.Rank);
            }

            return typeInfo;
        }

        /// <summary>
        /// Returns the type info of a system type; a type with no OPC UA mapping gives
        /// <see cref="Unknown"/>.
        /// </summary>
        public static TypeInfo Construct(Type systemType)
        {
            if (systemType == null)
            {
                return Unknown;
            }

            // The scalar mapping is tried first, so a mapped type is never treated as a collection
            // even if it implements IList<T>. byte[] becomes a ByteString scalar here.
            BuiltInType builtInType = GetBuiltInType(systemType);

            if (builtInType != BuiltInType.Null)
            {
                return new TypeInfo(builtInType, ValueRanks.Scalar);
            }

            Type elementType = null;
            // This default applies to List<T> and IList<T> types. Arrays replace it with their own
            // rank below.
            int rank = ValueRanks.OneDimension;

            if (systemType.IsArray)
            {
                elementType = systemType.GetElementType();
                // For example, int[] gives rank 1 and int[,] gives rank 2.
                rank = systemType.GetArrayRank();
            }
            else
            {
                // lists and collections of one element type are one-dimensional arrays.
                for (Type type = systemType; type != null && type != typeof(object); type = type.BaseType)
                {
                    // Walking up the base types also catches classes derived from List<T>. The
                    // walk stops at object.
                    if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        elementType = type.GetGenericArguments()[0];
                        break;
                    }
                }

                if (elementType == null)
                {
                    // This runs only when no List<T> base was found. The first IList<T> interface
                    // found supplies the element type.
                    foreach (Type itf in systemType.GetInterfaces())
                    {
                        if (itf.IsGenericType && itf.GetGenericTypeDefinition() == typeof(IList<>))
                        {
                            elementType = itf.GetGenericArguments()[0];
                            break;
                        }
                    }
                }
            }

            // Any other type maps to Unknown. For example, HashSet<int> has no List<T> base and no
            // IList<T> interface.
            if (elementType == null)
            {
                return Unknown;
            }

            // a byte[] is a scalar ByteString, byte[][] is an array of them.
            if (elementType == typeof(byte) && systemType == typeof(byte[]))
            {
                return Scalars.ByteString;
            }

            // Element types go through the same scalar mapping. For example, byte[][] gives a
            // ByteString array and List<SomeEnum> gives an Int32 array.
            builtInType = GetBuiltInType(elementType);

            if (builtInType == BuiltInType.Null)
            {
                // An object element means any value, so object[] and List<object> become Variant
                // arrays. Any other unmapped element makes the whole type Unknown. For example,
                // int[][] is Unknown because int[] has no scalar mapping.
                if (elementType == typeof(object))
                {
                    builtInType = BuiltInType.Variant;
                }
                else
                {
                    return Unknown;
                }
            }

            return new TypeInfo(builtInType, rank);
        }

        /// <summary>
        /// Maps a scalar system type to a built-in type (Null if there is no mapping).
        /// </summary>
        private static BuiltInType GetBuiltInType(Type systemType)
        {
            // Enums are checked before the dictionary, so every enum maps to Int32 whatever its
            // underlying type.
            if (systemType.IsEnum)
            {
                return BuiltInType.Int32;
            }

            // Keys are matched exactly. Subclasses reach the IsAssignableFrom checks below.
            if (s_systemTypes.TryGetValue(systemType, out BuiltInType builtInType))
            {
                return builtInType;
            }

            // IEncodeable is checked before XmlElement and NodeId, so a type that is both maps to
            // ExtensionObject.
            if (typeof(IEncodeable).IsAssignableFrom(systemType))
            {
                return BuiltInType.ExtensionObject;
            }

            if (typeof(XmlElement).IsAssignableFrom(systemType))
            {
                return BuiltInType.XmlElement;
            }

            // This catches subclasses of NodeId. NodeId itself is already found in the dictionary.
            if (typeof(NodeId).IsAssignableFrom(systemType))
            {
                return BuiltInType.NodeId;
            }

            return BuiltInType.Null;
        }

        /// <summary>
        /// Returns the system type used to hold a value of the built-in type with the value rank.
        /// </summary>
        public static Type GetSystemType(BuiltInType builtInType, int valueRank)
        {
            Type elementType;

            // This is not the inverse of Construct in every case: Guid gives Uuid, XmlElement
            // gives XmlString, ByteString gives byte[], and Enumeration gives int. Unlisted
            // built-in types, Null included, give object.
            switch (builtInType)
            {
                case BuiltInType.Boolean: elementType = typeof(bool); break;
                case BuiltInType.SByte: elementType = typeof(sbyte); break;
                case BuiltInType.Byte: elementType = typeof(byte); break;
                case BuiltInType.Int16: elementType = typeof(short); break;
                case BuiltInType.UInt16: elementType = typeof(ushort); break;
                case BuiltInType.Int32: elementType = typeof(int); break;
                case BuiltInType.Enumeration: elementType = typeof(int); break;
                case BuiltInType.UInt32: elementType = typeof(uint); break;
                case BuiltInType.Int64: elementType = typeof(long); break;
                case BuiltInType.UInt64: elementType = typeof(ulong); break;
                case BuiltInType.Float: elementType = typeof(float); break;
                case BuiltInType.Double: elementType = typeof(double); break;
                case BuiltInType.String: elementType = typeof(string); break;
                case BuiltInType.DateTime: elementType = typeof(DateTime); break;
                case BuiltInType.Guid: elementType = typeof(Uuid); break;
                case BuiltInType.ByteString: elementType = typeof(byte[]); break;
                case BuiltInType.XmlElement: elementType = typeof(XmlString); break;
                case BuiltInType.NodeId: elementType = typeof(NodeId); break;
                case BuiltInType.ExpandedNodeId: elementType = typeof(ExpandedNodeId); break;
                case BuiltInType.StatusCode: elementType = typeof(StatusCode); break;
                case BuiltInType.QualifiedName: elementType = typeof(QualifiedName); break;
                case BuiltInType.LocalizedText: elementType = typeof(LocalizedText); break;
                case BuiltInType.ExtensionObject: elementType = typeof(ExtensionObject); break;
                case BuiltInType.DataValue: elementType = typeof(DataValue); break;
                case BuiltInType.Variant: elementType = typeof(Variant); break;
                case BuiltInType.DiagnosticInfo: elementType = typeof(DiagnosticInfo); break;
                default: elementType = typeof(object); break;
            }

            if (valueRank == ValueRanks.Scalar)
            {
                return elementType;
            }

            // Every rank other than Scalar, up to OneDimension, gives a one-dimensional array.
            // MakeArrayType() gives the vector type such as int[]. MakeArrayType(1) would give a
            // distinct rank-1 type that is not int[].
            if (valueRank <= ValueRanks.OneDimension)
            {
                return elementType.MakeArrayType();
            }

            // For example, Double with rank 2 gives double[,].
            return elementType.MakeArrayType(valueRank);
        }
        #endregion

        #region Standard Type Infos
        /// <summary>
        /// The type infos of the scalar built-in types.
        /// </summary>
        public static class Scalars
        {
            public static readonly TypeInfo Boolean = new TypeInfo(BuiltInType.Boolean, ValueRanks.Scalar);
            public static readonly TypeInfo SByte = new TypeInfo(BuiltInType.SByte, ValueRanks.Scalar);
            public static readonly TypeInfo Byte = new TypeInfo(BuiltInType.Byte, ValueRanks.Scalar);
            public static readonly TypeInfo Int16 = new TypeInfo(BuiltInType.Int16, ValueRanks.Scalar);
            public static readonly TypeInfo UInt16 = new TypeInfo(BuiltInType.UInt16, ValueRanks.Scalar);
            public static readonly TypeInfo Int32 = new TypeInfo(BuiltInType.Int32, ValueRanks.Scalar);
            public static readonly TypeInfo UInt32 = new TypeInfo(BuiltInType.UInt32, ValueRanks.Scalar);
            public static readonly TypeInfo Int64 = new TypeInfo(BuiltInType.Int64, ValueRanks.Scalar);
            public static readonly TypeInfo UInt64 = new TypeInfo(BuiltInType.UInt64, ValueRanks.Scalar);
            public static readonly TypeInfo Float = new TypeInfo(BuiltInType.Float, ValueRanks.Scalar);
            public static readonly TypeInfo Double = new TypeInfo(BuiltInType.Double, ValueRanks.Scalar);
            public static readonly TypeInfo String = new TypeInfo(BuiltInType.String, ValueRanks.Scalar);
            public static readonly TypeInfo DateTime = new TypeInfo(BuiltInType.DateTime, ValueRanks.Scalar);
            public static readonly TypeInfo Guid = new TypeInfo(BuiltInType.Guid, ValueRanks.Scalar);
            public static readonly TypeInfo ByteString = new TypeInfo(BuiltInType.ByteString, ValueRanks.Scalar);
            public static readonly TypeInfo XmlElement = new TypeInfo(BuiltInType.XmlElement, ValueRanks.Scalar);
            public static readonly TypeInfo NodeId = new TypeInfo(BuiltInType.NodeId, ValueRanks.Scalar);
            public static readonly TypeInfo ExpandedNodeId = new TypeInfo(BuiltInType.ExpandedNodeId, ValueRanks.Scalar);
            public static readonly TypeInfo StatusCode = new TypeInfo(BuiltInType.StatusCode, ValueRanks.Scalar);
            public static readonly TypeInfo QualifiedName = new TypeInfo(BuiltInType.QualifiedName, ValueRanks.Scalar);
            public static readonly TypeInfo LocalizedText = new TypeInfo(BuiltInType.LocalizedText, ValueRanks.Scalar);
            public static readonly TypeInfo ExtensionObject = new TypeInfo(BuiltInType.ExtensionObject, ValueRanks.Scalar);
            public static readonly TypeInfo DataValue = new TypeInfo(BuiltInType.DataValue, ValueRanks.Scalar);
            public static readonly TypeInfo Variant = new TypeInfo(BuiltInType.Variant, ValueRanks.Scalar);
            public static readonly TypeInfo DiagnosticInfo = new TypeInfo(BuiltInType.DiagnosticInfo, ValueRanks.Scalar);
        }

        /// <summary>
        /// The type infos of the one-dimensional arrays of the built-in types.
        /// </summary>
        public static class Arrays
        {
            public static readonly TypeInfo Boolean = new TypeInfo(BuiltInType.Boolean, ValueRanks.OneDimension);
            public static readonly TypeInfo SByte = new TypeInfo(BuiltInType.SByte, ValueRanks.OneDimension);
            public static readonly TypeInfo Byte = new TypeInfo(BuiltInType.Byte, ValueRanks.OneDimension);
            public static readonly TypeInfo Int16 = new TypeInfo(BuiltInType.Int16, ValueRanks.OneDimension);
            public static readonly TypeInfo UInt16 = new TypeInfo(BuiltInType.UInt16, ValueRanks.OneDimension);
            public static readonly TypeInfo Int32 = new TypeInfo(BuiltInType.Int32, ValueRanks.OneDimension);
            public static readonly TypeInfo UInt32 = new TypeInfo(BuiltInType.UInt32, ValueRanks.OneDimension);
            public static readonly TypeInfo Int64 = new TypeInfo(BuiltInType.Int64, ValueRanks.OneDimension);
            public static readonly TypeInfo UInt64 = new TypeInfo(BuiltInType.UInt64, ValueRanks.OneDimension);
            public static readonly TypeInfo Float = new TypeInfo(BuiltInType.Float, ValueRanks.OneDimension);
            public static readonly TypeInfo Double = new TypeInfo(BuiltInType.Double, ValueRanks.OneDimension);
            public static readonly TypeInfo String = new TypeInfo(BuiltInType.String, ValueRanks.OneDimension);
            public static readonly TypeInfo DateTime = new TypeInfo(BuiltInType.DateTime, ValueRanks.OneDimension);
            public static readonly TypeInfo Guid = new TypeInfo(BuiltInType.Guid, ValueRanks.OneDimension);
            public static readonly TypeInfo ByteString = new TypeInfo(BuiltInType.ByteString, ValueRanks.OneDimension);
            public static readonly TypeInfo XmlElement = new TypeInfo(BuiltInType.XmlElement, ValueRanks.OneDimension);
            public static readonly TypeInfo NodeId = new TypeInfo(BuiltInType.NodeId, ValueRanks.OneDimension);
            public static readonly TypeInfo ExpandedNodeId = new TypeInfo(BuiltInType.ExpandedNodeId, ValueRanks.OneDimension);
            public static readonly TypeInfo StatusCode = new TypeInfo(BuiltInType.StatusCode, ValueRanks.OneDimension);
            public static readonly TypeInfo QualifiedName = new TypeInfo(BuiltInType.QualifiedName, ValueRanks.OneDimension);
            public static readonly TypeInfo LocalizedText = new TypeInfo(BuiltInType.LocalizedText, ValueRanks.OneDimension);
            public static readonly TypeInfo ExtensionObject = new TypeInfo(BuiltInType.ExtensionObject, ValueRanks.OneDimension);
            public static readonly TypeInfo DataValue = new TypeInfo(BuiltInType.DataValue, ValueRanks.OneDimension);
            public static readonly TypeInfo Variant = new TypeInfo(BuiltInType.Variant, ValueRanks.OneDimension);
            public static readonly TypeInfo DiagnosticInfo = new TypeInfo(BuiltInType.DiagnosticInfo, ValueRanks.OneDimension);
        }
        #endregion

        #region Overridden Methods
        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (obj is TypeInfo typeInfo)
            {
                // Equality is by value on both fields, so new TypeInfo(BuiltInType.Boolean,
                // ValueRanks.Scalar) equals Scalars.Boolean. The == operator is not overloaded, so
                // it still compares references.
                return typeInfo.m_builtInType == m_builtInType && typeInfo.m_valueRank == m_valueRank;
            }

            return false;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // The hash uses the same two fields as Equals, so equal infos hash equally. For
            // example, a built-in type value of 6 with rank 1 hashes to 0x600 ^ 1 = 1537. With
            // rank -1 the XOR flips every bit, giving -1537.
            return ((int)m_builtInType << 8) ^ m_valueRank;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <inheritdoc/>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Only a null format is accepted. Any other format string throws FormatException.
            if (format != null)
            {
                throw new FormatException(String.Format("Invalid format string: '{0}'.", format));
            }

            // Every rank of zero or more prints a single "[]", so the number of dimensions is not
            // shown: Double with rank 2 prints "Double[]". Negative ranks print the bare name.
            if (m_valueRank >= 0)
            {
                return String.Format(formatProvider, "{0}[]", m_builtInType);
            }

            return m_builtInType.ToString();
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Both fields are readonly, so an instance never changes. That is what lets Unknown,
        /// Scalars and Arrays be shared.
        /// </summary>
        private readonly BuiltInType m_builtInType;
        private readonly int m_valueRank;

        private static readonly TypeInfo s_unknown = new TypeInfo();

        /// <summary>
        /// Guid and Uuid both map to Guid, and byte[] and ByteString both map to ByteString.
        /// GetSystemType returns only one of each pair.
        /// </summary>
        private static readonly Dictionary<Type, BuiltInType> s_systemTypes = new Dictionary<Type, BuiltInType>()
        {
            { typeof(bool), BuiltInType.Boolean },
            { typeof(sbyte), BuiltInType.SByte },
            { typeof(byte), BuiltInType.Byte },
            { typeof(short), BuiltInType.Int16 },
            { typeof(ushort), BuiltInType.UInt16 },
            { typeof(int), BuiltInType.Int32 },
            { typeof(uint), BuiltInType.UInt32 },
            { typeof(long), BuiltInType.Int64 },
            { typeof(ulong), BuiltInType.UInt64 },
            { typeof(float), BuiltInType.Float },
            { typeof(double), BuiltInType.Double },
            { typeof(string), BuiltInType.String },
            { typeof(DateTime), BuiltInType.DateTime },
            { typeof(Guid), BuiltInType.Guid },
            { typeof(Uuid), BuiltInType.Guid },
            { typeof(byte[]), BuiltInType.ByteString },
            { typeof(ByteString), BuiltInType.ByteString },
            { typeof(XmlString), BuiltInType.XmlElement },
            { typeof(NodeId), BuiltInType.NodeId },
            { typeof(ExpandedNodeId), BuiltInType.ExpandedNodeId },
            { typeof(StatusCode), BuiltInType.StatusCode },
            { typeof(QualifiedName), BuiltInType.QualifiedName },
            { typeof(LocalizedText), BuiltInType.LocalizedText },
            { typeof(ExtensionObject), BuiltInType.ExtensionObject },
            { typeof(DataValue), BuiltInType.DataValue },
            { typeof(Variant), BuiltInType.Variant },
            { typeof(DiagnosticInfo), BuiltInType.DiagnosticInfo },
        };
        #endregion
    }
}
