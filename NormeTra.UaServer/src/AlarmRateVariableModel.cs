#region Using Directives

using System;

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region AlarmRateVariableModel Class
    /// <summary>
    /// The model of a variable holding an alarm rate.
    /// </summary>
    [UaTypeDefinition(NamespaceUri = Namespaces.OpcUa, NodeId = 17277)]
    public class AlarmRateVariableModel : BaseDataVariableModel
    {
        #region Models
        /// <summary>
        /// The alarm rate value.
        /// </summary>
        [UaInstanceDeclaration(IsValue = true, NamespaceUri = Namespaces.OpcUa)]
        public new Double Value
        {
            get
            {
                if (base.Value == null)
                {
                    // Null reads as 0 instead of failing on the unbox.
                    return 0;
                }
    
                // The unbox needs an exact Double; a boxed float or int stored through the base
                // property would throw.
                return (Double)base.Value;
            }
    
            set
            {
                base.Value = value;
            }

        }
        
            
        /// <summary>
        /// The rate to which the value refers.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public UInt16 Rate
        {
            get
            {
                return m_Rate;
            }

            set
            {
                SetField(ref m_Rate, value, "Rate");
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmRateVariableModel"/> class.
        /// </summary>
        public AlarmRateVariableModel()
        :
            this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmRateVariableModel"/> class.
        /// </summary>
        public AlarmRateVariableModel(
            AlarmRateVariableModel template, DummyArgument dummy = null)
        :
            base(template)
        {
            if (template != null)
            {
                // Value is copied by the base constructor; only Rate is added here.
                Rate = template.Rate;
            }
        }
        #endregion

        #region Private Fields
        private UInt16 m_Rate;
        #endregion
    }
    #endregion
}
