using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A easy to use wrapper class for field information of a Structure/Union DataType to be used in XML definition files.
    /// </summary>
    public class StructureFieldDataSettings : ICloneable
    {
        private UInt32Collection m_arrayDimensions;
        private bool m_isOptional;
        private bool m_allowSubtypes;

        /// <summary>
        /// Converts the specified structure data type field to a data type definition field.
        /// </summary>
        /// <param name="field">Field</param>
        public static implicit operator StructureFieldDataSettings(StructureFieldDataType field)
        {
            return new StructureFieldDataSettings
            {
                Name = field.Name,
                Description = field.Description,
                DataType = field.DataType,
                ValueRank = field.ValueRank,
                ArrayDimensions = field.ArrayDimensions,
                MaxStringLength = field.MaxStringLength,
                IsOptional = field.IsOptional,
                AllowSubtypes = false,
            };
        }

        /// <summary>
        /// Gets or sets the name of the field.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description of the field.
        /// </summary>
        public LocalizedText Description { get; set; }

        /// <summary>
        /// Gets or sets the node identifier of the data type of the field.
        /// </summary>
        public NodeId DataType { get; set; }

        /// <summary>
        /// Gets or sets the value rank of the field.
        /// </summary>
        public int ValueRank { get; set; }

        /// <summary>
        /// Gets or sets the array dimensions of the field.
        /// </summary>
        public UInt32Collection ArrayDimensions
        {
            get
            {
                return m_arrayDimensions;
            }

            set
            {
                m_arrayDimensions = value;

                if (value == null)
                {
                    m_arrayDimensions = new UInt32Collection();
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum string length of the field.
        /// </summary>
        public uint MaxStringLength { get; set; }

        /// <summary>
        /// Gets or sets whether the field is optional.
        /// </summary>
        public bool IsOptional
        {
            get => m_isOptional;
            set
            {
                if (value && m_allowSubtypes)
                {
                    throw new Exception("Setting IsOptional not supported if AllowSubtypes is true");
                }
                m_isOptional = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the field can be set to the specified field node id or its sub types.
        /// </summary>
        public bool AllowSubtypes
        {
            get => m_allowSubtypes;
            set
            {
                if (value && m_isOptional)
                {
                    throw new Exception("Setting IsOptional not supported if AllowSubtypes is true");
                }
                m_allowSubtypes = value;
            }
        }

        /// <summary>
        /// Converts the field into a structure field type.
        /// </summary>
        /// <returns>A structure field.</returns>
        public StructureFieldDataType ToStructureField()
        {
            return new StructureFieldDataType
            {
                Name = Name,
                Description = Description,
                DataType = DataType,
                ValueRank = ValueRank,
                ArrayDimensions = ArrayDimensions,
                MaxStringLength = MaxStringLength,
                IsOptional = IsOptional || AllowSubtypes,
            };
        }

        /// <summary>
        /// Clones the current object.
        /// </summary>
        /// <returns>Cloned object.</returns>
        public object Clone()
        {
            return new StructureFieldDataSettings
            {
                Name = (string)Name?.Clone(),
                Description = (LocalizedText)Description?.Clone(),
                DataType = (NodeId)DataType?.Clone(),
                ValueRank = ValueRank,
                ArrayDimensions = (UInt32Collection)ArrayDimensions?.Clone(),
                MaxStringLength = MaxStringLength,
                IsOptional = IsOptional,
                AllowSubtypes = AllowSubtypes,
            };
        }
    }

    /// <summary>
    /// A list which allows implicit conversion from array and can be cloned.
    /// </summary>
    public class StructureFieldDataSettingsCollection : List<StructureFieldDataSettings>, ICloneable
    {
        #region Public Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public StructureFieldDataSettingsCollection()
        {
        }

        /// <summary>
        /// Intializes the collection with the specified capacity.
        /// </summary>
        public StructureFieldDataSettingsCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initializes the collection with values from another collection.
        /// </summary>
        public StructureFieldDataSettingsCollection(IEnumerable<StructureFieldDataSettings> collection) : base(collection)
        {
        }
        #endregion

        #region Public Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator StructureFieldDataSettingsCollection(StructureFieldDataSettings[] values)
        {
            if (values != null)
            {
                return new StructureFieldDataSettingsCollection(values);
            }

            return new StructureFieldDataSettingsCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator StructureFieldDataSettings[](StructureFieldDataSettingsCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            var clone = new StructureFieldDataSettingsCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((StructureFieldDataSettings)this[ii].Clone());
            }

            return clone;
        }
        #endregion
    }
}
