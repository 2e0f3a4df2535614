/*
 * Writes, reads and validates the fields of generic structures whose layout is known only at
 * runtime through a GenericStructuredDataTypeDefinition. EncodeField and DecodeField first pick a
 * path from the field's ValueRank (scalar, one dimension, or the matrix path for any other rank),
 * then switch on its BuiltInType to call the matching IEncoder or IDecoder method, always keyed by
 * the field name. Field values travel as a Variant passed by ref, which the decode path replaces
 * with what it read. CheckField validates a Variant against the same field metadata, and for
 * structured fields it hands each ExtensionObject to CheckExtensionObject, which accepts subtypes
 * by walking the SuperType chain in IsSubtypeOf.
 */
using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
	public abstract partial class BaseGenericEncodeableObject : EncodeableObject
	{
		/// <summary>
		/// Runtime definition of this structure; every identifier property below reads through it,
		/// so until a derived class sets it they all return null.
		/// </summary>
		public GenericStructuredDataTypeDefinition DataType { get; protected set; }

		/// <summary>
		/// Falls back to a plain Structure when no definition is set, so callers never see a null
		/// here.
		/// </summary>
		public StructureType StructureType =>
			DataType?.StructureType ?? StructureType.Structure;

		public NodeId DataTypeId => DataType?.DataTypeId;

		public GenericStructuredDataTypeDefinition SuperType =>
			DataType?.SuperType;

		/// <summary>
		/// These overrides make the object report the identifiers of its runtime definition instead
		/// of those of a compiled type.
		/// </summary>
		public override ExpandedNodeId TypeId =>
			DataType?.DataTypeId;

		public override ExpandedNodeId BinaryEncodingId =>
			DataType?.BinaryEncodingId;

		public override ExpandedNodeId XmlEncodingId =>
			DataType?.XmlEncodingId;

		/// <summary>
		/// Each branch casts value.Value straight to the CLR type for field.BuiltInType, so the
		/// Variant must already hold exactly that type; a mismatch such as a boxed long in an Int32
		/// field throws InvalidCastException. Ranks other than Scalar and OneDimension, including 2
		/// or more, go to EncodeMatrixField.
		/// </summary>
		protected internal void EncodeField(IEncoder encoder, GenericStructureField field, ref Variant value)
		{
			switch (field.ValueRank)
			{
				case ValueRanks.Scalar:
					EncodeScalarField(encoder, field, ref value);
					break;
				case ValueRanks.OneDimension:
					EncodeArrayField(encoder, field, ref value);
					break;
				default:
					EncodeMatrixField(encoder, field, ref value);
					break;
			}
		}
		/// <summary>
		/// Casts here unbox, so the held object must match exactly; for example an Int16 field
		/// holding a boxed int fails even though the number fits.
		/// </summary>
		void EncodeScalarField(IEncoder encoder, GenericStructureField field, ref Variant value)
		{
			switch (field.BuiltInType)
			{
				case BuiltInType.Boolean:
					encoder.WriteBoolean(field.Name, (bool)value.Value);
					break;
				case BuiltInType.Byte:
					encoder.WriteByte(field.Name, (byte)value.Value);
					break;
				case BuiltInType.SByte:
					encoder.WriteSByte(field.Name, (sbyte)value.Value);
					break;
				case BuiltInType.Int16:
					encoder.WriteInt16(field.Name, (Int16)value.Value);
					break;
				case BuiltInType.UInt16:
					encoder.WriteUInt16(field.Name, (UInt16)value.Value);
					break;
				case BuiltInType.Int32:
					encoder.WriteInt32(field.Name, (Int32)value.Value);
					break;
				case BuiltInType.UInt32:
					encoder.WriteUInt32(field.Name, (UInt32)value.Value);
					break;
				case BuiltInType.Int64:
					encoder.WriteInt64(field.Name, (Int64)value.Value);
					break;
				case BuiltInType.UInt64:
					encoder.WriteUInt64(field.Name, (UInt64)value.Value);
					break;
				case BuiltInType.Float:
					encoder.WriteFloat(field.Name, (float)value.Value);
					break;
				case BuiltInType.Double:
					encoder.WriteDouble(field.Name, (double)value.Value);
					break;
				case BuiltInType.String:
					encoder.WriteString(field.Name, (string)value.Value);
					break;
				case BuiltInType.ByteString:
					encoder.WriteByteString(field.Name, (byte[])value.Value);
					break;
				case BuiltInType.DateTime:
					encoder.WriteDateTime(field.Name, (DateTime)value.Value);
					break;
				case BuiltInType.Guid:
					// Guid fields hold a Uuid, not a System.Guid, and the cast relies on that.
					encoder.WriteGuid(field.Name, (Uuid)value.Value);
					break;
				case BuiltInType.NodeId:
					encoder.WriteNodeId(field.Name, (NodeId)value.Value);
					break;
				case BuiltInType.ExpandedNodeId:
					encoder.WriteExpandedNodeId(field.Name, (ExpandedNodeId)value.Value);
					break;
				case BuiltInType.QualifiedName:
					encoder.WriteQualifiedName(field.Name, (QualifiedName)value.Value);
					break;
				case BuiltInType.LocalizedText:
					encoder.WriteLocalizedText(field.Name, (LocalizedText)value.Value);
					break;
				case BuiltInType.StatusCode:
					encoder.WriteStatusCode(field.Name, (StatusCode)value.Value);
					break;
				case BuiltInType.XmlElement:
					encoder.WriteXmlElement(field.Name, (XmlString)value.Value);
					break;
				case BuiltInType.Variant:
					// The whole Variant is written rather than value.Value, so the inner type
					// travels with the data.
					encoder.WriteVariant(field.Name, value);
					break;
				case BuiltInType.DataValue:
					encoder.WriteDataValue(field.Name, (DataValue)value.Value);
					break;
				// With an enumeration definition the value is written through
				// WriteGenericEnumerated together with that definition; with a simple definition
				// it goes out as a plain Int32.
				case BuiltInType.Enumeration:
					if (field.DataType is GenericEnumerationDataTypeDefinition enumerationDataType)
					{
						encoder.WriteGenericEnumerated(field.Name, (int)value.Value, enumerationDataType);
					}
					else if (field.DataType is GenericSimpleDataTypeDefinition)
					{
						encoder.WriteInt32(field.Name, (int)value.Value);
					}
					break;
				case BuiltInType.ExtensionObject:
					var extensionObject = (ExtensionObject)value.Value;
					if (field.DataType is GenericStructuredDataTypeDefinition structuredDataType)
					{
						// Only a body held as an object and derived from
						// BaseGenericEncodeableObject is accepted; a body still in binary or XML
						// form raises BadEncodingError naming the field.
						if (!(extensionObject.Encoding == ExtensionObjectEncoding.EncodeableObject && extensionObject.Body is BaseGenericEncodeableObject subStructure))
						{
							throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} cannot be converted to a structure.", field.Name);
						}
						// Without subtypes the structure is written through WriteGenericEncodeable
						// against the field's own definition; with subtypes it goes out as a full
						// ExtensionObject that carries its own TypeId, so the concrete subtype can
						// be identified.
						if (!field.AllowSubTypes)
						{
							encoder.WriteGenericEncodeable(field.Name, subStructure, structuredDataType);
						}
						else
						{
							encoder.WriteExtensionObject(field.Name, extensionObject);
						}
					}
					else if (field.DataType is GenericOptionSetDataTypeDefinition)
					{
						// Option set bodies are written as the OptionSet encodeable type.
						encoder.WriteEncodeable(field.Name, extensionObject.Body as IEncodeable, typeof(OptionSet));
					}
					else if (field.DataType is GenericSimpleDataTypeDefinition)
					{
						// An abstract Structure id, a missing id, or allowed subtypes keep the
						// ExtensionObject wrapper; otherwise the body is written as the concrete
						// encodeable type.
						if (field.AllowSubTypes || field.DataTypeId == DataTypeIds.Structure || field.DataTypeId == null)
						{
							encoder.WriteExtensionObject(field.Name, extensionObject);
						}
						else
						{
							// The system type is looked up from the value's own TypeId; the array
							// path below looks it up from field.DataTypeId instead.
							Type encodeableObjectType = EncodeableFactory.GlobalFactory.GetSystemType(extensionObject.TypeId);
							encoder.WriteEncodeable(field.Name, extensionObject.Body as IEncodeable, encodeableObjectType);
						}
					}
					break;
			}
		}
		/// <summary>
		/// Array values are cast to IList&lt;T&gt;, so any array or list of the exact element type
		/// is accepted.
		/// </summary>
		void EncodeArrayField(IEncoder encoder, GenericStructureField field, ref Variant value)
		{
			switch (field.BuiltInType)
			{
				case BuiltInType.Boolean:
					encoder.WriteBooleanArray(field.Name, (IList<bool>)value.Value);
					break;
				case BuiltInType.Byte:
					encoder.WriteByteArray(field.Name, (IList<byte>)value.Value);
					break;
				case BuiltInType.SByte:
					encoder.WriteSByteArray(field.Name, (IList<sbyte>)value.Value);
					break;
				case BuiltInType.Int16:
					encoder.WriteInt16Array(field.Name, (IList<Int16>)value.Value);
					break;
				case BuiltInType.UInt16:
					encoder.WriteUInt16Array(field.Name, (IList<UInt16>)value.Value);
					break;
				case BuiltInType.Int32:
					encoder.WriteInt32Array(field.Name, (IList<Int32>)value.Value);
					break;
				case BuiltInType.UInt32:
					encoder.WriteUInt32Array(field.Name, (IList<UInt32>)value.Value);
					break;
				case BuiltInType.Int64:
					encoder.WriteInt64Array(field.Name, (IList<Int64>)value.Value);
					break;
				case BuiltInType.UInt64:
					encoder.WriteUInt64Array(field.Name, (IList<UInt64>)value.Value);
					break;
				case BuiltInType.Float:
					encoder.WriteFloatArray(field.Name, (IList<float>)value.Value);
					break;
				case BuiltInType.Double:
					encoder.WriteDoubleArray(field.Name, (IList<double>)value.Value);
					break;
				case BuiltInType.String:
					encoder.WriteStringArray(field.Name, (IList<string>)value.Value);
					break;
				case BuiltInType.ByteString:
					encoder.WriteByteStringArray(field.Name, (IList<byte[]>)value.Value);
					break;
				case BuiltInType.DateTime:
					encoder.WriteDateTimeArray(field.Name, (IList<DateTime>)value.Value);
					break;
				case BuiltInType.Guid:
					encoder.WriteGuidArray(field.Name, (IList<Uuid>)value.Value);
					break;
				case BuiltInType.NodeId:
					encoder.WriteNodeIdArray(field.Name, (IList<NodeId>)value.Value);
					break;
				case BuiltInType.ExpandedNodeId:
					encoder.WriteExpandedNodeIdArray(field.Name, (IList<ExpandedNodeId>)value.Value);
					break;
				case BuiltInType.QualifiedName:
					encoder.WriteQualifiedNameArray(field.Name, (IList<QualifiedName>)value.Value);
					break;
				case BuiltInType.LocalizedText:
					encoder.WriteLocalizedTextArray(field.Name, (IList<LocalizedText>)value.Value);
					break;
				case BuiltInType.StatusCode:
					encoder.WriteStatusCodeArray(field.Name, (IList<StatusCode>)value.Value);
					break;
				case BuiltInType.XmlElement:
					encoder.WriteXmlElementArray(field.Name, (IList<XmlString>)value.Value);
					break;
				case BuiltInType.Variant:
					encoder.WriteVariantArray(field.Name, (IList<Variant>)value.Value);
					break;
				case BuiltInType.DataValue:
					encoder.WriteDataValueArray(field.Name, (IList<DataValue>)value.Value);
					break;
				case BuiltInType.Enumeration:
					if (field.DataType is GenericEnumerationDataTypeDefinition enumerationDataType)
					{
						encoder.WriteGenericEnumeratedArray(field.Name, (IList<int>)value.Value, enumerationDataType);
					}
					else if (field.DataType is GenericSimpleDataTypeDefinition)
					{
						encoder.WriteInt32Array(field.Name, (IList<int>)value.Value);
					}
					break;
				case BuiltInType.ExtensionObject:
					// The Variant's content is converted to an ExtensionObject array once and
					// shared by every branch below.
					var subValues = value.ToExtensionObjectArray();
					if (field.DataType is GenericStructuredDataTypeDefinition structuredDataType)
					{
						if (!field.AllowSubTypes)
						{
							// GetArray pulls the bodies out of the ExtensionObjects typed as the
							// requested element type.
							var subStructure = ExtensionObject.GetArray<BaseGenericEncodeableObject>(subValues);
							encoder.WriteGenericEncodeableArray(field.Name, subStructure, structuredDataType);
						}
						else
						{
							encoder.WriteExtensionObjectArray(field.Name, subValues);
						}
					}
					else if (field.DataType is GenericOptionSetDataTypeDefinition)
					{
						var optionSet = ExtensionObject.GetArray<OptionSet>(subValues);
						encoder.WriteEncodeableArray(field.Name, optionSet, typeof(OptionSet));
					}
					else if (field.AllowSubTypes || field.DataTypeId == DataTypeIds.Structure || field.DataTypeId == null)
					{
						encoder.WriteExtensionObjectArray(field.Name, subValues);
					}
					else
					{
						// The encodeable type comes from the field's declared id, so every element
						// is written as that one type.
						Type encodeableType = EncodeableFactory.GlobalFactory.GetSystemType(field.DataTypeId);
						var subValueArray = ExtensionObject.GetArray<IEncodeable>(subValues);
						encoder.WriteEncodeableArray(field.Name, subValueArray, encodeableType);
					}
					break;
			}
		}

		/// <summary>
		/// Mirrors EncodeField with the same rank and type dispatch, so a field reads back as it
		/// was written only when ValueRank, BuiltInType, DataType and AllowSubTypes are the same on
		/// both sides.
		/// </summary>
		protected internal void DecodeField(IDecoder decoder, GenericStructureField field, ref Variant value)
		{
			switch (field.ValueRank)
			{
				case ValueRanks.Scalar:
					DecodeScalarField(decoder, field, ref value);
					break;
				case ValueRanks.OneDimension:
					DecodeArrayField(decoder, field, ref value);
					break;
				default:
					DecodeMatrixField(decoder, field, ref value);
					break;
			}
		}

		/// <summary>
		/// Each read value is stored through the implicit conversion to Variant for its type.
		/// </summary>
		void DecodeScalarField(IDecoder decoder, GenericStructureField field, ref Variant value)
		{
			switch (field.BuiltInType)
			{
				case BuiltInType.Boolean:
					value = decoder.ReadBoolean(field.Name);
					break;
				case BuiltInType.Byte:
					value = decoder.ReadByte(field.Name);
					break;
				case BuiltInType.SByte:
					value = decoder.ReadSByte(field.Name);
					break;
				case BuiltInType.Int16:
					value = decoder.ReadInt16(field.Name);
					break;
				case BuiltInType.UInt16:
					value = decoder.ReadUInt16(field.Name);
					break;
				case BuiltInType.Int32:
					value = decoder.ReadInt32(field.Name);
					break;
				case BuiltInType.UInt32:
					value = decoder.ReadUInt32(field.Name);
					break;
				case BuiltInType.Int64:
					value = decoder.ReadInt64(field.Name);
					break;
				case BuiltInType.UInt64:
					value = decoder.ReadUInt64(field.Name);
					break;
				case BuiltInType.Float:
					value = decoder.ReadFloat(field.Name);
					break;
				case BuiltInType.Double:
					value = decoder.ReadDouble(field.Name);
					break;
				case BuiltInType.String:
					value = decoder.ReadString(field.Name);
					break;
				case BuiltInType.ByteString:
					value = decoder.ReadByteString(field.Name);
					break;
				case BuiltInType.DateTime:
					value = decoder.ReadDateTime(field.Name);
					break;
				case BuiltInType.Guid:
					value = decoder.ReadGuid(field.Name);
					break;
				case BuiltInType.NodeId:
					value = decoder.ReadNodeId(field.Name);
					break;
				case BuiltInType.ExpandedNodeId:
					value = decoder.ReadExpandedNodeId(field.Name);
					break;
				case BuiltInType.QualifiedName:
					value = decoder.ReadQualifiedName(field.Name);
					break;
				case BuiltInType.LocalizedText:
					value = decoder.ReadLocalizedText(field.Name);
					break;
				case BuiltInType.StatusCode:
					value = decoder.ReadStatusCode(field.Name);
					break;
				case BuiltInType.XmlElement:
					value = decoder.ReadXmlElement(field.Name);
					break;
				case BuiltInType.Variant:
					value = decoder.ReadVariant(field.Name);
					break;
				case BuiltInType.DataValue:
					// A DataValue read with a null Value gets Variant.Null as its wrapped value,
					// and the result is built with explicit DataValue type info rather than
					// letting the Variant infer it.
					var dataValue = decoder.ReadDataValue(field.Name);
					if (dataValue.Value == null)
						dataValue.WrappedValue = Variant.Null;
					value = new Variant(dataValue, TypeInfo.Scalars.DataValue);
					break;
				case BuiltInType.Enumeration:
					if (field.DataType is GenericEnumerationDataTypeDefinition enumerationDataType)
					{
						// The enumeration is read against its definition; a simple definition
						// falls back to a plain Int32.
						value = decoder.ReadGenericEnumerated(field.Name, enumerationDataType);
					}
					else if (field.DataType is GenericSimpleDataTypeDefinition)
					{
						value = decoder.ReadInt32(field.Name);
					}
					break;
				case BuiltInType.ExtensionObject:
					if (field.DataType is GenericStructuredDataTypeDefinition structuredDataType)
					{
						if (!field.AllowSubTypes)
						{
							// A non-subtype structure is read directly against the field's
							// definition and wrapped; with subtypes the ExtensionObject is
							// returned as is, with its body type set by what was read.
							value = new Variant(decoder.ReadGenericEncodeable(field.Name, structuredDataType));
						}
						else
						{
							value = decoder.ReadExtensionObject(field.Name);
						}
					}
					else if (field.DataType is GenericOptionSetDataTypeDefinition)
					{
						// Option sets are read as the OptionSet encodeable type.
						value = new Variant(decoder.ReadEncodeable(field.Name, typeof(OptionSet)));
					}
					else if (field.DataType is GenericSimpleDataTypeDefinition)
					{
						if (field.AllowSubTypes || field.DataTypeId == DataTypeIds.Structure || field.DataTypeId == null)
						{
							value = decoder.ReadExtensionObject(field.Name);
						}
						else
						{
							// On decode the concrete type is resolved from field.DataTypeId, as
							// the value's own TypeId is not known before reading.
							Type encodeableType = EncodeableFactory.GlobalFactory.GetSystemType(field.DataTypeId);
							value = new Variant(decoder.ReadEncodeable(field.Name, encodeableType));
						}
					}
					break;
			}
		}
		void DecodeArrayField(IDecoder decoder, GenericStructureField field, ref Variant value)
		{
			switch (field.BuiltInType)
			{
				case BuiltInType.Boolean:
					value = new Variant(decoder.ReadBooleanArray(field.Name));
					break;
				case BuiltInType.SByte:
					value = new Variant(decoder.ReadSByteArray(field.Name));
					break;
				case BuiltInType.Byte:
					// Byte arrays use Variant.FromByteArray instead of the constructor used for
					// the other types; CheckField also accepts a scalar ByteString for a
					// one-dimensional Byte field, so both shapes pass validation.
					value = Variant.FromByteArray(decoder.ReadByteArray(field.Name));
					break;
				case BuiltInType.Int16:
					value = new Variant(decoder.ReadInt16Array(field.Name));
					break;
				case BuiltInType.UInt16:
					value = new Variant(decoder.ReadUInt16Array(field.Name));
					break;
				case BuiltInType.Int32:
					value = new Variant(decoder.ReadInt32Array(field.Name));
					break;
				case BuiltInType.UInt32:
					value = new Variant(decoder.ReadUInt32Array(field.Name));
					break;
				case BuiltInType.Int64:
					value = new Variant(decoder.ReadInt64Array(field.Name));
					break;
				case BuiltInType.UInt64:
					value = new Variant(decoder.ReadUInt64Array(field.Name));
					break;
				case BuiltInType.Float:
					value = new Variant(decoder.ReadFloatArray(field.Name));
					break;
				case BuiltInType.Double:
					value = new Variant(decoder.ReadDoubleArray(field.Name));
					break;
				case BuiltInType.String:
					value = new Variant(decoder.ReadStringArray(field.Name));
					break;
				case BuiltInType.ByteString:
					value = new Variant(decoder.ReadByteStringArray(field.Name));
					break;
				case BuiltInType.DateTime:
					value = new Variant(decoder.ReadDateTimeArray(field.Name));
					break;
				case BuiltInType.Guid:
					value = new Variant(decoder.ReadGuidArray(field.Name));
					break;
				case BuiltInType.NodeId:
					value = new Variant(decoder.ReadNodeIdArray(field.Name));
					break;
				case BuiltInType.ExpandedNodeId:
					value = new Variant(decoder.ReadExpandedNodeIdArray(field.Name));
					break;
				case BuiltInType.QualifiedName:
					value = new Variant(decoder.ReadQualifiedNameArray(field.Name));
					break;
				case BuiltInType.LocalizedText:
					value = new Variant(decoder.ReadLocalizedTextArray(field.Name));
					break;
				case BuiltInType.StatusCode:
					value = new Variant(decoder.ReadStatusCodeArray(field.Name));
					break;
				case BuiltInType.XmlElement:
					value = new Variant(decoder.ReadXmlElementArray(field.Name));
					break;
				case BuiltInType.Variant:
					value = new Variant(decoder.ReadVariantArray(field.Name));
					break;
				case BuiltInType.DataValue:
					var dataValues = decoder.ReadDataValueArray(field.Name);
					// Built with explicit DataValue array type info, like the scalar DataValue
					// case.
					value = new Variant(dataValues, TypeInfo.Arrays.DataValue);
					break;
				case BuiltInType.Enumeration:
					if (field.DataType is GenericEnumerationDataTypeDefinition enumerationDataType)
					{
						value = new Variant(decoder.ReadGenericEnumeratedArray(field.Name, enumerationDataType));
					}
					else if (field.DataType is GenericSimpleDataTypeDefinition)
					{
						value = new Variant(decoder.ReadInt32Array(field.Name));
					}
					break;
				case BuiltInType.ExtensionObject:
					if (field.DataType is GenericStructuredDataTypeDefinition structuredDataType)
					{
						if (!field.AllowSubTypes)
						{
							// The read array is cast to IEncodeable[] so the Variant is built from
							// an encodeable array.
							value = new Variant((IEncodeable[])decoder.ReadGenericEncodeableArray(field.Name, structuredDataType));
						}
						else
						{
							value = new Variant(decoder.ReadExtensionObjectArray(field.Name));
						}
					}
					else if (field.DataType is GenericOptionSetDataTypeDefinition)
					{
						// Same IEncodeable[] cast for an array of option sets.
						value = new Variant((IEncodeable[])decoder.ReadEncodeableArray(field.Name, typeof(OptionSet)));
					}
					else if (field.AllowSubTypes || field.DataTypeId == DataTypeIds.Structure || field.DataTypeId == null)
					{
						value = new Variant(decoder.ReadExtensionObjectArray(field.Name));
					}
					else
					{
						// Every element is read as the one type resolved from the field's declared
						// id.
						Type encodeableType = EncodeableFactory.GlobalFactory.GetSystemType(field.DataTypeId);
						var subValues = (IEncodeable[])decoder.ReadEncodeableArray(field.Name, encodeableType);
						value = new Variant(subValues);
					}
					break;
			}
		}

		/// <summary>
		/// Throws ArgumentException when value cannot stand in field. A null value passes only for
		/// optional fields; a scalar ByteString passes for a one-dimensional Byte field; anything
		/// else must match rank and type, then pass the narrowing checks for abstract numeric ids
		/// and the body checks for option sets, simple ExtensionObject types and structures.
		/// </summary>
		protected internal void CheckField(GenericStructureField field, ref Variant value)
		{
			if (value.DataType == BuiltInType.Null)
			{
				if (!field.IsOptional)
					throw new ArgumentException("Null Value not allowed for non optional field");
			}
			else if (field.BuiltInType == BuiltInType.Byte && field.ValueRank == 1 && value.DataType == BuiltInType.ByteString && value.ValueRank == ValueRanks.Scalar)
			{
				// ByteArray
			}
			else
			{
				// Rank must match exactly; for example a one-dimensional value in a scalar field
				// throws before any type check.
				if (value.ValueRank != field.ValueRank)
					throw new ArgumentException($"ValueRank mismatch. value.ValueRank {value.ValueRank} != field.ValueRank {field.ValueRank}");
				// A Variant field accepts any type, and an Enumeration field also accepts Int32;
				// for example a Double field given a Float throws here.
				if (field.BuiltInType != value.DataType && field.BuiltInType != BuiltInType.Variant && (field.BuiltInType != BuiltInType.Enumeration || value.DataType != BuiltInType.Int32))
					throw new ArgumentException("BuiltInType mismatch");
				// Only Variant fields that allow subtypes and are declared Number, UInteger or
				// Integer are narrowed; Number accepts the ten numeric types, UInteger the four
				// unsigned ones and Integer the four signed ones, so an Int32 in a UInteger field
				// throws.
				if (field.BuiltInType == BuiltInType.Variant && field.AllowSubTypes)
				{
					if (field.DataTypeId == DataTypeIds.Number)
					{
						switch (value.DataType)
						{
							case BuiltInType.Byte:
							case BuiltInType.SByte:
							case BuiltInType.Int16:
							case BuiltInType.UInt16:
							case BuiltInType.Int32:
							case BuiltInType.UInt32:
							case BuiltInType.Int64:
							case BuiltInType.UInt64:
							case BuiltInType.Float:
							case BuiltInType.Double:
								break;
							default:
								throw new ArgumentException($"DataTpe {value.DataType} not allowed for Number");
						}
					}
					else if (field.DataTypeId == DataTypeIds.UInteger)
					{
						switch (value.DataType)
						{
							case BuiltInType.Byte:
							case BuiltInType.UInt16:
							case BuiltInType.UInt32:
							case BuiltInType.UInt64:
								break;
							default:
								throw new ArgumentException($"DataTpe {value.DataType} not allowed for UInteger");
						}
					}
					else if (field.DataTypeId == DataTypeIds.Integer)
					{
						switch (value.DataType)
						{
							case BuiltInType.SByte:
							case BuiltInType.Int16:
							case BuiltInType.Int32:
							case BuiltInType.Int64:
								break;
							default:
								throw new ArgumentException($"DataTpe {value.DataType} not allowed for Integer");
						}
					}
				}

				// Option sets held as ExtensionObjects must carry an OptionSet body, checked for
				// scalar and one-dimensional values only.
				if (field.DataType is GenericOptionSetDataTypeDefinition optionSetDataType &&
					optionSetDataType.BuiltInType == BuiltInType.ExtensionObject)
				{
					if (field.ValueRank == ValueRanks.Scalar)
					{
						var obj = value.ToExtensionObject().Body;
						if (!(obj is OptionSet))
							throw new ArgumentException($"DataTpe {value.DataType} not an OptionSet");
					}
					else if (field.ValueRank == ValueRanks.OneDimension)
					{
						foreach (var extension in value.ToExtensionObjectArray())
						{
							var obj = extension.Body;
							if (!(obj is OptionSet))
								throw new ArgumentException($"DataTpe {value.DataType} not an array of OptionSets");
						}
					}
				}
				else if (field.DataType is GenericSimpleDataTypeDefinition genericSimpleDataTypeDefinition &&
					genericSimpleDataTypeDefinition.BuiltInType == BuiltInType.ExtensionObject &&
					field.DataTypeId != DataTypeIds.Structure &&
					field.DataTypeId != null)
				{
					if (field.ValueRank == ValueRanks.Scalar)
					{
						var obj = value.ToExtensionObject().Body as IEncodeable;
						if (obj is null)
						{
							throw new ArgumentException("Wrong DataType for " + field.Name);
						}

						if (!field.AllowSubTypes && (NodeId)obj.TypeId != field.DataTypeId)
						{
							throw new ArgumentException("Wrong DataType for " + field.Name);
						}
					}
					else if (field.ValueRank == ValueRanks.OneDimension)
					{
						foreach (var array in value.ToExtensionObjectArray())
						{
							var encObject = array.Body as IEncodeable;
							if (encObject is null)
							{
								throw new ArgumentException("Wrong DataType for " + field.Name);
							}

							if (!field.AllowSubTypes && (NodeId)encObject.TypeId != field.DataTypeId)
							{
								throw new ArgumentException("Wrong DataType for " + field.Name);
							}
						}
					}
				}
				else if (field.DataType is GenericStructuredDataTypeDefinition)
				{
					// The rank checks here use value.ValueRank, which equals field.ValueRank after
					// the check above; each element of a scalar, array or matrix value is
					// validated the same way.
					if (value.ValueRank == ValueRanks.Scalar)
					{
						CheckExtensionObject(value.ToExtensionObject(), field);
					}
					else if (value.ValueRank == ValueRanks.OneDimension)
					{
						foreach (var extensionObject in value.ToExtensionObjectArray())
						{
							CheckExtensionObject(extensionObject, field);
						}
					}
					else
					{
						// A matrix must hold ExtensionObject elements; any other element type
						// throws before the type check.
						if (!(value.Value is Matrix matrix))
						{
							throw new ArgumentException("value not a Matrix");
						}

						foreach (var subDimension in matrix.Elements)
						{
							if (!(subDimension is ExtensionObject extensionObject))
							{
								throw new ArgumentException("Not an ExtensionObject");
							}

							CheckExtensionObject(extensionObject, field);
						}
					}
				}
			}
		}

		/// <summary>
		/// Walks the ancestors of this object's type, not the type itself, so a type is never
		/// reported as its own subtype; for C derived from B derived from A, IsSubtypeOf(A) checks
		/// B, then A, and returns true.
		/// </summary>
		bool IsSubtypeOf(NodeId dataTypeId)
		{
			if (SuperType == null)
			{
				return false;
			}
			for (var dataType = SuperType; dataType != null; dataType = dataType.SuperType)
			{
				if (dataType.DataTypeId == dataTypeId)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// An equal DataTypeId always passes; a different id passes only when the field allows
		/// subtypes and the value's type derives from the field's type. For example, with the field
		/// declared A and the value of type C, the check fails without AllowSubTypes and passes
		/// with it.
		/// </summary>
		void CheckExtensionObject(ExtensionObject extensionObject, GenericStructureField field)
		{
			if (!(extensionObject.Body is BaseGenericEncodeableObject genericEncodeable))
			{
				// Only generic encodeable bodies carry a runtime DataTypeId to compare, so any
				// other body type is rejected.
				throw new ArgumentException("ExtensionObjectsBody not an BaseGenericEncodeableObject");
			}

			if (genericEncodeable.DataTypeId != field.DataTypeId)
			{
				if (!field.AllowSubTypes)
				{
					throw new ArgumentException("DataType mismatch");
				}

				if (!genericEncodeable.IsSubtypeOf(field.DataTypeId))
				{
					throw new ArgumentException("DataType mismatch");
				}
			}
		}
	}
}
