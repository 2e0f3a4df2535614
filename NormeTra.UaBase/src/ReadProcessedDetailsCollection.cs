namespace NormeTra.UaBase;

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#region ReadProcessedDetailsCollection Class
/// <summary>
/// A collection of ReadProcessedDetails objects.
/// </summary>
[CollectionDataContract(Name = "ListOfReadProcessedDetails", Namespace = Namespaces.OpcUaXsd, ItemName="ReadProcessedDetails")]
public class ReadProcessedDetailsCollection : List<ReadProcessedDetails>, ICloneable
{
#region Public Methods

    /// <summary>
    /// Initializes the collection with default values.
    /// </summary>
    public ReadProcessedDetailsCollection() {}

    /// <summary>
    /// Initializes the collection with the specified capacity.
    /// </summary>
    public ReadProcessedDetailsCollection(int capacity) : base(capacity) {}

    /// <summary>
    /// Initializes the collection with another collection.
    /// </summary>
    public ReadProcessedDetailsCollection(IEnumerable<ReadProcessedDetails> collection) : base(collection) {}

    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator ReadProcessedDetailsCollection(ReadProcessedDetails[] values)
    {
        // A null array gives an empty collection here.
        if (values != null) return new ReadProcessedDetailsCollection(values);
        return new ReadProcessedDetailsCollection();
    }

    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    public static explicit operator ReadProcessedDetails[](ReadProcessedDetailsCollection values)
    {
        // Null is kept as null when converting back to an array.
        if (values != null) return values.ToArray();
        return null;
    }

    /// <summary>
    /// Creates a deep copy of the collection.
    /// </summary>
    // ReSharper disable once CheckNamespace
    public object Clone()
    {
        // The clone is sized to Count because one copy is added per item.
        ReadProcessedDetailsCollection clone = new ReadProcessedDetailsCollection(Count);

        for (int ii = 0; ii < Count; ii++)
        {
            // TypeUtils.Clone copies each element, so the lists share no item objects.
            clone.Add((ReadProcessedDetails)TypeUtils.Clone(this[ii]));
        }

        return clone;
    }
#endregion
}
#endregion
