namespace NormeTra.UaSchema {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://opcfoundation.org/UA/2011/03/UANodeSet.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://opcfoundation.org/UA/2011/03/UANodeSet.xsd", IsNullable=false)]
    public partial class UANodeSet {
        
        private string[] namespaceUrisField;
        
        private string[] serverUrisField;
        
        private ModelTableEntry[] modelsField;
        
        private NodeIdAlias[] aliasesField;
        
        private System.Xml.XmlElement[] extensionsField;
        
        private UANode[] itemsField;
        
        private System.DateTime lastModifiedField;
        
        private bool lastModifiedFieldSpecified;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Uri", IsNullable=false)]
        public string[] NamespaceUris {
            get {
                return this.namespaceUrisField;
            }
            set {
                this.namespaceUrisField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Uri", IsNullable=false)]
        public string[] ServerUris {
            get {
                return this.serverUrisField;
            }
            set {
                this.serverUrisField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Model", IsNullable=false)]
        public ModelTableEntry[] Models {
            get {
                return this.modelsField;
            }
            set {
                this.modelsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Alias", IsNullable=false)]
        public NodeIdAlias[] Aliases {
            get {
                return this.aliasesField;
            }
            set {
                this.aliasesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Extension", IsNullable=false)]
        public System.Xml.XmlElement[] Extensions {
            get {
                return this.extensionsField;
            }
            set {
                this.extensionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("UADataType", typeof(UADataType))]
        [System.Xml.Serialization.XmlElementAttribute("UAMethod", typeof(UAMethod))]
        [System.Xml.Serialization.XmlElementAttribute("UAObject", typeof(UAObject))]
        [System.Xml.Serialization.XmlElementAttribute("UAObjectType", typeof(UAObjectType))]
        [System.Xml.Serialization.XmlElementAttribute("UAReferenceType", typeof(UAReferenceType))]
        [System.Xml.Serialization.XmlElementAttribute("UAVariable", typeof(UAVariable))]
        [System.Xml.Serialization.XmlElementAttribute("UAVariableType", typeof(UAVariableType))]
        [System.Xml.Serialization.XmlElementAttribute("UAView", typeof(UAView))]
        public UANode[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime LastModified {
            get {
                return this.lastModifiedField;
            }
            set {
                this.lastModifiedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LastModifiedSpecified {
            get {
                return this.lastModifiedFieldSpecified;
            }
            set {
                this.lastModifiedFieldSpecified = value;
            }
        }
    }
}
