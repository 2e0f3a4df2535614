using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    ///   A collection of SetMonitoringModeRequest.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1034:NestedTypesShouldNotBeVisible")]
    [CollectionDataContract(Name = "ListOfSetMonitoringModeRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "SetMonitoringModeRequest")]
    [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    public class SetMonitoringModeRequestCollection : List<SetMonitoringModeRequest>, ICloneable
    {
        #region Constructors
        /// <summary>
        ///   Initializes a new instance of the <see cref="SetMonitoringModeRequestCollection"/> class.
        /// </summary>
        public SetMonitoringModeRequestCollection() { }
        
        /// <summary>
        ///   Initializes a new instance of the <see cref="SetMonitoringModeRequestCollection"/> class.
        /// </summary>
        /// <param name="capacity">The capacity of the initial list of items
        ///   inside the collection.</param>
        public SetMonitoringModeRequestCollection(int capacity) : base(capacity) { }
        
        /// <summary>
        ///   Initializes a new instance of the <see cref="SetMonitoringModeRequestCollection"/> class.
        /// </summary>
        /// <param name="collection">A collection of objects to add to this collection.</param>
        public SetMonitoringModeRequestCollection(IEnumerable<SetMonitoringModeRequest> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <summary>
        ///   Converts an array to a collection.
        /// </summary>
        public static implicit operator SetMonitoringModeRequestCollection(SetMonitoringModeRequest[] values)
        {
            // A null array gives an empty collection, never null, so implicit conversions always
            // yield a usable list.
            if (values != null)
            {
                // The requests are shared with the array; only the references are copied into the
                // new collection.
                return new SetMonitoringModeRequestCollection(values);
            }

            // The array conversion does not mirror this and returns null for null, so null becomes
            // an empty array after converting both ways.
            return new SetMonitoringModeRequestCollection();
        }

        /// <summary>
        ///   Converts a collection to an array.
        /// </summary>
        public static explicit operator SetMonitoringModeRequest[](SetMonitoringModeRequestCollection values)
        {
            if (values != null)
            {
                // ToArray returns a new array of the same references, so changing the length of
                // either side leaves the other as it was.
                return values.ToArray();
            }

            // A null collection gives null, not an empty array.
            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        ///   Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Capacity is set to Count so adding the copied requests never reallocates.
            SetMonitoringModeRequestCollection clone = new SetMonitoringModeRequestCollection(this.Count);
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each request is cloned separately so the copy shares no element objects with
                // this list, and order is kept. The cast throws if the copy is of another type.
                clone.Add((SetMonitoringModeRequest)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
