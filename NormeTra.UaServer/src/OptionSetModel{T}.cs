/*
 * Gives OptionSetModel a Value typed as T; the template constructor copies the base members, then
 * the template's Value.
 */
namespace NormeTra.UaServer
{
    using NormeTra.UaBase;

    public class OptionSetModel<T> : OptionSetModel
    {
        public OptionSetModel() : this(null)
        {
        }

        public OptionSetModel(OptionSetModel<T> template) : base(template, null)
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
                    // Reads an unset value as default(T), for example 0 for T=uint, so an empty
                    // variable does not fail the cast.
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
