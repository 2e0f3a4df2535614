using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of StructureField.
    /// </summary>
    [CollectionDataContract(Name = "ListOfStructureField", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "StructureField")]
    public class StructureFieldDataTypeCollection : List<StructureFieldDataType>, ICloneable
    {
        #region Public Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public StructureFieldDataTypeCollection()
        {
        }

        /// <summary>
        /// Initializes the collection with a specified initial capacity.
        /// </summary>
        /// <param name="capacity">The initial capacity.</param>
        public StructureFieldDataTypeCollection(int capacity) : base(capacity)
        {
        }
        /// <summary>
        /// Initializes the collection by copying another collection.
        /// </summary>
        /// <param name="collection">The source of elements.</param>
        public StructureFieldDataTypeCollection(IEnumerable<StructureFieldDataType> collection) : base(collection)
        {
        }
        #endregion

        #region Public Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns>A StructureFieldDataTypeCollection object containing the values.</returns>
        public static implicit operator StructureFieldDataTypeCollection(StructureFieldDataType[] values)
        {
            // A null array yields an empty collection, so an implicit conversion never hands back
            // null.
            if (values != null) { return new StructureFieldDataTypeCollection(values); }
            return [];
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns>The array of StructureFieldDataType objects containing the values.</returns>
        public static explicit operator StructureFieldDataType[](StructureFieldDataTypeCollection values)
        {
            // Unlike the reverse conversion, null maps to null here; a null array converted to a
            // collection and back comes out as an empty array.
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
            // Presized to Count because the loop below adds exactly one clone per source item.
            StructureFieldDataTypeCollection clone = new StructureFieldDataTypeCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Each field definition is cloned via TypeUtils.Clone so edits to the copy do not
                // reach the source items; the result is cast back to StructureFieldDataType, which
                // requires the clone to be of that type or null.
                clone.Add((StructureFieldDataType)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            // The clone keeps the source order, which matters where field position in a structure
            // is significant.
            return clone;
        }
        #endregion
    }
}
