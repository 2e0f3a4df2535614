namespace NormeTra.UaBase;

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#region ReadAtTimeDetailsCollection Class
/// <summary>
/// A collection of ReadAtTimeDetails objects.
/// </summary>
[CollectionDataContract(Name = "ListOfReadAtTimeDetails", Namespace = Namespaces.OpcUaXsd, ItemName="ReadAtTimeDetails")]
public class ReadAtTimeDetailsCollection : List<ReadAtTimeDetails>, ICloneable
{
#region Public Methods

    /// <summary>
    /// Initializes the collection with default values.
    /// </summary>
    public ReadAtTimeDetailsCollection() {}

    /// <summary>
    /// Initializes the collection with the specified capacity.
    /// </summary>
    public ReadAtTimeDetailsCollection(int capacity) : base(capacity) {}

    /// <summary>
    /// Initializes the collection with another collection.
    /// </summary>
    public ReadAtTimeDetailsCollection(IEnumerable<ReadAtTimeDetails> collection) : base(collection) {}

    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator ReadAtTimeDetailsCollection(ReadAtTimeDetails[] values)
    {
        // Converting null gives an empty collection, so callers can iterate without a null check.
        if (values != null) return new ReadAtTimeDetailsCollection(values);
        return new ReadAtTimeDetailsCollection();
    }

    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    public static explicit operator ReadAtTimeDetails[](ReadAtTimeDetailsCollection values)
    {
        // A null collection becomes a null array; the two conversions are not symmetric on null.
        if (values != null) return values.ToArray();
        return null;
    }

    /// <summary>
    /// Creates a deep copy of the collection.
    /// </summary>
    // ReSharper disable once CheckNamespace
    public object Clone()
    {
        // The new list is sized to Count up front, since exactly that many items are added.
        ReadAtTimeDetailsCollection clone = new ReadAtTimeDetailsCollection(Count);

        for (int ii = 0; ii < Count; ii++)
        {
            // Each item is deep-copied rather than shared with the source list.
            clone.Add((ReadAtTimeDetails)TypeUtils.Clone(this[ii]));
        }

        return clone;
    }
#endregion
}
#endregion
