/*
 * A multi-state discrete model with two more members: a Matrix of enum dictionary entries and a
 * NodeId array, ValueAsDictionaryEntries. The template constructor lets
 * MultiStateValueDiscreteModel copy the inherited state, then clones both members from the
 * template. Its generic subclass adds a typed Value, and MultiStateDictionaryEntryDiscreteModel
 * re-exposes ValueAsDictionaryEntries over the same field.
 */
namespace NormeTra.UaServer
{
    using NormeTra.UaBase;

    [UaTypeDefinition(NodeId=19077u, NamespaceUri="http://opcfoundation.org/UA/")]
    public class MultiStateDictionaryEntryDiscreteBaseModel : MultiStateValueDiscreteModel
    {
        private Matrix m_EnumDictionaryEntries;

        private NodeId[] m_ValueAsDictionaryEntries;

        public MultiStateDictionaryEntryDiscreteBaseModel() : this((MultiStateDictionaryEntryDiscreteBaseModel)null, null)
        {
        }

        public MultiStateDictionaryEntryDiscreteBaseModel(MultiStateDictionaryEntryDiscreteBaseModel template, DummyArgument dummy = null) : base((MultiStateValueDiscreteModel)template, (DummyArgument)null)
        {
            if (template != null)
            {
                // The Matrix is always assigned: null when the template has none or when Clone
                // returns something other than a Matrix.
                this.EnumDictionaryEntries = (object)template.EnumDictionaryEntries == null ? null : template.EnumDictionaryEntries.Clone() as Matrix;
                if (template.ValueAsDictionaryEntries != null)
                {
                    // Array Clone is shallow, so the new array holds the same NodeId objects as
                    // the template's.
                    this.ValueAsDictionaryEntries = template.ValueAsDictionaryEntries.Clone() as NodeId[];
                }
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public Matrix EnumDictionaryEntries
        {
            get
            {
                return m_EnumDictionaryEntries;
            }
            set
            {
                SetField(ref m_EnumDictionaryEntries, value, "EnumDictionaryEntries");
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public NodeId[] ValueAsDictionaryEntries
        {
            get
            {
                return m_ValueAsDictionaryEntries;
            }
            set
            {
                SetField(ref m_ValueAsDictionaryEntries, value, "ValueAsDictionaryEntries");
            }
        }
    }
}
