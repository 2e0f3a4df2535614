namespace NormeTra.UaBase;
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
/// <summary>
/// The list name and ItemName give the XML element names in the OPC UA types namespace. Renaming
/// either changes the encoded form.
/// </summary>
[CollectionDataContract(Name = "ListOfUserManagementDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "UserManagementDataType")]
public class UserManagementDataTypeCollection : List<UserManagementDataType>, ICloneable
{
    #region Constructors
    /// <summary>
    /// Initializes the collection with default values.
    /// </summary>
    public UserManagementDataTypeCollection() {}
    /// <summary>
    /// Initializes the collection with the specified number of elements.
    /// </summary>
    /// <param name="capacity">The number of elements to allocate memory for.</param>
    public UserManagementDataTypeCollection(int capacity) : base(capacity) {}
    /// <summary>
    /// Initializes the collection with the values in the enumerator.
    /// </summary>
    /// <param name="collection">The collection to initialize from.</param>
    public UserManagementDataTypeCollection(IEnumerable<UserManagementDataType> collection) : base(collection) {}
    #endregion
    #region Static Operators
    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    /// <param name="values">The value to convert.</param>
    public static implicit operator UserManagementDataTypeCollection(UserManagementDataType[] values)
    {
        // A null array becomes an empty collection, so the implicit conversion never returns null.
        if (values != null)
        {
            return new UserManagementDataTypeCollection(values);
        }
        return new UserManagementDataTypeCollection();
    }
    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    /// <param name="values">The value to convert.</param>
    public static explicit operator UserManagementDataType[](UserManagementDataTypeCollection values)
    {
        if (values != null)
        {
            return values.ToArray();
        }
        // A null collection converts to null, unlike the implicit direction. A null array sent
        // through both conversions therefore comes back as an empty array.
        return null;
    }
    #endregion
    #region ICloneable Methods
    /// <summary>
    /// Creates a deep copy of the collection.
    /// </summary>
    public object Clone()
    {
        var clone = new UserManagementDataTypeCollection(Count);
        for (int ii = 0; ii < Count; ii++)
        {
            // Each record goes through TypeUtils.Clone, so the copy holds cloned records rather
            // than references to this list's items.
            clone.Add((UserManagementDataType)TypeUtils.Clone(this[ii]));
        }
        return clone;
    }
    #endregion
}
