/*
 * A discrete item model whose Value is a bool and which carries two LocalizedText labels,
 * FalseState and TrueState. The template constructor lets DiscreteItemModel copy the inherited
 * state, then clones both labels, setting null where the template has none.
 */
namespace NormeTra.UaServer
{
    using NormeTra.UaBase;

    [UaTypeDefinition(NodeId=2373u, NamespaceUri="http://opcfoundation.org/UA/")]
    public class TwoStateDiscreteModel : DiscreteItemModel
    {
        private LocalizedText m_FalseState;

        private LocalizedText m_TrueState;

        public TwoStateDiscreteModel() : this((TwoStateDiscreteModel)null, null)
        {
        }

        public TwoStateDiscreteModel(TwoStateDiscreteModel template, DummyArgument dummy = null) : base((DiscreteItemModel)template, (DummyArgument)null)
        {
            if (template != null)
            {
                // Each label is always assigned, so a null label on the template is also null
                // here.
                this.FalseState = template.FalseState == (LocalizedText)null ? null : template.FalseState.Clone() as LocalizedText;
                this.TrueState = template.TrueState == (LocalizedText)null ? null : template.TrueState.Clone() as LocalizedText;
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/", IsValue=true)]
        public new bool Value
        {
            get
            {
                // An unset value reads as false instead of failing to unbox null; a stored object
                // that is not a bool still throws InvalidCastException.
                return base.Value != null ? (bool)base.Value : false;
            }
            set
            {
                base.Value = value;
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public LocalizedText FalseState
        {
            get
            {
                return m_FalseState;
            }
            set
            {
                SetField(ref m_FalseState, value, "FalseState");
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public LocalizedText TrueState
        {
            get
            {
                return m_TrueState;
            }
            set
            {
                SetField(ref m_TrueState, value, "TrueState");
            }
        }
    }
}
