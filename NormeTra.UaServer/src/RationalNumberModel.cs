using System;
using NormeTra.UaBase;
using NormeTra.UaServer;
namespace NormeTra.UaServer
{
    #region RationalNumber Class
    #if ((!OPCUA_EXCLUDE_RationalNumber) && (!OPCUA_EXCLUDE_RationalNumber_9999))
    /// <summary>
    /// A variable that holds a rational number.
    /// </summary>
    [UaTypeDefinition(
        NodeId = 17709u,
        NamespaceUri = "http://opcfoundation.org/UA/")]
    public partial class RationalNumberModel : BaseDataVariableModel
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public RationalNumberModel()
        :
            this(null)
        {
        }
        /// <summary>
        /// Initializes a new instance of a Model Designer node.
        /// </summary>
        /// <param name="template">A model node with instance declaration information.</param>
        /// <param name="dummy">A dummy argument used to differentiate constructors.</param>
        public RationalNumberModel(RationalNumberModel template, DummyArgument dummy = null)
        :
            base(template)
        {
            if (template != null)
            {
                Denominator = template.Denominator;
                Numerator = template.Numerator;
            }
        }
        /// <summary>
        /// Gets or sets the data type encoded by the Value attribute
        /// of the variable.
        /// </summary>
        [UaInstanceDeclaration(
            IsValue = true,
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public new RationalNumber Value
        {
            get
            {
                return (RationalNumber)base.Value;
            }
        
            set
            {
                base.Value = value;
            }
        }
        #region Denominator Property
        private uint m_Denominator;
        /// <summary>
        /// A description for the Denominator Property.
        /// </summary>
        /// <value>Type: 0:UInt32</value>
        [UaInstanceDeclaration(
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint Denominator
        {
            get
            {
                return m_Denominator;
            }

            set
            {
                SetField(ref m_Denominator, value, "Denominator");
            }
        }
        #endregion
        #region Numerator Property
        private int m_Numerator;
        /// <summary>
        /// A description for the Numerator Property.
        /// </summary>
        /// <value>Type: 0:Int32</value>
        [UaInstanceDeclaration(
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public int Numerator
        {
            get
            {
                return m_Numerator;
            }

            set
            {
                SetField(ref m_Numerator, value, "Numerator");
            }
        }
        #endregion
    }
    #endif
    #endregion
}
