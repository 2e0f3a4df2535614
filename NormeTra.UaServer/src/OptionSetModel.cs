/*
 * A variable model for an option set, with two more members: a bool array BitMask and a
 * LocalizedText array OptionSetValues. The template constructor lets the base copy the inherited
 * state, then clones both arrays from the template.
 */
namespace NormeTra.UaServer
{
    using NormeTra.UaBase;

    [UaTypeDefinition(NodeId=11487u, NamespaceUri="http://opcfoundation.org/UA/")]
    public class OptionSetModel : BaseDataVariableModel
    {
        private bool[] m_BitMask;

        private LocalizedText[] m_OptionSetValues;

        public OptionSetModel() : this((OptionSetModel)null, null)
        {
        }

        public OptionSetModel(OptionSetModel template, DummyArgument dummy = null) : base((BaseDataVariableModel)template, (DummyArgument)null)
        {
            if (template != null)
            {
                if (template.BitMask != null)
                {
                    // The copy of the bool array is fully independent, because its elements are
                    // values.
                    this.BitMask = template.BitMask.Clone() as bool[];
                }
                // This is a shallow copy, so the new array shares the template's LocalizedText
                // objects. Unlike BitMask, it is assigned even when the template's is null.
                this.OptionSetValues = template.OptionSetValues == null ? null : template.OptionSetValues.Clone() as LocalizedText[];
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public bool[] BitMask
        {
            get
            {
                return m_BitMask;
            }
            set
            {
                SetField(ref m_BitMask, value, "BitMask");
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public LocalizedText[] OptionSetValues
        {
            get
            {
                return m_OptionSetValues;
            }
            set
            {
                SetField(ref m_OptionSetValues, value, "OptionSetValues");
            }
        }
    }
}
