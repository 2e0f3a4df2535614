using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

using NormeTra.UaBase;

namespace NormeTra.UaBase
{
  /// <summary>
  /// A collection of ElementOperand objects.
  /// </summary>
  [CollectionDataContract(Name = "ListOfElementOperand", Namespace = Namespaces.OpcUaXsd, ItemName = "ElementOperand")]
  public class ElementOperandCollection : List<ElementOperand>, ICloneable
  {
    #region Public Members
    /// <summary>
    /// Initializes the collection with default values.
    /// </summary>
    public ElementOperandCollection() { }

    /// <summary>
    /// Initializes the collection with an initial capacity.
    /// </summary>
    public ElementOperandCollection(int capacity) : base(capacity) { }

    /// <summary>
    /// Initializes the collection with another collection.
    /// </summary>
    public ElementOperandCollection(IEnumerable<ElementOperand> collection) : base(collection) { }

    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator ElementOperandCollection(ElementOperand[] values)
    {
      // A null array becomes an empty collection, so this implicit conversion never returns null.
      if (values != null)
      {
        return new ElementOperandCollection(values);
      }
      
      return new ElementOperandCollection();
    }

    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    public static explicit operator ElementOperand[](ElementOperandCollection values)
    {
      if (values != null)
      {
        return values.ToArray();
      }
      
      // Here null maps back to null, so a null collection and an empty one convert differently.
      return null;
    }

    /// <summary>
    /// Creates a deep copy of the collection.
    /// </summary>
    public object Clone()
    {
      // Sized to the current Count, since exactly that many copies are added.
      ElementOperandCollection clone = new ElementOperandCollection(this.Count);

      for (int ii = 0; ii < this.Count; ii++)
      {
        // Elements are copied with TypeUtils.Clone, not added by reference.
        clone.Add((ElementOperand)TypeUtils.Clone(this[ii]));
      }

      return clone;
    }
    #endregion
  }
}
