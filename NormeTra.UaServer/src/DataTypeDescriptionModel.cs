/*
 * A variable model whose Value is a string and which carries two more members, DataTypeVersion and
 * DictionaryFragment. Building from a template lets the base constructor copy the inherited state
 * first, then copies these two members, leaving each null when the template's is null. Both
 * members store through SetField under their property names.
 */
namespace NormeTra.UaServer
{
    using NormeTra.UaBase;

    [UaTypeDefinition(NodeId=69u, NamespaceUri="http://opcfoundation.org/UA/")]
    public class DataTypeDescriptionModel : BaseDataVariableModel
    {
        private string m_DataTypeVersion;

        private byte[] m_DictionaryFragment;

        public DataTypeDescriptionModel() : this((DataTypeDescriptionModel)null, null)
        {
        }

        public DataTypeDescriptionModel(DataTypeDescriptionModel template, DummyArgument dummy = null) : base((BaseDataVariableModel)template, (DummyArgument)null)
        {
            if (template != null)
            {
                if (template.DataTypeVersion != null)
                {
                    // String Clone returns the same instance, and strings cannot change, so
                    // sharing it with the template does no harm.
                    this.DataTypeVersion = template.DataTypeVersion.Clone() as string;
                }
                if (template.DictionaryFragment != null)
                {
                    // Array Clone makes a new byte array, so later changes to the template's bytes
                    // do not show here.
                    this.DictionaryFragment = template.DictionaryFragment.Clone() as byte[];
                }
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/", IsValue=true)]
        public new string Value
        {
            get
            {
                // A stored object that is not a string makes this cast throw InvalidCastException;
                // null comes back as null.
                return (string)base.Value;
            }
            set
            {
                base.Value = value;
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public string DataTypeVersion
        {
            get
            {
                return m_DataTypeVersion;
            }
            set
            {
                SetField(ref m_DataTypeVersion, value, "DataTypeVersion");
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public byte[] DictionaryFragment
        {
            get
            {
                return m_DictionaryFragment;
            }
            set
            {
                SetField(ref m_DictionaryFragment, value, "DictionaryFragment");
            }
        }
    }
}
