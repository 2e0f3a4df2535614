using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

using NormeTra.UaBase;

namespace NormeTra.UaBase
{
  /// <summary>
  /// A collection of FilterOperand objects.
  /// </summary>
  [CollectionDataContract(Name = "ListOfFilterOperand", Namespace = Namespaces.OpcUaXsd, ItemName = "FilterOperand")]
  public class FilterOperandCollection : List<FilterOperand>, ICloneable
  {
    #region Public Members
    /// <summary>
    /// Initializes the collection with default values.
    /// </summary>
    public FilterOperandCollection() { }

    /// <summary>
    /// Initializes the collection with an initial capacity.
    /// </summary>
    public FilterOperandCollection(int capacity) : base(capacity) { }

    /// <summary>
    /// Initializes the collection with another collection.
    /// </summary>
    public FilterOperandCollection(IEnumerable<FilterOperand> collection) : base(collection) { }

    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator FilterOperandCollection(FilterOperand[] values)
    {
      // A null array converts to an empty collection rather than null, so the implicit conversion
      // always yields an instance.
      if (values != null)
      {
        return new FilterOperandCollection(values);
      }
      
      return new FilterOperandCollection();
    }

    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    public static explicit operator FilterOperand[](FilterOperandCollection values)
    {
      if (values != null)
      {
        return values.ToArray();
      }
      
      // Unlike the conversion from an array, a null collection yields a null array here, not an
      // empty one.
      return null;
    }

    /// <summary>
    /// Creates a deep copy of the collection.
    /// </summary>
    public object Clone()
    {
      FilterOperandCollection clone = new FilterOperandCollection(this.Count);

      for (int ii = 0; ii < this.Count; ii++)
      {
        // Each element goes through TypeUtils.Clone instead of being added by reference; capacity
        // was preset to Count above.
        clone.Add((FilterOperand)TypeUtils.Clone(this[ii]));
      }

      return clone;
    }
    #endregion
  }
}
