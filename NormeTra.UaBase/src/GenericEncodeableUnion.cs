/*
 * Holds a value of a union data type, where at most one field is selected at a time. The selection
 * is recorded as a 1-based switch number, and 0 means no field is selected. Both indexers return
 * the stored value only for the selected field and null for the others, and setting any field
 * replaces the previous selection. Encode and Decode write or read the switch number followed by
 * the selected field's value.
 */
using System;
using System.Collections.Generic;

namespace NormeTra.UaBase;
public class GenericEncodeableUnion : BaseGenericEncodeableObject
{
    /// <summary>
    /// Position of the selected field plus one; 0 when nothing is selected.
    /// </summary>
    private uint m_switchField;

    private Variant m_value;

    public GenericEncodeableUnion()
    {
    }

    public GenericEncodeableUnion(GenericStructuredDataTypeDefinition dataType)
    {
        if (dataType == null)
        {
            throw new ArgumentNullException("dataType");
        }

        // Rejects the three structure kinds, which GenericEncodeableStructure handles; the union
        // kinds pass.
        if (dataType.StructureType == StructureType.Structure
            || dataType.StructureType == StructureType.StructureWithOptionalFields
            || dataType.StructureType == StructureType.StructureWithSubtypedValues)
        {
            throw new ArgumentException("Structures are not allowed for GenericEncodeableUnion");
        }

        DataType = dataType;
        m_value = Variant.Null;
    }

    public uint SwitchField => m_switchField;

    public Variant Value => m_value;

    public Variant this[int ii]
    {
        get
        {
            if (ii < 0 || ii >= DataType.Fields.Count)
            {
                throw new ArgumentOutOfRangeException("ii");
            }

            if (SwitchField == (ii + 1))
            {
                return m_value;
            }

            return Variant.Null;
        }
        set
        {
            if (ii < 0 || ii >= DataType.Fields.Count)
            {
                throw new ArgumentOutOfRangeException("ii");
            }

            var field = DataType.Fields[ii];

            CheckField(field, ref value);

            m_value = value;
            // Example: assigning position 2 stores switch 3. Reading position 2 then returns the
            // value, while every other position returns null.
            m_switchField = (uint)(ii + 1);
        }
    }

    public Variant this[string name]
    {
        get
        {
            for (var ii = 0; ii < DataType.Fields.Count; ii++)
            {
                if (DataType.Fields[ii].Name == name)
                {
                    if (SwitchField == (ii + 1))
                    {
                        return m_value;
                    }

                    return Variant.Null;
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
                    m_value = value;
                    m_switchField = (uint)(ii + 1);
                    return;
                }
            }

            throw new KeyNotFoundException("Field with name " + name + " not found");
        }
    }

    /// <summary>
    /// Returns the union to the no-field state, which encodes as a lone switch value of 0.
    /// </summary>
    public void Clear()
    {
        m_value = Variant.Null;
        m_switchField = 0;
    }

    /// <summary>
    /// Equal only when the switch number, the value under TypeUtils.IsEqual and the data type id
    /// all match.
    /// </summary>
    public override bool IsEqual(IEncodeable encodeable)
    {
        if (encodeable is not GenericEncodeableUnion test)
        {
            return false;
        }

        if (m_switchField != test.SwitchField)
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_value, test.m_value))
        {
            return false;
        }

        if (DataType.DataTypeId != test.DataTypeId)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// A switch of 0 writes only the switch value; otherwise the selected field's definition guides
    /// how the value is written. Any failure is logged and rethrown, and the namespace push is
    /// undone in finally.
    /// </summary>
    public override void Encode(IEncoder encoder)
    {
        if (DataType is null)
        {
            return;
        }

        encoder.PushNamespace(DataType.NamespaceUri);
        try
        {
            encoder.WriteUInt32("SwitchField", m_switchField);
            if (m_switchField != 0)
            {
                EncodeField(encoder, DataType.Fields[(int)m_switchField - 1], ref m_value);
            }
        }
        catch (Exception e)
        {
            TraceBase<TraceStackModuleInfo>.Warning(e, "Error encoding Type:{0}.", DataType.Name);
            throw;
        }
        finally
        {
            encoder.PopNamespace();
        }
    }

    public override void Decode(IDecoder decoder)
    {
        if (DataType is null)
        {
            return;
        }

        decoder.PushNamespace(DataType.NamespaceUri);
        try
        {
            // The switch field is trusted as read: one larger than the field count makes the index
            // lookup throw; the union is then cleared and the exception is passed on.
            m_switchField = decoder.ReadUInt32("SwitchField");

            if (m_switchField == 0)
            {
                m_value = Variant.Null;
            }
            else
            {
                DecodeField(decoder, DataType.Fields[(int)m_switchField - 1], ref m_value);
            }
        }
        catch (Exception e)
        {
            // Clearing leaves the union empty rather than holding a switch number with no decoded
            // value behind it.
            Clear();
            TraceBase<TraceStackModuleInfo>.Warning(e, "Error decoding Type:{0}.", DataType.Name);
            throw;
        }
        finally
        {
            decoder.PopNamespace();
        }
    }

}
