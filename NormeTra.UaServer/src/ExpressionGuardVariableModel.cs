/*
 * A guard variable model with a LocalizedText Value plus a ContentFilter Expression. The template
 * constructor lets GuardVariableModel copy the inherited state, then sets Expression from a clone
 * of the template's filter; Value forwards to the inherited one.
 */
namespace NormeTra.UaServer
{
    using NormeTra.UaBase;

    [UaTypeDefinition(NodeId=15128u, NamespaceUri="http://opcfoundation.org/UA/")]
    public class ExpressionGuardVariableModel : GuardVariableModel
    {
        private ContentFilter m_Expression;

        public ExpressionGuardVariableModel() : this((ExpressionGuardVariableModel)null, null)
        {
        }

        public ExpressionGuardVariableModel(ExpressionGuardVariableModel template, DummyArgument dummy = null) : base((GuardVariableModel)template, (DummyArgument)null)
        {
            if (template != null)
            {
                // Casting to object makes the null test a plain reference check. Expression is set
                // even when the template's is null, and the as cast yields null if Clone returns
                // something other than a ContentFilter.
                this.Expression = (object)template.Expression == null ? null : template.Expression.Clone() as ContentFilter;
            }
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

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ContentFilter Expression
        {
            get
            {
                return m_Expression;
            }
            set
            {
                SetField(ref m_Expression, value, "Expression");
            }
        }
    }
}
