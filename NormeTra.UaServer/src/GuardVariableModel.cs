/*
 * A variable model typed to hold a LocalizedText Value and adding no other state;
 * ElseGuardVariableModel and ExpressionGuardVariableModel derive from it and read their Value
 * through this cast.
 */
namespace NormeTra.UaServer
{
    using NormeTra.UaBase;

    [UaTypeDefinition(NodeId=15113u, NamespaceUri="http://opcfoundation.org/UA/")]
    public class GuardVariableModel : BaseDataVariableModel
    {
        public GuardVariableModel() : this((GuardVariableModel)null, null)
        {
        }

        public GuardVariableModel(GuardVariableModel template, DummyArgument dummy = null) : base((BaseDataVariableModel)template, (DummyArgument)null)
        {
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/", IsValue=true)]
        public new LocalizedText Value
        {
            get
            {
                // Null passes through; an object of any other type throws InvalidCastException.
                return (LocalizedText)base.Value;
            }
            set
            {
                base.Value = value;
            }
        }
    }
}
