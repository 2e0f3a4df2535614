/*
 * Typed-Value variant of MultiStateDictionaryEntryDiscreteModel: the template constructor copies
 * the base members, then the template's Value.
 */
namespace NormeTra.UaServer
{
    using NormeTra.UaBase;

    public class MultiStateDictionaryEntryDiscreteModel<T> : MultiStateDictionaryEntryDiscreteModel
    {
        public MultiStateDictionaryEntryDiscreteModel() : this(null)
        {
        }

        public MultiStateDictionaryEntryDiscreteModel(MultiStateDictionaryEntryDiscreteModel<T> template) : base(template, null)
        {
            if (template != null)
            {
                this.Value = template.Value;
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/", IsValue=true)]
        public new T Value
        {
            get
            {
                object value = base.Value;
                // A null stored value reads as default(T), so T=bool gives false rather than
                // failing to unbox null; a stored object of another type throws at the cast.
                if (value == null)
                {
                    value = default(T);
                }
                return (T)value;
            }
            set
            {
                base.Value = value;
            }
        }
    }
}
