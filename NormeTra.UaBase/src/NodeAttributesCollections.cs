/*
 * Defines seven list types, each holding one kind of attributes object, with data contract names
 * in the OPC UA types namespace so they serialize as named lists. Each class has the same three
 * parts. Implicit conversion from an array turns a null array into an empty list. Explicit
 * conversion back to an array returns null for a null list. Clone builds a new list by passing
 * every element through TypeUtils.Clone and casting the result back to the element type.
 */
namespace NormeTra.UaBase;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Reflection;

#region NodeAttributesCollection Class
/// <summary>
/// The contract names fix the wire format: the list is written as a ListOfNodeAttributes element
/// with each item as a NodeAttributes element, so renaming any of them breaks peers that expect
/// these names.
/// </summary>
[CollectionDataContract(Name = "ListOfNodeAttributes", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "NodeAttributes")]
public class NodeAttributesCollection : List<NodeAttributes>, ICloneable
{
    #region Constructors
    public NodeAttributesCollection() {}
    
    /// <summary>
    /// The capacity only presizes the backing store and Count stays 0; a negative value makes
    /// List&lt;T&gt; throw ArgumentOutOfRangeException.
    /// </summary>
    public NodeAttributesCollection(int capacity) : base(capacity) {}

    /// <summary>
    /// The new list holds the same item references as the source rather than copies, and a null
    /// source makes List&lt;T&gt; throw ArgumentNullException.
    /// </summary>
    public NodeAttributesCollection(IEnumerable<NodeAttributes> collection) : base(collection) {}
    #endregion

    #region Static Operators
    /// <summary>
    /// Code that assigns arrays never ends up with a null list, because a null array becomes an
    /// empty list with Count 0.
    /// </summary>
    public static implicit operator NodeAttributesCollection(NodeAttributes[] values)
    {
        if (values != null)
        {
            return new NodeAttributesCollection(values);
        }

        return new NodeAttributesCollection();
    }
    
    /// <summary>
    /// The two conversions are not symmetric. A null array converts to an empty list, and that list
    /// then converts to a zero-length array, not back to null.
    /// </summary>
    public static explicit operator NodeAttributes[](NodeAttributesCollection values)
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
        // The clone is presized to Count so the loop below never has to grow the backing store.
        NodeAttributesCollection clone = new NodeAttributesCollection(this.Count);
        
        for (int ii = 0; ii < this.Count; ii++)
        {
            // The cast throws InvalidCastException if TypeUtils.Clone returns an object of another
            // type.
            clone.Add((NodeAttributes)TypeUtils.Clone(this[ii]));
        }

        return clone;
    }
    #endregion
}
#endregion

#region DataTypeAttributesCollection Class
/// <summary>
/// Has the same shape as NodeAttributesCollection; only the element type and the contract names
/// ListOfDataTypeAttributes and DataTypeAttributes differ.
/// </summary>
[CollectionDataContract(Name = "ListOfDataTypeAttributes", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "DataTypeAttributes")]
public class DataTypeAttributesCollection : List<DataTypeAttributes>, ICloneable
{
    #region Constructors
    public DataTypeAttributesCollection() {}
    
    public DataTypeAttributesCollection(int capacity) : base(capacity) {}

    public DataTypeAttributesCollection(IEnumerable<DataTypeAttributes> collection) : base(collection) {}
    #endregion

    #region Static Operators
    /// <summary>
    /// For example, an array of three items yields a list with Count 3 that shares those three item
    /// references with the array.
    /// </summary>
    public static implicit operator DataTypeAttributesCollection(DataTypeAttributes[] values)
    {
        if (values != null)
        {
            return new DataTypeAttributesCollection(values);
        }

        return new DataTypeAttributesCollection();
    }
    
    public static explicit operator DataTypeAttributes[](DataTypeAttributesCollection values)
    {
        if (values != null)
        {
            // ToArray gives a new array, so adding to or removing from the list afterwards leaves
            // the returned array unchanged.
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
        DataTypeAttributesCollection clone = new DataTypeAttributesCollection(this.Count);
        
        for (int ii = 0; ii < this.Count; ii++)
        {
            // Because the clone is a separate list, adding to or removing from it leaves the
            // source list as it was.
            clone.Add((DataTypeAttributes)TypeUtils.Clone(this[ii]));
        }

        return clone;
    }
    #endregion
}
#endregion

#region GenericAttributesCollection Class
/// <summary>
/// Items are written as GenericAttributes elements inside a ListOfGenericAttributes element.
/// </summary>
[CollectionDataContract(Name = "ListOfGenericAttributes", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "GenericAttributes")]
public class GenericAttributesCollection : List<GenericAttributes>, ICloneable
{
    #region Constructors
    public GenericAttributesCollection() {}
    
    public GenericAttributesCollection(int capacity) : base(capacity) {}

    public GenericAttributesCollection(IEnumerable<GenericAttributes> collection) : base(collection) {}
    #endregion

    #region Static Operators
    /// <summary>
    /// Returning an empty list instead of null lets callers iterate the result without checking for
    /// null.
    /// </summary>
    public static implicit operator GenericAttributesCollection(GenericAttributes[] values)
    {
        if (values != null)
        {
            return new GenericAttributesCollection(values);
        }

        return new GenericAttributesCollection();
    }
    
    /// <summary>
    /// Callers must still check the result for null, because only a null list gives a null array.
    /// </summary>
    public static explicit operator GenericAttributes[](GenericAttributesCollection values)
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
        GenericAttributesCollection clone = new GenericAttributesCollection(this.Count);
        
        for (int ii = 0; ii < this.Count; ii++)
        {
            // Elements are cloned in index order, so the clone keeps the source order.
            clone.Add((GenericAttributes)TypeUtils.Clone(this[ii]));
        }

        return clone;
    }
    #endregion
}
#endregion

#region MethodAttributesCollection Class
/// <summary>
/// The serialized names here are ListOfMethodAttributes and MethodAttributes; the rest matches the
/// other lists.
/// </summary>
[CollectionDataContract(Name = "ListOfMethodAttributes", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "MethodAttributes")]
public class MethodAttributesCollection : List<MethodAttributes>, ICloneable
{
    #region Constructors
    public MethodAttributesCollection() {}
    
    public MethodAttributesCollection(int capacity) : base(capacity) {}

    public MethodAttributesCollection(IEnumerable<MethodAttributes> collection) : base(collection) {}
    #endregion

    #region Static Operators
    public static implicit operator MethodAttributesCollection(MethodAttributes[] values)
    {
        if (values != null)
        {
            // Only the item references are copied; changing an item through the list also changes
            // it as seen through the array.
            return new MethodAttributesCollection(values);
        }

        return new MethodAttributesCollection();
    }
    
    public static explicit operator MethodAttributes[](MethodAttributesCollection values)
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
        MethodAttributesCollection clone = new MethodAttributesCollection(this.Count);
        
        for (int ii = 0; ii < this.Count; ii++)
        {
            // Each copy comes from TypeUtils.Clone, not from the list's copy constructor, which
            // would share the items.
            clone.Add((MethodAttributes)TypeUtils.Clone(this[ii]));
        }

        return clone;
    }
    #endregion
}
#endregion

#region ObjectAttributesCollection Class
/// <summary>
/// ListOfObjectAttributes and ObjectAttributes are the serialized element names for this list.
/// </summary>
[CollectionDataContract(Name = "ListOfObjectAttributes", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ObjectAttributes")]
public class ObjectAttributesCollection : List<ObjectAttributes>, ICloneable
{
    #region Constructors
    public ObjectAttributesCollection() {}
    
    public ObjectAttributesCollection(int capacity) : base(capacity) {}

    public ObjectAttributesCollection(IEnumerable<ObjectAttributes> collection) : base(collection) {}
    #endregion

    #region Static Operators
    public static implicit operator ObjectAttributesCollection(ObjectAttributes[] values)
    {
        if (values != null)
        {
            return new ObjectAttributesCollection(values);
        }

        // A null array gives an empty list rather than null.
        return new ObjectAttributesCollection();
    }
    
    public static explicit operator ObjectAttributes[](ObjectAttributesCollection values)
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
        // The capacity equals the source Count, so a clone of an empty list starts with capacity
        // 0.
        ObjectAttributesCollection clone = new ObjectAttributesCollection(this.Count);
        
        for (int ii = 0; ii < this.Count; ii++)
        {
            clone.Add((ObjectAttributes)TypeUtils.Clone(this[ii]));
        }

        return clone;
    }
    #endregion
}
#endregion

#region ObjectTypeAttributesCollection Class
/// <summary>
/// The same pattern applies to ObjectTypeAttributes, serialized as ListOfObjectTypeAttributes.
/// </summary>
[CollectionDataContract(Name = "ListOfObjectTypeAttributes", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ObjectTypeAttributes")]
public class ObjectTypeAttributesCollection : List<ObjectTypeAttributes>, ICloneable
{
    #region Constructors
    public ObjectTypeAttributesCollection() {}
    
    public ObjectTypeAttributesCollection(int capacity) : base(capacity) {}

    public ObjectTypeAttributesCollection(IEnumerable<ObjectTypeAttributes> collection) : base(collection) {}
    #endregion

    #region Static Operators
    public static implicit operator ObjectTypeAttributesCollection(ObjectTypeAttributes[] values)
    {
        if (values != null)
        {
            return new ObjectTypeAttributesCollection(values);
        }

        return new ObjectTypeAttributesCollection();
    }
    
    public static explicit operator ObjectTypeAttributes[](ObjectTypeAttributesCollection values)
    {
        // A list with two items yields an array of length 2 in the same order.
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
        ObjectTypeAttributesCollection clone = new ObjectTypeAttributesCollection(this.Count);
        
        for (int ii = 0; ii < this.Count; ii++)
        {
            // The cast back to ObjectTypeAttributes throws InvalidCastException if TypeUtils.Clone
            // returns another type.
            clone.Add((ObjectTypeAttributes)TypeUtils.Clone(this[ii]));
        }

        return clone;
    }
    #endregion
}
#endregion

#region ReferenceTypeAttributesCollection Class
/// <summary>
/// This is the last list of this shape, serialized as ListOfReferenceTypeAttributes with
/// ReferenceTypeAttributes items.
/// </summary>
[CollectionDataContract(Name = "ListOfReferenceTypeAttributes", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ReferenceTypeAttributes")]
public class ReferenceTypeAttributesCollection : List<ReferenceTypeAttributes>, ICloneable
{
    #region Constructors
    public ReferenceTypeAttributesCollection() {}
    
    public ReferenceTypeAttributesCollection(int capacity) : base(capacity) {}

    public ReferenceTypeAttributesCollection(IEnumerable<ReferenceTypeAttributes> collection) : base(collection) {}
    #endregion

    #region Static Operators
    public static implicit operator ReferenceTypeAttributesCollection(ReferenceTypeAttributes[] values)
    {
        if (values != null)
        {
            return new ReferenceTypeAttributesCollection(values);
        }

        // Returning an empty list for null keeps this conversion consistent with the other six
        // lists.
        return new ReferenceTypeAttributesCollection();
    }
    
    public static explicit operator ReferenceTypeAttributes[](ReferenceTypeAttributesCollection values)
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
        ReferenceTypeAttributesCollection clone = new ReferenceTypeAttributesCollection(this.Count);
        
        for (int ii = 0; ii < this.Count; ii++)
        {
            // Clone returns object, so callers must cast the result back to
            // ReferenceTypeAttributesCollection.
            clone.Add((ReferenceTypeAttributes)TypeUtils.Clone(this[ii]));
        }

        return clone;
    }
    #endregion
}
#endregion
