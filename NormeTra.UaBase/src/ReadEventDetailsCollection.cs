namespace NormeTra.UaBase;

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#region ReadEventDetailsCollection Class
/// <summary>
/// A collection of ReadEventDetails objects.
/// </summary>
[CollectionDataContract(Name = "ListOfReadEventDetails", Namespace = Namespaces.OpcUaXsd, ItemName="ReadEventDetails")]
public class ReadEventDetailsCollection : List<ReadEventDetails>, ICloneable
{
#region Public Methods

    /// <summary>
    /// Initializes the collection with default values.
    /// </summary>
    public ReadEventDetailsCollection() {}

    /// <summary>
    /// Initializes the collection with the specified capacity.
    /// </summary>
    public ReadEventDetailsCollection(int capacity) : base(capacity) {}

    /// <summary>
    /// Initializes the collection with another collection.
    /// </summary>
    public ReadEventDetailsCollection(IEnumerable<ReadEventDetails> collection) : base(collection) {}

    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator ReadEventDetailsCollection(ReadEventDetails[] values)
    {
        // An empty collection stands in for a null array.
        if (values != null) return new ReadEventDetailsCollection(values);
        return new ReadEventDetailsCollection();
    }

    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    public static explicit operator ReadEventDetails[](ReadEventDetailsCollection values)
    {
        // Null passes through as null instead of becoming an empty array.
        if (values != null) return values.ToArray();
        return null;
    }

    /// <summary>
    /// Creates a deep copy of the collection.
    /// </summary>
    // ReSharper disable once CheckNamespace
    public object Clone()
    {
        // Capacity equals Count, so the list is filled without reallocation.
        ReadEventDetailsCollection clone = new ReadEventDetailsCollection(Count);

        for (int ii = 0; ii < Count; ii++)
        {
            // Items are cloned one by one, so the copy does not share element objects.
            clone.Add((ReadEventDetails)TypeUtils.Clone(this[ii]));
        }

        return clone;
    }
#endregion
}
#endregion
