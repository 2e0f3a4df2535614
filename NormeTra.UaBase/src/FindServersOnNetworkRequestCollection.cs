using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

using NormeTra.UaBase;

namespace NormeTra.UaBase
{
  /// <summary>
  /// A collection of FindServersOnNetworkRequest objects.
  /// </summary>
  [CollectionDataContract(Name = "ListOfFindServersOnNetworkRequest", Namespace = Namespaces.OpcUaXsd, ItemName = "FindServersOnNetworkRequest")]
  public class FindServersOnNetworkRequestCollection : List<FindServersOnNetworkRequest>, ICloneable
  {
    #region Public Members
    /// <summary>
    /// Initializes the collection with default values.
    /// </summary>
    public FindServersOnNetworkRequestCollection() { }

    /// <summary>
    /// Initializes the collection with an initial capacity.
    /// </summary>
    public FindServersOnNetworkRequestCollection(int capacity) : base(capacity) { }

    /// <summary>
    /// Initializes the collection with another collection.
    /// </summary>
    public FindServersOnNetworkRequestCollection(IEnumerable<FindServersOnNetworkRequest> collection) : base(collection) { }

    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator FindServersOnNetworkRequestCollection(FindServersOnNetworkRequest[] values)
    {
      // A null array converts to an empty collection, so the implicit conversion always returns an
      // instance, never null.
      if (values != null)
      {
        return new FindServersOnNetworkRequestCollection(values);
      }
      
      return new FindServersOnNetworkRequestCollection();
    }

    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    public static explicit operator FindServersOnNetworkRequest[](FindServersOnNetworkRequestCollection values)
    {
      if (values != null)
      {
        return values.ToArray();
      }
      
      // A null collection converts to a null array, whereas a null array converted the other way
      // yields an empty collection.
      return null;
    }

    /// <summary>
    /// Creates a deep copy of the collection.
    /// </summary>
    public object Clone()
    {
      // Capacity is preset to Count because exactly one copy is added per element.
      FindServersOnNetworkRequestCollection clone = new FindServersOnNetworkRequestCollection(this.Count);

      for (int ii = 0; ii < this.Count; ii++)
      {
        // Each request is copied with TypeUtils.Clone rather than added by reference.
        clone.Add((FindServersOnNetworkRequest)TypeUtils.Clone(this[ii]));
      }

      return clone;
    }
    #endregion
  }
}
