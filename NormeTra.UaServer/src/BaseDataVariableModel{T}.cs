#region Using Directives


using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region BaseDataVariableModel Class
    /// <summary>
    /// A data variable model with a typed value.
    /// </summary>
    public class BaseDataVariableModel<T> : BaseDataVariableModel
    {
        #region Models
        /// <summary>
        /// The typed value of the variable.
        /// </summary>
        [UaInstanceDeclaration(IsValue = true, NamespaceUri = Namespaces.OpcUa)]
        public new T Value
        {
            get
            {
                object value = base.Value;
    
                if (value == null)
                {
                    // For value types, a null stored value reads as default(T), for example 0 or
                    // false.
                    value = default(T);
                }
    
                // The cast throws when the base property holds a value of a different type.
                return (T)value;
            }
    
            set
            {
                base.Value = value;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseDataVariableModel{T}"/> class.
        /// </summary>
        public BaseDataVariableModel()
        :
            this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseDataVariableModel{T}"/> class.
        /// </summary>
        public BaseDataVariableModel(
            BaseDataVariableModel<T> template)
        :
            base(template)
        {
            if (template != null)
            {
                // The base constructor copies the untyped value first, then the typed value is
                // assigned again here.
                Value = template.Value;
            }
        }
        #endregion
    }
    #endregion
}
