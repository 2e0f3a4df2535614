/*
 * A concrete multi-state dictionary-entry model that re-declares ValueAsDictionaryEntries over the
 * base property, so both names read and write one field.
 */
namespace NormeTra.UaServer
{
    using NormeTra.UaBase;

    [UaTypeDefinition(NodeId=19084u, NamespaceUri="http://opcfoundation.org/UA/")]
    public class MultiStateDictionaryEntryDiscreteModel : MultiStateDictionaryEntryDiscreteBaseModel
    {
        public MultiStateDictionaryEntryDiscreteModel() : this((MultiStateDictionaryEntryDiscreteModel)null)
        {
        }

        public MultiStateDictionaryEntryDiscreteModel(MultiStateDictionaryEntryDiscreteModel template, DummyArgument dummy = null) : base((MultiStateDictionaryEntryDiscreteBaseModel)template, (DummyArgument)null)
        {
            if (template != null)
            {
                // This runs after the base constructor, which already cloned the array when it was
                // non-null; this second clone replaces that one, and a null template array sets
                // null here.
                this.ValueAsDictionaryEntries = template.ValueAsDictionaryEntries == null ? null : template.ValueAsDictionaryEntries.Clone() as NodeId[];
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public new NodeId[] ValueAsDictionaryEntries
        {
            get
            {
                return base.ValueAsDictionaryEntries;
            }
            set
            {
                base.ValueAsDictionaryEntries = value;
            }
        }
    }
}
