namespace NormeTra.UaBase;
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
/// <summary>
/// The list name and the item name are the XML element names for this type. Changing either one
/// changes what is written and what can be read back.
/// </summary>
[CollectionDataContract(Name = "ListOfUserNameIdentityToken", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "UserNameIdentityToken")]
public class UserNameIdentityTokenCollection : List<UserNameIdentityToken>, ICloneable
{
    #region Constructors
    /// <summary>
    /// Initializes the collection with default values.
    /// </summary>
    public UserNameIdentityTokenCollection() {}
    /// <summary>
    /// Initializes the collection with the specified number of elements.
    /// </summary>
    /// <param name="capacity">The number of elements to allocate memory for.</param>
    public UserNameIdentityTokenCollection(int capacity) : base(capacity) {}
    /// <summary>
    /// Initializes the collection with the values in the enumerator.
    /// </summary>
    /// <param name="collection">The collection to initialize from.</param>
    public UserNameIdentityTokenCollection(IEnumerable<UserNameIdentityToken> collection) : base(collection) {}
    #endregion
    #region Static Operators
    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    /// <param name="values">The value to convert.</param>
    public static implicit operator UserNameIdentityTokenCollection(UserNameIdentityToken[] values)
    {
        // A null array becomes an empty collection, so callers of the implicit conversion never
        // get null back.
        if (values != null)
        {
            return new UserNameIdentityTokenCollection(values);
        }
        return new UserNameIdentityTokenCollection();
    }
    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    /// <param name="values">The value to convert.</param>
    public static explicit operator UserNameIdentityToken[](UserNameIdentityTokenCollection values)
    {
        if (values != null)
        {
            return values.ToArray();
        }
        // This direction keeps null as null, so the two conversions are not symmetric. A null
        // array sent through both returns empty.
        return null;
    }
    #endregion
    #region ICloneable Methods
    /// <summary>
    /// Creates a deep copy of the collection.
    /// </summary>
    public object Clone()
    {
        var clone = new UserNameIdentityTokenCollection(Count);
        for (int ii = 0; ii < Count; ii++)
        {
            // Items are passed through TypeUtils.Clone rather than shared, which keeps the copy
            // apart item by item.
            clone.Add((UserNameIdentityToken)TypeUtils.Clone(this[ii]));
        }
        return clone;
    }
    #endregion
}
