#region Using Directives


using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region ConditionVariableModel Class
    /// <summary>
    /// A condition variable with a typed value.
    /// </summary>
    public class ConditionVariableModel<T> : ConditionVariableModel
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
                    value = default(T);
                }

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
        /// Initializes a new instance of the <see cref="ConditionVariableModel{T}"/> class.
        /// </summary>
        public ConditionVariableModel()
        :
            this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConditionVariableModel{T}"/> class, copying the value and source timestamp of a template.
        /// </summary>
        public ConditionVariableModel(
            ConditionVariableModel<T> template)
        :
            base(template, null)
        {
            if (template != null)
            {
                Value = template.Value;
            }
        }
        #endregion
    }
    #endregion
}
