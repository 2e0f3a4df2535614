using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of DeleteNodesRequest objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDeleteNodesRequest", 
        Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", 
        ItemName = "DeleteNodesRequest")]
    public class DeleteNodesRequestCollection : List<DeleteNodesRequest>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteNodesRequestCollection"/> class.
        /// </summary>
        public DeleteNodesRequestCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteNodesRequestCollection"/> class.
        /// </summary>
        /// <param name="capacity">The minimum initial capacity of the list.</param>
        public DeleteNodesRequestCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteNodesRequestCollection"/> class.
        /// </summary>
        /// <param name="collection">The collection to copy.</param>
        public DeleteNodesRequestCollection(IEnumerable<DeleteNodesRequest> collection) : base(collection)
        {
        }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values to convert.</param>
        public static implicit operator DeleteNodesRequestCollection(DeleteNodesRequest[] values)
        {
            // A null array becomes an empty collection rather than null, so callers can enumerate
            // the result without a null check.
            if (values != null)
            {
                // The list constructor copies the element references into a new list; later
                // changes to the array's slots do not reach the collection.
                return new DeleteNodesRequestCollection(values);
            }

            return new DeleteNodesRequestCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values to convert.</param>
        public static explicit operator DeleteNodesRequest[](DeleteNodesRequestCollection values)
        {
            if (values != null)
            {
                // ToArray gives a new array holding the same item references, so editing an item
                // through the array also changes it in the collection.
                return values.ToArray();
            }

            // This is not symmetric with the implicit conversion: a null collection gives a null
            // array, while a null array gives an empty collection.
            return null;
        }
        #endregion

        #region IClonable Members
        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>
        /// copy of instance
        /// </returns>
        public object Clone()
        {
            // Capacity is preset to Count so adding every item never makes the list grow again.
            DeleteNodesRequestCollection clone = new DeleteNodesRequestCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Each item goes through TypeUtils.Clone so the copy keeps no item references of
                // its own. The cast throws InvalidCastException if that call returns another type.
                clone.Add((DeleteNodesRequest)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
