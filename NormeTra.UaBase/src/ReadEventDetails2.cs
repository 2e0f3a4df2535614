namespace NormeTra.UaBase;

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// Extends the event read with a single flag. On the wire it is written after all inherited fields.
/// </summary>
[DataContract(Namespace=Namespaces.OpcUaXsd)]
public class ReadEventDetails2 : ReadEventDetails
{
    private Boolean m_readModified;

    public ReadEventDetails2()
    {
        Initialize();
    }

    /// <summary>
    /// The deserializer bypasses the constructor, so ReadModified is reset here before members are
    /// read.
    /// </summary>
    [OnDeserializing]
    private void Initialize(StreamingContext context)
    {
        Initialize();
    }

    private void Initialize()
    {
        // By default modified values are not reported unless a caller sets the flag.
        m_readModified=false;
    }

    /// <summary>
    /// Indicates whether the modified values should be reported.
    /// </summary>
    [DataMember(Name="ReadModified", IsRequired=false, Order=1)]
    public Boolean ReadModified
    {
        get => m_readModified;
        set => m_readModified = value;
    }
    
    /// <summary>
    /// The identifier for the node in the UA type system which represents the type of the object.
    /// </summary>
    public override ExpandedNodeId TypeId => (ExpandedNodeId)DataTypeIds.ReadEventDetails2;

    /// <summary>
    /// The identifier for the binary encoding for the the type of the object.
    /// </summary>
    public override ExpandedNodeId BinaryEncodingId => (ExpandedNodeId)ObjectIds.ReadEventDetails2_Encoding_DefaultBinary;

    /// <summary>
    /// The identifier for the xml encoding for the the type of the object.
    /// </summary>
    public override ExpandedNodeId XmlEncodingId => (ExpandedNodeId)ObjectIds.ReadEventDetails2_Encoding_DefaultXml;

    /// <summary>
    /// Encodes the object using the specified encoder.
    /// </summary>
    public override void Encode(IEncoder encoder)
    {
        // Inherited fields are written first and ReadModified after. Decode must follow the same
        // order, or the binary stream would be read out of step.
        base.Encode(encoder);

        encoder.PushNamespace(Namespaces.OpcUaXsd);

        encoder.WriteBoolean("ReadModified", ReadModified);

        encoder.PopNamespace();
    }

    /// <summary>
    /// Decodes the object using the specified decoder.
    /// </summary>
    public override void Decode(IDecoder decoder)
    {
        // This mirrors Encode: base fields first, then the flag.
        base.Decode(decoder);

        decoder.PushNamespace(Namespaces.OpcUaXsd);

        ReadModified = decoder.ReadBoolean("ReadModified");

        decoder.PopNamespace();
    }

    /// <summary>
    /// Determines whether the specifed object has the same value as the current object.
    /// </summary>
    public override bool IsEqual(IEncodeable encodeable)
    {
        if (Object.ReferenceEquals(this, encodeable))
        {
            return true;
        }

        // The pattern both rejects other types and gives access to value.m_readModified.
        if (encodeable is not ReadEventDetails2 value)
        {
            return false;
        }

        // The base comparison covers the inherited fields; only the flag is checked here.
        if (!base.IsEqual(encodeable))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_readModified, value.m_readModified)) return false;

        return true;
    }

    /// <summary>
    /// Creates a deep copy of the object.
    /// </summary>
    public override object Clone()
    {
        // The cast relies on base.Clone returning an object of the runtime type.
        ReadEventDetails2 clone = (ReadEventDetails2)base.Clone();

        // A Boolean is copied by value, so the clone cannot share state with this object through
        // this field.
        clone.m_readModified = (Boolean)TypeUtils.Clone(m_readModified);
        return clone;
    }
}

#region ReadEventDetails2Collection Class
/// <summary>
/// A collection of ReadEventDetails2 objects.
/// </summary>
[CollectionDataContract(Name = "ListOfReadEventDetails2", Namespace = Namespaces.OpcUaXsd, ItemName="ReadEventDetails2")]
public class ReadEventDetails2Collection : List<ReadEventDetails2>, ICloneable
{
#region Public Methods

    /// <summary>
    /// Initializes the collection with default values.
    /// </summary>
    public ReadEventDetails2Collection() {}

    /// <summary>
    /// Initializes the collection with the specified capacity.
    /// </summary>
    public ReadEventDetails2Collection(int capacity) : base(capacity) {}

    /// <summary>
    /// Initializes the collection with another collection.
    /// </summary>
    public ReadEventDetails2Collection(IEnumerable<ReadEventDetails2> collection) : base(collection) {}

    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator ReadEventDetails2Collection(ReadEventDetails2[] values)
    {
        // A null array converts to an empty collection.
        if (values != null) return new ReadEventDetails2Collection(values);
        return new ReadEventDetails2Collection();
    }

    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    public static explicit operator ReadEventDetails2[](ReadEventDetails2Collection values)
    {
        // A null collection converts to a null array, not an empty one.
        if (values != null) return values.ToArray();
        return null;
    }

    /// <summary>
    /// Creates a deep copy of the collection.
    /// </summary>
    // ReSharper disable once CheckNamespace
    public object Clone()
    {
        ReadEventDetails2Collection clone = new ReadEventDetails2Collection(Count);

        for (int ii = 0; ii < Count; ii++)
        {
            // Each element is cloned so that the copy's items are independent of the source.
            clone.Add((ReadEventDetails2)TypeUtils.Clone(this[ii]));
        }

        return clone;
    }
#endregion
}
#endregion
