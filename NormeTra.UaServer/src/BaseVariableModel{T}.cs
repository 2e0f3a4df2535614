#region Using Directives


using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region BaseVariableModel Class
    /// <summary>
    /// A variable model with a typed value.
    /// </summary>
    public class BaseVariableModel<T> : BaseVariableModel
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
                // Untyped storage is shared with the base class, so writes through either property
                // are seen by both.
                object value = base.Value;
    
                if (value == null)
                {
                    // A null stored value becomes default(T); for value types this gives, for
                    // example, 0 instead of an exception from unboxing null.
                    value = default(T);
                }
    
                // The cast throws if the stored object is not a T, for example when it was set
                // through the untyped base property.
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
        /// Initializes a new instance of the <see cref="BaseVariableModel{T}"/> class.
        /// </summary>
        public BaseVariableModel()
        :
            this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseVariableModel{T}"/> class.
        /// </summary>
        public BaseVariableModel(
            BaseVariableModel<T> template)
        {
            if (template != null)
            {
                // The template's value is copied; for reference types T it is the same object, not
                // a copy.
                Value = template.Value;
            }
        }
        #endregion
    }
    #endregion
}
