/*
 * A guard variable model with no members of its own: its constructors only pass the template up to
 * GuardVariableModel, and its Value forwards to the inherited LocalizedText Value, so reads and
 * writes reach the same stored value.
 */
namespace NormeTra.UaServer
{
    using NormeTra.UaBase;

    [UaTypeDefinition(NodeId=15317u, NamespaceUri="http://opcfoundation.org/UA/")]
    public class ElseGuardVariableModel : GuardVariableModel
    {
        public ElseGuardVariableModel() : this((ElseGuardVariableModel)null, null)
        {
        }

        public ElseGuardVariableModel(ElseGuardVariableModel template, DummyArgument dummy = null) : base((GuardVariableModel)template, (DummyArgument)null)
        {
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/", IsValue=true)]
        public new LocalizedText Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                base.Value = value;
            }
        }
    }
}
