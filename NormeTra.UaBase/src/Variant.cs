using System;
using System.Text;
using System.Collections;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace NormeTra.UaBase
{
	/// <summary>
	/// The union of valid values for an Attribute.
	/// </summary>
	[DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public readonly struct Variant : IFormattable, ICloneable
	{
		#region Private Members
		
		// Holds the value.
		private readonly object m_value;

		// Holds the type information.
		private readonly TypeInfo m_typeInfo;
		#endregion
		
		#region Constructors
		/// <summary>
		/// Constructs a Variant from an arbitrary value.
		/// </summary>
		/// <param name="source">The source to be wrapped in a Variant object.</param>
		/// <param name="info">The type info.</param>
        public Variant(object source, TypeInfo info)
        :
            this(info, source)
        {
		}

		/// <summary>
		/// Constructs a Variant from an arbitrary value; the type is taken from the value.
		/// </summary>
		/// <param name="source">The source to be wrapped in a Variant object.</param>
		public Variant(object source) : this(source, (TypeInfo)null) { }

		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(bool source) : this(TypeInfo.Scalars.Boolean, source) { }
									
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<bool> source) : this(TypeInfo.Arrays.Boolean, source) {}
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(sbyte source) : this(TypeInfo.Scalars.SByte, source) { }
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<sbyte> source) : this(TypeInfo.Arrays.SByte, source) {}
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(byte source) : this(TypeInfo.Scalars.Byte, source) { }
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<byte> source) : this(TypeInfo.Scalars.ByteString, source) {}
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(short source) : this(TypeInfo.Scalars.Int16, source) { }
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<short> source) : this(TypeInfo.Arrays.Int16, source) {}
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(ushort source) : this(TypeInfo.Scalars.UInt16, source) { }
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<ushort> source) : this(TypeInfo.Arrays.UInt16, source) {}
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(int source) : this(TypeInfo.Scalars.Int32, source) { }
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<int> source) : this(TypeInfo.Arrays.Int32, source) {}
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(uint source) : this(TypeInfo.Scalars.UInt32, source) { }
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<uint> source) : this(TypeInfo.Arrays.UInt32, source) {}
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(long source) : this(TypeInfo.Scalars.Int64, source) { }
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<long> source) : this(TypeInfo.Arrays.Int64, source) {}
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(ulong source) : this(TypeInfo.Scalars.UInt64, source) { }
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<ulong> source) : this(TypeInfo.Arrays.UInt64, source) {}
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(float source) : this(TypeInfo.Scalars.Float, source) { }
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<float> source) : this(TypeInfo.Arrays.Float, source) {}
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(double source) : this(TypeInfo.Scalars.Double, source) { }
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<double> source) : this(TypeInfo.Arrays.Double, source) {}
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(DateTime source) : this(TypeInfo.Scalars.DateTime, source) { }
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<DateTime> source) : this(TypeInfo.Arrays.DateTime, source) {}

		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(Guid source) : this(TypeInfo.Scalars.Guid, source) { }
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<Guid> source) : this(TypeInfo.Arrays.Guid, source) {}
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(Uuid source) : this(TypeInfo.Scalars.Guid, source) { }
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<Uuid> source) : this(TypeInfo.Arrays.Guid, source) {}
			
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(string source) : this(TypeInfo.Scalars.String, source) { }
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<string> source) : this(TypeInfo.Arrays.String, source) {}
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<byte[]> source) : this(TypeInfo.Arrays.ByteString, source) {}
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(QualifiedName source) : this(TypeInfo.Scalars.QualifiedName, source) { }
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<QualifiedName> source) : this(TypeInfo.Arrays.QualifiedName, source) {}
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(LocalizedText source) : this(TypeInfo.Scalars.LocalizedText, source) { }
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<LocalizedText> source) : this(TypeInfo.Arrays.LocalizedText, source) {}
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(NodeId source) : this(TypeInfo.Scalars.NodeId, source) { }
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<NodeId> source) : this(TypeInfo.Arrays.NodeId, source) {}
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(ExpandedNodeId source) : this(TypeInfo.Scalars.ExpandedNodeId, source) { }
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<ExpandedNodeId> source) : this(TypeInfo.Arrays.ExpandedNodeId, source) {}
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(StatusCode source) : this(TypeInfo.Scalars.StatusCode, source) { }
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<StatusCode> source) : this(TypeInfo.Arrays.StatusCode, source) {}
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(XmlString source) : this(TypeInfo.Scalars.XmlElement, source) { }
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<XmlString> source) : this(TypeInfo.Arrays.XmlElement, source) {}
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEncodeable source) : this(TypeInfo.Scalars.ExtensionObject, source) { }
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<IEncodeable> source) : this(TypeInfo.Arrays.ExtensionObject, source) {}
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(ExtensionObject source) : this(TypeInfo.Scalars.ExtensionObject, source) { }
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<ExtensionObject> source) : this(TypeInfo.Arrays.ExtensionObject, source) {}
		
		/// <summary>
		/// The Variant constructor.
		/// </summary>
		/// <param name="source">the source.</param>
		public Variant(IEnumerable<Variant> source) : this(TypeInfo.Arrays.Variant, source) {}

		/// <summary>
		/// Initializes the variant and normalizes the value.
		/// </summary>
		/// <param name="typeInfo">The type info.</param>
		/// <param name="value">The value.</param>
		/// <param name="withoutTypeNormalization">If true the type info is used as given.</param>
		private Variant(TypeInfo typeInfo, object value, bool withoutTypeNormalization = false)
		{
			// unwrap nested variants.
			if (value is Variant variant)
			{
				// An inner Variant replaces both the value and the type info passed by the caller,
				// so wrapping never nests and the outer type info is discarded.
				value = variant.Value;
				typeInfo = variant.TypeInfo;
			}

			// A null type info means the type is inferred from the runtime value; Variant.Null
			// reaches this branch with a null value.
			if (typeInfo == null)
			{
				typeInfo = TypeInfo.Construct(value);
			}
			else if (!withoutTypeNormalization)
			{
				// Normalization of the type info is skipped when withoutTypeNormalization is true,
				// which keeps a Byte array typed as an array rather than a ByteString.
				BuiltInType builtInType = typeInfo.BuiltInType;

				// A one-dimensional Byte type is stored as a scalar ByteString, so a byte array
				// round-trips as a byte string unless FromByteArray bypasses this step.
				if (builtInType == BuiltInType.Byte)
				{
					// arrays of bytes are stored as byte strings.
					if (typeInfo.ValueRank == ValueRanks.OneDimension)
					{
						typeInfo = TypeInfo.Scalars.ByteString;
					}
				}
				else if (builtInType == BuiltInType.Number || builtInType == BuiltInType.Integer || builtInType == BuiltInType.UInteger)
				{
					// abstract types are replaced by the type of the value.
					typeInfo = TypeInfo.Construct(value);
				}
			}

			// The type info is stored before the value is normalized, and Normalize uses the same
			// type info, so both fields always agree on the built-in type and rank.
			m_typeInfo = typeInfo;
			m_value = Normalize(typeInfo, value);
		}
		#endregion
		
		#region Public Properties
			
		/// <summary>
		/// Returns the type information for the contained value.
		/// </summary>
		/// <value>
		/// The type of the instance.
		/// </value>
		public TypeInfo TypeInfo => m_typeInfo ?? TypeInfo.Unknown;
		
		/// <summary>
		/// Gets the value held within the parameter.
		/// </summary>
		/// <value>The value.</value>
		public object Value => m_value;
		
		/// <summary>
		/// Creates a clone of the object.
		/// </summary>
		/// <returns>The clone</returns>
		public object Clone()
		{
			// this object is immutable so no copying is necessary.
			return this;
		}
		#endregion
		
		#region IFormattable Members
		
		/// <summary>
		/// Returns a string that represents the object.
		/// </summary>
		/// <param name="format">The format string.</param>
		/// <param name="formatProvider">The culture info used to format the string.</param>
		/// <returns>A string that represents the object.</returns>
		public string ToString(string format, IFormatProvider formatProvider)
        {
			// Only a null or empty format string is accepted; any other format throws
			// FormatException.
			if (!string.IsNullOrEmpty(format))
			{
				throw new FormatException();
			}

			return Format(formatProvider);
		}

		/// <summary>
		/// Returns the formatted string. 
		/// </summary>
		/// <param name="formatProvider">The format provider.</param>
		/// <returns></returns>
		public string Format(IFormatProvider formatProvider)
		{
			var buffer = new StringBuilder();
			Format(buffer, m_value, formatProvider);
			return buffer.ToString();
        }
		
		/// <summary>
		/// Formats the specified buffer.
		/// </summary>
		/// <param name="buffer">The buffer.</param>
		/// <param name="value">The value.</param>
		/// <param name="formatProvider">The format provider.</param>
		private void Format(StringBuilder buffer, object value, IFormatProvider formatProvider)
		{
			if (value == null)
			{
				buffer.Append("(null)");
				return;
			}
			
			// The type info is rebuilt from each runtime value, so nested array elements are
			// formatted by their own type, not by the variant's type info.
			var typeInfo = TypeInfo.Construct(value);

			// format the byte string.
			if (typeInfo.BuiltInType == BuiltInType.ByteString && typeInfo.ValueRank < 0)
			{
				// A scalar byte string is held as byte[] after normalization, so it is cast back
				// to ByteString for display.
				buffer.AppendFormat(formatProvider, "{0}", (ByteString)(byte[])value);
				return;
			}
						
			// format the xml string.
			if (typeInfo.BuiltInType == BuiltInType.XmlElement && typeInfo.ValueRank < 0)
			{
				var xml = (XmlString)value;
				buffer.AppendFormat(formatProvider, "{0}", xml);
				return;
			}
						
			// format dates.
			if (typeInfo.BuiltInType == BuiltInType.DateTime && typeInfo.ValueRank < 0)
			{
				var datetime = (DateTime)value;
				
				// format the minimum date value.
				if (datetime == DateTime.MinValue)
				{
					buffer.Append("MinDate");
					return;
				}
				
				// format the maximum date value.
				if (datetime == DateTime.MaxValue)
				{
					buffer.Append("MaxDate");
					return;
				}
				
				// format the date itself.
				buffer.AppendFormat(formatProvider, "{0:yyyy-MM-dd HH:mm:ss.fff}", datetime);
				return;
			}
			
			// format an array.
			var array = value as Array;

			// One-dimensional arrays are written as braces with elements separated by a bar, for
			// example {1|2|3}; an empty array gives {}.
			if (array != null && typeInfo.ValueRank <= 1)
			{
				buffer.Append("{");

				if (array.Length > 0)
				{
					Format(buffer, array.GetValue(0), formatProvider);
				}

				for (int ii = 1; ii < array.Length; ii++)
				{
					buffer.Append("|");
					Format(buffer, array.GetValue(ii), formatProvider);
				}

				buffer.Append("}");
				return;
			}

			// Matrix values and all other types fall back to their own string conversion through
			// the format provider.
			buffer.AppendFormat(formatProvider, "{0}", value);
		}
		#endregion
		
		#region Public Methods
		/// <summary>
		/// Gets the data type.
		/// </summary>
		/// <value>The type of the built in.</value>
		public BuiltInType DataType => m_typeInfo != null ? m_typeInfo.BuiltInType : BuiltInType.Null;

		/// <summary>
		/// A variant without type info reports the scalar rank.
		/// </summary>
		public int ValueRank => m_typeInfo != null ? m_typeInfo.ValueRank : ValueRanks.Scalar;

		/// <summary>
		/// Returns true if the Variant represents a null value.
		/// </summary>
		public bool IsNull => m_value == null;

		/// <summary>
		/// Returns true if the Variant represents an array.
		/// </summary>
		public bool IsArray => m_typeInfo != null && m_typeInfo.ValueRank >= 0;

		/// <summary>
		/// Returns true if the Variant represents a matrix.
		/// </summary>
		public bool IsMatrix => m_typeInfo != null && m_typeInfo.ValueRank > ValueRanks.OneDimension;
		
		/// <summary>
		/// Gets the array length.
		/// </summary>
		/// <value>The length of the array.</value>
		public int ArrayLength
		{
			get
			{
				// A Matrix reports its flattened element count, and a non-array value returns the
				// scalar rank value rather than zero.
				Array array = m_value as Array;

				if (array == null)
				{
					var matrix = m_value as Matrix;

					if (matrix == null)
					{
						return ValueRanks.Scalar;
					}

					return matrix.Elements.Length;
				}

				// The length is the product of all dimensions, for example 12 for a 3x4 array, and
				// 0 if any dimension is 0.
				int length = 1;

				for (int ii = 0; ii < array.Rank; ii++)
				{
					length *= array.GetLength(ii);
				}

				return length;
			}
		}

		/// <summary>
		/// Gets the dimensions.
		/// </summary>
		/// <value>The dimensions.</value>
		public int[] Dimensions
		{
			get
			{
				Array array = m_value as Array;

				if (array == null)
				{
					var matrix = m_value as Matrix;

					if (matrix == null)
					{
						// A scalar value has no dimensions and yields null.
						return null;
					}

					return matrix.Dimensions;
				}

				// The returned array is created on each call, so callers can change it without
				// affecting the variant.
				int[] dimensions = new int[array.Rank];
					
				for (int ii = 0; ii < dimensions.Length; ii++)
				{
					dimensions[ii] = array.GetLength(ii);
				}

				return dimensions;
			}
		}

		/// <summary>
		/// Gets the value held within the parameter.
		/// </summary>
		/// <typeparam name="T">The new type the value should be converted to.</typeparam>
        /// <param name="defaultValue">The default value to return if the value cannot be converted.</param>
		/// <returns>The value.</returns>
        public T GetValue<T>(T defaultValue)
		{
            // simple cast succeeds.
            if (typeof(T).IsInstanceOfType(m_value))
            {
                // A direct type match is tried first, so a value already of type T is returned
                // without any conversion.
                return (T)m_value;
            }

            // handle enumerated values.
            if (typeof(T).IsEnum)
            {
                // An enum is returned only when the stored value has exactly the enum's underlying
                // type; enums based on other underlying types always return the default.
                Type underlyingType = Enum.GetUnderlyingType(typeof(T));

                if (underlyingType == typeof(int))
                {
                    if (typeof(int).IsInstanceOfType(m_value))
                    {
                        return (T)m_value;
                    }
                }
                else if (underlyingType == typeof(byte))
                {
                    if (typeof(byte).IsInstanceOfType(m_value))
                    {
                        return (T)m_value;
                    }
                }
                else if (underlyingType == typeof(ushort))
                {
                    if (typeof(ushort).IsInstanceOfType(m_value))
                    {
                        return (T)m_value;
                    }
                }
                else if (underlyingType == typeof(uint))
                {
                    if (typeof(uint).IsInstanceOfType(m_value))
                    {
                        return (T)m_value;
                    }
                }
                else if (underlyingType == typeof(ulong))
                {
                    if (typeof(ulong).IsInstanceOfType(m_value))
                    {
                        return (T)m_value;
                    }
                }

                return defaultValue;
            }

            // handle extension object case.
            var eo = m_value as ExtensionObject;

            if (eo != null)
            {
                // handle case where the contained element is converted to a matching type.
                if (typeof(T).IsInstanceOfType(eo.Body))
                {
                    return (T)eo.Body;
                }

                return defaultValue;
            }

            // handle arrays.
            if (typeof(T).IsArray && typeof(T).GetArrayRank() == 1)
            {
                var list = m_value as IEnumerable<ExtensionObject>;

                if (list != null)
                {
                    int length = 0;

                    // The first pass checks every element and counts them, so a single null or
                    // mismatched body makes the whole conversion return the default before any
                    // array is allocated.
                    foreach (var element in list)
                    {
                        if (element == null || !typeof(T).GetElementType().IsInstanceOfType(element.Body))
                        {
                            return defaultValue;
                        }

                        length++;
                    }

                    var array = Array.CreateInstance(typeof(T).GetElementType(), length);

                    int ii = 0;
                    // The second pass reuses the same sequence, which must yield the same elements
                    // in the same order as the first pass.
                    foreach (var element in list)
                    {
                        array.SetValue(element.Body, ii++);
                    }

                    return (T)(object)array;
                }
            }

            // no conversion possible.
            return defaultValue;
		}

		/// <summary>
		/// Converts the variant to another type using the conventions of the script language.
		/// </summary>
		/// <param name="targetType">Type of the target.</param>
		/// <returns></returns>
		public Variant ConvertTo(BuiltInType targetType)
		{
			// The rank is kept from the current type info and only the built-in type changes; the
			// result is built through the public constructor, so it is normalized again.
			return new Variant(TypeUtils.Cast(m_value, m_typeInfo, targetType), new TypeInfo(targetType, m_typeInfo.ValueRank));
		}

		/// <summary>
		/// Creates an array variant from the indicated array of bytes.
		/// </summary>
		/// <param name="ba">The bytes.</param>
		/// <returns>The array variant</returns>
		public static Variant FromByteArray(IEnumerable<byte> ba)
		{
			// Passing true skips type normalization, so the result reports BuiltInType.Byte with
			// one dimension instead of a scalar ByteString; ToByteString checks for exactly this
			// shape.
			return new Variant(new TypeInfo(BuiltInType.Byte, ValueRanks.OneDimension), ba, true);
		}
		
		/// <summary>
		/// Converts the variant to a boolean scalar.
		/// </summary>
		/// <returns>The scalar value of the variant.</returns>
		public bool ToBoolean()
		{
			return (bool)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Boolean);
		}
		
		public sbyte ToSByte()
		{
			return (sbyte)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.SByte);
		}
		
		public byte ToByte()
		{
			return (byte)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Byte);
		}
		
		public short ToInt16()
		{
			return (short)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Int16);
		}
		
		public ushort ToUInt16()
		{
			return (ushort)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.UInt16);
		}
		
		public int ToInt32()
		{
			return (int)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Int32);
		}

		public uint ToUInt32()
		{
			return (uint)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.UInt32);
		}
		
		public long ToInt64()
		{
			return (long)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Int64);
		}

		public ulong ToUInt64()
		{
			return (ulong)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.UInt64);
		}
		
		public float ToFloat()
		{
			return (float)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Float);
		}
		
		public double ToDouble()
		{
			return (double)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Double);
		}
				
		public override string ToString()
		{
			// Both arguments are null, so the empty-format path of ToString is taken and the
			// current culture is not passed explicitly.
			return ToString(null, null);
		}
		
		public DateTime ToDateTime()
		{
			return (DateTime)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.DateTime);
		}
		
		public Uuid ToGuid()
		{
			return (Uuid)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Guid);
		}
		
		public byte[] ToByteString()
		{
			// A variant made by FromByteArray keeps its byte[] as a Byte array, so it is returned
			// directly instead of being cast.
			if (m_typeInfo.BuiltInType == BuiltInType.Byte && m_typeInfo.ValueRank == ValueRanks.OneDimension)
			{
				return m_value as byte[];
			}
		
			return (byte[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.ByteString);
		}
		
		public XmlString ToXmlElement()
		{
			return (XmlString)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.XmlElement);
		}
		
		public NodeId ToNodeId()
		{
			return (NodeId)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.NodeId);
		}
		
		public ExpandedNodeId ToExpandedNodeId()
		{
			return (ExpandedNodeId)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.ExpandedNodeId);
		}
		
		public QualifiedName ToQualifiedName()
		{
			return (QualifiedName)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.QualifiedName);
		}
		
		public LocalizedText ToLocalizedText()
		{
			return (LocalizedText)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.LocalizedText);
		}
		
		public StatusCode ToStatusCode()
		{
			return (StatusCode)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.StatusCode);
		}
		
		public ExtensionObject ToExtensionObject()
		{
			return (ExtensionObject)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.ExtensionObject);
		}
		
		public bool[] ToBooleanArray()
		{
				return (bool[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Boolean);
		}
		
		public sbyte[] ToSByteArray()
		{
			return (sbyte[])TypeUtils.Cast(m_value, m_typeInfo,  BuiltInType.SByte);
		}
		
		public byte[] ToByteArray()
		{
			// A scalar byte string already holds the bytes, and ToArray returns a new array so the
			// caller cannot modify the stored value.
			if (m_typeInfo.BuiltInType == BuiltInType.ByteString && m_typeInfo.ValueRank == ValueRanks.Scalar)
			{
				return (m_value as IEnumerable<byte>)?.ToArray();
			}
			return (byte[])TypeUtils.Cast(m_value, m_typeInfo,  BuiltInType.Byte);
		}
		
		public short[] ToInt16Array()
		{
			return (short[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Int16);
		}
		
		public ushort[] ToUInt16Array()
		{
			return (ushort[])TypeUtils.Cast(m_value, m_typeInfo,  BuiltInType.UInt16);
		}
		
		public int[] ToInt32Array()
		{
			return (int[])TypeUtils.Cast(m_value, m_typeInfo,  BuiltInType.Int32);
		}
		
		public uint[] ToUInt32Array()
		{
			return (uint[])TypeUtils.Cast(m_value, m_typeInfo,  BuiltInType.UInt32);
		}
		
		public long[] ToInt64Array()
		{
			return (long[])TypeUtils.Cast(m_value, m_typeInfo,  BuiltInType.Int64);
		}

		public ulong[] ToUInt64Array()
		{
			return (ulong[])TypeUtils.Cast(m_value, m_typeInfo,  BuiltInType.UInt64);
		}
		
		public float[] ToFloatArray()
		{
			return (float[])TypeUtils.Cast(m_value, m_typeInfo,  BuiltInType.Float);
		}
		
		public double[] ToDoubleArray()
		{
			return (double[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Double);
		}
		
		public string[] ToStringArray()
		{
			return (string[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.String);
		}
		
		public DateTime[] ToDateTimeArray()
		{
			return (DateTime[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.DateTime);
		}
		
		public Uuid[] ToGuidArray()
		{
			return (Uuid[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Guid);
		}
		
		public byte[][] ToByteStringArray()
		{
			return (byte[][])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.ByteString);
		}
		
		public XmlString[] ToXmlElementArray()
		{
			return (XmlString[])TypeUtils.Cast(m_value, m_typeInfo,  BuiltInType.XmlElement);
		}
		
		public NodeId[] ToNodeIdArray()
		{
			return (NodeId[])TypeUtils.Cast(m_value, m_typeInfo,  BuiltInType.NodeId);
		}
		
		public ExpandedNodeId[] ToExpandedNodeIdArray()
		{
			return (ExpandedNodeId[])TypeUtils.Cast(m_value, m_typeInfo,  BuiltInType.ExpandedNodeId);
		}
		
		public QualifiedName[] ToQualifiedNameArray()
		{
			return (QualifiedName[])TypeUtils.Cast(m_value, m_typeInfo,  BuiltInType.QualifiedName);
		}
		
		public LocalizedText[] ToLocalizedTextArray()
		{
			return (LocalizedText[])TypeUtils.Cast(m_value, m_typeInfo,  BuiltInType.LocalizedText);
		}
		
		public StatusCode[] ToStatusCodeArray()
		{
			return (StatusCode[])TypeUtils.Cast(m_value, m_typeInfo,  BuiltInType.StatusCode);
		}
		
		public ExtensionObject[] ToExtensionObjectArray()
		{
			return (ExtensionObject[])TypeUtils.Cast(m_value, m_typeInfo,  BuiltInType.ExtensionObject);
		}
		
		public Variant[] ToVariantArray()
		{
			return (Variant[])TypeUtils.Cast(m_value, m_typeInfo,  BuiltInType.Variant);
		}
		
		#endregion

		#region Private Methods
		/// <summary>
		/// Normalizes the value according to the type info.
		/// </summary>
		private static object Normalize(TypeInfo typeInfo, object value)
		{
			// ByteString, Guid and ExtensionObject are handled by their own normalizers before the
			// generic rank checks, because their element representation differs from the input
			// type.
			switch (typeInfo.BuiltInType)
			{
				case BuiltInType.ByteString:
					return NormalizeByteString(typeInfo, value);

				case BuiltInType.Guid:
					return NormalizeGuid(typeInfo, value);

				case BuiltInType.ExtensionObject:
					return NormalizeExtensionObject(typeInfo, value);
			}

			// Ranks below OneDimension, such as Scalar, fall through and return the value
			// unchanged.
			if (typeInfo.ValueRank == ValueRanks.OneDimension)
			{
				return NormalizeArray(typeInfo, value);
			}

			if (typeInfo.ValueRank > ValueRanks.OneDimension)
			{
				return NormalizeMatrix(typeInfo, value);
			}

			return value;
		}

		/// <summary>
		/// Converts Guid values to Uuid values.
		/// </summary>
		private static object NormalizeGuid(TypeInfo typeInfo, object value)
		{
			if (typeInfo.ValueRank == ValueRanks.Scalar)
			{
				// A scalar Guid is stored as a Uuid so every Guid variant holds one
				// representation; a value that is already a Uuid is kept as is.
				if (value is Guid guid)
				{
					return new Uuid(guid);
				}

				return value;
			}

			if (typeInfo.ValueRank == ValueRanks.OneDimension)
			{
				// Any sequence of Guid, not only an array, is copied into a new Uuid array; for
				// example a List of three Guids becomes a Uuid array of length 3.
				var guids = value as IEnumerable<Guid>;

				if (guids != null)
				{
					var uuids = new List<Uuid>();

					foreach (Guid element in guids)
					{
						uuids.Add(new Uuid(element));
					}

					return uuids.ToArray();
				}

				return NormalizeArray(typeInfo, value);
			}

			if (typeInfo.ValueRank > ValueRanks.OneDimension)
			{
				if (value is IEnumerable<Guid>)
				{
					var array = value as Array;

					if (array != null)
					{
						// The multi-dimensional Guid array is flattened into a Matrix first, and
						// the result keeps the original dimensions so, for example, a 2x3 input
						// gives a 6-element matrix with dimensions {2,3}.
						var matrix = new Matrix(array, BuiltInType.Guid);
						var uuids = new List<Uuid>();

						foreach (Uuid element in matrix.Elements)
						{
							uuids.Add(element);
						}

						return new Matrix(uuids.ToArray(), BuiltInType.Guid, matrix.Dimensions);
					}
				}

				return NormalizeMatrix(typeInfo, value);
			}

			return value;
		}

		/// <summary>
		/// Wraps encodeable objects in extension objects.
		/// </summary>
		private static object NormalizeExtensionObject(TypeInfo typeInfo, object value)
		{
			if (typeInfo.ValueRank == ValueRanks.Scalar)
			{
				// A scalar IEncodeable is wrapped in a new ExtensionObject; a value already an
				// ExtensionObject is returned unchanged.
				var encodeable = value as IEncodeable;

				if (encodeable != null)
				{
					return new ExtensionObject(encodeable);
				}

				return value;
			}

			if (typeInfo.ValueRank == ValueRanks.OneDimension)
			{
				var encodeables = value as IEnumerable<IEncodeable>;

				if (encodeables != null)
				{
					var extensions = new List<ExtensionObject>();

					// Each encodeable gets its own ExtensionObject, so the output array has the
					// same length and order as the input sequence.
					foreach (IEncodeable element in encodeables)
					{
						extensions.Add(new ExtensionObject(element));
					}

					return extensions.ToArray();
				}

				return NormalizeArray(typeInfo, value);
			}

			if (typeInfo.ValueRank > ValueRanks.OneDimension)
			{
				if (value is IEnumerable<IEncodeable>)
				{
					var array = value as Array;

					if (array != null)
					{
						var matrix = new Matrix(array, BuiltInType.ExtensionObject);
						var extensions = new List<ExtensionObject>();

						foreach (IEncodeable element in matrix.Elements)
						{
							extensions.Add(new ExtensionObject(element));
						}

						return new Matrix(extensions.ToArray(), BuiltInType.ExtensionObject, matrix.Dimensions);
					}
				}

				// Values that are not a sequence of IEncodeable at this rank still go through the
				// extension object matrix path, which wraps the array first and then checks its
				// elements.
				return NormalizeExtensionObjectMatrix(typeInfo, value);
			}

			return value;
		}

		/// <summary>
		/// Converts a list into an array of the built-in type.
		/// </summary>
		private static object NormalizeArray(TypeInfo typeInfo, object value)
		{
			// An existing array is kept as the same instance rather than copied.
			if (value is Array)
			{
				return value;
			}

			// Only IList inputs are converted; other enumerables reach the final return unchanged.
			var list = value as IList;

			if (list != null)
			{
				// The array is created with the element type of the built-in type, and each
				// element is normalized as a scalar so, for example, Guid items in a list become
				// Uuid items.
				Array array = TypeUtils.CreateArray(typeInfo.BuiltInType, new int[] { list.Count });
				var elementType = new TypeInfo(typeInfo.BuiltInType, ValueRanks.Scalar);

				for (int ii = 0; ii < list.Count; ii++)
				{
					object element = Normalize(elementType, list[ii]);
					array.SetValue(element, ii);
				}

				return array;
			}

			return value;
		}

		/// <summary>
		/// Converts a multi-dimensional array into a matrix.
		/// </summary>
		private static object NormalizeMatrix(TypeInfo typeInfo, object value)
		{
			// An existing Matrix is returned as the same instance.
			if (value is Matrix)
			{
				return value;
			}

			var array = value as Array;

			if (array != null)
			{
				return new Matrix(array, typeInfo.BuiltInType);
			}

			return value;
		}

		/// <summary>
		/// Converts a matrix of encodeable objects into a matrix of extension objects.
		/// </summary>
		private static object NormalizeExtensionObjectMatrix(TypeInfo typeInfo, object value)
		{
			var array = value as Array;

			if (array != null)
			{
				value = new Matrix(array, typeInfo.BuiltInType);
			}

			var matrix = value as Matrix;

			if (matrix == null)
			{
				return value;
			}

			// The cast goes through object so a runtime covariance check decides whether the
			// flattened elements are encodeables; any other element type leaves the matrix as
			// built.
			var encodeables = (object)matrix.Elements as IEnumerable<IEncodeable>;

			if (encodeables == null)
			{
				return value;
			}

			var extensions = new List<ExtensionObject>();

			foreach (IEncodeable element in encodeables)
			{
				extensions.Add(new ExtensionObject(element));
			}

			return new Matrix(extensions.ToArray(), BuiltInType.ExtensionObject, matrix.Dimensions);
		}

		/// <summary>
		/// Stores byte strings as byte arrays.
		/// </summary>
		private static object NormalizeByteString(TypeInfo typeInfo, object value)
		{
			if (typeInfo.ValueRank == ValueRanks.Scalar)
			{
				// A scalar byte string is always held as byte[]; a ByteString object is converted
				// so formatting and ToByteArray can rely on that representation.
				if (value is byte[])
				{
					return value;
				}

				var byteString = value as ByteString;

				if (byteString is not null)
				{
					return (byte[])byteString;
				}
			}

			// A one-dimensional ByteString is an array of byte strings and is normalized as an
			// ordinary array.
			if (typeInfo.ValueRank == ValueRanks.OneDimension)
			{
				return NormalizeArray(typeInfo, value);
			}

			if (typeInfo.ValueRank > ValueRanks.OneDimension)
			{
				return NormalizeMatrix(typeInfo, value);
			}

			return value;
		}
		#endregion

		#region Static Members				
		/// <summary>
		/// A null variant.
		/// </summary>
		public static readonly Variant Null = new Variant((object)null, (TypeInfo)null);
		#endregion
		
		#region Operators
		
		/// <summary>
		/// Creates a Variant from a bool.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(bool source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a bool.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(bool[] source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a sbyte.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(sbyte source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a sbyte.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(sbyte[] source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a byte.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(byte source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a byte[].
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(byte[] source)
		{
			// A byte array binds to the IEnumerable of byte constructor, so it is stored as a
			// scalar ByteString, not as a Byte array.
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a short.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(short source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a short.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(short[] source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a ushort.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(ushort source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a short.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(ushort[] source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a int.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(int source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a int.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(int[] source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a uint.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(uint source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a int.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(uint[] source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a long.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(long source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a long.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(long[] source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a ulong.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(ulong source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a ulong.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(ulong[] source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a float.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(float source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a float.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(float[] source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a double.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(double source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a double.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(double[] source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a DateTime.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(DateTime source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a DateTime.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(DateTime[] source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a Uuid.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(Guid source)
		{
			return new Variant(source);
		}

		/// <summary>
		/// Creates a Variant from an array of Guids.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(Guid[] source)
		{
			return new Variant(source);
		}

		/// <summary>
		/// Creates a Variant from a Uuid.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(Uuid source)
		{
			return new Variant(source);
		}

		/// <summary>
		/// Creates a Variant from an array of Uuids.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(Uuid[] source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a string.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(string source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a string.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(string[] source)
		{
			return new Variant(source);
		}
								
		/// <summary>
		/// Creates a Variant from a byte[][].
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(byte[][] source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a QualifiedName.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(QualifiedName source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a QualifiedName.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(QualifiedName[] source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a LocalizedText.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(LocalizedText source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a LocalizedText.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(LocalizedText[] source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a NodeId.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(NodeId source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a NodeId.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(NodeId[] source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a ExpandedNodeId.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(ExpandedNodeId source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a ExpandedNodeId.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(ExpandedNodeId[] source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a StatusCode.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(StatusCode source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a StatusCode.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(StatusCode[] source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a XmlString.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(XmlString source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a XmlString.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(XmlString[] source)
		{
			return new Variant(source);
		}
		
		/// <summary>
		/// Creates a Variant from a EncodeableObject.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(EncodeableObject source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a EncodeableObject.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(EncodeableObject[] source)
		{
			return new Variant(source);
		}
		
		/// <summary>
		/// Creates a Variant from a ExtensionObject.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(ExtensionObject source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a ExtensionObject.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(ExtensionObject[] source)
		{
			return new Variant(source);
		}
				
		/// <summary>
		/// Creates a Variant from a Variant.
		/// </summary>
		/// <param name="source">The source object to wrap.</param>
		/// <returns></returns>
		public static implicit operator Variant(Variant[] source)
		{
			return new Variant(source);
		}
		#endregion
	}
}
