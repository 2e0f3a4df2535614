/*
 * Builds in-memory type definitions from a GenericDataType description tree. It also models those
 * definitions: simple types with a fixed built-in type, enumerations, option sets and structures.
 * The converter walks a structure's fields and converts each field type recursively. It keeps
 * every result in a cache keyed by qualified name, so each described type yields one definition
 * object. Enumeration and option set definitions share a field list with name and value lookups,
 * and the option set definition also turns bit values into the names of the options set in them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace NormeTra.UaBase;
/// <summary>
/// Converts a GenericDataType hierarchy to generic data type definitions. 
/// </summary>
public class GenericDataTypeDefinitionCoverter
{
    /// <summary>
    /// Shared across calls on this converter, so a type met again, in this conversion or a later
    /// one, returns the same definition object.
    /// </summary>
    private readonly Dictionary<XmlQualifiedName, GenericDataTypeDefinition> m_cache = new Dictionary<XmlQualifiedName, GenericDataTypeDefinition>();

    /// <summary>
    /// Both arguments are required. A structure this instance has already converted comes back from
    /// the cache without its description being read again.
    /// </summary>
    public GenericStructuredDataTypeDefinition FromGenericStructureDataType(GenericStructureDataType structure, NamespaceTable namespaceTable)
    {
        if (structure is null)
        {
            throw new ArgumentNullException("structure");
        }

        if (namespaceTable is null)
        {
            throw new ArgumentNullException("namespaceTable");
        }

        // A cached entry that is not a structured definition makes the as-cast return null.
        if (m_cache.TryGetValue(structure.Name, out var dataType))
        {
            return dataType as GenericStructuredDataTypeDefinition;
        }

        return FromGenericStructureDataTypeAndCache(structure, namespaceTable);
    }

    /// <summary>
    /// Maps the description's type class to a structure kind; any non-structure class throws
    /// ArgumentException.
    /// </summary>
    private static StructureType StructureTypeOfStructure(GenericStructureDataType structure)
    {
        switch (structure.TypeClass)
        {
            case GenericDataTypeClass.Structured:
                return StructureType.Structure;
            case GenericDataTypeClass.StructureWithSubtypedValues:
                return StructureType.StructureWithSubtypedValues;
            case GenericDataTypeClass.OptionalField:
                return StructureType.StructureWithOptionalFields;
            case GenericDataTypeClass.Union:
                return StructureType.Union;
            case GenericDataTypeClass.UnionWithSubtypesValues:
                return StructureType.UnionWithSubtypedValues;
            default:
                throw new ArgumentException("structure does not have a valid TypeClass.", "structure");
        }
    }

    private GenericStructuredDataTypeDefinition FromGenericStructureDataTypeAndCache(GenericStructureDataType structure, NamespaceTable namespaceTable)
    {
        // Node ids in the description are resolved against namespaceTable, and an absent id stays
        // null.
        var dataTypeDefinition = new GenericStructuredDataTypeDefinition
        {
            Name = structure.Name.Name,
            DataTypeId = structure.DataTypeId?.ToNodeId(namespaceTable),
            BinaryEncodingId = structure.BinaryEncodingNodeId?.ToNodeId(namespaceTable),
            XmlEncodingId = structure.XmlEncodingNodeId?.ToNodeId(namespaceTable),
            StructureType = StructureTypeOfStructure(structure)
        };

        // Cached before its fields are converted, so a field that refers back to this structure,
        // directly or through other types, finds this partly built definition instead of recursing
        // without end.
        m_cache.Add(structure.Name, dataTypeDefinition);

        var startIndex = 0;
        // For optional-field and union classes, the entry at index 0 is not turned into a field.
        // The encoded objects write their own encoding mask or switch value ahead of the fields.
        if (structure.TypeClass == GenericDataTypeClass.OptionalField
            || structure.TypeClass == GenericDataTypeClass.Union
            || structure.TypeClass == GenericDataTypeClass.UnionWithSubtypesValues)
        {
            startIndex = 1;
        }

        for (var i = startIndex; i < structure.Count; i++)
        {
            var field = structure[i];
            var structureField = ConvertStructureField(field, namespaceTable);
            dataTypeDefinition.AddField(structureField);
        }

        return dataTypeDefinition;
    }

    /// <summary>
    /// Optional takes precedence over AllowSubtypes when both flags are set; with neither flag the
    /// field gets the default behavior.
    /// </summary>
    private GenericStructureField ConvertStructureField(GenericStructureDataTypeField field, NamespaceTable namespaceTable)
    {
        var dataType = ConvertDataType(field.TypeDescription, namespaceTable);

        var behavior = GenericStructureField.FieldBehavior.Default;
        if (field.IsOptional)
        {
            behavior = GenericStructureField.FieldBehavior.Optional;
        }
        else if (field.AllowSubtypes)
        {
            behavior = GenericStructureField.FieldBehavior.AllowSubtypes;
        }

        return new GenericStructureField(
            dataType,
            field.Name,
            field.ValueRank,
            behavior
            );
    }

    /// <summary>
    /// Accepts only the four fixed widths, so the Dynamic length cannot be produced from a bit
    /// count here.
    /// </summary>
    private static GenericOptionSetDataTypeDefinition.Length LengthfromLengthInBits(int lengthInBits)
    {
        switch (lengthInBits)
        {
            case 8:
                return GenericOptionSetDataTypeDefinition.Length.Bits_8;
            case 16:
                return GenericOptionSetDataTypeDefinition.Length.Bits_16;
            case 32:
                return GenericOptionSetDataTypeDefinition.Length.Bits_32;
            case 64:
                return GenericOptionSetDataTypeDefinition.Length.Bits_64;

            default:
                throw new ArgumentException("Invalind length in bits", "lengthInBits");
        }
    }

    /// <summary>
    /// Returns the cached definition when the name has been seen before. Simple, enumerated and
    /// option set descriptions are built here and cached once their fields are added. Structured
    /// classes go through FromGenericStructureDataTypeAndCache, which does its own caching. A type
    /// class not listed returns null.
    /// </summary>
    private GenericDataTypeDefinition ConvertDataType(GenericDataType typeDescription, NamespaceTable namespaceTable)
    {
        if (typeDescription is null)
        {
            throw new ArgumentNullException("typeDescription");
        }

        if (m_cache.TryGetValue(typeDescription.Name, out var cachedDataType))
        {
            return cachedDataType;
        }

        GenericDataTypeDefinition dataTypeDefinition = null;
        switch (typeDescription.TypeClass)
        {
            case GenericDataTypeClass.Simple:
                var simpleDataType = typeDescription as GenericSimpleDataType;
                // Keeps the description's own BuiltInType; the data type id may be null when the
                // description has none.
                dataTypeDefinition = new GenericSimpleDataTypeDefinition(simpleDataType.Name.Name, simpleDataType.DataTypeId?.ToNodeId(namespaceTable), simpleDataType.BuiltInType);
                m_cache.Add(typeDescription.Name, dataTypeDefinition);
                break;

            case GenericDataTypeClass.Enumerated:
                var enumeratedDataType = typeDescription as GenericEnumeratedDataType;
                var enumeratedType = new GenericEnumerationDataTypeDefinition
                {
                    Name = enumeratedDataType.Name.Name,
                    DataTypeId = enumeratedDataType.DataTypeId?.ToNodeId(namespaceTable),
                };

                dataTypeDefinition = enumeratedType;

                // Each value passes AddField's checks, so a duplicate name or value, or a value
                // outside Int32, throws here.
                foreach (var enumValue in enumeratedDataType)
                {
                    var enumerationField = new GenericEnumerationField
                    {
                        Name = enumValue.Name,
                        Value = enumValue.Value
                    };
                    enumeratedType.AddField(enumerationField);
                }

                m_cache.Add(typeDescription.Name, dataTypeDefinition);
                break;

            case GenericDataTypeClass.OptionSet:
                var optionSetDataType = typeDescription as GenericOptionSetDataType;
                // The width comes from LengthInBits, so any width other than 8, 16, 32 or 64
                // throws before any option is added.
                var optionSetType = new GenericOptionSetDataTypeDefinition(LengthfromLengthInBits(optionSetDataType.LengthInBits))
                {
                    Name = optionSetDataType.Name.Name,
                    DataTypeId = optionSetDataType.DataTypeId?.ToNodeId(namespaceTable),
                };

                dataTypeDefinition = optionSetType;

                foreach (var option in optionSetDataType)
                {
                    var enumerationField = new GenericEnumerationField
                    {
                        Name = option.Name,
                        Value = option.Value
                    };
                    optionSetType.AddField(enumerationField);
                }

                m_cache.Add(typeDescription.Name, dataTypeDefinition);
                break;

            case GenericDataTypeClass.Structured:
            case GenericDataTypeClass.Union:
            case GenericDataTypeClass.OptionalField:
            case GenericDataTypeClass.StructureWithSubtypedValues:
            case GenericDataTypeClass.UnionWithSubtypesValues:
                dataTypeDefinition = FromGenericStructureDataTypeAndCache(typeDescription as GenericStructureDataType, namespaceTable);
                break;
        }

        return dataTypeDefinition;
    }
}

/// <summary>
/// Common base of all definitions; each subclass decides which built-in type its values are carried
/// as.
/// </summary>
public abstract class GenericDataTypeDefinition
{
    public string Name { get; set; }

    public NodeId DataTypeId { get; set; }

    public bool IsAbstract { get; set; }

    public abstract BuiltInType BuiltInType { get; }
}

/// <summary>
/// Definition of a type whose values use a single built-in type chosen at construction.
/// </summary>
public class GenericSimpleDataTypeDefinition : GenericDataTypeDefinition
{
    private readonly BuiltInType m_builtInType;

    public override BuiltInType BuiltInType => m_builtInType;

    public GenericSimpleDataTypeDefinition(string name, NodeId dataTypeId, BuiltInType builtInType)
        : base()
    {
        // The name is required, but a null data type id is accepted.
        if (name == null)
        {
            throw new ArgumentNullException("name");
        }

        Name = name;
        DataTypeId = dataTypeId;
        m_builtInType = builtInType;
    }
}

/// <summary>
/// Shared base for enumerations and option sets: a list of named integer values kept in insertion
/// order.
/// </summary>
public abstract class GenericNumberDescriptionDataTypeDefinition : GenericDataTypeDefinition
{
    /// <summary>
    /// Subclasses add to it only through AddField, after CheckFieldName has rejected duplicates.
    /// </summary>
    protected internal List<GenericEnumerationField> m_fields;

    public abstract void AddField(GenericEnumerationField field);

    public abstract void AddField(EnumField field);

    /// <summary>
    /// A read-only view over the live list, so later additions show through it.
    /// </summary>
    public IList<GenericEnumerationField> Fields => m_fields.AsReadOnly();

    /// <summary>
    /// The lookups search linearly and return the first match; because CheckFieldName blocks
    /// duplicates, there is at most one match.
    /// </summary>
    public bool TryGetValue(string name, out long value)
    {
        foreach (var field in m_fields)
        {
            if (name == field.Name)
            {
                value = field.Value;
                return true;
            }
        }
        value = 0;
        return false;
    }

    public bool TryGetName(long value, out string name)
    {
        foreach (var field in m_fields)
        {
            if (value == field.Value)
            {
                name = field.Name;
                return true;
            }
        }
        name = null;
        return false;
    }

    public bool TryGetField(long value, out GenericEnumerationField field)
    {
        foreach (var nvf in m_fields)
        {
            if (value == nvf.Value)
            {
                field = nvf;
                return true;
            }
        }
        field = null;
        return false;
    }

    protected internal GenericNumberDescriptionDataTypeDefinition()
    {
        m_fields = new List<GenericEnumerationField>();
    }

    /// <summary>
    /// Rejects a duplicate value as well as a duplicate name, checking each existing field in turn.
    /// </summary>
    protected internal void CheckFieldName(GenericEnumerationField field)
    {
        foreach (var existing in m_fields)
        {
            if (existing.Name == field.Name)
            {
                throw new ArgumentException("Field with Name " + existing.Name + " already exists", "field");
            }

            if (existing.Value == field.Value)
            {
                throw new ArgumentException(
                    $"Field with Value {existing.Value} already exists", "field");
            }
        }
    }
}

/// <summary>
/// Enumeration definition whose values are carried as BuiltInType.Enumeration.
/// </summary>
public class GenericEnumerationDataTypeDefinition : GenericNumberDescriptionDataTypeDefinition
{
    public string NamespaceUri { get; set; }

    public override BuiltInType BuiltInType => BuiltInType.Enumeration;

    public override void AddField(GenericEnumerationField field)
    {
        if (field is null)
        {
            throw new ArgumentNullException("field");
        }
        CheckFieldName(field);

        // Values are held as long but must fit in Int32; for example, 2147483648 is rejected as
        // too large.
        if (field.Value > int.MaxValue)
        {
            throw new ArgumentException(
                $"Value {field.Value} too large",
                "field");
        }

        if (field.Value < int.MinValue)
        {
            throw new ArgumentException(
                $"Value {field.Value} too small",
                "field");
        }

        m_fields.Add(field);
    }

    /// <summary>
    /// Copies the name, value and description into a GenericEnumerationField, so the same checks
    /// apply.
    /// </summary>
    public override void AddField(EnumField field)
    {
        if (field is null)
        {
            throw new ArgumentNullException("field");
        }

        var genericField = new GenericEnumerationField()
        {
            Name = field.Name,
            Value = field.Value,
            Description = field.Description
        };

        AddField(genericField);
    }
}

public class GenericOptionSetDataTypeDefinition : GenericNumberDescriptionDataTypeDefinition
{
    /// <summary>
    /// Each fixed width uses its bit count as the enum value, and AddField uses that number as the
    /// upper bound of a field value. Dynamic maps to ExtensionObject in BuiltInType and has no
    /// upper bound.
    /// </summary>
    public enum Length
    {
        Bits_8 = 8,
        Bits_16 = 16,
        Bits_32 = 32,
        Bits_64 = 64,
        Dynamic = 65
    }

    private readonly Length m_length;

    /// <summary>
    /// Rejects any number outside the five named members, for example a cast 12.
    /// </summary>
    public GenericOptionSetDataTypeDefinition(Length length)
    {
        switch (length)
        {
            case Length.Bits_8:
            case Length.Bits_16:
            case Length.Bits_32:
            case Length.Bits_64:
            case Length.Dynamic:
                m_length = length;
                break;

            default:
                throw new ArgumentException("Invalid value", "length");
        }
    }

    /// <summary>
    /// The carrying integer type matches the width, and Dynamic option sets are carried as
    /// ExtensionObjects.
    /// </summary>
    public override BuiltInType BuiltInType
    {
        get
        {
            switch (m_length)
            {
                case Length.Bits_8:
                    return BuiltInType.Byte;
                case Length.Bits_16:
                    return BuiltInType.UInt16;
                case Length.Bits_32:
                    return BuiltInType.UInt32;
                case Length.Bits_64:
                    return BuiltInType.UInt64;
                case Length.Dynamic:
                    return BuiltInType.ExtensionObject;

                default:
                    throw new Exception();
            }
        }
    }

    /// <summary>
    /// A field value is a bit position. Fixed widths allow 0 up to the width minus one, so for
    /// Bits_8 a value of 7 is accepted and 8 is rejected. Dynamic only requires a non-negative
    /// value.
    /// </summary>
    public override void AddField(GenericEnumerationField field)
    {
        if (field is null)
        {
            throw new ArgumentNullException("field");
        }
        CheckFieldName(field);

        if (field.Value < 0)
        {
            throw new ArgumentException(
                "Value less than 0",
                "field");
        }

        if (m_length != Length.Dynamic && (field.Value >= (int)m_length))
        {
            throw new ArgumentException(
                "Value too high",
                "field");
        }

        m_fields.Add(field);
    }

    /// <summary>
    /// Copies only the name and value, then applies the same checks.
    /// </summary>
    public override void AddField(EnumField field)
    {
        if (field is null)
        {
            throw new ArgumentNullException("field");
        }

        var genericField = new GenericEnumerationField()
        {
            Name = field.Name,
            Value = field.Value,
        };

        AddField(genericField);
    }

    /// <summary>
    /// Returns the names of the options whose bit is set. Example: value 5 has bits 0 and 2 set, so
    /// fields with values 0 and 2 are listed and a field with value 1 is not.
    /// </summary>
    public IList<string> GetNames(ulong value)
    {
        var result = new List<string>();

        foreach (var field in Fields)
        {
            if (((1L << (int)field.Value) & (long)value) != 0)
            {
                result.Add(field.Name);
            }
        }
        return result;
    }

    /// <summary>
    /// Reads the bytes as a bit string: BitArray takes bit 0 from the lowest bit of the first byte,
    /// bit 8 from the lowest bit of the second byte, and so on. A field value at or beyond 8 times
    /// the array length makes the BitArray indexer throw ArgumentOutOfRangeException.
    /// </summary>
    public IList<string> GetNames(byte[] value)
    {
        if (value is null)
        {
            throw new ArgumentNullException("value");
        }

        List<string> result = new List<string>();
        BitArray bits = new BitArray(value);

        foreach (var field in Fields)
        {
            if (bits[(int)field.Value])
            {
                result.Add(field.Name);
            }
        }
        return result;
    }

    /// <summary>
    /// Accepts a single scalar whose built-in type equals this definition's. Integer widths are
    /// matched bit by bit, and an ExtensionObject must hold an OptionSet whose Value bytes are then
    /// read.
    /// </summary>
    public IList<string> GetNames(Variant value)
    {
        if (value.ValueRank != ValueRanks.Scalar)
        {
            throw new ArgumentException("Only scalar value are allowed", "value");
        }

        if (value.DataType != BuiltInType)
        {
            throw new ArgumentException("value.DataType does not match BuiltInType");
        }

        switch (value.DataType)
        {
            case BuiltInType.Byte:
                return GetNames(value.ToByte());
            case BuiltInType.UInt16:
                return GetNames(value.ToUInt16());
            case BuiltInType.UInt32:
                return GetNames(value.ToUInt32());
            case BuiltInType.UInt64:
                return GetNames(value.ToUInt64());
            case BuiltInType.ExtensionObject:
                OptionSet optionSet = ExtensionObject.GetObject<OptionSet>(value.ToExtensionObject());
                if (optionSet is null)
                {
                    throw new ArgumentException(
                        $"ExtensionObject {value.ToExtensionObject()} not supported", "value");
                }
                return GetNames(optionSet.Value);

            default:
                throw new ArgumentException(
                    $"BuiltInType {value.DataType} not supported", "value");
        }
    }

    /// <summary>
    /// Returns one list of names for each element of a one-dimensional array whose built-in type
    /// equals this definition's.
    /// </summary>
    public IList<IList<string>> GetListOfNames(Variant value)
    {
        if (value.ValueRank != ValueRanks.OneDimension)
        {
            // A scalar ByteString is taken as a sequence of single-byte option values. This is
            // allowed whatever this definition's built-in type is, because the type check below is
            // not reached.
            if (value.ValueRank == ValueRanks.Scalar && value.DataType == BuiltInType.ByteString)
            {
                var l = new List<IList<string>>();
                foreach (var b in value.ToByteArray())
                {
                    l.Add(GetNames(b));
                }
                return l;
            }

            throw new ArgumentException("Only one dimensional values are allowed", "value");
        }

        if (value.DataType != BuiltInType)
        {
            throw new ArgumentException("value.DataType does not match BuiltInType");
        }

        var result = new List<IList<string>>();

        switch (value.DataType)
        {
            case BuiltInType.Byte:
                foreach (var b in value.ToByteArray())
                {
                    result.Add(GetNames(b));
                }
                return result;
            case BuiltInType.UInt16:
                foreach (var b in value.ToUInt16Array())
                {
                    result.Add(GetNames(b));
                }
                return result;
            case BuiltInType.UInt32:
                foreach (var b in value.ToUInt32Array())
                {
                    result.Add(GetNames(b));
                }
                return result;
            case BuiltInType.UInt64:
                foreach (var b in value.ToUInt64Array())
                {
                    result.Add(GetNames(b));
                }
                return result;
            case BuiltInType.ExtensionObject:
                // A null result from GetArray rejects the whole call with ArgumentException.
                OptionSet[] optionSets = ExtensionObject.GetArray<OptionSet>(value.ToExtensionObjectArray());
                if (optionSets is null)
                {
                    throw new ArgumentException(
                        $"ExtensionObjects {value.ToExtensionObjectArray()} not supported", "value");
                }

                foreach (var b in optionSets)
                {
                    result.Add(GetNames(b.Value));
                }
                return result;

            default:
                throw new ArgumentException(
                    $"BuiltInType {value.DataType} not supported", "value");
        }
    }
}
