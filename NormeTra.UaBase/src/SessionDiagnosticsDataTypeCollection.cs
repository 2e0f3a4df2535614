using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    ///   A collection of SessionDiagnosticsDataType.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1034:NestedTypesShouldNotBeVisible")]
    [CollectionDataContract(Name = "ListOfSessionDiagnosticsDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "SessionDiagnosticsDataType")]
    [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    public class SessionDiagnosticsDataTypeCollection : List<SessionDiagnosticsDataType>, ICloneable
    {
        #region Constructors
        /// <summary>
        ///   Initializes a new instance of the <see cref="SessionDiagnosticsDataTypeCollection"/> class.
        /// </summary>
        public SessionDiagnosticsDataTypeCollection() { }
        
        /// <summary>
        ///   Initializes a new instance of the <see cref="SessionDiagnosticsDataTypeCollection"/> class.
        /// </summary>
        /// <param name="capacity">The capacity of the initial list of items
        ///   inside the collection.</param>
        public SessionDiagnosticsDataTypeCollection(int capacity) : base(capacity) { }
        
        /// <summary>
        ///   Initializes a new instance of the <see cref="SessionDiagnosticsDataTypeCollection"/> class.
        /// </summary>
        /// <param name="collection">A collection of objects to add to this collection.</param>
        public SessionDiagnosticsDataTypeCollection(IEnumerable<SessionDiagnosticsDataType> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <summary>
        ///   Converts an array to a collection.
        /// </summary>
        public static implicit operator SessionDiagnosticsDataTypeCollection(SessionDiagnosticsDataType[] values)
        {
            // A null array becomes an empty collection, never null, so implicit conversions never
            // hand callers a null list.
            if (values != null)
            {
                // The new collection holds the same element references as the array, so later
                // edits to an element show through both.
                return new SessionDiagnosticsDataTypeCollection(values);
            }

            // This differs from the array conversion below, which keeps null as null; a
            // null-to-empty-to-array round trip gives an empty array.
            return new SessionDiagnosticsDataTypeCollection();
        }

        /// <summary>
        ///   Converts a collection to an array.
        /// </summary>
        public static explicit operator SessionDiagnosticsDataType[](SessionDiagnosticsDataTypeCollection values)
        {
            if (values != null)
            {
                // ToArray copies the element references into a new array, so resizing either side
                // leaves the other untouched.
                return values.ToArray();
            }

            // A null collection gives back null rather than an empty array.
            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        ///   Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Capacity is preset to Count so adding the copies never reallocates.
            SessionDiagnosticsDataTypeCollection clone = new SessionDiagnosticsDataTypeCollection(this.Count);
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element is copied through TypeUtils.Clone so the clone shares no element
                // objects with this list, and order is kept. The cast throws if the copy is not a
                // SessionDiagnosticsDataType.
                clone.Add((SessionDiagnosticsDataType)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
