/*
 * Holds the field values of a non-union structured data type in an array that parallels the
 * definition's field list, and reads and writes them through the OPC UA encoder and decoder
 * interfaces. The constructor that takes a definition fills every slot with a default, so a new
 * instance can be encoded at once. The indexers, by position or by name, replace single values
 * after CheckField and keep the optional-field encoding mask in step. For
 * StructureWithOptionalFields types, one mask bit belongs to each optional field in field order.
 * Encode, Decode and SetEncodingMaskIfRequired all number those bits the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NormeTra.UaBase;
public class GenericEncodeableStructure : BaseGenericEncodeableObject, IEnumerable<KeyValuePair<GenericStructureField, Variant>>
{
    /// <summary>
    /// Bit n is set when the (n+1)th optional field holds a value; it is written and read only for
    /// StructureWithOptionalFields types.
    /// </summary>
    private uint m_encodingMask;
    /// <summary>
    /// One slot per field of DataType, in the same order; it stays null only after the
    /// parameterless constructor.
    /// </summary>
    private readonly Variant[] m_values;

    public GenericEncodeableStructure()
    {
    }

    public GenericEncodeableStructure(GenericStructuredDataTypeDefinition dataType)
    {
        if (dataType is null)
        {
            throw new ArgumentNullException("dataType");
        }

        // Unions keep a single selected value and are handled by GenericEncodeableUnion instead;
        // every other structure type is accepted.
        if (dataType.StructureType == StructureType.Union
            || dataType.StructureType == StructureType.UnionWithSubtypedValues)
        {
            throw new ArgumentException("Unions are not allowed for GenericEncodeableStructure");
        }

        DataType = dataType;

        m_values = new Variant[dataType.Fields.Count];
        for (var ii = 0; ii < dataType.Fields.Count; ii++)
        {
            AddFieldDefaultValue(dataType.Fields[ii], ii);
        }
    }

    /// <summary>
    /// Chooses the initial value of one slot. Optional fields start null, so their mask bit stays
    /// clear. Required scalars get a non-null value matching their type, and arrays get a default
    /// from TypeUtils for their rank.
    /// </summary>
    private void AddFieldDefaultValue(GenericStructureField field, int index)
    {
        if (field.IsOptional)
        {
            m_values[index] = Variant.Null;
            return;
        }

        if (field.ValueRank == ValueRanks.Scalar)
        {
            if (field.DataType is GenericStructuredDataTypeDefinition strct)
            {
                // A required nested structured field gets its own fully defaulted instance, built
                // recursively through the definition's CreateInstance extension.
                var structure = strct.CreateInstance();
                m_values[index] = new Variant(structure);
                return;
            }

            // Only option sets whose definition maps to ExtensionObject take this branch;
            // fixed-width option sets fall through to the integer default below.
            if (field.DataType is GenericOptionSetDataTypeDefinition optionset
                && optionset.BuiltInType == BuiltInType.ExtensionObject)
            {
                if (optionset.Fields.Count <= 64)
                {
                    // ValidBits marks one bit per option. Example: 3 fields give (1UL << 3) - 1 =
                    // 7, packed by BitConverter into 8 bytes with 0x07 first on a little-endian
                    // machine. Exactly 64 fields use ulong.MaxValue because a C# shift of a ulong
                    // by 64 is taken mod 64, giving 1 - 1 = 0.
                    var validBits = BitConverter.GetBytes(optionset.Fields.Count == 64 ? ulong.MaxValue : (1UL << optionset.Fields.Count) - 1);
                    // Value is an all-clear byte array as long as ValidBits, which is 8 bytes
                    // here.
                    var value = new byte[validBits.Count()];
                    m_values[index] = new Variant(new OptionSet { ValidBits = validBits, Value = value });
                }
                else
                {
                    // Above 64 options the mask cannot fit in a ulong, so an empty OptionSet is
                    // stored.
                    m_values[index] = new Variant(new OptionSet());
                }

                return;
            }

            switch (field.DataType.BuiltInType)
            {
                case BuiltInType.ExtensionObject:
                    // A field typed as the abstract Structure has no concrete type to instantiate,
                    // so it holds an empty ExtensionObject.
                    if (field.DataTypeId == DataTypeIds.Structure)
                    {
                        m_values[index] = new ExtensionObject();
                        return;
                    }

                    // Looks up a registered .NET type for the field's data type, so that a
                    // required field starts as a default object of that type.
                    var systemType = EncodeableFactory.GlobalFactory.GetSystemType(field.DataTypeId);
                    if (systemType is not null)
                    {
                        if (Activator.CreateInstance(systemType) is IEncodeable structure)
                        {
                            m_values[index] = new Variant(structure);
                        }
                    }

                    // The slot still holds the array's default here when no type was registered or
                    // the created object is not IEncodeable; an empty ExtensionObject is stored in
                    // that case.
                    if (m_values[index].IsNull)
                    {
                        m_values[index] = new ExtensionObject();
                    }

                    return;

                case BuiltInType.DataValue:
                    // The explicit TypeInfo marks the variant as a DataValue that wraps a null
                    // value.
                    m_values[index] = new Variant(new DataValue { WrappedValue = Variant.Null }, TypeInfo.Scalars.DataValue);
                    return;

                default:
                    m_values[index] = TypeUtils.GetDefaultValue(field.DataType.BuiltInType);
                    return;
            }
        }

        // Reached for every non-scalar rank.
        m_values[index] = TypeUtils.GetDefaultArray(field.DataType.BuiltInType, field.ValueRank);
    }

    /// <summary>
    /// Writes nothing when no definition is set. Required fields are always written, but an
    /// optional field is written only when its value is not null. The mask written first tells the
    /// decoder which optional fields follow.
    /// </summary>
    public override void Encode(IEncoder encoder)
    {
        if (DataType is null)
        {
            return;
        }

        try
        {
            // check for null.
            if (m_values is null || DataType.Fields.Count > m_values.Length)
            {
                throw new StatusException(
                    StatusCodes.BadEncodingError,
                    $"Cannot encode structure with missing values. Expected={DataType.Fields.Count} Actual={(m_values != null ? m_values.Length : 0)}");
            }

            // Fields are encoded under the definition's namespace. The finally pops it even when a
            // field fails, which keeps the encoder's namespace stack balanced.
            encoder.PushNamespace(DataType.NamespaceUri);
            try
            {
                if (StructureType == StructureType.StructureWithOptionalFields)
                {
                    encoder.WriteEncodingMask(m_encodingMask);
                }

                for (var ii = 0; ii < m_values.Length; ii++)
                {
                    var field = DataType.Fields[ii];
                    if (!field.IsOptional || !m_values[ii].IsNull)
                    {
                        EncodeField(encoder, field, ref m_values[ii]);
                    }
                }
            }
            finally
            {
                encoder.PopNamespace();
            }
        }
        catch (Exception e)
        {
            // Logs the failure with the type name and rethrows the original exception.
            TraceBase<TraceStackModuleInfo>.Warning(e, "Error encoding Type:{0}.", DataType.Name);
            throw;
        }
    }

    /// <summary>
    /// Mirrors Encode. The mask is read first, then required fields are decoded in order. Each
    /// optional field is decoded only when its bit is set, and is set to null otherwise.
    /// </summary>
    public override void Decode(IDecoder decoder)
    {
        if (DataType is null)
        {
            return;
        }

        try
        {
            if (m_values is null || DataType.Fields.Count > m_values.Length)
            {
                throw new StatusException(StatusCodes.BadEncodingError,
                    $"Cannot decode structure with missing values. Expected={DataType.Fields.Count} Actual={(m_values != null ? m_values.Length : 0)}");
            }

            decoder.PushNamespace(DataType.NamespaceUri);
            try
            {
                if (StructureType == StructureType.StructureWithOptionalFields)
                {
                    m_encodingMask = decoder.ReadUInt32("EncodingMask");
                }

                // Moves to the next bit only after an optional field. Example: with fields A
                // required, B optional, C required and D optional, B gets bit 1 and D gets bit 2;
                // a mask of 2 leaves B null and decodes D.
                uint encodingMask = 1;
                for (var ii = 0; ii < m_values.Length; ii++)
                {
                    var field = DataType.Fields[ii];

                    if (!field.IsOptional)
                    {
                        DecodeField(decoder, field, ref m_values[ii]);
                    }
                    else
                    {
                        if ((encodingMask & m_encodingMask) != 0)
                        {
                            DecodeField(decoder, field, ref m_values[ii]);
                        }
                        else
                        {
                            m_values[ii] = Variant.Null;
                        }

                        encodingMask *= 2;
                    }
                }
            }
            finally
            {
                decoder.PopNamespace();
            }
        }
        catch (Exception e)
        {
            TraceBase<TraceStackModuleInfo>.Warning(e, "Error encoding Type:{0}.", DataType.Name);
            throw;
        }
    }

    /// <summary>
    /// Compares the encoding mask and every value with TypeUtils.IsEqual; the definitions
    /// themselves are not compared. Two instances that both have no value array, or an empty one,
    /// count as equal.
    /// </summary>
    public override bool IsEqual(IEncodeable encodeable)
    {
        if (encodeable is not GenericEncodeableStructure test)
        {
            return false;
        }

        if (m_values == null || m_values.Length == 0)
        {
            return test.m_values == null || test.m_values.Length == 0;
        }

        if (test.m_values == null || m_values.Length != test.m_values.Length)
        {
            return false;
        }

        if (m_encodingMask != test.m_encodingMask)
        {
            return false;
        }

        for (var ii = 0; ii < m_values.Length; ii++)
        {
            if (!TypeUtils.IsEqual(m_values[ii], test.m_values[ii]))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// The getter throws InvalidOperationException unless the definition is
    /// StructureWithOptionalFields; the setter has no check. Because SetEncodingMaskIfRequired
    /// reads through the getter, assigning an optional field on any other structure type throws.
    /// </summary>
    private uint EncodingMask
    {
        get
        {
            if (DataType is null || DataType.StructureType != StructureType.StructureWithOptionalFields)
            {
                throw new InvalidOperationException("EncodingMask not available");
            }

            return m_encodingMask;
        }

        set => m_encodingMask = value;
    }

    public int Count
    {
        get
        {
            if (m_values == null)
            {
                return 0;
            }

            return m_values.Length;
        }
    }

    /// <summary>
    /// Out-of-range positions throw. The setter stores whatever CheckField leaves in value, then
    /// updates the mask bit if the field is optional.
    /// </summary>
    public Variant this[int index]
    {
        get
        {
            if (index < 0 || index >= m_values.Length)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            return m_values[index];
        }
        set
        {
            if (index < 0 || index >= m_values.Length)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            var field = DataType.Fields[index];

            CheckField(field, ref value);

            m_values[index] = value;
            SetEncodingMaskIfRequired(field, index, ref value);
        }
    }

    /// <summary>
    /// Finds the first field with the given name by a linear search over the definition; an unknown
    /// name throws KeyNotFoundException for both get and set.
    /// </summary>
    public Variant this[string name]
    {
        get
        {
            for (var ii = 0; ii < DataType.Fields.Count; ii++)
            {
                if (DataType.Fields[ii].Name == name)
                {
                    return m_values[ii];
                }
            }
            throw new KeyNotFoundException("Field with name " + name + " not found");
        }
        set
        {
            for (var ii = 0; ii < DataType.Fields.Count; ii++)
            {
                var field = DataType.Fields[ii];
                if (field.Name == name)
                {
                    CheckField(field, ref value);

                    m_values[ii] = value;
                    SetEncodingMaskIfRequired(field, ii, ref value);
                    return;
                }
            }

            throw new KeyNotFoundException("Field with name " + name + " not found");
        }
    }

    /// <summary>
    /// Non-throwing form of the mask getter: it returns false with 0 when the definition has no
    /// optional-field encoding.
    /// </summary>
    public bool TryGetEncodingMask(out uint encodingMask)
    {
        encodingMask = 0;

        if (DataType is null || DataType.StructureType != StructureType.StructureWithOptionalFields)
        {
            return false;
        }

        encodingMask = m_encodingMask;

        return true;
    }

    /// <summary>
    /// Finds the field's mask bit by counting the optional fields before index, the same numbering
    /// Decode uses. It then clears the bit for a null value and sets it otherwise. Required fields
    /// leave the mask unchanged.
    /// </summary>
    private void SetEncodingMaskIfRequired(GenericStructureField field, int index, ref Variant value)
    {
        if (!field.IsOptional)
        {
            return;
        }

        uint encodingMask = 1;
        for (var jj = 0; jj < index; jj++)
        {
            if (DataType.Fields[jj].IsOptional)
            {
                encodingMask *= 2;
            }
        }

        if (value.DataType == BuiltInType.Null)
        {
            EncodingMask &= ~encodingMask;
        }
        else
        {
            EncodingMask |= encodingMask;
        }
    }

    /// <summary>
    /// Pairs each field definition with its value in definition order, reading through the
    /// positional indexer.
    /// </summary>
    public IEnumerator<KeyValuePair<GenericStructureField, Variant>> GetEnumerator()
    {
        for (var i = 0; i < DataType.Fields.Count; i++)
        {
            yield return new KeyValuePair<GenericStructureField, Variant>(DataType.Fields[i], this[i]);
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
