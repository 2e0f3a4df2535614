/*
 * Adds a Value typed as T over the untyped value kept by the base model; the template constructor
 * copies that Value after the base has copied the rest.
 */
namespace NormeTra.UaServer
{
    using NormeTra.UaBase;

    public class MultiStateDictionaryEntryDiscreteBaseModel<T> : MultiStateDictionaryEntryDiscreteBaseModel
    {
        public MultiStateDictionaryEntryDiscreteBaseModel() : this(null)
        {
        }

        public MultiStateDictionaryEntryDiscreteBaseModel(MultiStateDictionaryEntryDiscreteBaseModel<T> template) : base(template, null)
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
                if (value == null)
                {
                    // An unset value reads as default(T), for example 0 for T=int, instead of
                    // failing to unbox null; a stored object of another type still throws at the
                    // cast.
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
