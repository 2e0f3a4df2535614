/*
 * Extends OrientationModel with three double members, A, B and C, and narrows Value to
 * ThreeDOrientation. The template constructor lets OrientationModel copy the inherited state and
 * AngleUnit first, then copies the three numbers.
 */
namespace NormeTra.UaServer
{
    using NormeTra.UaBase;

    [UaTypeDefinition(NodeId=18781u, NamespaceUri="http://opcfoundation.org/UA/")]
    public class ThreeDOrientationModel : OrientationModel
    {
        private double m_A;

        private double m_B;

        private double m_C;

        public ThreeDOrientationModel() : this((ThreeDOrientationModel)null, null)
        {
        }

        public ThreeDOrientationModel(ThreeDOrientationModel template, DummyArgument dummy = null) : base((OrientationModel)template, (DummyArgument)null)
        {
            if (template != null)
            {
                // The doubles are copied without any check; without a template they stay 0.0. They
                // are kept apart from Value, and nothing here copies between the two.
                this.A = template.A;
                this.B = template.B;
                this.C = template.C;
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/", IsValue=true)]
        public new ThreeDOrientation Value
        {
            get
            {
                // Reads through OrientationModel.Value, which first casts to Orientation, then
                // casts again to ThreeDOrientation; a stored Orientation of another kind throws
                // InvalidCastException.
                return (ThreeDOrientation)(object)base.Value;
            }
            set
            {
                base.Value = value;
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public double A
        {
            get
            {
                return m_A;
            }
            set
            {
                SetField(ref m_A, value, "A");
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public double B
        {
            get
            {
                return m_B;
            }
            set
            {
                SetField(ref m_B, value, "B");
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public double C
        {
            get
            {
                return m_C;
            }
            set
            {
                SetField(ref m_C, value, "C");
            }
        }
    }
}
