/*
 * A variable model whose Value is an Orientation and which carries an EUInformation AngleUnit. The
 * template constructor lets the base copy the inherited state, then clones AngleUnit when the
 * template has one; ThreeDOrientationModel extends this with A, B and C.
 */
namespace NormeTra.UaServer
{
    using NormeTra.UaBase;

    [UaTypeDefinition(NodeId=18779u, NamespaceUri="http://opcfoundation.org/UA/")]
    public class OrientationModel : BaseDataVariableModel
    {
        private EUInformation m_AngleUnit;

        public OrientationModel() : this((OrientationModel)null, null)
        {
        }

        public OrientationModel(OrientationModel template, DummyArgument dummy = null) : base((BaseDataVariableModel)template, (DummyArgument)null)
        {
            // Casting to object keeps the null test a reference check; a template without a unit
            // leaves AngleUnit null.
            if (template != null && (object)template.AngleUnit != null)
            {
                this.AngleUnit = template.AngleUnit.Clone() as EUInformation;
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/", IsValue=true)]
        public new Orientation Value
        {
            get
            {
                return (Orientation)base.Value;
            }
            set
            {
                base.Value = value;
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public EUInformation AngleUnit
        {
            get
            {
                return m_AngleUnit;
            }
            set
            {
                SetField(ref m_AngleUnit, value, "AngleUnit");
            }
        }
    }
}
