namespace NormeTra.UaBase;

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// Base for all history read requests. It has no fields of its own, so encoding and equality only
/// matter through derived types, and both encoding ids are null here.
/// </summary>
[DataContract(Namespace=Namespaces.OpcUaXsd)]
public class HistoryReadDetails : IEncodeable, ICloneable
{
    public HistoryReadDetails()
    {
        Initialize();
    }

    /// <summary>
    /// DataContract deserialization does not run the constructor, so defaults are applied here
    /// before members are read.
    /// </summary>
    [OnDeserializing]
    private void Initialize(StreamingContext context)
    {
        Initialize();
    }

    private void Initialize()
    {
    }

    /// <summary>
    /// The identifier for the node in the UA type system which represents the type of the object.
    /// </summary>
    public virtual ExpandedNodeId TypeId => (ExpandedNodeId)DataTypeIds.HistoryReadDetails;

    /// <summary>
    /// The identifier for the binary encoding for the the type of the object.
    /// </summary>
    public virtual ExpandedNodeId BinaryEncodingId => (ExpandedNodeId)NodeId.Null;

    /// <summary>
    /// The identifier for the xml encoding for the the type of the object.
    /// </summary>
    public virtual ExpandedNodeId XmlEncodingId => (ExpandedNodeId)NodeId.Null;

    /// <summary>
    /// Encodes the object using the specified encoder.
    /// </summary>
    public virtual void Encode(IEncoder encoder)
    {
        // The scope opens and closes with nothing in between. This keeps the namespace stack
        // balanced for derived types that call base first and then write their own fields.
        encoder.PushNamespace(Namespaces.OpcUaXsd);
        encoder.PopNamespace();
    }

    /// <summary>
    /// Decodes the object using the specified decoder.
    /// </summary>
    public virtual void Decode(IDecoder decoder)
    {
        decoder.PushNamespace(Namespaces.OpcUaXsd);
        decoder.PopNamespace();
    }

    /// <summary>
    /// Determines whether the specifed object has the same value as the current object.
    /// </summary>
    public virtual bool IsEqual(IEncodeable encodeable)
    {
        if (Object.ReferenceEquals(this, encodeable))
        {
            return true;
        }
        // ReSharper disable once UnusedVariable
        if (encodeable is not HistoryReadDetails encodeableValue)
        {
            return false;
        }
        // Any HistoryReadDetails compares equal here, including a derived instance, because the
        // base holds no fields.
        return true;
    }

    /// <summary>
    /// Creates a deep copy of the object.
    /// </summary>
    public virtual object Clone()
    {
        // MemberwiseClone keeps the runtime type, so a derived Clone can cast base.Clone() to its
        // own type.
        return MemberwiseClone();
    }

    /// <summary>
    /// Checks if the object is valid in the current context and assigns default values if necessary.
    /// </summary>
    public virtual Boolean IsValid()
    {
        return true;
    }

    #region Protected Functions

    /// <summary>
    /// Checks that the HistoryDetails are valid.
    /// </summary>
    /// <param name="startTime">Start time</param>
    /// <param name="endTime">End time</param>
    /// <param name="numValuesPerNode">Number of values per node</param>
    /// <returns>True if valid.</returns>
    protected static Boolean ValidateHistoryDetails(DateTime startTime, DateTime endTime, uint numValuesPerNode)
    {
        // With neither end set there is no range at all, and the request is invalid whatever the
        // count.
        if (startTime == DateTime.MinValue && endTime == DateTime.MinValue)
        {
            return false;
        }
        // With only one end set, the range is open and a nonzero count must bound it. For example,
        // a set start with an unset end is false for count 0 and true for count 10.
        if (startTime == DateTime.MinValue || endTime == DateTime.MinValue)
        {
            return numValuesPerNode != 0;
        }
        // With both ends set, any count passes, and the order of start and end is not checked.
        return true;
    }

    /// <summary>
    /// Checks that the HistoryDetails are valid.
    /// </summary>
    /// <param name="startTime">Start time</param>
    /// <param name="endTime">End time</param>
    /// <param name="processingInterval">Processing interval</param>
    /// <returns>True if valid.</returns>
    protected static Boolean ValidateHistoryDetails(DateTime startTime, DateTime endTime, Double processingInterval)
    {
        // A processed read needs both ends of the range.
        if (startTime == DateTime.MinValue || endTime == DateTime.MinValue)
        {
            return false;
        }
        // Only an interval of exactly 0 is rejected; 3600000 passes, and so would a negative
        // value.
        return processingInterval != 0;
    }
    #endregion
}

#region HistoryReadDetailsCollection Class
/// <summary>
/// A collection of HistoryReadDetails objects.
/// </summary>
[CollectionDataContract(Name = "ListOfHistoryReadDetails", Namespace = Namespaces.OpcUaXsd, ItemName="HistoryReadDetails")]
public class HistoryReadDetailsCollection : List<HistoryReadDetails>, ICloneable
{
#region Public Methods

    /// <summary>
    /// Initializes the collection with default values.
    /// </summary>
    public HistoryReadDetailsCollection() {}

    /// <summary>
    /// Initializes the collection with the specified capacity.
    /// </summary>
    public HistoryReadDetailsCollection(int capacity) : base(capacity) {}

    /// <summary>
    /// Initializes the collection with another collection.
    /// </summary>
    public HistoryReadDetailsCollection(IEnumerable<HistoryReadDetails> collection) : base(collection) {}

    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator HistoryReadDetailsCollection(HistoryReadDetails[] values)
    {
        // A null array becomes an empty collection, never null.
        if (values != null) return new HistoryReadDetailsCollection(values);
        return new HistoryReadDetailsCollection();
    }

    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    public static explicit operator HistoryReadDetails[](HistoryReadDetailsCollection values)
    {
        // The reverse conversion keeps null, so a null collection does not round-trip to an empty
        // array.
        if (values != null) return values.ToArray();
        return null;
    }

    /// <summary>
    /// Creates a deep copy of the collection.
    /// </summary>
    // ReSharper disable once CheckNamespace
    public object Clone()
    {
        HistoryReadDetailsCollection clone = new HistoryReadDetailsCollection(Count);

        for (int ii = 0; ii < Count; ii++)
        {
            // Each element is cloned on its own, so the copy shares no item objects with the
            // source.
            clone.Add((HistoryReadDetails)TypeUtils.Clone(this[ii]));
        }

        return clone;
    }
#endregion
}
#endregion
