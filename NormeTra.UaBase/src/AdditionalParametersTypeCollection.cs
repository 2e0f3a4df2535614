/*
 * Wraps a List of AdditionalParametersType so it serializes as the data contract list
 * ListOfAdditionalParametersType, converts to and from plain arrays, and clones element by
 * element. The implicit conversion from an array always gives a usable collection, while the
 * explicit one back to an array passes null through.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <remarks/>
    [CollectionDataContract(Name = "ListOfAdditionalParametersType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "AdditionalParametersType", IsReference = false)]
    public class AdditionalParametersTypeCollection : List<AdditionalParametersType>, ICloneable
    {
        #region Constructors

        /// <remarks/>
        public AdditionalParametersTypeCollection() { }

        /// <remarks/>
        public AdditionalParametersTypeCollection(int capacity) : base(capacity) { }

        /// <remarks/>
        public AdditionalParametersTypeCollection(IEnumerable<AdditionalParametersType> collection) : base(collection) { }

        #endregion
        #region Public Methods

        /// <remarks/>
        public static implicit operator AdditionalParametersTypeCollection(AdditionalParametersType[] values)
        {
            // A null array becomes an empty collection rather than null, so callers may enumerate
            // the result directly.
            if (values != null)
            {
                return new AdditionalParametersTypeCollection(values);
            }

            return new AdditionalParametersTypeCollection();
        }
        
        /// <remarks/>
        public static explicit operator AdditionalParametersType[](AdditionalParametersTypeCollection values)
        {
            // Null is kept as null here; otherwise ToArray returns a new array holding the same
            // element references.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <remarks/>
        public object Clone()
        {
            // Capacity is set to the count so no regrowth happens; each entry is passed through
            // TypeUtils.Clone and cast back to AdditionalParametersType.
            AdditionalParametersTypeCollection clone = new AdditionalParametersTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((AdditionalParametersType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }

        #endregion
    }
}
