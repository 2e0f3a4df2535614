namespace NormeTra.UaSchema
{
    #region NodeAccessInfo Class
    /// <summary>
    /// The permissions of a node as the NodeSet file holds them.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/Configuration/NodeSet.xsd")]
    public class NodeAccessInfo {
        
        /// <summary>The permissions of groups (the first two are used).</summary>
        [System.Xml.Serialization.XmlElementAttribute("Group")]
        public AssignedPermissions[] Group { get; set; }
        
        /// <summary>The permissions of users (used after the groups, up to two scopes).</summary>
        [System.Xml.Serialization.XmlElementAttribute("User")]
        public AssignedPermissions[] User { get; set; }
        
        /// <summary>The permissions of everybody else.</summary>
        public AssignedPermissions Other { get; set; }
        
        /// <summary>Whether the node needs a signed channel.</summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool SigningRequired { get; set; }
        
        /// <summary>Whether the node needs an encrypted channel.</summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool EncryptionRequired { get; set; }
    }
    #endregion

    #region AssignedPermissions Class
    /// <summary>
    /// The permissions (like "rw") of a group or user, named by ID.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/Configuration/NodeSet.xsd")]
    public class AssignedPermissions {
        
        /// <summary>The name of the group or user.</summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }
        
        /// <summary>The permissions.</summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value { get; set; }
    }
    #endregion
}
