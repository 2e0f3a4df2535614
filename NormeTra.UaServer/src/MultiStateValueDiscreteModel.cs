/*
 * Typed-Value variant of MultiStateValueDiscreteModel, where T is the type the untyped base Value
 * is read back as. The template constructor copies the base state, then the template's Value.
 */
namespace NormeTra.UaServer
{
    using NormeTra.UaBase;

    public class MultiStateValueDiscreteModel<T> : MultiStateValueDiscreteModel
    {
        public MultiStateValueDiscreteModel() : this((MultiStateValueDiscreteModel<T>)null)
        {
        }

        public MultiStateValueDiscreteModel(MultiStateValueDiscreteModel<T> template) : base((MultiStateValueDiscreteModel)template, (DummyArgument)null)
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
                object storedValue = base.Value;
                object result = storedValue;
                if (storedValue == null)
                {
                    // Null maps to default(T): with T=int this reads 0, while a stored string with
                    // T=int throws InvalidCastException.
                    result = default(T);
                }
                return (T)result;
            }
            set
            {
                base.Value = value;
            }
        }
    }
}
