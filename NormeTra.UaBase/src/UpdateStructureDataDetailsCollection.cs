using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace NormeTra.UaBase
{
    #region UpdateStructureDataDetailsCollection Class

    /// <summary>
    /// A collection of UpdateStructureDataDetails objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name = "ListOfUpdateStructureDataDetails", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "UpdateStructureDataDetails")]
    public class UpdateStructureDataDetailsCollection : List<UpdateStructureDataDetails>, ICloneable
    {
        #region Constructors

        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public UpdateStructureDataDetailsCollection() { }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public UpdateStructureDataDetailsCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public UpdateStructureDataDetailsCollection(IEnumerable<UpdateStructureDataDetails> collection) : base(collection) { }
        #endregion
        
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator UpdateStructureDataDetailsCollection(UpdateStructureDataDetails[] values)
        {
            // A null array becomes an empty collection rather than null, so code that relies on
            // the implicit conversion can always iterate the result.
            if (values != null)
            {
                return new UpdateStructureDataDetailsCollection(values);
            }

            return new UpdateStructureDataDetailsCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator UpdateStructureDataDetails[](UpdateStructureDataDetailsCollection values)
        {
            // Unlike the array-to-collection direction, a null collection maps back to a null
            // array, so the two conversions are not symmetric for null.
            if (values != null)
            {
                // ToArray copies the element references into a new array, so resizing the array
                // later leaves this collection unchanged.
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region ICloneable Methods

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Presizing to Count avoids regrowth while the loop adds exactly Count elements.
            UpdateStructureDataDetailsCollection clone = new UpdateStructureDataDetailsCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Each element goes through TypeUtils.Clone so the copy shares no element
                // instances with the source; a null element stays null.
                clone.Add((UpdateStructureDataDetails)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
