namespace NormeTra.UaServer
{
    using NormeTra.UaBase;

    /// <summary>
    /// Typed view of a multi-state discrete variable whose value is exposed as T; settings are
    /// copied from a template of the same T.
    /// </summary>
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
                object objA = base.Value;
                object val1 = objA;
                // A null stored value reads as default(T), so value types never see a null cast; a
                // stored value of another type throws on the cast.
                if (objA == null)
                {
                    val1 = default(T);
                }
                return (T)val1;
            }
            set
            {
                base.Value = value;
            }
        }
    }
}
