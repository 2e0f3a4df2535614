/*
 * Gives an analog unit model a Value typed as T over the untyped base value. The debugger shows
 * that value with its engineering units.
 */
namespace NormeTra.UaServer
{
    [System.Diagnostics.DebuggerDisplay("{Value} {EngineeringUnits}")]
    public class AnalogUnitModel<T> : AnalogUnitModel
    {
        public AnalogUnitModel()
        :
            this(null)
        {
            // Intentionally left blank.
        }

        public AnalogUnitModel(AnalogUnitModel<T> template)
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
        /// A null base value reads back as default(T), such as false when T is bool.
        /// </summary>
        [NormeTra.UaBase.UaInstanceDeclarationAttribute(IsValue=true, NamespaceUri="http://opcfoundation.org/UA/")]
        public new T Value { get { return (T)(base.Value ?? default(T)); } set { base.Value = value; } }
        #endregion
    }
}
