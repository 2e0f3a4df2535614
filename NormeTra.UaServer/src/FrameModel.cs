/*
 * A variable model whose Value is a Frame and which carries five frame members: a BaseFrame
 * NodeId, Cartesian coordinates, an orientation and two nullable flags, Constant and FixedBase.
 * The template constructor runs after the base constructor has copied the inherited state, then
 * copies each member from the template, cloning the reference-typed ones. ThreeDFrameModel builds
 * on this constructor and replaces the coordinates and orientation set here. Each member stores
 * through SetField under its property name.
 */
namespace NormeTra.UaServer
{
    using NormeTra.UaBase;

    [UaTypeDefinition(NodeId=18786u, NamespaceUri="http://opcfoundation.org/UA/")]
    public class FrameModel : BaseDataVariableModel
    {
        private NodeId m_BaseFrame;

        private CartesianCoordinates m_CartesianCoordinates;

        private bool? m_Constant;

        private bool? m_FixedBase;

        private Orientation m_Orientation;

        public FrameModel() : this((FrameModel)null, null)
        {
        }

        public FrameModel(FrameModel template, DummyArgument dummy = null) : base((BaseDataVariableModel)template, (DummyArgument)null)
        {
            if (template != null)
            {
                // BaseFrame is copied only when the template has one; otherwise it stays null.
                if (template.BaseFrame != (NodeId)null)
                {
                    this.BaseFrame = template.BaseFrame.Clone() as NodeId;
                }
                // Unlike BaseFrame, the coordinates are always assigned: a null on the template
                // gives null here, and the as cast gives null if Clone returns another type.
                this.CartesianCoordinates = (object)template.CartesianCoordinates == null ? null : template.CartesianCoordinates.Clone() as CartesianCoordinates;
                // The nullable flags are copied by plain assignment and only when set, so an unset
                // template flag leaves this one null.
                if (template.Constant.HasValue)
                {
                    this.Constant = template.Constant;
                }
                if (template.FixedBase.HasValue)
                {
                    this.FixedBase = template.FixedBase;
                }
                this.Orientation = (object)template.Orientation == null ? null : template.Orientation.Clone() as Orientation;
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/", IsValue=true)]
        public new Frame Value
        {
            get
            {
                // Casts the untyped stored object to Frame; a stored object of another type makes
                // this throw InvalidCastException.
                return (Frame)base.Value;
            }
            set
            {
                base.Value = value;
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public NodeId BaseFrame
        {
            get
            {
                return m_BaseFrame;
            }
            set
            {
                SetField(ref m_BaseFrame, value, "BaseFrame");
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public CartesianCoordinates CartesianCoordinates
        {
            get
            {
                return m_CartesianCoordinates;
            }
            set
            {
                SetField(ref m_CartesianCoordinates, value, "CartesianCoordinates");
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public bool? Constant
        {
            get
            {
                return m_Constant;
            }
            set
            {
                SetField(ref m_Constant, value, "Constant");
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public bool? FixedBase
        {
            get
            {
                return m_FixedBase;
            }
            set
            {
                SetField(ref m_FixedBase, value, "FixedBase");
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public Orientation Orientation
        {
            get
            {
                return m_Orientation;
            }
            set
            {
                SetField(ref m_Orientation, value, "Orientation");
            }
        }
    }
}
