#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
#endregion

namespace NormeTra.UaBase
{
    #region ServiceCounterDataType Sequence Class
    #if (!OPCUA_EXCLUDE_ServiceCounterDataType)
    /// <summary>
    /// A sequences of ServiceCounterDataType.
    /// </summary>
    [CollectionDataContract(Name = "ListOfServiceCounterDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ServiceCounterDataType")]
    public class ServiceCounterDataTypeCollection : List<ServiceCounterDataType>, ICloneable
    {
        #region Public Methods

        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ServiceCounterDataTypeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public ServiceCounterDataTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public ServiceCounterDataTypeCollection(IEnumerable<ServiceCounterDataType> collection) : base(collection) {}

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator ServiceCounterDataTypeCollection(ServiceCounterDataType[] values)
        {
            if (values != null)
            {
                return new ServiceCounterDataTypeCollection(values);
            }
            
            return new ServiceCounterDataTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator ServiceCounterDataType[](ServiceCounterDataTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }
            
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            ServiceCounterDataTypeCollection clone = new ServiceCounterDataTypeCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((ServiceCounterDataType)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
    #endif
    #endregion
}
