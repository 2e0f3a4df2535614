using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace NormeTra.UaBase
{
    #region GenericDataTypeClass Enumeration
    /// <summary>
    /// The kinds of the generic data types.
    /// </summary>
    public enum GenericDataTypeClass
    {
        /// <summary>A built-in type.</summary>
        Simple = 0,

        /// <summary>An enumeration.</summary>
        Enumerated = 1,

        /// <summary>An enumeration (the same as <see cref="Enumerated"/>).</summary>
        Enumeration = Enumerated,

        /// <summary>An option set.</summary>
        OptionSet = 2,

        /// <summary>A structure.</summary>
        Structured = 3,

        /// <summary>A structure (the same as <see cref="Structured"/>).</summary>
        Structure = Structured,

        /// <summary>A structure with optional fields.</summary>
        OptionalField = 4,

        /// <summary>A structure with optional fields (the same as <see cref="OptionalField"/>).</summary>
        StructureWithOptionalFields = OptionalField,

        /// <summary>A union.</summary>
        Union = 5,

        /// <summary>A structure whose fields may hold subtypes.</summary>
        StructureWithSubtypedValues = 6,

        /// <summary>A union whose fields may hold subtypes.</summary>
        UnionWithSubtypesValues = 7
    }
    #endregion

    #region GenericDataType Class
    /// <summary>
    /// The description of a data type that is known only at run time (read from a type
    /// dictionary or a DataTypeDefinition).
    /// </summary>
    public abstract class GenericDataType : IFormattable
    {
        /// <summary>The name of the type (name and namespace of its dictionary).</summary>
        public XmlQualifiedName Name { get; set; }

        /// <summary>The node id of the data type.</summary>
        public ExpandedNodeId DataTypeId { get; set; }

        /// <summary>The kind of the type.</summary>
        public abstract GenericDataTypeClass TypeClass { get; }

        /// <summary>
        /// Returns the DataTypeDefinition settings of the type; null for types without one.
        /// </summary>
        public virtual IDataTypeDefinitionSettings DataTypeDefinition(NamespaceTable namespaceUris)
        {
            return null;
        }

        /// <summary>
        /// Returns the node id of the type in a namespace table, or the id of its built-in type.
        /// </summary>
        internal virtual NodeId GetDataTypeId(NamespaceTable namespaceUris)
        {
            return DataTypeId != null ? ExpandedNodeId.ToNodeId(DataTypeId, namespaceUris) : null;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <inheritdoc/>
        public virtual string ToString(string format, IFormatProvider formatProvider)
        {
            return Name != null ? Name.Name : GetType().Name;
        }
    }
    #endregion

    #region GenericSimpleDataType Class
    /// <summary>
    /// A built-in type.
    /// </summary>
    public class GenericSimpleDataType : GenericDataType
    {
        /// <summary>The built-in type.</summary>
        public BuiltInType BuiltInType { get; set; }

        /// <inheritdoc/>
        public override GenericDataTypeClass TypeClass => GenericDataTypeClass.Simple;

        internal override NodeId GetDataTypeId(NamespaceTable namespaceUris)
        {
            // The ids of the built-in data types are the numbers of the built-in types.
            return base.GetDataTypeId(namespaceUris) ?? new NodeId((uint)BuiltInType);
        }
    }
    #endregion

    #region GenericEnumeratedDataType Class
    /// <summary>
    /// A value of an enumeration or an option set.
    /// </summary>
    public class GenericEnumeratedValue
    {
        /// <summary>The name.</summary>
        public string Name { get; set; }

        /// <summary>The value (the bit number for an option set).</summary>
        public int Value { get; set; }

        /// <inheritdoc/>
        public override string ToString()
        {
            return Name + "_" + Value;
        }
    }

    /// <summary>
    /// An enumeration.
    /// </summary>
    public class GenericEnumeratedDataType : GenericDataType, IEnumerable<GenericEnumeratedValue>
    {
        /// <inheritdoc/>
        public override GenericDataTypeClass TypeClass => GenericDataTypeClass.Enumerated;

        /// <summary>The number of values.</summary>
        public int Count => m_values.Count;

        /// <summary>Adds a value.</summary>
        public void Add(string name, int value)
        {
            m_values.Add(new GenericEnumeratedValue { Name = name, Value = value });
        }

        /// <summary>Finds the name of a value.</summary>
        public bool TryGetValue(int value, out string name)
        {
            foreach (var entry in m_values)
            {
                if (entry.Value == value)
                {
                    name = entry.Name;
                    return true;
                }
            }

            name = null;
            return false;
        }

        /// <summary>Finds the value of a name.</summary>
        public bool TryGetValue(string name, out int value)
        {
            foreach (var entry in m_values)
            {
                if (entry.Name == name)
                {
                    value = entry.Value;
                    return true;
                }
            }

            value = 0;
            return false;
        }

        /// <inheritdoc/>
        public override IDataTypeDefinitionSettings DataTypeDefinition(NamespaceTable namespaceUris)
        {
            var fields = new EnumFieldCollection();

            foreach (var entry in m_values)
            {
                fields.Add(new EnumField { Name = entry.Name, Value = entry.Value, DisplayName = new LocalizedText(entry.Name) });
            }

            return new EnumDefinitionSettings { Fields = fields };
        }

        /// <inheritdoc/>
        public IEnumerator<GenericEnumeratedValue> GetEnumerator()
        {
            return m_values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <inheritdoc/>
        public override string ToString(string format, IFormatProvider formatProvider)
        {
            var builder = new StringBuilder();
            builder.Append(base.ToString(format, formatProvider));
            builder.Append("{");

            for (int ii = 0; ii < m_values.Count; ii++)
            {
                if (ii > 0)
                {
                    builder.Append("|");
                }

                builder.Append(m_values[ii]);
            }

            builder.Append("}");
            return builder.ToString();
        }

        private readonly List<GenericEnumeratedValue> m_values = new List<GenericEnumeratedValue>();
    }

    /// <summary>
    /// An option set: each value names a bit.
    /// </summary>
    public class GenericOptionSetDataType : GenericEnumeratedDataType
    {
        /// <inheritdoc/>
        public override GenericDataTypeClass TypeClass => GenericDataTypeClass.OptionSet;

        /// <summary>The size of the option set in bits (8, 16, 32 or 64).</summary>
        public int LengthInBits { get; set; } = 32;
    }
    #endregion

    #region GenericStructureDataType Class
    /// <summary>
    /// A field of a structure.
    /// </summary>
    public class GenericStructureDataTypeField : IFormattable
    {
        /// <summary>The name.</summary>
        public string Name { get; set; }

        /// <summary>The description.</summary>
        public LocalizedText Description { get; set; }

        /// <summary>The type of the field.</summary>
        public GenericDataType TypeDescription { get; set; }

        /// <summary>-1 for a scalar, 1 for an array.</summary>
        public int ValueRank { get; set; } = ValueRanks.Scalar;

        /// <summary>Whether the field is optional.</summary>
        public bool IsOptional { get; set; }

        /// <summary>Whether the field may hold a subtype of its type.</summary>
        public bool AllowSubtypes { get; set; }

        /// <inheritdoc/>
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <inheritdoc/>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            var type = TypeDescription != null ? TypeDescription.ToString(format, formatProvider) : "?";
            return ValueRank >= 0 ? type + "[]" : type;
        }
    }

    /// <summary>
    /// A structure: an ordered list of named fields.
    /// </summary>
    public class GenericStructureDataType : GenericDataType, IEnumerable<KeyValuePair<string, GenericStructureDataTypeField>>
    {
        /// <inheritdoc/>
        public override GenericDataTypeClass TypeClass => GenericDataTypeClass.Structured;

        /// <summary>The node id of the binary encoding.</summary>
        public ExpandedNodeId BinaryEncodingNodeId { get; set; }

        /// <summary>The node id of the XML encoding.</summary>
        public ExpandedNodeId XmlEncodingNodeId { get; set; }

        /// <summary>The number of fields.</summary>
        public int Count => m_fields.Count;

        /// <summary>The field at a position.</summary>
        public GenericStructureDataTypeField this[int index] => m_fields[index];

        /// <summary>The names of the fields, in their order.</summary>
        public IList<string> Fields => m_fields.ConvertAll(f => f.Name);

        /// <summary>Adds a field at the end.</summary>
        public virtual void Add(GenericStructureDataTypeField field)
        {
            if (field == null)
            {
                throw new ArgumentNullException(nameof(field));
            }

            if (m_index.ContainsKey(field.Name))
            {
                throw new ArgumentException("A field named '" + field.Name + "' exists already.", nameof(field));
            }

            m_index[field.Name] = m_fields.Count;
            m_fields.Add(field);
        }

        /// <summary>Finds a field by name.</summary>
        public bool TryGetValue(string name, out GenericStructureDataTypeField field)
        {
            if (name != null && m_index.TryGetValue(name, out int index))
            {
                field = m_fields[index];
                return true;
            }

            field = null;
            return false;
        }

        /// <summary>Returns the position of a field, -1 when it is missing.</summary>
        public int IndexOf(string name)
        {
            return name != null && m_index.TryGetValue(name, out int index) ? index : -1;
        }

        /// <inheritdoc/>
        public override IDataTypeDefinitionSettings DataTypeDefinition(NamespaceTable namespaceUris)
        {
            var fields = new StructureFieldDataSettingsCollection();

            foreach (var field in m_fields)
            {
                fields.Add(new StructureFieldDataSettings
                {
                    Name = field.Name,
                    Description = field.Description,
                    DataType = field.TypeDescription != null ? field.TypeDescription.GetDataTypeId(namespaceUris) : null,
                    ValueRank = field.ValueRank,
                    IsOptional = field.IsOptional,
                    AllowSubtypes = field.AllowSubtypes
                });
            }

            var settings = new StructureDefinitionSettings
            {
                Type = this is GenericUnionDataType ? StructureType.Union : StructureType.Structure,
                BinaryEncodingId = BinaryEncodingNodeId != null ? ExpandedNodeId.ToNodeId(BinaryEncodingNodeId, namespaceUris) : null,
                XmlEncodingId = XmlEncodingNodeId != null ? ExpandedNodeId.ToNodeId(XmlEncodingNodeId, namespaceUris) : null
            };

            settings.Fields = fields;
            return settings;
        }

        /// <inheritdoc/>
        public IEnumerator<KeyValuePair<string, GenericStructureDataTypeField>> GetEnumerator()
        {
            foreach (var field in m_fields)
            {
                yield return new KeyValuePair<string, GenericStructureDataTypeField>(field.Name, field);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <inheritdoc/>
        public override string ToString(string format, IFormatProvider formatProvider)
        {
            var builder = new StringBuilder();
            builder.Append("{");

            for (int ii = 0; ii < m_fields.Count; ii++)
            {
                if (ii > 0)
                {
                    builder.Append("|");
                }

                builder.Append(m_fields[ii].Name);
                builder.Append(":");
                builder.Append(m_fields[ii].ToString(format, formatProvider));
            }

            builder.Append("}");
            return builder.ToString();
        }

        private readonly List<GenericStructureDataTypeField> m_fields = new List<GenericStructureDataTypeField>();
        private readonly Dictionary<string, int> m_index = new Dictionary<string, int>();
    }
    #endregion

    #region GenericUnionDataType Class
    /// <summary>
    /// A union: the switch field (position 0) selects which of the other fields holds the value.
    /// </summary>
    public class GenericUnionDataType : GenericStructureDataType
    {
        /// <summary>
        /// Creates a union with its switch field.
        /// </summary>
        public GenericUnionDataType()
        {
            base.Add(new GenericStructureDataTypeField
            {
                Name = DefaultSwitchField,
                TypeDescription = new GenericSimpleDataType
                {
                    Name = new XmlQualifiedName("UInt32", "http://opcfoundation.org/UA/"),
                    BuiltInType = BuiltInType.UInt32
                }
            });
        }

        /// <inheritdoc/>
        public override GenericDataTypeClass TypeClass => GenericDataTypeClass.Union;

        /// <summary>The name of the switch field.</summary>
        public string SwitchField
        {
            get { return this[0].Name; }
            set { this[0].Name = value ?? DefaultSwitchField; }
        }

        /// <summary>The field names by their switch values.</summary>
        public IDictionary<uint, string> SwitchTable => m_switchTable;

        /// <summary>
        /// Adds a field; it gets the next switch value (the first field 1, the second 2 and so on).
        /// </summary>
        public override void Add(GenericStructureDataTypeField field)
        {
            base.Add(field);

            uint switchValue = (uint)(Count - 1);

            while (m_switchTable.ContainsKey(switchValue))
            {
                switchValue++;
            }

            m_switchTable[switchValue] = field.Name;
        }

        /// <summary>Returns the switch value of a field.</summary>
        public bool TryGetSwitchValue(string fieldName, out uint switchValue)
        {
            foreach (var entry in m_switchTable)
            {
                if (entry.Value == fieldName)
                {
                    switchValue = entry.Key;
                    return true;
                }
            }

            switchValue = 0;
            return false;
        }

        /// <summary>Sets the switch value of a field.</summary>
        public void SetSwitchValue(string fieldName, uint switchValue)
        {
            if (TryGetSwitchValue(fieldName, out uint oldValue))
            {
                m_switchTable.Remove(oldValue);
            }

            if (m_switchTable.TryGetValue(switchValue, out string other) && other != fieldName)
            {
                throw new ArgumentException("The switch value " + switchValue + " is assigned to field '" + other + "'.", nameof(switchValue));
            }

            m_switchTable[switchValue] = fieldName;
        }

        /// <summary>Returns the name of the field with a switch value.</summary>
        public bool TryGetFieldName(uint switchValue, out string fieldName)
        {
            return m_switchTable.TryGetValue(switchValue, out fieldName);
        }

        /// <inheritdoc/>
        public override IDataTypeDefinitionSettings DataTypeDefinition(NamespaceTable namespaceUris)
        {
            // The switch field is implied by the union and is no field of the definition.
            var settings = (StructureDefinitionSettings)base.DataTypeDefinition(namespaceUris);
            var fields = settings.Fields;
            fields.RemoveAt(0);
            settings.Fields = fields;
            return settings;
        }

        private const string DefaultSwitchField = "SwitchField";
        private readonly Dictionary<uint, string> m_switchTable = new Dictionary<uint, string>();
    }
    #endregion
}
