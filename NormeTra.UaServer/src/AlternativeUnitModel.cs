/*
 * Holds a unit's conversion descriptions on top of the inherited UnitModel state: a linear
 * conversion, plus a MathML conversion and its inverse. The copy constructor passes the template
 * to the base first. It then clones each conversion value the template has set into the new
 * instance. All three values are written through the inherited SetField with their property name,
 * not by assigning the backing fields directly.
 */
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    [UaTypeDefinition(NodeId = 32467, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AlternativeUnitModel : UnitModel
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public AlternativeUnitModel() : this(null) {}
        
        /// <summary>
        /// Copy constructor.
        /// </summary>
        public AlternativeUnitModel(AlternativeUnitModel template, DummyArgument dummy = null) : base(template)
        {
            // A null template, which is what the parameterless constructor passes, leaves all
            // three conversion values at null.
            if (template != null)
            {
                if (template.LinearConversion != null)
                {
                    // If Clone returns something other than a LinearConversionDataType, the as
                    // cast yields null and the copy has no linear conversion.
                    LinearConversion = template.LinearConversion.Clone() as LinearConversionDataType;
                }

                if (template.MathMLConversion != null)
                {
                    // String.Clone returns the same instance, so the copy shares the immutable
                    // string with the template.
                    MathMLConversion = template.MathMLConversion.Clone() as string;
                }

                if (template.MathMLInverseConversion != null)
                {
                    MathMLInverseConversion = template.MathMLInverseConversion.Clone() as string;
                }
            }
        }
        #endregion
        #region Child Accessors

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public LinearConversionDataType LinearConversion
        {
            get {return m_LinearConversion;}
            // The property name passed to SetField must match the property, since it is the only
            // link between the stored value and that name.
            set {SetField(ref m_LinearConversion, value, "LinearConversion");}
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string MathMLConversion
        {
            get {return m_MathMLConversion;}
            set {SetField(ref m_MathMLConversion, value, "MathMLConversion");}
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string MathMLInverseConversion
        {
            get {return m_MathMLInverseConversion;}
            set {SetField(ref m_MathMLInverseConversion, value, "MathMLInverseConversion");}
        }
        #endregion

        #region Private Members
        private LinearConversionDataType m_LinearConversion;
        private string m_MathMLConversion;
        private string m_MathMLInverseConversion;
        #endregion
    }
}
