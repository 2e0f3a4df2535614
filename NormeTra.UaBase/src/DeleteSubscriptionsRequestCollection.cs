using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of DeleteSubscriptionsRequest.
    /// </summary>
#if (!OPCUA_EXCLUDE_DataContracts)
    [CollectionDataContract(Name = "ListOfDeleteSubscriptionsRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "DeleteSubscriptionsRequest")]
#endif
    public class DeleteSubscriptionsRequestCollection : List<DeleteSubscriptionsRequest>, ICloneable
    {
        #region Constructors
        /// <remarks />
        public DeleteSubscriptionsRequestCollection() {}
        
        /// <remarks />
        public DeleteSubscriptionsRequestCollection(int capacity) : base(capacity) {}

        /// <remarks />
        public DeleteSubscriptionsRequestCollection(IEnumerable<DeleteSubscriptionsRequest> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <remarks />
        public static implicit operator DeleteSubscriptionsRequestCollection(DeleteSubscriptionsRequest[] values)
        {
            if (values != null)
            {
                return new DeleteSubscriptionsRequestCollection(values);
            }
            
            return new DeleteSubscriptionsRequestCollection();
        }

        /// <remarks />
        public static explicit operator DeleteSubscriptionsRequest[](DeleteSubscriptionsRequestCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }
            
            return null;
        }
        #endregion

        #region ICloneable Methods
        /// <remarks />
        public object Clone()
        {
            var clone = new DeleteSubscriptionsRequestCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((DeleteSubscriptionsRequest)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
