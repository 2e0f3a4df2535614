namespace NormeTra.UaBase;
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
/// <summary>
/// Name and ItemName fix the XML element names for this list and its items, so renaming them
/// changes the encoded form.
/// </summary>
[CollectionDataContract(Name = "ListOfX509IdentityToken", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "X509IdentityToken")]
public class X509IdentityTokenCollection : List<X509IdentityToken>, ICloneable
{
    #region Constructors
    /// <summary>
    /// Initializes the collection with default values.
    /// </summary>
    public X509IdentityTokenCollection() {}
    /// <summary>
    /// Initializes the collection with the specified number of elements.
    /// </summary>
    /// <param name="capacity">The number of elements to allocate memory for.</param>
    public X509IdentityTokenCollection(int capacity) : base(capacity) {}
    /// <summary>
    /// Initializes the collection with the values in the enumerator.
    /// </summary>
    /// <param name="collection">The collection to initialize from.</param>
    public X509IdentityTokenCollection(IEnumerable<X509IdentityToken> collection) : base(collection) {}
    #endregion
    #region Static Operators
    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    /// <param name="values">The value to convert.</param>
    public static implicit operator X509IdentityTokenCollection(X509IdentityToken[] values)
    {
        // Null input gives an empty collection, so the implicit conversion never yields null.
        if (values != null)
        {
            return new X509IdentityTokenCollection(values);
        }
        return new X509IdentityTokenCollection();
    }
    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    /// <param name="values">The value to convert.</param>
    public static explicit operator X509IdentityToken[](X509IdentityTokenCollection values)
    {
        if (values != null)
        {
            return values.ToArray();
        }
        // A null collection maps to null here, unlike the other direction. A null array converted
        // both ways comes back empty.
        return null;
    }
    #endregion
    #region ICloneable Methods
    /// <summary>
    /// Creates a deep copy of the collection.
    /// </summary>
    public object Clone()
    {
        var clone = new X509IdentityTokenCollection(Count);
        for (int ii = 0; ii < Count; ii++)
        {
            // Each token is cloned through TypeUtils.Clone instead of being added by reference.
            clone.Add((X509IdentityToken)TypeUtils.Clone(this[ii]));
        }
        return clone;
    }
    #endregion
}
