using System;
using System.Collections.Generic;
using System.Xml;
using System.Text;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The GenericOptionalFieldListDataType is a subtype of the GenericStructureDataType. It can be used for 
    /// subtypes of OptionalFieldListDataTypes. It contains data and encoding rules which are used by a
    /// GenericBinaryDecoder or GenericBinaryEncoder.
    /// It is used on server side for decoding and encoding user defined OptionalFieldListDataTypes,
    /// but it can also be used by a client.
    /// </summary>
    public class GenericOptionalFieldListDataType : GenericStructureDataType
    {
        #region Private Fields
        /// <summary>
        /// Maps each optional field name to its slot in EncodingMaskFields and EncodingMaskLengths;
        /// a field is optional only if it has an entry here.
        /// </summary>
        private readonly Dictionary<string,int> m_index;
        private const string s_EncodingMaskField = "EncodingMask";
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="GenericOptionalFieldListDataType"/> class.
        /// This sets up an empty optional list with a first field for the Encoding Mask which is
        /// calculated and set by the GenericBinaryEncoder.
        /// </summary>
        public GenericOptionalFieldListDataType()
        {
            m_index = new Dictionary<string,int>();

            // The mask field is added first so it sits at position 0. DataTypeDefinition relies on
            // that and removes position 0 from the metadata.
            GenericStructureDataTypeField structureField = new GenericStructureDataTypeField() {
                Name = EncodingMaskField
            };
            structureField.TypeDescription = new GenericSimpleDataType()
            {
                Name = new XmlQualifiedName("UInt32", "http://opcfoundation.org/UA/"),
                BuiltInType = BuiltInType.UInt32
            };

            // The mask field is added with Add, not AddOptional, so it gets no entry in the index
            // and is always treated as encoded.
            this.Add(structureField);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the Encoding Mask Field.
        /// This is a construction field for optional fields.
        /// Don't use it unless you know what you're doing.
        /// </summary>
        public string EncodingMaskField
        {
            get { return s_EncodingMaskField; }
        }

        /// <summary>
        /// Gets the type class.
        /// </summary>
        /// <value>The type class property is always GenericDataTypeClass.OptionalField for this structure.</value>
        public override GenericDataTypeClass TypeClass
        {
            get { return GenericDataTypeClass.OptionalField; }
        }

        /// <summary>
        /// Gets or sets the encoding mask field names.
        /// </summary>
        /// <value>The encoding mask field names.</value>
        /// <remarks>It contains the names of the encoding mask fields which are used in the 
        /// optional fields. The first encoding mask field is always from the optional field list itself,
        /// therefore this property is defined in the derived OptionalFieldList_DataType. This 
        /// field is only used by the encoders and decoders.</remarks>
        public IList<string> EncodingMaskFields { get; set; }

        /// <summary>
        /// Gets or sets the length of the encoding masks.
        /// </summary>
        /// <value>The length of the encoding masks.</value>
        /// <remarks>It contains the length in bit of the encoding masks which are used in the 
        /// optional fields. The first encoding mask is always from the optional field list itself,
        /// therefore this property is defined in the derived OptionalFieldList_DataType. 
        /// This field is only used by the encoders and decoders.</remarks>
        public IList<int> EncodingMaskLengths { get; set; }

        /// <summary>
        /// Gets the dictionary which is used to find out the encoding masks field names and bit masks at serialization.
        /// </summary>
        /// <value>The encoding mask index.</value>
        /// <remarks>It contains a list with the name of the field as key and the index of 
        /// EncodingMaskFields and EncodingMaskLengths as value.
        /// This field is only used by the encoders and decoders.</remarks>
        public IDictionary<string, int> EncodingMaskIndex { get { return m_index; } }
        #endregion

        #region Public Methods
        /// <summary>
        /// Adds one optional field value to the data type.
        /// </summary>
        /// <param name="value">The value which is to be added.</param>
        /// <remarks>It automatically adds the required encoding mask to the encoding mask fields also.</remarks>
        public void AddOptional(GenericStructureDataTypeField value)
        {
            // The bit position is taken from the index count before this field gets its own entry.
            // The first optional field takes bit 0, the second bit 1, and so on. Adding the same
            // name twice writes a second entry over the first.
            Add(value);
            value.IsOptional = true;
            // The cast to byte is checked by the byte overload, which throws once 32 optional
            // fields already exist.
            SetEncodingMask(value.Name, (byte) m_index.Count);
        }

        /// <summary>
        /// Determines whether the specified field is optional.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>
        /// 	<c>true</c> if the specified field is optional; otherwise, <c>false</c>.
        /// </returns>
        public bool IsFieldOptional(string fieldName)
        {
            // The lengths list is created lazily together with the first index entry, so a null
            // list means no optional fields have been registered yet.
            if(EncodingMaskLengths != null && m_index.ContainsKey(fieldName))
                return true;

            return false;
        }

        /// <summary>
        /// Determines whether the field is encoded within the specified encoding mask.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="encodingMask">The complete encoding masks value.</param>
        /// <returns>
        /// 	<c>true</c> if the field is encoded within the specified encoding mask; otherwise, <c>false</c>.
        /// </returns>
        public bool IsFieldEncoded(string fieldName, long encodingMask)
        {
            // neccesary parameters:
            if(fieldName == null)
                throw new ArgumentNullException("fieldName");

            // A field's bit position is the sum of the lengths of all earlier mask slots. For
            // lengths [1,1,1] and slot index 2, the shift is 2, so the test bit is 0x4.
            int index = 0;
            // test if the field is optional or not:
            if(this.EncodingMaskLengths != null && m_index.TryGetValue(fieldName, out index))
            { 
                //is optional, so test if it is encoded:
                // first shift all relevant encoding mask bits to position 0:
                int shift = 0;
                // Mask slots are counted in order, so the slot order must match the bit order of
                // the encoded mask.
                for(int i=0;i<index;i++)
                {
                    shift += this.EncodingMaskLengths[i];
                }
                // then test if the corresponding bit is set:
                if((encodingMask & (1 << shift)) != 0)
                    return true;
                else
                    return false;
            }
            // Any field with no index entry counts as always present, including the mask field
            // itself and unknown names.
            return true;    // return true if its not optional (always encoded)
        }

        /// <summary>
        /// Sets coding information like the length of the EncodingMask Fields and the coding rules of type bit and sub type bit.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="encodingMaskFieldName">Name of the encoding mask field.</param>
        public void SetEncodingMask(string fieldName, string encodingMaskFieldName)
        {
            // first do some precondition checking:
            if(fieldName == null)
                throw new ArgumentNullException("fieldName");
            // A field registered under a mask field name that already exists shares that slot and
            // therefore that bit with the earlier field.
            if(encodingMaskFieldName == null)
                throw new ArgumentNullException("encodingMaskFieldName");


            // after that do the coding:
            if(this.EncodingMaskFields != null)
            { 
            // search for a existing encoding mask field with the name given in 'encodingMaskFieldName':
                for(int i = 0; i < EncodingMaskFields.Count; i++)
                {
                    // Names are matched by ordinal string equality, so the match is
                    // case-sensitive.
                    if(encodingMaskFieldName == this.EncodingMaskFields[i])
                    {
                        // if found write its name in the entry with key 'fieldName' of the dictionary and return:
                        this.m_index[fieldName] = i;
                        return;
                    }
                }
            }
            // if there isn't an appropriate encodingMaskField yet, add one:
            if(this.EncodingMaskFields == null)
            {
                this.EncodingMaskFields = new List<string>();    // only called if no encoding mask fields yet.
                this.EncodingMaskLengths = new List<int>();
            }
            // A new named slot is always one bit wide and goes after every slot so far, so it
            // takes the next free bit position.
            this.EncodingMaskFields.Add(encodingMaskFieldName);
            this.EncodingMaskLengths.Add(1); // simple bit type
            // write min. bit number in the dictionary:
            this.m_index[fieldName] = this.EncodingMaskFields.Count - 1;   // count = index_max + 1   
        }

        /// <summary>
        /// Lets the Generic Binary Encoding know that a field is optional and at which bit position its support bit is.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="bitPosition">The bit position.</param>
        public void SetEncodingMask(string fieldName, byte bitPosition)
        {
            // first do some precondition checking:
            if(fieldName == null)
                throw new ArgumentNullException("fieldName");
            // Bit positions range from 0 to 31 because the encoding mask field is a UInt32.
            if(bitPosition >= 32)
                throw new ArgumentOutOfRangeException("bitPosition");

            // after that do the coding:
            // first calculate the minimum bit which is already generated:
            int minBit = 0;
            // The loop walks the cumulative bit count until it passes bitPosition. With lengths
            // [1,1] and bitPosition 1, minBit goes 1, then 2, and slot 1 is chosen.
            if (this.EncodingMaskLengths != null)
            {
                for (int i = 0; i < EncodingMaskLengths.Count; i++)
                {
                    minBit += this.EncodingMaskLengths[i];
                    if (minBit > bitPosition)
                    {
                        // write min. bit number in the dictionary:
                        this.m_index[fieldName] = i;
                        // Reuses an existing slot, so two fields given the same bit position share
                        // a slot.
                        return;
                    }
                }
            }
            // if there aren't enough bits already, generate a list of appropriate bits first:
            if (this.EncodingMaskFields == null)
            {
                this.EncodingMaskFields = new List<string>();    // only called if no encoding mask fields yet.
                this.EncodingMaskLengths = new List<int>();
            }
            // Gaps are filled with placeholder one-bit slots named "Bit<n>". For example,
            // bitPosition 3 on an empty list adds Bit0 to Bit3, and the field maps to slot 3.
            while (bitPosition >= minBit)   // while there aren't enough bits yet
            {
                this.EncodingMaskFields.Add("Bit" + minBit.ToString());
                this.EncodingMaskLengths.Add(1);
                minBit++;
            }
            m_index[fieldName] = this.EncodingMaskFields.Count - 1;   // count = index_max + 1      
        }

        /// <summary>
        /// Gets the index of the encoding mask of the field.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>
        /// Returns the index value or -1 if the field is not an optional field.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Field name must not be null.</exception>
        public int GetEncodingMask(string fieldName)
        {
            // some precondition checking:
            if(fieldName == null)
                throw new ArgumentNullException("fieldName");

            int index = 0;
            if(m_index.TryGetValue(fieldName, out index))
            // test if the field is optional or not:
            {
                // Guards against an index that points beyond the lists, for example if the public
                // lists were replaced after fields were registered.
                if(EncodingMaskLengths != null && index >= 0 && index < EncodingMaskLengths.Count)
                {
                    // if yes set the appropriate bit masks:
                    // first shift all relevant encoding mask bits to position 0:
                    byte bitPosition = 0;
                    for(int i = 0; i < index; i++)
                    {
                        // The value is accumulated as a byte. The byte overload keeps registered
                        // positions below 32, but a longer slot set by hand through the lists
                        // could wrap.
                        bitPosition += (byte)this.EncodingMaskLengths[i];
                    }
                    return bitPosition;
                }
            }
            // A result of -1 means the field is not optional; any value of 0 or more is a bit
            // position.
            return -1;
        }

        /// <summary>
        /// Gets the encoding mask field.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">Field name must not be null.</exception>
        public string GetEncodingMaskField(string fieldName)
        {
            // some precondition checking:
            if(fieldName == null)
                throw new ArgumentNullException("fieldName");

            int index = 0;
            if(m_index.TryGetValue(fieldName, out index))
            // test if the field is optional:
            {
                if(EncodingMaskFields != null && index >= 0 && index < EncodingMaskFields.Count)
                {
                    // if yes set the appropriate bit masks:
                    return EncodingMaskFields[index];
                }
            }
            // A result of null means the field has no mask slot, so it is not optional.
            return null;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString(string format, IFormatProvider formatProvider)
        {
            var builder = new StringBuilder();
            builder.Append("{");

            // This flag is set after the first field has been written, so the separator "|" goes
            // only between fields.
            bool first = false;

            foreach (var keyValue in this)
            {
                if (first)
                {
                    builder.Append("|");
                }

                first = true;
                
                builder.Append(keyValue.Key);
                builder.Append(":");

                if (IsFieldOptional(keyValue.Key))
                {
                    // Optional fields show only their type name and a marker, not the full field
                    // description.
                    builder.Append(keyValue.Value.TypeDescription.Name.Name);
                    builder.Append(" (Optional)");
                }
                else
                {
                    builder.Append(keyValue.Value);
                }
            }

            builder.Append("}");

            return builder.ToString();
        }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Gets an XmlDataTypeDefinition for the data type description
        /// </summary>
        public override IDataTypeDefinitionSettings DataTypeDefinition(NamespaceTable namespaceUris)
        {
            StructureDefinitionSettings structureDefinition = base.DataTypeDefinition(namespaceUris) as StructureDefinitionSettings;

            // This assumes the base definition lists fields in insertion order, with the mask
            // field first.
            StructureFieldDataSettingsCollection newFields = structureDefinition.Fields;

            // Callers of the metadata see only the real fields; the bit mask is implied by
            // StructureWithOptionalFields.
            newFields.RemoveAt(0);  // remove the first field from the list as this is the EncodingMasks which is not needed in the metadata.

            structureDefinition.Fields = newFields;
            structureDefinition.Type = StructureType.StructureWithOptionalFields;

            return structureDefinition;

        }
        #endregion
    }
}
