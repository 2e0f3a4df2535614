/*
 * Describes a server's unit: its alternative units, its coherent unit and a conversion limit, on
 * top of the inherited UnitModel. The copy constructor builds new child models from the template's
 * children and copies the enum value.
 */
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    [UaTypeDefinition(NodeId = 32447, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class ServerUnitModel : UnitModel
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public ServerUnitModel() : this(null) {}
        
        /// <summary>
        /// Copy constructor.
        /// </summary>
        public ServerUnitModel(ServerUnitModel template, DummyArgument dummy = null) : base(template)
        {
            if (template != null)
            {
                if (template.AlternativeUnits != null)
                {
                    // A new BaseObjectModel is built from the template's child rather than sharing
                    // the child object.
                    AlternativeUnits = new BaseObjectModel(template.AlternativeUnits);
                }

                if (template.CoherentUnit != null)
                {
                    CoherentUnit = new UnitModel(template.CoherentUnit);
                }

                // An enum value, copied directly even when no other child is set.
                ConversionLimit = template.ConversionLimit;
            }
        }
        #endregion
        #region Child Accessors

        /// <summary>
        /// Unlike ConversionLimit, both child properties are plain auto-properties and never pass
        /// through SetField.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public BaseObjectModel AlternativeUnits { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public UnitModel CoherentUnit { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public ConversionLimitEnum ConversionLimit
        {
            get {return m_ConversionLimit;}
            set {SetField(ref m_ConversionLimit, value, "ConversionLimit");}
        }
        #endregion

        #region Private Members
        private ConversionLimitEnum m_ConversionLimit;
        #endregion
    }
}
