namespace Evritor.Reviewer
{
  using System;
  using System.Collections.Generic;
  using System.Runtime.Serialization;
  using NormeTra.UaBase;
  using NormeTra.UaSchema;
  
  #region ReviewerBatchStatusTypeCollection Class
  #if (!OPCUA_EXCLUDE_ReviewerBatchStatusTypeCollection)
  /// <summary>
  /// A collection of ReviewerBatchStatusType objects.
  /// </summary>
  [CollectionDataContract]
  public class ReviewerBatchStatusTypeCollection : List<ReviewerBatchStatusType>, ICloneable
  {
    #region Constructors
    /// <summary>
    /// Initializes an empty collection.
    /// </summary>
    public ReviewerBatchStatusTypeCollection()
    {
    }

    /// <summary>
    /// Initializes the collection with the specified capacity.
    /// </summary>
    public ReviewerBatchStatusTypeCollection(int capacity) : base(capacity)
    {
    }

    /// <summary>
    /// Initializes the collection with the items of another collection.
    /// </summary>
    public ReviewerBatchStatusTypeCollection(IEnumerable<ReviewerBatchStatusType> collection) : base(collection)
    {
    }
    #endregion
    
    #region Static Operators
    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator ReviewerBatchStatusTypeCollection(ReviewerBatchStatusType[] values)
    {
      if (values != null)
      {
        return new ReviewerBatchStatusTypeCollection(values);
      }
      
      return new ReviewerBatchStatusTypeCollection();
    }

    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    public static explicit operator ReviewerBatchStatusType[](ReviewerBatchStatusTypeCollection values)
    {
      if (values != null)
      {
        return values.ToArray();
      }
      
      return null;
    }
    #endregion
    
    #region ICloneable Members
    /// <summary>
    /// Creates a deep copy of the collection.
    /// </summary>
    public object Clone()
    {
      var clone = new ReviewerBatchStatusTypeCollection(Count);
      
      for (int ii = 0; ii < Count; ii++)
      {
        clone.Add((ReviewerBatchStatusType)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
      }
      
      return clone;
    }
    #endregion
  }
  #endif
  #endregion
}
