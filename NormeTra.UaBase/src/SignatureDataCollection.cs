using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of SignatureData.
    /// </summary>
    [CollectionDataContract(Name = "ListOfSignatureData", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "SignatureData")]
    public class SignatureDataCollection : List<SignatureData>, ICloneable
    {
        #region Public Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public SignatureDataCollection()
        {
        }

        /// <summary>
        /// Initializes the collection with a specified initial capacity.
        /// </summary>
        /// <param name="capacity">The initial capacity.</param>
        public SignatureDataCollection(int capacity) : base(capacity)
        {
        }
        /// <summary>
        /// Initializes the collection by copying another collection.
        /// </summary>
        /// <param name="collection">The source of elements.</param>
        public SignatureDataCollection(IEnumerable<SignatureData> collection) : base(collection)
        {
        }
        #endregion

        #region Public Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns>A SignatureDataCollection object containing the values.</returns>
        public static implicit operator SignatureDataCollection(SignatureData[] values)
        {
            // A null array becomes an empty collection rather than null, so code that receives the
            // implicit conversion can iterate it without a null check.
            if (values != null) { return new SignatureDataCollection(values); }
            return [];
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns>The array of SignatureData objects containing the values.</returns>
        public static explicit operator SignatureData[](SignatureDataCollection values)
        {
            // The conversion is asymmetric: a null collection yields a null array, while a null
            // array yields an empty collection, so a round trip can turn null into empty.
            if (values != null) { return values.ToArray(); }
            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        /// <returns>
        /// The cloned object.
        /// </returns>
        public object Clone()
        {
            // Presizing to Count avoids regrowth while the loop appends one clone per item.
            SignatureDataCollection clone = new SignatureDataCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Each element is cloned through TypeUtils.Clone and cast back, so the new list
                // does not share item references with this one; the cast requires that clone to
                // return a SignatureData or null.
                clone.Add((SignatureData)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            // The result has the same count and order as the source.
            return clone;
        }
        #endregion
    }
}
