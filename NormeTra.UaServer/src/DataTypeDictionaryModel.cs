/*
 * A variable model whose Value is a byte array, with three more members: a version string, a
 * nullable Deprecated flag and a NamespaceUri string. The template constructor lets the base
 * constructor copy the inherited state first, then copies each of the three members only when the
 * template has one, so a member missing on the template keeps its null start value. Every member
 * stores through SetField under its property name.
 */
namespace NormeTra.UaServer
{
    using NormeTra.UaBase;

    [UaTypeDefinition(NodeId=72u, NamespaceUri="http://opcfoundation.org/UA/")]
    public class DataTypeDictionaryModel : BaseDataVariableModel
    {
        private string m_DataTypeVersion;

        private bool? m_Deprecated;

        private string m_NamespaceUri;

        public DataTypeDictionaryModel() : this((DataTypeDictionaryModel)null, null)
        {
        }

        public DataTypeDictionaryModel(DataTypeDictionaryModel template, DummyArgument dummy = null) : base((BaseDataVariableModel)template, (DummyArgument)null)
        {
            if (template != null)
            {
                if (template.DataTypeVersion != null)
                {
                    this.DataTypeVersion = template.DataTypeVersion.Clone() as string;
                }
                // Deprecated is a nullable bool, so plain assignment copies it; a template with no
                // value leaves this one null.
                if (template.Deprecated.HasValue)
                {
                    this.Deprecated = template.Deprecated;
                }
                if (template.NamespaceUri != null)
                {
                    this.NamespaceUri = template.NamespaceUri.Clone() as string;
                }
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/", IsValue=true)]
        public new byte[] Value
        {
            get
            {
                // Casts the stored object back to byte[]; null passes through and any other type
                // throws InvalidCastException. The caller gets the stored array itself, not a
                // copy.
                return (byte[])base.Value;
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
        public bool? Deprecated
        {
            get
            {
                return m_Deprecated;
            }
            set
            {
                SetField(ref m_Deprecated, value, "Deprecated");
            }
        }

        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public string NamespaceUri
        {
            get
            {
                return m_NamespaceUri;
            }
            set
            {
                SetField(ref m_NamespaceUri, value, "NamespaceUri");
            }
        }
    }
}
