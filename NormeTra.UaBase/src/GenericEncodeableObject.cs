/*
 * Holds a structured value whose layout is given at run time by a GenericStructureDataType,
 * keeping one Variant per type entry in an array that lines up with the type's fields. SetType
 * sizes that array and fills starting values. The indexers check each value and store it, and keep
 * slot 0 (the union switch or the optional-field mask) in step with which fields are set. Encode
 * and Decode walk the fields in definition order and hand each one to EncodeField or DecodeField,
 * which choose the encoder or decoder call from the field's type class, built-in type and value
 * rank. IsEqual and ToString read the same array, and IsEqual skips fields that the switch or mask
 * marks as absent.
 */
using System;
using System.Text;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A type that has a simple generic interface.
    /// </summary>
    /// <exclude/>
    public class GenericEncodeableObject : EncodeableObject, IFormattable
    {
        #region Public Members

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericEncodeableObject"/> class.
        /// </summary>
        public GenericEncodeableObject()
        {
            // Starts with no type, so TypeDefinition and the value array are both null. Until
            // SetType is called, the encoding ids return null and Encode and Decode handle only
            // the base part.
            SetType(null);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericEncodeableObject"/> class.
        /// </summary>
        public GenericEncodeableObject(GenericDataType dataType)
        {

            // A null type is refused here; the parameterless constructor is the way to build an
            // untyped object.
            if (dataType == null)
            {
                throw new ArgumentNullException("dataType");
            }

            // Only the three structure-like type classes are accepted, because the cast and the
            // per-field storage below need a structure type. The message names structures and
            // unions, but optional-field types pass as well.
            if (dataType.TypeClass != GenericDataTypeClass.Structured &&
                dataType.TypeClass != GenericDataTypeClass.Union &&
                dataType.TypeClass != GenericDataTypeClass.OptionalField)
            {
                throw new ArgumentException("Only structures and unions can be used to initialize the object.", "dataType");
            }

            // The cast relies on every accepted type class being a GenericStructureDataType;
            // SetType then sizes and fills the value array.
            SetType((GenericStructureDataType)dataType);
        }
        #endregion

        #region Public Members - IEncoding

        /// <see cref="IEncodeable.TypeId" />
        public override ExpandedNodeId TypeId
        {
            get
            {
                // Without a type there is no node id to report; the same null guard is repeated
                // for both encoding ids below.
                if (m_typeDefinition == null)
                {
                    return null;
                }

                return m_typeDefinition.DataTypeId;
            }
        }

        /// <see cref="IEncodeable.BinaryEncodingId" />
        public override ExpandedNodeId BinaryEncodingId
        {
            get
            {
                if (m_typeDefinition == null)
                {
                    return null;
                }

                return m_typeDefinition.BinaryEncodingNodeId;
            }
        }

        /// <see cref="IEncodeable.XmlEncodingId" />
        public override ExpandedNodeId XmlEncodingId
        {
            get
            {
                if (m_typeDefinition == null)
                {
                    return null;
                }

                return m_typeDefinition.XmlEncodingNodeId;
            }
        }

        /// <see cref="IInterpreted.Encode" />
        public override void Encode(IEncoder encoder)
        {
            // The base part is written before any field, so the field data follows whatever the
            // base class emits; an untyped object stops after it.
            base.Encode(encoder);

            if (TypeDefinition == null)
            {
                return;
            }

            try
            {
                // Every type entry needs a slot. Example: a type with 4 entries and a 3-slot array
                // fails here with Expected=4 Actual=3; a longer array passes, and its extra slots
                // are never written.
                if (m_values == null || TypeDefinition.Count > m_values.Length)
                {
                    throw new StatusException(StatusCodes.BadEncodingError, "Cannot encode structure with missing values. Expected={0} Actual={1}", TypeDefinition.Count, (m_values != null) ? m_values.Length : 0);
                }

                // Union layout: slot 0 holds the switch and is always written first. At most one
                // further member follows, chosen by looking the switch value up in the union's
                // switch table.
                if (TypeDefinition.TypeClass == GenericDataTypeClass.Union)
                {
                    GenericUnionDataType union = (GenericUnionDataType)TypeDefinition;
                    EncodeField(encoder, TypeDefinition[0], ref m_values[0]);

                    string name = null;
                    // If the switch value has no entry in the table, only the switch is written.
                    // Otherwise the loop writes the first entry whose name matches the table entry
                    // and stops.
                    if (union.SwitchTable.TryGetValue(m_values[0].ToUInt32(), out name))
                    {
                        for (int ii = 0; ii < TypeDefinition.Count; ii++)
                        {
                            if (name == TypeDefinition[ii].Name)
                            {
                                EncodeField(encoder, TypeDefinition[ii], ref m_values[ii]);
                                break;
                            }
                        }
                    }
                }
                else if (TypeDefinition.TypeClass == GenericDataTypeClass.OptionalField)
                {
                    // Optional-field layout: slot 0 is the encoding mask and the other slots are
                    // the fields, each written only if the mask marks it present.
                    GenericOptionalFieldListDataType optionalFields = (GenericOptionalFieldListDataType)TypeDefinition;

                    // This layout needs an exact match between slots and type entries, not just
                    // enough slots, since each slot index maps to one entry.
                    if (optionalFields.Count != m_values.Length)
                    {
                        throw new StatusException(StatusCodes.BadEncodingError, "Cannot encode optional field structure without an entry for each possible value.");
                    }

                    // The mask is taken from slot 0 and written under the type's mask field name
                    // before any field, because the decoder reads it first to learn which fields
                    // follow.
                    uint mask = m_values[0].ToUInt32();

                    encoder.WriteUInt32(optionalFields.EncodingMaskField, mask);

                    // Starts at 1 because entry 0 is the mask, which has already been written.
                    for (int ii = 1; ii < TypeDefinition.Count; ii++)
                    {
                        if (optionalFields.IsFieldEncoded(TypeDefinition[ii].Name, mask))
                        {
                            EncodeField(encoder, TypeDefinition[ii], ref m_values[ii]);
                        }
                    }
                }
                else
                {
                    // Plain structure: every field is written in definition order, including null
                    // ones, which EncodeField turns into defaults or writes as null.
                    for (int ii = 0; ii < TypeDefinition.Count; ii++)
                    {
                        EncodeField(encoder, TypeDefinition[ii], ref m_values[ii]);
                    }
                }
            }
            catch (Exception e)
            {
                // Logs the failing type name, then rethrows with the original stack, so callers
                // still receive the StatusException or cast error raised while encoding a field.
                TraceBase<TraceStackModuleInfo>.Warning(e, "Error encoding Type:{0}.", TypeDefinition.Name);
                throw;
            }
        }

        /// <see cref="IInterpreted.Decode" />
        public override void Decode(IDecoder decoder)
        {
            // Mirrors Encode: the base part comes first, then the fields in the same order, so
            // anything Encode writes can be read back here.
            base.Decode(decoder);

            if (TypeDefinition == null)
            {
                return;
            }

            // A fresh array replaces any earlier values. Fields that are not in the stream
            // (unchosen union members, masked-out optional fields) end up as default Variants
            // instead of keeping old data.
            m_values = new Variant[TypeDefinition.Count];

            if (TypeDefinition.TypeClass == GenericDataTypeClass.Union)
            {
                GenericUnionDataType union = (GenericUnionDataType)TypeDefinition;

                // The switch is read through the ordinary field path, so its Variant type follows
                // the switch field's declared type.
                DecodeField(decoder, TypeDefinition[0], ref m_values[0]);

                string name = null;
                // An unknown switch value leaves only slot 0 filled. A known one decodes just the
                // named member and returns.
                if (union.SwitchTable.TryGetValue(m_values[0].ToUInt32(), out name))
                {
                    for (int ii = 0; ii < TypeDefinition.Count; ii++)
                    {
                        if (name == TypeDefinition[ii].Name)
                        {
                            DecodeField(decoder, TypeDefinition[ii], ref m_values[ii]);
                            return;
                        }
                    }
                }
            }
            else if (TypeDefinition.TypeClass == GenericDataTypeClass.OptionalField)
            {
                GenericOptionalFieldListDataType optionalFields = (GenericOptionalFieldListDataType)TypeDefinition;

                // Reads the mask under the same name Encode uses and stores it in slot 0 as a
                // uint, which is what EncodingMask and IsEqual read back.
                uint mask = decoder.ReadUInt32(optionalFields.EncodingMaskField);
                m_values[0] = mask;

                // Each field the mask marks present is read in order; the rest stay default.
                for (int ii = 1; ii < TypeDefinition.Count; ii++)
                {
                    if (optionalFields.IsFieldEncoded(TypeDefinition[ii].Name, mask))
                    {
                        DecodeField(decoder, TypeDefinition[ii], ref m_values[ii]);
                    }
                }
            }
            else
            {
                for (int ii = 0; ii < TypeDefinition.Count; ii++)
                {
                    DecodeField(decoder, TypeDefinition[ii], ref m_values[ii]);
                }
            }
        }

        /// <see cref="IEncodeable.IsEqual" />
        public override bool IsEqual(IEncodeable encodeable)
        {
            // Only another GenericEncodeableObject can compare equal; any other IEncodeable, or
            // null, gives false.
            GenericEncodeableObject value = encodeable as GenericEncodeableObject;

            if (value == null)
            {
                return false;
            }

            // Two objects with no values compare equal whatever their types, so two untyped
            // objects are equal.
            if (m_values == null || m_values.Length == 0)
            {
                return (value.m_values == null || value.m_values.Length == 0);
            }

            // Arrays of different length never match. This check also keeps the index loops below
            // within the other array.
            if (value.m_values == null || m_values.Length != value.m_values.Length)
            {
                return false;
            }

            // Types match when both are set and share a name; otherwise they must be the same
            // reference, which lets two null types through. Example: two distinct type objects
            // both named Point pass here, and the values decide.
            if (TypeDefinition == null || value.TypeDefinition == null || TypeDefinition.Name != value.TypeDefinition.Name)
            {
                if (TypeDefinition != value.TypeDefinition)
                {
                    return false;
                }
            }

            // A union is compared by switch first; member slots are then compared only as far as
            // that switch makes them relevant.
            GenericUnionDataType union = TypeDefinition as GenericUnionDataType;

            if (union != null)
            {
                if (!TypeUtils.IsEqual(m_values[0], value.m_values[0]))
                {
                    return false;
                }

                // The switch is widened to long so it can be compared with each member's switch
                // value, which is also cast to long.
                long number = m_values[0].ToInt64();

                for (int ii = 1; ii < m_values.Length; ii++)
                {
                    uint switchValue = 0;

                    // A member is compared when it has no switch value of its own (as with the
                    // switch entry) or when its switch value equals the current switch. Other
                    // members are ignored even if their stored values differ.
                    if (!union.TryGetSwitchValue(union[ii].Name, out switchValue) || (long)switchValue == number)
                    {
                        if (!TypeUtils.IsEqual(m_values[ii], value.m_values[ii]))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }

            // Optional-field structures compare the mask first and then only the fields it marks
            // present, so values left in masked-out slots do not affect the result.
            GenericOptionalFieldListDataType optionalFields = TypeDefinition as GenericOptionalFieldListDataType;

            if (optionalFields != null)
            {
                if (!TypeUtils.IsEqual(m_values[0], value.m_values[0]))
                {
                    return false;
                }

                long number = m_values[0].ToInt64();

                for (int ii = 1; ii < m_values.Length; ii++)
                {
                    if (optionalFields.IsFieldEncoded(optionalFields[ii].Name, number))
                    {
                        if (!TypeUtils.IsEqual(m_values[ii], value.m_values[ii]))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }

            // Plain structures compare every slot with TypeUtils.IsEqual.
            for (int ii = 0; ii < m_values.Length; ii++)
            {
                if (!TypeUtils.IsEqual(m_values[ii], value.m_values[ii]))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region Public Members - IStructure Interface

        /// <see cref="IStructure.TypeDefinition" />
        public GenericStructureDataType TypeDefinition
        {
            get { return m_typeDefinition; }
        }

        /// <see cref="IStructure.SetType" />
        public void SetType(GenericStructureDataType dataType)
        {
            // Changing the type discards all stored values, so fields must be set again
            // afterwards.
            m_typeDefinition = dataType;
            m_values = null;

            if (m_typeDefinition != null)
            {
                // Only the three structure-like classes get an array sized to the entry count; for
                // any other class m_values stays null.
                switch (m_typeDefinition.TypeClass)
                {
                    case GenericDataTypeClass.Structured: { m_values = new Variant[m_typeDefinition.Count]; break; }
                    case GenericDataTypeClass.Union: { m_values = new Variant[m_typeDefinition.Count]; break; }
                    case GenericDataTypeClass.OptionalField: { m_values = new Variant[m_typeDefinition.Count]; break; }
                }

                // Plain structures give every field a starting value so that a new object can be
                // encoded straight away.
                if (m_typeDefinition.TypeClass == GenericDataTypeClass.Structured)
                {
                    for (int ii = 0; ii < m_values.Length; ii++)
                    {
                        GenericStructureDataTypeField field = m_typeDefinition[ii];
                        AddFieldDefaultValue(field, ii);
                    }
                }
                else if (m_typeDefinition.TypeClass == GenericDataTypeClass.OptionalField)
                {
                    GenericOptionalFieldListDataType optionalFields = dataType as GenericOptionalFieldListDataType;

                    // The mask starts at 0, so every optional field starts absent. Only mandatory
                    // fields get defaults; optional ones stay empty until an indexer sets them,
                    // which also sets their mask bit.
                    m_values[0] = (uint)0;
                    for (int ii = 1; ii < m_values.Length; ii++)
                    {
                        GenericStructureDataTypeField field = m_typeDefinition[ii];

                        if (!optionalFields.IsFieldOptional(field.Name))
                        {
                            AddFieldDefaultValue(field, ii);
                        }
                    }
                }
                else if (m_typeDefinition.TypeClass == GenericDataTypeClass.Union)
                {
                    // A union starts with switch 0 and no member values, so Encode writes the
                    // switch alone unless 0 is in the switch table.
                    m_values[0] = (uint)0;
                }
            }
        }

        /// <see cref="IStructure.TryGetFieldValue" />
        public bool TryGetFieldValue(string name, out Variant value)
        {
            // The out value is Variant.Null whenever false is returned.
            value = Variant.Null;

            if (TypeDefinition != null)
            {
                // The name's position in Fields is used as the value index, so Fields must follow
                // the same order as the type's entries. A name that matches no field, or a
                // position past the end of the array, gives false.
                for (int ii = 0; ii < TypeDefinition.Fields.Count; ii++)
                {
                    if (TypeDefinition.Fields[ii] == name)
                    {
                        if (m_values == null || m_values.Length <= ii)
                        {
                            break;
                        }

                        value = m_values[ii];
                        return true;
                    }
                }
            }

            return false;
        }

        /// <see cref="IGenericStructure.SwitchValue" />
        public uint SwitchValue
        {
            get
            {
                // Only unions keep a switch in slot 0; any other type class, or an untyped object,
                // raises NotSupportedException.
                if (TypeDefinition == null || TypeDefinition.TypeClass != GenericDataTypeClass.Union)
                {
                    throw new NotSupportedException("Only Unions have switch fields.");
                }

                // An empty array reads as switch 0.
                if (m_values.Length > 0)
                {
                    return m_values[0].ToUInt32();
                }

                return 0;
            }

            set
            {
                if (TypeDefinition == null || TypeDefinition.TypeClass != GenericDataTypeClass.Union)
                {
                    throw new NotSupportedException("Only Unions have switch fields.");
                }

                // The switch is stored as given. It is not checked against the switch table and
                // the member chosen before is not cleared; Encode looks the value up later.
                m_values[0] = value;
            }
        }

        /// <see cref="IGenericStructure.EncodingMask" />
        public uint EncodingMask
        {
            get
            {
                // Mirrors SwitchValue for optional-field structures, where slot 0 holds the mask.
                if (TypeDefinition == null || TypeDefinition.TypeClass != GenericDataTypeClass.OptionalField)
                {
                    throw new NotSupportedException("Only structures with Optional Fields have encoding masks.");
                }

                if (m_values.Length > 0)
                {
                    return m_values[0].ToUInt32();
                }

                return 0;
            }

            set
            {
                if (TypeDefinition == null || TypeDefinition.TypeClass != GenericDataTypeClass.OptionalField)
                {
                    throw new NotSupportedException("Only structures with Optional Fields have encoding masks.");
                }

                // Setting the mask directly decides which slots Encode writes. A field whose bit
                // is set but whose slot is empty goes through EncodeField's null handling.
                m_values[0] = value;
            }
        }

        /// <see cref="IStructure.this" />
        public Variant this[string name]
        {
            get
            {
                // Unlike TryGetFieldValue, an unknown name or a missing slot raises
                // KeyNotFoundException.
                if (TypeDefinition != null)
                {
                    for (int ii = 0; ii < TypeDefinition.Fields.Count; ii++)
                    {
                        if (TypeDefinition.Fields[ii] == name)
                        {
                            if (m_values == null || m_values.Length <= ii)
                            {
                                break;
                            }

                            return m_values[ii];
                        }
                    }
                }

                throw new KeyNotFoundException();
            }

            set
            {
                if (TypeDefinition != null)
                {
                    for (int ii = 0; ii < TypeDefinition.Fields.Count; ii++)
                    {
                        if (TypeDefinition.Fields[ii] == name)
                        {
                            // Writing entry 0 by name in an optional-field structure or union sets
                            // the mask or switch directly, converted to uint, and skips the type
                            // check below.
                            if (ii == 0 && m_values != null && m_values.Length > 0)
                            {
                                if (m_typeDefinition.TypeClass == GenericDataTypeClass.OptionalField)
                                {
                                    m_values[0] = value.ToUInt32();
                                    return;
                                }

                                if (m_typeDefinition.TypeClass == GenericDataTypeClass.Union)
                                {
                                    m_values[0] = value.ToUInt32();
                                    return;
                                }
                            }

                            // Every other write is checked against the field's declared type and
                            // value rank before it is stored.
                            if (!CheckDataType(m_typeDefinition[ii].TypeDescription, m_typeDefinition[ii].ValueRank, ref value))
                            {
                                throw new InvalidCastException("The value is not the correct type for the field.");
                            }

                            // If the array has no slot at this index, nothing is stored and no
                            // exception is raised.
                            if (m_values != null && m_values.Length > ii)
                            {
                                m_values[ii] = value;

                                if (TypeDefinition.TypeClass == GenericDataTypeClass.OptionalField)
                                {
                                    GenericOptionalFieldListDataType optionalFields = TypeDefinition as GenericOptionalFieldListDataType;

                                    // Setting an optional field also turns on its mask bit so that
                                    // Encode writes it. Example: if EncodingMaskIndex gives 3 for
                                    // the field, bit becomes 1 << 3 = 8 and a mask of 1 becomes 9.
                                    // Mandatory fields leave the mask alone, and no bit is ever
                                    // cleared here.
                                    if (optionalFields.IsFieldOptional(name))
                                    {
                                        uint mask = m_values[0].ToUInt32();
                                        uint bit = 1;
                                        bit <<= optionalFields.EncodingMaskIndex[name];
                                        mask |= bit;
                                        m_values[0] = mask;
                                    }
                                }

                                else if (TypeDefinition.TypeClass == GenericDataTypeClass.Union)
                                {
                                    // Setting a union member makes it the chosen one by writing
                                    // its switch value into slot 0, so Encode writes this member
                                    // next.
                                    GenericUnionDataType union = TypeDefinition as GenericUnionDataType;
                                    union.TryGetSwitchValue(name, out uint switchValue);
                                    m_values[0] = switchValue;
                                }
                            }

                            return;
                        }
                    }
                }

                throw new KeyNotFoundException();
            }
        }

        /// <see cref="IStructure.this" />
        public Variant this[int index]
        {
            get
            {
                // Index access reads slots directly, including slot 0 (switch or mask), and raises
                // KeyNotFoundException past the end of the array.
                if (m_values != null && m_values.Length > index)
                {
                    return m_values[index];
                }

                throw new KeyNotFoundException();
            }

            set
            {
                if (m_values != null && m_values.Length > index)
                {
                    // A write needs both a slot and a type entry at this index; otherwise
                    // KeyNotFoundException is raised at the end.
                    if (m_typeDefinition != null && m_typeDefinition.Count > index)
                    {
                        // Slot 0 of an optional-field structure or union is written as the mask or
                        // switch and skips the type check below.
                        if (index == 0)
                        {
                            if (m_typeDefinition.TypeClass == GenericDataTypeClass.OptionalField)
                            {
                                m_values[0] = value.ToInt64();
                                return;
                            }

                            if (m_typeDefinition.TypeClass == GenericDataTypeClass.Union)
                            {
                                m_values[0] = value.ToUInt32();
                                return;
                            }
                        }

                        if (!CheckDataType(m_typeDefinition[index].TypeDescription, m_typeDefinition[index].ValueRank, ref value))
                        {
                            throw new InvalidCastException("The value is not the correct type for the field.");
                        }

                        m_values[index] = value;

                        // Same bookkeeping as the name indexer: an optional field turns on its
                        // mask bit, and a union member becomes the selected member.
                        if (m_typeDefinition.TypeClass == GenericDataTypeClass.OptionalField)
                        {
                            GenericOptionalFieldListDataType optionalFields = TypeDefinition as GenericOptionalFieldListDataType;

                            if (optionalFields.IsFieldOptional(optionalFields[index].Name))
                            {
                                uint mask = m_values[0].ToUInt32();
                                uint bit = 1;
                                bit <<= optionalFields.EncodingMaskIndex[optionalFields[index].Name];
                                mask |= bit;
                                m_values[0] = mask;
                            }
                        }

                        else if (TypeDefinition.TypeClass == GenericDataTypeClass.Union)
                        {
                            GenericUnionDataType union = TypeDefinition as GenericUnionDataType;
                            GenericStructureDataTypeField field = TypeDefinition[index];
                            union.TryGetSwitchValue(field.Name, out uint switchValue);
                            m_values[0] = switchValue;
                        }

                        return;
                    }
                }

                throw new KeyNotFoundException();
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Decides whether a Variant may be stored in a field with the given type and value rank.
        /// The rank rule is the same for every class: a negative rank wants a scalar, and a rank of
        /// zero or more wants an array. Example: an Int32 array fails for an Int32 field of rank -1
        /// and passes for rank 1.
        /// </summary>
        private bool CheckDataType(GenericDataType type, int valueRank, ref Variant value)
        {
            if (type.TypeClass == GenericDataTypeClass.Simple)
            {
                GenericSimpleDataType simple = (GenericSimpleDataType)type;

                // A field declared as Variant accepts any value, scalar or array.
                if (simple.BuiltInType == BuiltInType.Variant)
                {
                    return true;
                }

                // A scalar ByteString is accepted for a one-dimensional Byte field, the same
                // exception EncodeField makes through IsByteArrayAsByteString.
                if (value.DataType == BuiltInType.ByteString && value.ValueRank == ValueRanks.Scalar &&
                    simple.BuiltInType == BuiltInType.Byte && valueRank == ValueRanks.OneDimension)
                {
                    return true;
                }

                if (value.DataType != simple.BuiltInType)
                {
                    return false;
                }

                if ((value.IsArray && valueRank < 0) || (!value.IsArray && valueRank >= 0))
                {
                    return false;
                }

                return true;
            }

            // Enumerations are stored as Int32 numbers, not names; ToString maps them back to
            // names.
            if (type.TypeClass == GenericDataTypeClass.Enumerated)
            {
                if (value.DataType != BuiltInType.Int32)
                {
                    return false;
                }

                if ((value.IsArray && valueRank < 0) || (!value.IsArray && valueRank >= 0))
                {
                    return false;
                }

                return true;
            }

            if (type.TypeClass == GenericDataTypeClass.OptionSet)
            {
                GenericOptionSetDataType optionSet = type as GenericOptionSetDataType;

                // The option set's width picks the unsigned type it needs: 8 bits needs Byte, 16
                // UInt16, 32 UInt32 and 64 UInt64. Any other width skips the type test, and only
                // the rank rule applies.
                switch (optionSet.LengthInBits)
                {
                    case 8: { if (value.DataType != BuiltInType.Byte) { return false; } break; }
                    case 16: { if (value.DataType != BuiltInType.UInt16) { return false; } break; }
                    case 32: { if (value.DataType != BuiltInType.UInt32) { return false; } break; }
                    case 64: { if (value.DataType != BuiltInType.UInt64) { return false; } break; }
                }

                if ((value.IsArray && valueRank < 0) || (!value.IsArray && valueRank >= 0))
                {
                    return false;
                }

                return true;
            }

            // Nested structures must be held as ExtensionObject values (or arrays of them); the
            // body's type is not looked at here.
            if (type.TypeClass == GenericDataTypeClass.Structured ||
                type.TypeClass == GenericDataTypeClass.Union ||
                type.TypeClass == GenericDataTypeClass.OptionalField)
            {
                if (value.DataType != BuiltInType.ExtensionObject)
                {
                    return false;
                }

                if ((value.IsArray && valueRank < 0) || (!value.IsArray && valueRank >= 0))
                {
                    return false;
                }

                return true;
            }

            // Any other type class is refused.
            return false;
        }

        /// <summary>
        /// True only when a one-dimensional Byte field holds a scalar ByteString, the one case in
        /// which a scalar is accepted for an array field.
        /// </summary>
        private bool IsByteArrayAsByteString(GenericStructureDataTypeField field, ref Variant value)
        {
            GenericSimpleDataType type = field.TypeDescription as GenericSimpleDataType;

            return type != null  &&
                   type.BuiltInType == BuiltInType.Byte && field.ValueRank == ValueRanks.OneDimension &&
                   value.ValueRank == ValueRanks.Scalar && value.DataType == BuiltInType.ByteString;
        }

        /// <summary>
        /// Writes one field under its own name, choosing the encoder call from the field's type
        /// class, built-in type and value rank. value is passed by ref, so when a null simple
        /// scalar is replaced by its default, the change stays in m_values after Encode. Shape
        /// errors raise StatusException with BadEncodingError before anything is written for the
        /// field.
        /// </summary>
        private void EncodeField(IEncoder encoder, GenericStructureDataTypeField field, ref Variant value)
        {
            // Null values pass both shape checks here; each type class handles null in its own way
            // below.
            if (field.ValueRank < 0 && !value.IsNull && value.IsArray)
            {
                throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} is not a scalar.", field.Name);
            }

            if (field.ValueRank >= 0 && !value.IsNull && !value.IsArray && !IsByteArrayAsByteString(field, ref value))
            {
                throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} is not an array.", field.Name);
            }

            switch (field.TypeDescription.TypeClass)
            {
                case GenericDataTypeClass.Simple:
                {
                    GenericSimpleDataType simpleType = (GenericSimpleDataType)field.TypeDescription;

                    if (!value.IsNull && value.DataType != simpleType.BuiltInType && 
                         simpleType.BuiltInType != BuiltInType.Variant &&
                         !IsByteArrayAsByteString(field, ref value))
                    {
                        throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} cannot be converted to an simple type.", field.Name);
                    }

                    // A null scalar is replaced by the built-in default for its type before the
                    // cast, so unboxing a missing value does not fail. Array fields are not given
                    // a default.
                    if (field.ValueRank < 0)
                    {
                        if (value.IsNull)
                        {
                            value = TypeUtils.GetDefaultValue(simpleType.BuiltInType);
                        }

                        switch (simpleType.BuiltInType)
                        {
                            case BuiltInType.Boolean: { encoder.WriteBoolean(field.Name, (bool)value.Value); return; }
                            case BuiltInType.SByte: { encoder.WriteSByte(field.Name, (sbyte)value.Value); return; }
                            case BuiltInType.Byte: { encoder.WriteByte(field.Name, (byte)value.Value); return; }
                            case BuiltInType.Int16: { encoder.WriteInt16(field.Name, (short)value.Value); return; }
                            case BuiltInType.UInt16: { encoder.WriteUInt16(field.Name, (ushort)value.Value); return; }
                            case BuiltInType.Int32: { encoder.WriteInt32(field.Name, (int)value.Value); return; }
                            case BuiltInType.UInt32: { encoder.WriteUInt32(field.Name, (uint)value.Value); return; }
                            case BuiltInType.Int64: { encoder.WriteInt64(field.Name, (long)value.Value); return; }
                            case BuiltInType.UInt64: { encoder.WriteUInt64(field.Name, (ulong)value.Value); return; }
                            case BuiltInType.Float: { encoder.WriteFloat(field.Name, (float)value.Value); return; }
                            case BuiltInType.Double: { encoder.WriteDouble(field.Name, (double)value.Value); return; }
                            case BuiltInType.String: { encoder.WriteString(field.Name, (string)value.Value); return; }
                            case BuiltInType.ByteString: { encoder.WriteByteString(field.Name, (byte[])value.Value); return; }
                            case BuiltInType.DateTime: { encoder.WriteDateTime(field.Name, (DateTime)value.Value); return; }
                            case BuiltInType.Guid: { encoder.WriteGuid(field.Name, (Uuid)value.Value); return; }
                            case BuiltInType.NodeId: { encoder.WriteNodeId(field.Name, (NodeId)value.Value); return; }
                            case BuiltInType.ExpandedNodeId: { encoder.WriteExpandedNodeId(field.Name, (ExpandedNodeId)value.Value); return; }
                            case BuiltInType.QualifiedName: { encoder.WriteQualifiedName(field.Name, (QualifiedName)value.Value); return; }
                            case BuiltInType.LocalizedText: { encoder.WriteLocalizedText(field.Name, (LocalizedText)value.Value); return; }
                            case BuiltInType.StatusCode: { encoder.WriteStatusCode(field.Name, (StatusCode)value.Value); return; }
                            case BuiltInType.ExtensionObject: { encoder.WriteExtensionObject(field.Name, (ExtensionObject)value.Value); return; }
                            case BuiltInType.XmlElement: { encoder.WriteXmlElement(field.Name, (XmlString)value.Value); return; }
                            // A Variant field writes the whole Variant, so a value of any type or
                            // shape goes through.
                            case BuiltInType.Variant: { encoder.WriteVariant(field.Name, value); return; }
                        }
                    }
                    else
                    {
                        switch (simpleType.BuiltInType)
                        {
                            case BuiltInType.Boolean: { encoder.WriteBooleanArray(field.Name, (IList<bool>)value.Value); return; }
                            case BuiltInType.SByte: { encoder.WriteSByteArray(field.Name, (IList<sbyte>)value.Value); return; }
                            // A ByteString accepted in place of a Byte array arrives here, and its
                            // byte[] satisfies the IList<byte> cast.
                            case BuiltInType.Byte: { encoder.WriteByteArray(field.Name, (IList<byte>)value.Value); return; }
                            case BuiltInType.Int16: { encoder.WriteInt16Array(field.Name, (IList<short>)value.Value); return; }
                            case BuiltInType.UInt16: { encoder.WriteUInt16Array(field.Name, (IList<ushort>)value.Value); return; }
                            case BuiltInType.Int32: { encoder.WriteInt32Array(field.Name, (IList<int>)value.Value); return; }
                            case BuiltInType.UInt32: { encoder.WriteUInt32Array(field.Name, (IList<uint>)value.Value); return; }
                            case BuiltInType.Int64: { encoder.WriteInt64Array(field.Name, (IList<long>)value.Value); return; }
                            case BuiltInType.UInt64: { encoder.WriteUInt64Array(field.Name, (IList<ulong>)value.Value); return; }
                            case BuiltInType.Float: { encoder.WriteFloatArray(field.Name, (IList<float>)value.Value); return; }
                            case BuiltInType.Double: { encoder.WriteDoubleArray(field.Name, (IList<double>)value.Value); return; }
                            case BuiltInType.String: { encoder.WriteStringArray(field.Name, (IList<string>)value.Value); return; }
                            case BuiltInType.ByteString: { encoder.WriteByteStringArray(field.Name, (IList<byte[]>)value.Value); return; }
                            case BuiltInType.DateTime: { encoder.WriteDateTimeArray(field.Name, (IList<DateTime>)value.Value); return; }
                            case BuiltInType.Guid: { encoder.WriteGuidArray(field.Name, (IList<Uuid>)value.Value); return; }
                            case BuiltInType.NodeId: { encoder.WriteNodeIdArray(field.Name, (IList<NodeId>)value.Value); return; }
                            case BuiltInType.ExpandedNodeId: { encoder.WriteExpandedNodeIdArray(field.Name, (IList<ExpandedNodeId>)value.Value); return; }
                            case BuiltInType.QualifiedName: { encoder.WriteQualifiedNameArray(field.Name, (IList<QualifiedName>)value.Value); return; }
                            case BuiltInType.LocalizedText: { encoder.WriteLocalizedTextArray(field.Name, (IList<LocalizedText>)value.Value); return; }
                            case BuiltInType.StatusCode: { encoder.WriteStatusCodeArray(field.Name, (IList<StatusCode>)value.Value); return; }
                            case BuiltInType.ExtensionObject: { encoder.WriteExtensionObjectArray(field.Name, (IList<ExtensionObject>)value.Value); return; }
                            case BuiltInType.XmlElement: { encoder.WriteXmlElementArray(field.Name, (IList<XmlString>)value.Value); return; }
                            case BuiltInType.Variant: { encoder.WriteVariantArray(field.Name, (IList<Variant>)value.Value); return; }
                        }
                    }

                    // A built-in type not listed falls out of the switch, and nothing is written
                    // for the field.
                    break;
                }

                case GenericDataTypeClass.Enumerated:
                {
                    // A null enumeration is written as 0 for a scalar field, or as a null Int32
                    // array.
                    if (value.IsNull)
                    {
                        if (field.ValueRank < 0)
                        {
                            encoder.WriteInt32(field.Name, 0);
                        }
                        else
                        {
                            encoder.WriteInt32Array(field.Name, null);
                        }

                        return;
                    }

                    if (value.DataType != BuiltInType.Int32)
                    {
                        throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} cannot be converted to an enumeration.", field.Name);
                    }

                    // The choice between scalar and array follows the value's ArrayLength, not the
                    // field rank; for non-null values the shape checks at the top already make the
                    // two agree.
                    if (value.ArrayLength < 0)
                    {
                        encoder.WriteInt32(field.Name, (int)value.Value);
                    }
                    else
                    {
                        encoder.WriteInt32Array(field.Name, (IList<int>)value.Value);
                    }

                    return;
                }

                case GenericDataTypeClass.OptionSet:
                {
                    GenericOptionSetDataType optionSet = field.TypeDescription as GenericOptionSetDataType;

                    // A null option set is written as zero in the unsigned type of its width, or
                    // as a null array of that type. A width other than 8, 16, 32 or 64 writes
                    // nothing.
                    if (value.IsNull)
                    {
                        if (field.ValueRank < 0)
                        {
                            switch (optionSet.LengthInBits)
                            {
                                case 8: { encoder.WriteByte(field.Name, 0); return; }
                                case 16: { encoder.WriteUInt16(field.Name, 0); return; }
                                case 32: { encoder.WriteUInt32(field.Name, 0); return; }
                                case 64: { encoder.WriteUInt64(field.Name, 0); return; }
                            }

                            return;
                        }

                        switch (optionSet.LengthInBits)
                        {
                            case 8: { encoder.WriteByteArray(field.Name, null); return; }
                            case 16: { encoder.WriteUInt16Array(field.Name, null); return; }
                            case 32: { encoder.WriteUInt32Array(field.Name, null); return; }
                            case 64: { encoder.WriteUInt64Array(field.Name, null); return; }
                        }

                        return;
                    }

                    // The value's built-in type must match the width exactly, with no widening: a
                    // UInt32 value in a 16-bit set fails.
                    switch (optionSet.LengthInBits)
                    {
                        case 8: { if (value.DataType != BuiltInType.Byte) throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} cannot be converted to an enumeration.", field.Name); break; }
                        case 16: { if (value.DataType != BuiltInType.UInt16) throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} cannot be converted to an enumeration.", field.Name); break; }
                        case 32: { if (value.DataType != BuiltInType.UInt32) throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} cannot be converted to an enumeration.", field.Name); break; }
                        case 64: { if (value.DataType != BuiltInType.UInt64) throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} cannot be converted to an enumeration.", field.Name); break; }
                    }

                    if (value.ArrayLength < 0)
                    {
                        switch (optionSet.LengthInBits)
                        {
                            case 8: { encoder.WriteByte(field.Name, (byte)value.Value); return; }
                            case 16: { encoder.WriteUInt16(field.Name, (ushort)value.Value); return; }
                            case 32: { encoder.WriteUInt32(field.Name, (uint)value.Value); return; }
                            case 64: { encoder.WriteUInt64(field.Name, (ulong)value.Value); return; }
                        }

                        return;
                    }

                    switch (optionSet.LengthInBits)
                    {
                        case 8: { encoder.WriteByteArray(field.Name, (IList<byte>)value.Value); return; }
                        case 16: { encoder.WriteUInt16Array(field.Name, (IList<ushort>)value.Value); return; }
                        case 32: { encoder.WriteUInt32Array(field.Name, (IList<uint>)value.Value); return; }
                        case 64: { encoder.WriteUInt64Array(field.Name, (IList<ulong>)value.Value); return; }
                    }

                    return;
                }

                case GenericDataTypeClass.Structured:
                case GenericDataTypeClass.Union:
                case GenericDataTypeClass.OptionalField:
                {
                    // Nested structures are passed on with the field's type description, so the
                    // encoder is given the layout it should expect.
                    GenericStructureDataType structure = (GenericStructureDataType)field.TypeDescription;

                    // A null nested value is handed to the encoder as null, and the encoder
                    // decides what to write for it.
                    if (value.IsNull)
                    {
                        if (field.ValueRank < 0)
                        {
                            encoder.WriteGenericEncodeable(field.Name, null, structure);
                        }
                        else
                        {
                            encoder.WriteGenericEncodeableArray(field.Name, null, structure);
                        }

                        return;
                    }

                    if (value.DataType != BuiltInType.ExtensionObject)
                    {
                        throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} cannot be converted to a structure.", field.Name);
                    }

                    if (value.ArrayLength < 0)
                    {
                        ExtensionObject extension = (ExtensionObject)value.Value;

                        // The scalar must be an ExtensionObject whose body is a
                        // GenericEncodeableObject already in object form; any other encoding or
                        // body type is refused.
                        if (extension.Encoding != ExtensionObjectEncoding.EncodeableObject || !(extension.Body is GenericEncodeableObject))
                        {
                            throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} cannot be converted to a structure.", field.Name);
                        }

                        encoder.WriteGenericEncodeable(field.Name, (GenericEncodeableObject)extension.Body, structure);
                    }
                    else
                    {
                        // Array values are fetched as GenericEncodeableObject[], and the field is
                        // refused when GetValue yields null.
                        IList<GenericEncodeableObject> list = value.GetValue<GenericEncodeableObject[]>(null);

                        if (list == null)
                        {
                            throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} cannot be converted to a structure.", field.Name);
                        }

                        encoder.WriteGenericEncodeableArray(field.Name, list, structure);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Reads one field under its name into value. It uses the same choice of reader as
        /// EncodeField makes of writer, so the two must be changed together.
        /// </summary>
        private void DecodeField(IDecoder decoder, GenericStructureDataTypeField field, ref Variant value)
        {
            switch (field.TypeDescription.TypeClass)
            {
                case GenericDataTypeClass.Simple:
                {
                    GenericSimpleDataType simpleType = (GenericSimpleDataType)field.TypeDescription;

                    if (field.ValueRank < 0)
                    {
                        switch (simpleType.BuiltInType)
                        {
                            case BuiltInType.Boolean: { value = decoder.ReadBoolean(field.Name); return; }
                            case BuiltInType.SByte: { value = decoder.ReadSByte(field.Name); return; }
                            case BuiltInType.Byte: { value = decoder.ReadByte(field.Name); return; }
                            case BuiltInType.Int16: { value = decoder.ReadInt16(field.Name); return; }
                            case BuiltInType.UInt16: { value = decoder.ReadUInt16(field.Name); return; }
                            case BuiltInType.Int32: { value = decoder.ReadInt32(field.Name); return; }
                            case BuiltInType.UInt32: { value = decoder.ReadUInt32(field.Name); return; }
                            case BuiltInType.Int64: { value = decoder.ReadInt64(field.Name); return; }
                            case BuiltInType.UInt64: { value = decoder.ReadUInt64(field.Name); return; }
                            case BuiltInType.Float: { value = decoder.ReadFloat(field.Name); return; }
                            case BuiltInType.Double: { value = decoder.ReadDouble(field.Name); return; }
                            case BuiltInType.String: { value = decoder.ReadString(field.Name); return; }
                            case BuiltInType.ByteString: { value = decoder.ReadByteString(field.Name); return; }
                            case BuiltInType.DateTime: { value = decoder.ReadDateTime(field.Name); return; }
                            case BuiltInType.Guid: { value = decoder.ReadGuid(field.Name); return; }
                            case BuiltInType.NodeId: { value = decoder.ReadNodeId(field.Name); return; }
                            case BuiltInType.ExpandedNodeId: { value = decoder.ReadExpandedNodeId(field.Name); return; }
                            case BuiltInType.QualifiedName: { value = decoder.ReadQualifiedName(field.Name); return; }
                            case BuiltInType.LocalizedText: { value = decoder.ReadLocalizedText(field.Name); return; }
                            case BuiltInType.StatusCode: { value = decoder.ReadStatusCode(field.Name); return; }
                            case BuiltInType.ExtensionObject: { value = decoder.ReadExtensionObject(field.Name); return; }
                            case BuiltInType.XmlElement: { value = decoder.ReadXmlElement(field.Name); return; }
                            case BuiltInType.Variant: { value = decoder.ReadVariant(field.Name); return; }
                        }
                    }
                    else
                    {
                        switch (simpleType.BuiltInType)
                        {
                            case BuiltInType.Boolean: { value = new Variant(decoder.ReadBooleanArray(field.Name)); return; }
                            case BuiltInType.SByte: { value = new Variant(decoder.ReadSByteArray(field.Name)); return; }
                            case BuiltInType.Byte: { value = Variant.FromByteArray(decoder.ReadByteArray(field.Name)); return; }
                            case BuiltInType.Int16: { value = new Variant(decoder.ReadInt16Array(field.Name)); return; }
                            case BuiltInType.UInt16: { value = new Variant(decoder.ReadUInt16Array(field.Name)); return; }
                            case BuiltInType.Int32: { value = new Variant(decoder.ReadInt32Array(field.Name)); return; }
                            case BuiltInType.UInt32: { value = new Variant(decoder.ReadUInt32Array(field.Name)); return; }
                            case BuiltInType.Int64: { value = new Variant(decoder.ReadInt64Array(field.Name)); return; }
                            case BuiltInType.UInt64: { value = new Variant(decoder.ReadUInt64Array(field.Name)); return; }
                            case BuiltInType.Float: { value = new Variant(decoder.ReadFloatArray(field.Name)); return; }
                            case BuiltInType.Double: { value = new Variant(decoder.ReadDoubleArray(field.Name)); return; }
                            case BuiltInType.String: { value = new Variant(decoder.ReadStringArray(field.Name)); return; }
                            case BuiltInType.ByteString: { value = new Variant(decoder.ReadByteStringArray(field.Name)); return; }
                            case BuiltInType.DateTime: { value = new Variant(decoder.ReadDateTimeArray(field.Name)); return; }
                            case BuiltInType.Guid: { value = new Variant(decoder.ReadGuidArray(field.Name)); return; }
                            case BuiltInType.NodeId: { value = new Variant(decoder.ReadNodeIdArray(field.Name)); return; }
                            case BuiltInType.ExpandedNodeId: { value = new Variant(decoder.ReadExpandedNodeIdArray(field.Name)); return; }
                            case BuiltInType.QualifiedName: { value = new Variant(decoder.ReadQualifiedNameArray(field.Name)); return; }
                            case BuiltInType.LocalizedText: { value = new Variant(decoder.ReadLocalizedTextArray(field.Name)); return; }
                            case BuiltInType.StatusCode: { value = new Variant(decoder.ReadStatusCodeArray(field.Name)); return; }
                            case BuiltInType.ExtensionObject: { value = new Variant(decoder.ReadExtensionObjectArray(field.Name)); return; }
                            case BuiltInType.XmlElement: { value = new Variant(decoder.ReadXmlElementArray(field.Name)); return; }
                            case BuiltInType.Variant: { value = new Variant(decoder.ReadVariantArray(field.Name)); return; }
                        }
                    }

                    // A built-in type not listed leaves value unchanged.
                    break;
                }

                case GenericDataTypeClass.Enumerated:
                {
                    if (field.ValueRank < 0)
                    {
                        // Enumerations are read as plain Int32 numbers, matching how they are
                        // checked and written.
                        value = decoder.ReadInt32(field.Name);
                    }
                    else
                    {
                        value = new Variant(decoder.ReadInt32Array(field.Name));
                    }

                    return;
                }

                case GenericDataTypeClass.OptionSet:
                {
                    GenericOptionSetDataType optionSet = field.TypeDescription as GenericOptionSetDataType;

                    if (field.ValueRank < 0)
                    {
                        switch (optionSet.LengthInBits)
                        {
                            case 8: { value = decoder.ReadByte(field.Name); return; }
                            case 16: { value = decoder.ReadUInt16(field.Name); return; }
                            case 32: { value = decoder.ReadUInt32(field.Name); return; }
                            case 64: { value = decoder.ReadUInt64(field.Name); return; }
                        }

                        // Widths other than 8, 16, 32 or 64 leave value unchanged.
                        return;
                    }

                    switch (optionSet.LengthInBits)
                    {
                        case 8: { value = new Variant(decoder.ReadByteArray(field.Name)); return; }
                        case 16: { value = new Variant(decoder.ReadUInt16Array(field.Name)); return; }
                        case 32: { value = new Variant(decoder.ReadUInt32Array(field.Name)); return; }
                        case 64: { value = new Variant(decoder.ReadUInt64Array(field.Name)); return; }
                    }

                    return;
                }

                case GenericDataTypeClass.Structured:
                case GenericDataTypeClass.Union:
                case GenericDataTypeClass.OptionalField:
                {
                    if (field.ValueRank < 0)
                    {
                        // Nested structures are read with the field's structure type, so the
                        // decoder can build a child of that layout.
                        value = new Variant(decoder.ReadGenericEncodeable(field.Name, (GenericStructureDataType)field.TypeDescription));
                    }
                    else
                    {
                        // The returned Array is cast to IEncodeable[], which depends on the
                        // decoder producing an array of that element type.
                        Array array = decoder.ReadGenericEncodeableArray(field.Name, (GenericStructureDataType)field.TypeDescription);
                        value = new Variant((IEncodeable[])array);
                    }

                    break;
                }
            }
        }


        /// <summary>
        /// Fills one slot with a starting value for a scalar field: the built-in default for simple
        /// types, 0 for enumerations, and a new child object for plain nested structures. Array
        /// fields, option sets, and nested unions or optional-field structures get nothing and stay
        /// as default Variants.
        /// </summary>
        private void AddFieldDefaultValue(GenericStructureDataTypeField field, int index)
        {
            switch (field.TypeDescription.TypeClass)
            {
                case GenericDataTypeClass.Simple:
                {
                    GenericSimpleDataType simpleType = (GenericSimpleDataType)field.TypeDescription;

                    if (field.ValueRank < 0)
                    {
                        m_values[index] = TypeUtils.GetDefaultValue(simpleType.BuiltInType);
                    }

                    break;
                }

                case GenericDataTypeClass.Enumerated:
                {
                    if (field.ValueRank < 0)
                    {
                        m_values[index] = 0;
                    }

                    break;
                }

                case GenericDataTypeClass.Structured:
                {
                    GenericStructureDataType complexType = (GenericStructureDataType)field.TypeDescription;

                    if (field.ValueRank < 0)
                    {
                        // The child runs its own SetType, so every level of nested plain
                        // structures gets defaults in turn.
                        GenericEncodeableObject child = new GenericEncodeableObject(complexType);
                        m_values[index] = new Variant(child);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// The type that fixes the order and meaning of each slot; null until a type is set.
        /// </summary>
        private GenericStructureDataType m_typeDefinition;
        /// <summary>
        /// One Variant per type entry, at the same index as that entry. Slot 0 also serves as the
        /// switch for unions and as the mask for optional-field structures.
        /// </summary>
        private Variant[] m_values;
        #endregion

        #region IFormattable Members

        /// <see cref="Object.ToString()" />
        public override string ToString() => ToString(null, null);

        /// <see cref="IFormattable.ToString" />
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Without a type the field names are unknown, so a fixed placeholder is returned.
            if (m_typeDefinition == null)
            {
                return "(unknown)";
            }

            StringBuilder buffer = new StringBuilder();

            // Output takes the form {Name=value|Name=value}. Example: X holding 1 and an
            // enumerated Colour holding 2, where 2 is named Red, gives {X=1|Colour=Red}.
            buffer.Append("{");

            for (int ii = 0; ii < m_typeDefinition.Count; ii++)
            {
                if (ii > 0)
                {
                    buffer.Append("|");
                }

                buffer.Append(m_typeDefinition[ii].Name);
                buffer.Append("=");

                // A field without a slot still prints its name, followed by an empty value.
                if (m_values != null && m_values.Length > ii)
                {
                    // Enumerated fields holding Int32 values are shown by name; a number with no
                    // name is shown as the number.
                    if (m_values[ii].DataType == BuiltInType.Int32 &&
                        m_typeDefinition[ii].TypeDescription.TypeClass == GenericDataTypeClass.Enumerated)
                    {
                        GenericEnumeratedDataType enumType = (GenericEnumeratedDataType)m_typeDefinition[ii].TypeDescription;

                        // An enumeration array prints as a nested brace group. Example: values 2
                        // and 7, where only 2 is named Red, give {Red|7}.
                        if (m_typeDefinition[ii].ValueRank >= 0 && m_values[ii].IsArray)
                        {
                            // The cast expects the Variant to hold an int[].
                            int[] encodings = (int[])m_values[ii].Value;

                            buffer.Append("{");

                            for (int jj = 0; jj < encodings.Length; jj++)
                            {
                                if (jj > 0)
                                {
                                    buffer.Append("|");
                                }

                                string name = null;

                                if (enumType.TryGetValue(encodings[jj], out name))
                                {
                                    buffer.Append(name);
                                }
                                else
                                {
                                    buffer.Append(encodings[jj]);
                                }
                            }

                            buffer.Append("}");
                        }
                        else
                        {
                            string name = null;

                            if (enumType.TryGetValue((int)m_values[ii].Value, out name))
                            {
                                buffer.Append(name);
                            }
                            else
                            {
                                buffer.Append(m_values[ii]);
                            }
                        }

                        continue;
                    }

                    // All other values use the Variant's own text form; the format and provider
                    // arguments are not passed on.
                    buffer.Append(m_values[ii]);
                }
            }

            buffer.Append("}");

            return buffer.ToString();
        }

        #endregion
    }
}
