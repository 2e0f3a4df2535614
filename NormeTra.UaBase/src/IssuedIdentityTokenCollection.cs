namespace NormeTra.UaBase;
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
/// <summary>
/// Name and ItemName set the XML element names used for this list in the OPC UA types namespace, so
/// renaming either changes the encoded form.
/// </summary>
[CollectionDataContract(Name = "ListOfIssuedIdentityToken", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "IssuedIdentityToken")]
public class IssuedIdentityTokenCollection : List<IssuedIdentityToken>, ICloneable
{
    #region Constructors
    /// <summary>
    /// Initializes the collection with default values.
    /// </summary>
    public IssuedIdentityTokenCollection() {}
    /// <summary>
    /// Initializes the collection with the specified number of elements.
    /// </summary>
    /// <param name="capacity">The number of elements to allocate memory for.</param>
    public IssuedIdentityTokenCollection(int capacity) : base(capacity) {}
    /// <summary>
    /// Initializes the collection with the values in the enumerator.
    /// </summary>
    /// <param name="collection">The collection to initialize from.</param>
    public IssuedIdentityTokenCollection(IEnumerable<IssuedIdentityToken> collection) : base(collection) {}
    #endregion
    #region Static Operators
    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    /// <param name="values">The value to convert.</param>
    public static implicit operator IssuedIdentityTokenCollection(IssuedIdentityToken[] values)
    {
        // A null array gives an empty collection, so this conversion never returns null.
        if (values != null)
        {
            return new IssuedIdentityTokenCollection(values);
        }
        return new IssuedIdentityTokenCollection();
    }
    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    /// <param name="values">The value to convert.</param>
    public static explicit operator IssuedIdentityToken[](IssuedIdentityTokenCollection values)
    {
        if (values != null)
        {
            return values.ToArray();
        }
        // A null collection stays null here, so a null array converted both ways comes back as an
        // empty array, not null.
        return null;
    }
    #endregion
    #region ICloneable Methods
    /// <summary>
    /// Creates a deep copy of the collection.
    /// </summary>
    public object Clone()
    {
        var clone = new IssuedIdentityTokenCollection(Count);
        for (int ii = 0; ii < Count; ii++)
        {
            // Each token goes through TypeUtils.Clone instead of being added by reference, so the
            // copy is made per item, not just a new list.
            clone.Add((IssuedIdentityToken)TypeUtils.Clone(this[ii]));
        }
        return clone;
    }
    #endregion
}
