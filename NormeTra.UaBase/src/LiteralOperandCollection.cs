using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

using NormeTra.UaBase;

namespace NormeTra.UaBase
{
  /// <summary>
  /// A collection of LiteralOperand objects.
  /// </summary>
  [CollectionDataContract(Name = "ListOfLiteralOperand", Namespace = Namespaces.OpcUaXsd, ItemName = "LiteralOperand")]
  public class LiteralOperandCollection : List<LiteralOperand>, ICloneable
  {
    #region Public Members
    /// <summary>
    /// Initializes the collection with default values.
    /// </summary>
    public LiteralOperandCollection() { }

    /// <summary>
    /// Initializes the collection with an initial capacity.
    /// </summary>
    public LiteralOperandCollection(int capacity) : base(capacity) { }

    /// <summary>
    /// Initializes the collection with another collection.
    /// </summary>
    public LiteralOperandCollection(IEnumerable<LiteralOperand> collection) : base(collection) { }

    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator LiteralOperandCollection(LiteralOperand[] values)
    {
      // A null array converts to an empty collection, so the implicit conversion never hands back
      // null.
      if (values != null)
      {
        return new LiteralOperandCollection(values);
      }
      
      return new LiteralOperandCollection();
    }

    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    public static explicit operator LiteralOperand[](LiteralOperandCollection values)
    {
      if (values != null)
      {
        return values.ToArray();
      }
      
      // A null collection gives a null array, while a null array gives an empty collection above.
      return null;
    }

    /// <summary>
    /// Creates a deep copy of the collection.
    /// </summary>
    public object Clone()
    {
      // Preset to Count because one copy is added per existing element.
      LiteralOperandCollection clone = new LiteralOperandCollection(this.Count);

      for (int ii = 0; ii < this.Count; ii++)
      {
        // Each element is copied with TypeUtils.Clone rather than shared with this list.
        clone.Add((LiteralOperand)TypeUtils.Clone(this[ii]));
      }

      return clone;
    }
    #endregion
  }
}
