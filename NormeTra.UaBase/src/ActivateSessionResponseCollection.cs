/*
 * Wraps a List of ActivateSessionResponse so it serializes as the data contract list
 * ListOfActivateSessionResponse, converts to and from plain arrays, and clones element by element.
 * The two conversion operators let array-based and collection-based code pass values to each
 * other.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <remarks/>
    [CollectionDataContract(Name = "ListOfActivateSessionResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ActivateSessionResponse", IsReference = false)]
    public class ActivateSessionResponseCollection : List<ActivateSessionResponse>, ICloneable
    {
        #region Constructors

        /// <remarks/>
        public ActivateSessionResponseCollection() { }

        /// <remarks/>
        public ActivateSessionResponseCollection(int capacity) : base(capacity) { }

        /// <remarks/>
        public ActivateSessionResponseCollection(IEnumerable<ActivateSessionResponse> collection) : base(collection) { }

        #endregion
        #region Public Methods

        /// <remarks/>
        public static implicit operator ActivateSessionResponseCollection(ActivateSessionResponse[] values)
        {
            // A null array becomes an empty collection, never null, so the caller can enumerate
            // the result without checking.
            if (values != null)
            {
                return new ActivateSessionResponseCollection(values);
            }

            return new ActivateSessionResponseCollection();
        }
        
        /// <remarks/>
        public static explicit operator ActivateSessionResponse[](ActivateSessionResponseCollection values)
        {
            // Unlike the conversion above, a null collection maps back to null, not to an empty
            // array. ToArray builds a new array, so later changes to one side do not show in the
            // other.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <remarks/>
        public object Clone()
        {
            // Capacity is preset to the current count so adding the copies never resizes the list;
            // each element goes through TypeUtils.Clone and is cast back to
            // ActivateSessionResponse.
            ActivateSessionResponseCollection clone = new ActivateSessionResponseCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((ActivateSessionResponse)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }

        #endregion
    }
}
