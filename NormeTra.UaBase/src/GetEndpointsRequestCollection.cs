/*
 * Holds GetEndpointsRequest values in order and lets the data contract serializer write them as a
 * ListOfGetEndpointsRequest element with one GetEndpointsRequest item each. Arrays convert in
 * implicitly, the list converts out explicitly, and Clone copies it element by element through
 * TypeUtils.Clone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    ///<summary>
    /// A collection of GetEndpointsRequest.
    ///</summary>
    [CollectionDataContract(Name = "ListOfGetEndpointsRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "GetEndpointsRequest")]
    public class GetEndpointsRequestCollection : List<GetEndpointsRequest>, ICloneable
    {
        #region Public Constructors
        public GetEndpointsRequestCollection() : base()
        {}

        public GetEndpointsRequestCollection(int capacity) : base(capacity)
        {}

        public GetEndpointsRequestCollection(IEnumerable<GetEndpointsRequest> collection) : base(collection)
        {}
        #endregion

        #region Public Members
        /// <summary>
        /// A null array yields an empty collection, not null, so assignments from arrays always
        /// give a usable list.
        /// </summary>
        public static implicit operator GetEndpointsRequestCollection(GetEndpointsRequest[] values)
        {
            if (values != null)
            {
                return new GetEndpointsRequestCollection(values);
            }
            
            return new GetEndpointsRequestCollection();
        }
        
        /// <summary>
        /// Null maps to null here, so a null array converted in and back out returns as an empty
        /// array.
        /// </summary>
        public static explicit operator GetEndpointsRequest[](GetEndpointsRequestCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }
            
            return null;
        }

        public object Clone()
        {
            var clone = new GetEndpointsRequestCollection(Count);
            
            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((GetEndpointsRequest)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
}
