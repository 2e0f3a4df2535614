using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

using NormeTra.UaBase;

namespace NormeTra.UaBase
{
  /// <summary>
  /// A collection of SimpleAttributeOperand objects.
  /// </summary>
  [CollectionDataContract(Name = "ListOfSimpleAttributeOperand", Namespace = Namespaces.OpcUaXsd, ItemName = "SimpleAttributeOperand")]
  public class SimpleAttributeOperandCollection : List<SimpleAttributeOperand>, ICloneable
  {
    #region Public Members
    /// <summary>
    /// Initializes the collection with default values.
    /// </summary>
    public SimpleAttributeOperandCollection() { }

    /// <summary>
    /// Initializes the collection with an initial capacity.
    /// </summary>
    public SimpleAttributeOperandCollection(int capacity) : base(capacity) { }

    /// <summary>
    /// Initializes the collection with another collection.
    /// </summary>
    public SimpleAttributeOperandCollection(IEnumerable<SimpleAttributeOperand> collection) : base(collection) { }

    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator SimpleAttributeOperandCollection(SimpleAttributeOperand[] values)
    {
      // Null input becomes an empty collection instead of null, so callers of the implicit
      // conversion always receive an instance.
      if (values != null)
      {
        return new SimpleAttributeOperandCollection(values);
      }
      
      return new SimpleAttributeOperandCollection();
    }

    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    public static explicit operator SimpleAttributeOperand[](SimpleAttributeOperandCollection values)
    {
      if (values != null)
      {
        return values.ToArray();
      }
      
      // A null collection converts to null, not an empty array; this is not the mirror of the
      // conversion from an array.
      return null;
    }

    /// <summary>
    /// Creates a deep copy of the collection.
    /// </summary>
    public object Clone()
    {
      // Capacity equals Count, so adding the copies does not grow the list.
      SimpleAttributeOperandCollection clone = new SimpleAttributeOperandCollection(this.Count);

      for (int ii = 0; ii < this.Count; ii++)
      {
        // Each element passes through TypeUtils.Clone instead of being shared with the original.
        clone.Add((SimpleAttributeOperand)TypeUtils.Clone(this[ii]));
      }

      return clone;
    }
    #endregion
  }
}
