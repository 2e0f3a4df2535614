/*
 * Gives an analog item a Value typed as T over the untyped base value. Copying from a template
 * lets the base copy first, then copies Value.
 */
namespace NormeTra.UaServer
{
    [System.Diagnostics.DebuggerDisplay("{Value}")]
    public class AnalogItemModel<T> : AnalogItemModel
    {
        public AnalogItemModel()
        :
            this(null)
        {
            // Intentionally left blank.
        }

        public AnalogItemModel(AnalogItemModel<T> template)
        :
            base(template, null)
        {
            if (template != null)
            {
                Value = template.Value;
            }
        }
        #region Public Properties

        /// <summary>
        /// A null base value reads back as default(T), such as 0 when T is int.
        /// </summary>
        [NormeTra.UaBase.UaInstanceDeclarationAttribute(IsValue=true, NamespaceUri="http://opcfoundation.org/UA/")]
        public new T Value { get { return (T)(base.Value ?? default(T)); } set { base.Value = value; } }
        #endregion
    }
}
