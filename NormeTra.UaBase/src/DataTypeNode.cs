#nullable disable

namespace NormeTra.UaBase;

using global::System;
using global::System.Xml;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.Runtime.Serialization;

#region DataTypeNode Class
/// <summary>
/// A node that represents a data type in the UA information model.
/// </summary>
[DataContract(Namespace = Namespaces.UaTypes)]
public class DataTypeNode : TypeNode
{
    #region Fields
    private bool m_isAbstract;
    private ExtensionObject m_dataTypeDefinition;
    #endregion
				
    #region Overridden Methods
    /// <summary>
    /// Returns the type identifier for the object.
    /// </summary>
    public override ExpandedNodeId TypeId => DataTypeIds.DataTypeNode;

    /// <summary>
    /// Returns the binary encoding identifier for the object.
    /// </summary>
    public override ExpandedNodeId BinaryEncodingId => ObjectIds.DataTypeNode_Encoding_DefaultBinary;

    /// <summary>
    /// Returns the xml encoding identifier for the object.
    /// </summary>
    public override ExpandedNodeId XmlEncodingId => ObjectIds.DataTypeNode_Encoding_DefaultXml;
    #endregion

    #region Public Methods
    /// <summary>
    /// Initializes a new instance of the <see cref="DataTypeNode"/> class.
    /// </summary>
    public DataTypeNode()
    {
        Initialize();
    }

    /// <summary>
    /// The data-contract serializer skips constructors, so this hook runs Initialize before the
    /// members are filled in; without it, m_isAbstract would stay false when IsAbstract is missing
    /// from the input.
    /// </summary>
    [OnDeserializing()]
    private void Initialize(StreamingContext context)
    {
        Initialize();
    }

    private void Initialize()
    {
        // IsAbstract defaults to true, so a node built by the constructor or by data-contract
        // deserialization reports abstract until a value is set or decoded.
        m_isAbstract = true;
        m_dataTypeDefinition = null;
    }

    /// <summary>
    /// Gets or sets a value indicating whether the DataType is abstract.
    /// </summary>
    [DataMember(Name = "IsAbstract", IsRequired = false, Order = 1)]
    public bool IsAbstract
    {
        get { return m_isAbstract; }
        set { m_isAbstract = value; }
    }

    /// <summary>
    /// Gets or sets the structure describing the DataTypeDefinitionAttribute.
    /// </summary>
    [DataMember(Name = "DataTypeDefinition", IsRequired = false, Order = 2)]
    public ExtensionObject DataTypeDefinition
    {
        get { return m_dataTypeDefinition; }
        set { m_dataTypeDefinition = value; }
    }
				
    #endregion

    #region IEncodeable Members
    /// <summary>
    /// Encodes this object using the specified encoder.
    /// </summary>
    /// <param name="encoder">The encoder to use.</param>
    public override void Encode(IEncoder encoder)
    {
        // The base fields go first, so decoding has to read them in the same order, base first.
        base.Encode(encoder);

        // Fields are written in the UA types namespace; the push must be paired with the pop
        // below.
        encoder.PushNamespace(Namespaces.UaTypes);

        encoder.WriteBoolean("IsAbstract", IsAbstract);
        encoder.WriteExtensionObject("DataTypeDefinition", DataTypeDefinition);

        encoder.PopNamespace();
    }

    /// <summary>
    /// Decodes this object using the specified decoder.
    /// </summary>
    /// <param name="decoder">The decoder to use.</param>
    public override void Decode(IDecoder decoder)
    {
        base.Decode(decoder);

        // Push and pop have to mirror Encode, and the two reads must keep the order IsAbstract
        // then DataTypeDefinition.
        decoder.PushNamespace(Namespaces.UaTypes);

        IsAbstract = decoder.ReadBoolean("IsAbstract");
        DataTypeDefinition = decoder.ReadExtensionObject("DataTypeDefinition");

        decoder.PopNamespace();
    }

    /// <summary>
    /// Checks if two objects are equal.
    /// </summary>
    /// <param name="encodeable">The encodeable to compare with this object.</param>
    /// <returns></returns>
    public override bool IsEqual(IEncodeable encodeable)
    {
        if (Object.ReferenceEquals(this, encodeable))
        {
            return true;
        }

        DataTypeNode value = encodeable as DataTypeNode;

        if (value == null)
        {
            return false;
        }

        // The base comparison runs only after the type check, so a non-DataTypeNode returns false
        // without reaching it.
        if (!base.IsEqual(encodeable))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_isAbstract, value.m_isAbstract)) return false;
        if (!TypeUtils.IsEqual(m_dataTypeDefinition, value.m_dataTypeDefinition)) return false;

        return true;
    }

    /// <summary>
    /// Makes a deep copy of the object.
    /// </summary>
    /// <returns></returns>
    public override object Clone()
    {
        DataTypeNode clone = (DataTypeNode)base.Clone();

        // The bool is boxed and unboxed again, which still yields a copy of the value.
        clone.m_isAbstract = (bool)TypeUtils.Clone(m_isAbstract);
        clone.m_dataTypeDefinition = (ExtensionObject)TypeUtils.Clone(m_dataTypeDefinition);

        return clone;
    }
    #endregion

    #region AttributeAccess

    /// <summary>
    /// Sets or gets settings for the structure or enum definition.
    /// Only required if it is expected to use the settings for creating a AddressSpace.
    /// </summary>
    public IDataTypeDefinitionSettings DataTypeDefinitionSettings { get; set; }

    /// <summary>
    /// Returns true if the node has the specified attribute.
    /// </summary>
    public override bool HasAttribute(uint attributeId)
    {
        switch (attributeId)
        {
            case Attributes.IsAbstract: { return true; }
            case Attributes.DataTypeDefinition: { return true; }
        }

        return base.HasAttribute(attributeId);
    }

    /// <summary>
    /// Reads the attributes from a node in the address space.
    /// </summary>
    /// <param name="locales"></param>
    /// <param name="attributeId"></param>
    /// <param name="messageEncoding"> The encoding to use for the result.</param>
    /// <param name="value"></param>
    public override StatusCode Read(IList<string> locales, uint attributeId, RequestEncoding messageEncoding, out Variant value)
    {
        value = Variant.Null;

        switch (attributeId)
        {
            case Attributes.IsAbstract: { value = new Variant(IsAbstract, TypeInfo.Scalars.Boolean); break; }

            case Attributes.DataTypeDefinition:
                {
                    // The DataTypeDefinition attribute is built from the settings, not from the
                    // stored DataTypeDefinition field. With no settings the attribute is reported
                    // as invalid, even though HasAttribute returns true for it.
                    if (DataTypeDefinitionSettings == null)
                    {
                        return StatusCodes.BadAttributeIdInvalid;
                    }

                    // A fresh ExtensionObject is built for each read, in the requested message
                    // encoding.
                    value = new Variant(DataTypeDefinitionSettings.ToExtensionObject(messageEncoding));
                    break;
                }

            default: { return base.Read(locales, attributeId, messageEncoding, out value); }
        }

        return StatusCodes.Good;
    }
                
    /// <summary>
    /// Writes a node attribute. 
    /// Does not check the data type of the value.
    /// This is done by the caller in the explicit node services.
    /// </summary>
    /// <param name="attributeId"></param>
    /// <param name="value"></param>
    public override StatusCode Write(uint attributeId, object value)
    {
        switch (attributeId)
        {
            case Attributes.IsAbstract:
                {
                    // A null value also fails this check and returns BadTypeMismatch.
                    if (!typeof(bool).IsInstanceOfType(value))
                    {
                        return StatusCodes.BadTypeMismatch;
                    }

                    IsAbstract = (bool)value;
                    break;
                }

            case Attributes.DataTypeDefinition:
                {
                    // The type is checked and the value is stored in the DataTypeDefinition field.
                    if (!typeof(ExtensionObject).IsInstanceOfType(value))
                    {
                        return StatusCodes.BadTypeMismatch;
                    }

                    DataTypeDefinition = (ExtensionObject)value;
                    return StatusCodes.Good;
                }
        }

        // IsAbstract also reaches the base Write after its own handling;
        // any other attribute id goes straight there.
        return base.Write(attributeId, value);
    }

    /// <summary>
    /// Returns a node object containing all of the attributes.
    /// </summary>
    public override NodeAttributes GetAttributes()
    {
        DataTypeAttributes attributes = new DataTypeAttributes();

        GetNodeAttributes(attributes);

        attributes.IsAbstract = IsAbstract;

        // Only IsAbstract is added to the mask; DataTypeDefinition is not part of the returned
        // attributes.
        attributes.SpecifiedAttributes |= (uint)NodeAttributesMask.IsAbstract;

        return attributes;
    }

    #endregion
}
#endregion
				
#region DataTypeNodeCollection Class
/// <summary>
/// A collection of DataTypeNode objects.
/// </summary>
[CollectionDataContract(Name = "ListOfDataTypeNode", Namespace = Namespaces.UaTypes, ItemName = "DataTypeNode")]
public class DataTypeNodeCollection : List<DataTypeNode>, ICloneable
{
    #region Public Methods
    /// <summary>
    /// Initializes the collection with default values.
    /// </summary>
    public DataTypeNodeCollection() {}

    /// <summary>
    /// Initializes the collection with the specified capacity.
    /// </summary>
    /// <param name="capacity">Capacity.</param>
    public DataTypeNodeCollection(int capacity) : base(capacity) {}

    /// <summary>
    /// Initializes the collection with the specified collection.
    /// </summary>
    /// <param name="collection">An IEnumerable object that contains DataTypeNode objects.</param>
    public DataTypeNodeCollection(IEnumerable<DataTypeNode> collection) : base(collection) {}

    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    /// <param name="values">An array of DataTypeNode objects.</param>
    public static implicit operator DataTypeNodeCollection(DataTypeNode[] values)
    {
        // A null array becomes an empty collection instead of null.
        if (values != null)
        {
            return new DataTypeNodeCollection(values);
        }

        return new DataTypeNodeCollection();
    }

    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    /// <param name="values">A DataTypeNode collection.</param>
    public static explicit operator DataTypeNode[](DataTypeNodeCollection values)
    {
        // The reverse conversion keeps null as null, so a round trip from null gives back an empty
        // collection, not null.
        if (values != null)
        {
            return values.ToArray();
        }

        return null;
    }

    /// <summary>
    /// Creates a deep copy of the collection.
    /// </summary>
    /// <returns></returns>
    public object Clone()
    {
        DataTypeNodeCollection copy = new DataTypeNodeCollection(this.Count);

        for (int ii = 0; ii < Count; ii++)
        {
            // Each element is copied through TypeUtils.Clone, so the copy shares no node instances
            // with this collection.
            copy.Add((DataTypeNode)TypeUtils.Clone(this[ii]));
        }

        return copy;
    }
    #endregion
}
#endregion
