namespace NormeTra.UaBase {
  /// <summary>
  /// A collection of QueryFirstRequest objects.
  /// </summary>
  [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfQueryFirstRequest", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="QueryFirstRequest")]
  public class QueryFirstRequestCollection : System.Collections.Generic.List<QueryFirstRequest>, System.ICloneable {
    #region Constructors
    /// <summary>
    /// Initializes the collection.
    /// </summary>
    public QueryFirstRequestCollection() {}
    
    /// <summary>
    /// Initializes the collection with the specified capacity.
    /// </summary>
    public QueryFirstRequestCollection(int capacity) : base(capacity) {}
    
    /// <summary>
    /// Initializes the collection with the specified collection.
    /// </summary>
    public QueryFirstRequestCollection(System.Collections.Generic.IEnumerable<QueryFirstRequest> collection) : base(collection) {}
    #endregion
    
    #region Static Operators
    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator QueryFirstRequestCollection(QueryFirstRequest[] values)
    {
      // A null array becomes an empty collection, not null, so callers of the implicit conversion
      // always get an instance they can enumerate or add to.
      if (values != null)
      {
        // The list copies the array's references. Later changes to the array's slots do not reach
        // the collection, but the items themselves are shared.
        return new QueryFirstRequestCollection(values);
      }

      // The conversion is asymmetric: converting back yields an empty array, not null, so a null
      // array does not survive a round trip.
      return new QueryFirstRequestCollection();
    }

    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    public static explicit operator QueryFirstRequest[](QueryFirstRequestCollection values)
    {
      // Unlike the opposite conversion, a null collection stays null here, so callers of this cast
      // must still check the result.
      if (values != null)
      {
        // ToArray makes a new array holding the same item references. This is a shallow copy; use
        // Clone when the items must not be shared.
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
      // Presetting the capacity to Count means the adds below never resize the list.
      QueryFirstRequestCollection clone = new QueryFirstRequestCollection(this.Count);
      
      for (int ii = 0; ii < this.Count; ii++)
      {
        // Each item is copied through TypeUtils.Clone, so the result shares no items with this
        // list. The cast assumes the copy has the item's own type.
        clone.Add((QueryFirstRequest)TypeUtils.Clone(this[ii]));
      }
      
      // The copy keeps the source's item order and count.
      return clone;
    }
    #endregion
  }

  /// <summary>
  /// A collection of QueryFirstResponse objects.
  /// </summary>
  [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfQueryFirstResponse", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="QueryFirstResponse")]
  public class QueryFirstResponseCollection : System.Collections.Generic.List<QueryFirstResponse>, System.ICloneable {
    #region Constructors
    /// <summary>
    /// Initializes the collection.
    /// </summary>
    public QueryFirstResponseCollection() {}
    
    /// <summary>
    /// Initializes the collection with the specified capacity.
    /// </summary>
    public QueryFirstResponseCollection(int capacity) : base(capacity) {}
    
    /// <summary>
    /// Initializes the collection with the specified collection.
    /// </summary>
    public QueryFirstResponseCollection(System.Collections.Generic.IEnumerable<QueryFirstResponse> collection) : base(collection) {}
    #endregion
    
    #region Static Operators
    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator QueryFirstResponseCollection(QueryFirstResponse[] values)
    {
      // A null array gives an empty collection, the same rule as the other list types in this
      // file.
      if (values != null)
      {
        return new QueryFirstResponseCollection(values);
      }

      // Converting this result back gives an empty array, not the original null.
      return new QueryFirstResponseCollection();
    }

    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    public static explicit operator QueryFirstResponse[](QueryFirstResponseCollection values)
    {
      // A null collection maps to a null array, not to an empty one.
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
      // The capacity is sized from Count so the copy loop does not reallocate.
      QueryFirstResponseCollection clone = new QueryFirstResponseCollection(this.Count);
      
      for (int ii = 0; ii < this.Count; ii++)
      {
        // Items are deep-copied one at a time, keeping their order.
        clone.Add((QueryFirstResponse)TypeUtils.Clone(this[ii]));
      }
      
      return clone;
    }
    #endregion
  }

  /// <summary>
  /// A collection of QueryNextRequest objects.
  /// </summary>
  [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfQueryNextRequest", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="QueryNextRequest")]
  public class QueryNextRequestCollection : System.Collections.Generic.List<QueryNextRequest>, System.ICloneable {
    #region Constructors
    /// <summary>
    /// Initializes the collection.
    /// </summary>
    public QueryNextRequestCollection() {}
    
    /// <summary>
    /// Initializes the collection with the specified capacity.
    /// </summary>
    public QueryNextRequestCollection(int capacity) : base(capacity) {}
    
    /// <summary>
    /// Initializes the collection with the specified collection.
    /// </summary>
    public QueryNextRequestCollection(System.Collections.Generic.IEnumerable<QueryNextRequest> collection) : base(collection) {}
    #endregion
    
    #region Static Operators
    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator QueryNextRequestCollection(QueryNextRequest[] values)
    {
      // A null array yields an empty collection rather than null.
      if (values != null)
      {
        return new QueryNextRequestCollection(values);
      }

      // The null-versus-empty difference is lost on a round trip through the array cast.
      return new QueryNextRequestCollection();
    }

    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    public static explicit operator QueryNextRequest[](QueryNextRequestCollection values)
    {
      // A null collection stays null here, unlike in the implicit conversion.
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
      // The capacity matches Count so the adds below need no growth.
      QueryNextRequestCollection clone = new QueryNextRequestCollection(this.Count);
      
      for (int ii = 0; ii < this.Count; ii++)
      {
        // Each request is copied so the clone and the source can be changed separately.
        clone.Add((QueryNextRequest)TypeUtils.Clone(this[ii]));
      }
      
      return clone;
    }
    #endregion
  }

  /// <summary>
  /// A collection of QueryNextResponse objects.
  /// </summary>
  [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfQueryNextResponse", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="QueryNextResponse")]
  public class QueryNextResponseCollection : System.Collections.Generic.List<QueryNextResponse>, System.ICloneable {
    #region Constructors
    /// <summary>
    /// Initializes the collection.
    /// </summary>
    public QueryNextResponseCollection() {}
    
    /// <summary>
    /// Initializes the collection with the specified capacity.
    /// </summary>
    public QueryNextResponseCollection(int capacity) : base(capacity) {}
    
    /// <summary>
    /// Initializes the collection with the specified collection.
    /// </summary>
    public QueryNextResponseCollection(System.Collections.Generic.IEnumerable<QueryNextResponse> collection) : base(collection) {}
    #endregion
    
    #region Static Operators
    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator QueryNextResponseCollection(QueryNextResponse[] values)
    {
      // A null array becomes an empty collection, never null.
      if (values != null)
      {
        return new QueryNextResponseCollection(values);
      }

      return new QueryNextResponseCollection();
    }

    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    public static explicit operator QueryNextResponse[](QueryNextResponseCollection values)
    {
      // Only a null collection produces a null array.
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
      // The capacity is preset from Count before copying.
      QueryNextResponseCollection clone = new QueryNextResponseCollection(this.Count);
      
      for (int ii = 0; ii < this.Count; ii++)
      {
        // Each response is deep-copied in index order.
        clone.Add((QueryNextResponse)TypeUtils.Clone(this[ii]));
      }
      
      return clone;
    }
    #endregion
  }

  /// <summary>
  /// A collection of Range objects.
  /// </summary>
  [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfRange", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="Range")]
  public class RangeCollection : System.Collections.Generic.List<Range>, System.ICloneable {
    #region Constructors
    /// <summary>
    /// Initializes the collection.
    /// </summary>
    public RangeCollection() {}
    
    /// <summary>
    /// Initializes the collection with the specified capacity.
    /// </summary>
    public RangeCollection(int capacity) : base(capacity) {}
    
    /// <summary>
    /// Initializes the collection with the specified collection.
    /// </summary>
    public RangeCollection(System.Collections.Generic.IEnumerable<Range> collection) : base(collection) {}
    #endregion
    
    #region Static Operators
    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator RangeCollection(Range[] values)
    {
      // A null array gives an empty RangeCollection, so callers need no null check.
      if (values != null)
      {
        return new RangeCollection(values);
      }

      return new RangeCollection();
    }

    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    public static explicit operator Range[](RangeCollection values)
    {
      // A null collection gives a null array. A non-null empty one gives an empty array.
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
      // The copy's capacity is sized from Count so it never has to grow.
      RangeCollection clone = new RangeCollection(this.Count);
      
      for (int ii = 0; ii < this.Count; ii++)
      {
        // Each Range is copied through TypeUtils.Clone so the clone shares no items with the
        // source.
        clone.Add((Range)TypeUtils.Clone(this[ii]));
      }
      
      return clone;
    }
    #endregion
  }
}
