namespace NormeTra.UaBase;

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#region ReadAnnotationDataDetailsCollection Class
/// <summary>
/// A collection of ReadAnnotationDataDetails objects.
/// </summary>
[CollectionDataContract(Name = "ListOfReadAnnotationDataDetails", Namespace = Namespaces.OpcUaXsd, ItemName="ReadAnnotationDataDetails")]
public class ReadAnnotationDataDetailsCollection : List<ReadAnnotationDataDetails>, ICloneable
{
#region Public Methods

    /// <summary>
    /// Initializes the collection with default values.
    /// </summary>
    public ReadAnnotationDataDetailsCollection() {}

    /// <summary>
    /// Initializes the collection with the specified capacity.
    /// </summary>
    public ReadAnnotationDataDetailsCollection(int capacity) : base(capacity) {}

    /// <summary>
    /// Initializes the collection with another collection.
    /// </summary>
    public ReadAnnotationDataDetailsCollection(IEnumerable<ReadAnnotationDataDetails> collection) : base(collection) {}

    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator ReadAnnotationDataDetailsCollection(ReadAnnotationDataDetails[] values)
    {
        // A null array yields an empty collection rather than null.
        if (values != null) return new ReadAnnotationDataDetailsCollection(values);
        return new ReadAnnotationDataDetailsCollection();
    }

    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    public static explicit operator ReadAnnotationDataDetails[](ReadAnnotationDataDetailsCollection values)
    {
        // Null maps back to null here, unlike the implicit conversion from an array.
        if (values != null) return values.ToArray();
        return null;
    }

    /// <summary>
    /// Creates a deep copy of the collection.
    /// </summary>
    // ReSharper disable once CheckNamespace
    public object Clone()
    {
        // Capacity is preset to Count, so adding the copies never forces the list to grow.
        ReadAnnotationDataDetailsCollection clone = new ReadAnnotationDataDetailsCollection(Count);

        for (int ii = 0; ii < Count; ii++)
        {
            // Elements go through TypeUtils.Clone, so edits to the copy do not reach items in this
            // list.
            clone.Add((ReadAnnotationDataDetails)TypeUtils.Clone(this[ii]));
        }

        return clone;
    }
#endregion
}
#endregion
