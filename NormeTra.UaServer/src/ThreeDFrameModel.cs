/*
 * Narrows FrameModel to three-dimensional frames: Value, CartesianCoordinates and Orientation are
 * re-declared with ThreeD types and forward to the FrameModel members through casts. This
 * constructor runs after FrameModel's, overwrites the coordinates and orientation that one copied,
 * and gives an instance built without a template fresh ThreeD objects instead of nulls.
 */
namespace NormeTra.UaServer
{
    using NormeTra.UaBase;

    [UaTypeDefinition(NodeId=18791u, NamespaceUri="http://opcfoundation.org/UA/")]
    public class ThreeDFrameModel : FrameModel
    {
        public ThreeDFrameModel() : this((ThreeDFrameModel)null, null)
        {
        }

        public ThreeDFrameModel(ThreeDFrameModel template, DummyArgument dummy = null) : base((FrameModel)template, (DummyArgument)null)
        {
            if (template != null)
            {
                // The template's members are read through the ThreeD getters below; a clone that
                // is not a ThreeD type becomes null through the as cast.
                this.CartesianCoordinates = (object)template.CartesianCoordinates == null ? null : ((CartesianCoordinates)template.CartesianCoordinates).Clone() as ThreeDCartesianCoordinates;
                this.Orientation = (object)template.Orientation == null ? null : ((Orientation)template.Orientation).Clone() as ThreeDOrientation;
                return;
            }
            // Reached only without a template, so a new frame starts with empty ThreeD coordinates
            // and orientation rather than null.
            this.CartesianCoordinates = new ThreeDCartesianCoordinates();
            this.Orientation = new ThreeDOrientation();
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/", IsValue=true)]
        public new ThreeDFrame Value
        {
            get
            {
                return (ThreeDFrame)(object)base.Value;
            }
            set
            {
                base.Value = value;
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public new ThreeDCartesianCoordinates CartesianCoordinates
        {
            get
            {
                // The cast through object throws InvalidCastException when FrameModel holds
                // coordinates of another type; null passes.
                return (ThreeDCartesianCoordinates)(object)base.CartesianCoordinates;
            }
            set
            {
                base.CartesianCoordinates = value;
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public new ThreeDOrientation Orientation
        {
            get
            {
                return (ThreeDOrientation)(object)base.Orientation;
            }
            set
            {
                base.Orientation = value;
            }
        }
    }
}
