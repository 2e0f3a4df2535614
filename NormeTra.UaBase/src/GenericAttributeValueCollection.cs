using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of GenericAttributeValue objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfGenericAttributeValue", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "GenericAttributeValue")]
    public class GenericAttributeValueCollection : List<GenericAttributeValue>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public GenericAttributeValueCollection() {}
        
        /// <summary>
        /// Initializes the collection with the specified size.
        /// </summary>
        public GenericAttributeValueCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public GenericAttributeValueCollection(IEnumerable<GenericAttributeValue> collection) : base(collection) {}

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator GenericAttributeValueCollection(GenericAttributeValue[] values)
        {
            // Converting a null array yields an empty collection, never null, so the result can be
            // enumerated straight away.
            if (values != null)
            {
                // The array's element references are copied into a new list, so the attribute
                // value objects remain shared with it.
                return new GenericAttributeValueCollection(values);
            }
            
            return new GenericAttributeValueCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator GenericAttributeValue[](GenericAttributeValueCollection values)
        {
            // A null collection becomes a null array, the reverse of the array conversion, which
            // turns null into empty.
            if (values != null)
            {
                // ToArray copies references only; the values are not duplicated.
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
            // Capacity equals Count since exactly one clone per item is added.
            GenericAttributeValueCollection clone = new GenericAttributeValueCollection(Count);
            
            for (int ii = 0; ii < Count; ii++) 
            {
                // Each value passes through TypeUtils.Clone so the copy is independent of this
                // list's items; index order is kept.
                clone.Add((GenericAttributeValue)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
}
