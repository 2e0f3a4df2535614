// The element and attribute types of the UANodeSet schema (http://opcfoundation.org/UA/2011/03/UANodeSet.xsd),
// written for the XmlSerializer like UANodeSet.cs beside them.
using System;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace NormeTra.UaSchema
{
    /// <summary>
    /// A model described by a node set: its URI, version and the models it needs.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://opcfoundation.org/UA/2011/03/UANodeSet.xsd")]
    public class ModelTableEntry
    {
        /// <remarks/>
        [XmlArrayItem("RolePermission", IsNullable = false)]
        public RolePermission[] RolePermissions { get; set; }

        /// <remarks/>
        [XmlElement("RequiredModel")]
        public ModelTableEntry[] RequiredModel { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public string ModelUri { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public string Version { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public DateTime PublicationDate { get; set; }

        /// <remarks/>
        [XmlIgnore]
        public bool PublicationDateSpecified { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(typeof(ushort), "0")]
        public ushort AccessRestrictions { get; set; }
    }

    /// <summary>
    /// An alias name for a node id.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://opcfoundation.org/UA/2011/03/UANodeSet.xsd")]
    public class NodeIdAlias
    {
        /// <remarks/>
        [XmlAttribute]
        public string Alias { get; set; }

        /// <remarks/>
        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// A text with its locale.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://opcfoundation.org/UA/2011/03/UANodeSet.xsd")]
    public class LocalizedText
    {
        /// <remarks/>
        public LocalizedText()
        {
            Locale = String.Empty;
        }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue("")]
        public string Locale { get; set; }

        /// <remarks/>
        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// A reference of a node: its type, direction and target.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://opcfoundation.org/UA/2011/03/UANodeSet.xsd")]
    public class Reference
    {
        /// <remarks/>
        public Reference()
        {
            IsForward = true;
        }

        /// <remarks/>
        [XmlAttribute]
        public string ReferenceType { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(true)]
        public bool IsForward { get; set; }

        /// <remarks/>
        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// The permissions of a role (the role's node id is the text).
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://opcfoundation.org/UA/2011/03/UANodeSet.xsd")]
    public class RolePermission
    {
        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(typeof(uint), "0")]
        public uint Permissions { get; set; }

        /// <remarks/>
        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// The definition of a structure or enumeration data type.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://opcfoundation.org/UA/2011/03/UANodeSet.xsd")]
    public class DataTypeDefinition
    {
        /// <remarks/>
        [XmlElement("Field")]
        public DataTypeField[] Field { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public string Name { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public string SymbolicName { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsUnion { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsOptionSet { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public string BaseType { get; set; }
    }

    /// <summary>
    /// A field of a structure or a value of an enumeration.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://opcfoundation.org/UA/2011/03/UANodeSet.xsd")]
    public class DataTypeField
    {
        /// <remarks/>
        public DataTypeField()
        {
            DataType = "i=24";
            ValueRank = -1;
            ArrayDimensions = String.Empty;
            Value = -1;
        }

        /// <remarks/>
        [XmlElement("DisplayName")]
        public LocalizedText[] DisplayName { get; set; }

        /// <remarks/>
        [XmlElement("Description")]
        public LocalizedText[] Description { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public string Name { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public string SymbolicName { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue("i=24")]
        public string DataType { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(-1)]
        public int ValueRank { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue("")]
        public string ArrayDimensions { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(typeof(uint), "0")]
        public uint MaxStringLength { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(-1)]
        public int Value { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsOptional { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool AllowSubTypes { get; set; }

        /// <summary>
        /// The first display name (null if there is none).
        /// </summary>
        [XmlIgnore]
        public NormeTra.UaBase.LocalizedText DefaultDisplayName => First(DisplayName);

        /// <summary>
        /// The first description (null if there is none).
        /// </summary>
        [XmlIgnore]
        public NormeTra.UaBase.LocalizedText DefaultDescription => First(Description);

        private static NormeTra.UaBase.LocalizedText First(LocalizedText[] texts)
        {
            if (texts != null)
            {
                foreach (LocalizedText text in texts)
                {
                    if (text != null)
                    {
                        return new NormeTra.UaBase.LocalizedText(text.Locale, text.Value);
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// The description of an argument of a method.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://opcfoundation.org/UA/2011/03/UANodeSet.xsd")]
    public class UAMethodArgument
    {
        /// <remarks/>
        public string Name { get; set; }

        /// <remarks/>
        [XmlElement("Description")]
        public LocalizedText[] Description { get; set; }
    }

    /// <summary>
    /// The attributes and references that all nodes of a node set have.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(UAInstance))]
    [XmlInclude(typeof(UAType))]
    [XmlType(Namespace = "http://opcfoundation.org/UA/2011/03/UANodeSet.xsd")]
    public abstract partial class UANode
    {
        /// <remarks/>
        [XmlElement("DisplayName")]
        public LocalizedText[] DisplayName { get; set; }

        /// <remarks/>
        [XmlElement("Description")]
        public LocalizedText[] Description { get; set; }

        /// <remarks/>
        [XmlElement("Category")]
        public string[] Category { get; set; }

        /// <remarks/>
        public string Documentation { get; set; }

        /// <remarks/>
        [XmlArrayItem("Reference", IsNullable = false)]
        public Reference[] References { get; set; }

        /// <remarks/>
        [XmlArrayItem("RolePermission", IsNullable = false)]
        public RolePermission[] RolePermissions { get; set; }

        /// <remarks/>
        [XmlArrayItem("Extension", IsNullable = false)]
        public XmlElement[] Extensions { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public string NodeId { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public string BrowseName { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(typeof(uint), "0")]
        public uint WriteMask { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(typeof(uint), "0")]
        public uint UserWriteMask { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public ushort AccessRestrictions { get; set; }

        /// <remarks/>
        [XmlIgnore]
        public bool AccessRestrictionsSpecified { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public string SymbolicName { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool HasNoPermissions { get; set; }

        /// <summary>
        /// The name of the extension that holds the access information of a node.
        /// </summary>
        public static readonly XmlQualifiedName NodeAccessInfo = new XmlQualifiedName("NodeAccessInfo", "http://normetra.com/Configuration/NodeSet.xsd");

        /// <summary>
        /// The name of the extension that holds the permissions of a node.
        /// </summary>
        public static readonly XmlQualifiedName Permissions = NodeAccessInfo;

        /// <summary>
        /// Returns the extension with the name (null if there is none).
        /// </summary>
        public XmlElement GetExtensionElement(XmlQualifiedName name)
        {
            if (Extensions != null && name != null)
            {
                foreach (XmlElement element in Extensions)
                {
                    if (element != null && element.LocalName == name.Name && element.NamespaceURI == name.Namespace)
                    {
                        return element;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Stores a value as the extension with the name (the value serialized with the
        /// XmlSerializer), replacing an extension of the same name.
        /// </summary>
        public void SetExtensionValue(XmlQualifiedName name, object value)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            XmlElement element = null;

            if (value != null)
            {
                XmlSerializer serializer = new XmlSerializer(value.GetType(), new XmlRootAttribute() { ElementName = name.Name, Namespace = name.Namespace });
                XmlDocument document = new XmlDocument();

                using (StringWriter writer = new StringWriter())
                {
                    serializer.Serialize(writer, value);
                    document.LoadXml(writer.ToString());
                }

                element = document.DocumentElement;
            }

            var extensions = new System.Collections.Generic.List<XmlElement>();

            if (Extensions != null)
            {
                foreach (XmlElement existing in Extensions)
                {
                    if (existing != null && !(existing.LocalName == name.Name && existing.NamespaceURI == name.Namespace))
                    {
                        extensions.Add(existing);
                    }
                }
            }

            if (element != null)
            {
                extensions.Add(element);
            }

            Extensions = (extensions.Count > 0) ? extensions.ToArray() : null;
        }
    }

    /// <summary>
    /// A node that is an instance (object, variable, method or view).
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(UAObject))]
    [XmlInclude(typeof(UAVariable))]
    [XmlInclude(typeof(UAMethod))]
    [XmlInclude(typeof(UAView))]
    [XmlType(Namespace = "http://opcfoundation.org/UA/2011/03/UANodeSet.xsd")]
    public abstract class UAInstance : UANode
    {
        /// <remarks/>
        [XmlAttribute]
        public string ParentNodeId { get; set; }
    }

    /// <summary>
    /// An object node.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://opcfoundation.org/UA/2011/03/UANodeSet.xsd")]
    public class UAObject : UAInstance
    {
        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(typeof(byte), "0")]
        public byte EventNotifier { get; set; }
    }

    /// <summary>
    /// A variable node.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://opcfoundation.org/UA/2011/03/UANodeSet.xsd")]
    public class UAVariable : UAInstance
    {
        /// <remarks/>
        public UAVariable()
        {
            DataType = "i=24";
            ValueRank = -1;
            ArrayDimensions = String.Empty;
            AccessLevel = 1;
            UserAccessLevel = 1;
        }

        /// <summary>
        /// The value: the element named after its type (Int32, ListOfString, ...).
        /// </summary>
        [XmlIgnore]
        public XmlElement Value { get; set; }

        /// <summary>
        /// The Value element of the file, which wraps the value.
        /// </summary>
        [XmlElement("Value")]
        public UAValue ValueElement
        {
            get { return UAValue.Wrap(Value); }
            set { Value = UAValue.Unwrap(value); }
        }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue("i=24")]
        public string DataType { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(-1)]
        public int ValueRank { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue("")]
        public string ArrayDimensions { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(typeof(uint), "1")]
        public uint AccessLevel { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(typeof(uint), "1")]
        public uint UserAccessLevel { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(0D)]
        public double MinimumSamplingInterval { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool Historizing { get; set; }
    }

    /// <summary>
    /// The Value element of a variable or variable type, which holds one element with the value.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://opcfoundation.org/UA/2011/03/UANodeSet.xsd")]
    public class UAValue
    {
        /// <remarks/>
        [XmlAnyElement]
        public XmlElement[] Any { get; set; }

        internal static UAValue Wrap(XmlElement value)
        {
            return (value == null) ? null : new UAValue() { Any = new XmlElement[] { value } };
        }

        internal static XmlElement Unwrap(UAValue value)
        {
            return (value != null && value.Any != null && value.Any.Length > 0) ? value.Any[0] : null;
        }
    }

    /// <summary>
    /// A method node.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://opcfoundation.org/UA/2011/03/UANodeSet.xsd")]
    public class UAMethod : UAInstance
    {
        /// <remarks/>
        public UAMethod()
        {
            Executable = true;
            UserExecutable = true;
        }

        /// <remarks/>
        [XmlElement("ArgumentDescription")]
        public UAMethodArgument[] ArgumentDescription { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(true)]
        public bool Executable { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(true)]
        public bool UserExecutable { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public string MethodDeclarationId { get; set; }
    }

    /// <summary>
    /// A view node.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://opcfoundation.org/UA/2011/03/UANodeSet.xsd")]
    public class UAView : UAInstance
    {
        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool ContainsNoLoops { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(typeof(byte), "0")]
        public byte EventNotifier { get; set; }
    }

    /// <summary>
    /// A node that is a type (object, variable, data or reference type).
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(UAObjectType))]
    [XmlInclude(typeof(UAVariableType))]
    [XmlInclude(typeof(UADataType))]
    [XmlInclude(typeof(UAReferenceType))]
    [XmlType(Namespace = "http://opcfoundation.org/UA/2011/03/UANodeSet.xsd")]
    public abstract class UAType : UANode
    {
        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsAbstract { get; set; }
    }

    /// <summary>
    /// An object type node.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://opcfoundation.org/UA/2011/03/UANodeSet.xsd")]
    public class UAObjectType : UAType
    {
    }

    /// <summary>
    /// A variable type node.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://opcfoundation.org/UA/2011/03/UANodeSet.xsd")]
    public class UAVariableType : UAType
    {
        /// <remarks/>
        public UAVariableType()
        {
            DataType = "i=24";
            ValueRank = -1;
            ArrayDimensions = String.Empty;
        }

        /// <summary>
        /// The default value: the element named after its type.
        /// </summary>
        [XmlIgnore]
        public XmlElement Value { get; set; }

        /// <summary>
        /// The Value element of the file, which wraps the value.
        /// </summary>
        [XmlElement("Value")]
        public UAValue ValueElement
        {
            get { return UAValue.Wrap(Value); }
            set { Value = UAValue.Unwrap(value); }
        }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue("i=24")]
        public string DataType { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(-1)]
        public int ValueRank { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue("")]
        public string ArrayDimensions { get; set; }
    }

    /// <summary>
    /// A data type node.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://opcfoundation.org/UA/2011/03/UANodeSet.xsd")]
    public class UADataType : UAType
    {
        /// <remarks/>
        public DataTypeDefinition Definition { get; set; }
    }

    /// <summary>
    /// A reference type node.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://opcfoundation.org/UA/2011/03/UANodeSet.xsd")]
    public class UAReferenceType : UAType
    {
        /// <remarks/>
        [XmlElement("InverseName")]
        public LocalizedText[] InverseName { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool Symmetric { get; set; }
    }
}
