using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of DeleteSubscriptionsResponse.
    /// </summary>
#if (!OPCUA_EXCLUDE_DataContracts)
    [CollectionDataContract(Name = "ListOfDeleteSubscriptionsResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "DeleteSubscriptionsResponse")]
#endif
    public class DeleteSubscriptionsResponseCollection : List<DeleteSubscriptionsResponse>, ICloneable
    {
        #region Constructors
        /// <remarks />
        public DeleteSubscriptionsResponseCollection() {}
        
        /// <remarks />
        public DeleteSubscriptionsResponseCollection(int capacity) : base(capacity) {}

        /// <remarks />
        public DeleteSubscriptionsResponseCollection(IEnumerable<DeleteSubscriptionsResponse> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <remarks />
        public static implicit operator DeleteSubscriptionsResponseCollection(DeleteSubscriptionsResponse[] values)
        {
            if (values != null)
            {
                return new DeleteSubscriptionsResponseCollection(values);
            }
            
            return new DeleteSubscriptionsResponseCollection();
        }

        /// <remarks />
        public static explicit operator DeleteSubscriptionsResponse[](DeleteSubscriptionsResponseCollection values)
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
            var clone = new DeleteSubscriptionsResponseCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((DeleteSubscriptionsResponse)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
