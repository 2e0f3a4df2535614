using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    ///   A collection of SessionSecurityDiagnosticsDataType.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1034:NestedTypesShouldNotBeVisible")]
    [CollectionDataContract(Name = "ListOfSessionSecurityDiagnosticsDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "SessionSecurityDiagnosticsDataType")]
    [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    public class SessionSecurityDiagnosticsDataTypeCollection : List<SessionSecurityDiagnosticsDataType>, ICloneable
    {
        #region Constructors
        /// <summary>
        ///   Initializes a new instance of the <see cref="SessionSecurityDiagnosticsDataTypeCollection"/> class.
        /// </summary>
        public SessionSecurityDiagnosticsDataTypeCollection() { }
        
        /// <summary>
        ///   Initializes a new instance of the <see cref="SessionSecurityDiagnosticsDataTypeCollection"/> class.
        /// </summary>
        /// <param name="capacity">The capacity of the initial list of items
        ///   inside the collection.</param>
        public SessionSecurityDiagnosticsDataTypeCollection(int capacity) : base(capacity) { }
        
        /// <summary>
        ///   Initializes a new instance of the <see cref="SessionSecurityDiagnosticsDataTypeCollection"/> class.
        /// </summary>
        /// <param name="collection">A collection of objects to add to this collection.</param>
        public SessionSecurityDiagnosticsDataTypeCollection(IEnumerable<SessionSecurityDiagnosticsDataType> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <summary>
        ///   Converts an array to a collection.
        /// </summary>
        public static implicit operator SessionSecurityDiagnosticsDataTypeCollection(SessionSecurityDiagnosticsDataType[] values)
        {
            // When the array is null an empty collection is returned instead, so callers never get
            // null from this implicit conversion.
            if (values != null)
            {
                // The collection copies the array's references; the security diagnostics objects
                // are not copied and stay shared with the array.
                return new SessionSecurityDiagnosticsDataTypeCollection(values);
            }

            // The opposite conversion keeps null as null, so null becomes an empty collection here
            // but an empty array after converting back.
            return new SessionSecurityDiagnosticsDataTypeCollection();
        }

        /// <summary>
        ///   Converts a collection to an array.
        /// </summary>
        public static explicit operator SessionSecurityDiagnosticsDataType[](SessionSecurityDiagnosticsDataTypeCollection values)
        {
            if (values != null)
            {
                // ToArray builds a separate array; growing or shrinking this collection later
                // leaves it unchanged, while element objects remain shared.
                return values.ToArray();
            }

            // Null in this direction stays null.
            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        ///   Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Presizing to Count avoids the list growing while copies are added.
            SessionSecurityDiagnosticsDataTypeCollection clone = new SessionSecurityDiagnosticsDataTypeCollection(this.Count);
            for (int ii = 0; ii < this.Count; ii++)
            {
                // TypeUtils.Clone copies each element so the clone is deep and keeps the original
                // order. The cast throws if the copy is not a SessionSecurityDiagnosticsDataType.
                clone.Add((SessionSecurityDiagnosticsDataType)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
