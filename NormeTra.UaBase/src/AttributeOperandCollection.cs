using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

using NormeTra.UaBase;

namespace NormeTra.UaBase
{
  /// <summary>
  /// A collection of AttributeOperand objects.
  /// </summary>
  [CollectionDataContract(Name = "ListOfAttributeOperand", Namespace = Namespaces.OpcUaXsd, ItemName = "AttributeOperand")]
  public class AttributeOperandCollection : List<AttributeOperand>, ICloneable
  {
    #region Public Members
    /// <summary>
    /// Initializes the collection with default values.
    /// </summary>
    public AttributeOperandCollection() { }

    /// <summary>
    /// Initializes the collection with an initial capacity.
    /// </summary>
    public AttributeOperandCollection(int capacity) : base(capacity) { }

    /// <summary>
    /// Initializes the collection with another collection.
    /// </summary>
    public AttributeOperandCollection(IEnumerable<AttributeOperand> collection) : base(collection) { }

    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator AttributeOperandCollection(AttributeOperand[] values)
    {
      // Null input gives an empty collection, not null, so code relying on the implicit conversion
      // need not check for null.
      if (values != null)
      {
        return new AttributeOperandCollection(values);
      }
      
      return new AttributeOperandCollection();
    }

    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    public static explicit operator AttributeOperand[](AttributeOperandCollection values)
    {
      if (values != null)
      {
        return values.ToArray();
      }
      
      // A null collection converts to a null array, which differs from the array-to-collection
      // conversion above.
      return null;
    }

    /// <summary>
    /// Creates a deep copy of the collection.
    /// </summary>
    public object Clone()
    {
      // Capacity is set to Count so adding the copies below never resizes the list.
      AttributeOperandCollection clone = new AttributeOperandCollection(this.Count);

      for (int ii = 0; ii < this.Count; ii++)
      {
        // Every element is passed through TypeUtils.Clone rather than shared with the original
        // list.
        clone.Add((AttributeOperand)TypeUtils.Clone(this[ii]));
      }

      return clone;
    }
    #endregion
  }
}
