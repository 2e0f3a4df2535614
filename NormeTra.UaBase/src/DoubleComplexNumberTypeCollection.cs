using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of DoubleComplexNumberType.
    /// </summary>
#if (!OPCUA_EXCLUDE_DataContracts)
    [CollectionDataContract(Name = "ListOfDoubleComplexNumberType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "DoubleComplexNumberType")]
#endif
    public class DoubleComplexNumberTypeCollection : List<DoubleComplexNumberType>, ICloneable
    {
        #region Constructors
        /// <remarks />
        public DoubleComplexNumberTypeCollection() {}
        
        /// <remarks />
        public DoubleComplexNumberTypeCollection(int capacity) : base(capacity) {}

        /// <remarks />
        public DoubleComplexNumberTypeCollection(IEnumerable<DoubleComplexNumberType> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <remarks />
        public static implicit operator DoubleComplexNumberTypeCollection(DoubleComplexNumberType[] values)
        {
            if (values != null)
            {
                return new DoubleComplexNumberTypeCollection(values);
            }
            
            return new DoubleComplexNumberTypeCollection();
        }

        /// <remarks />
        public static explicit operator DoubleComplexNumberType[](DoubleComplexNumberTypeCollection values)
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
            var clone = new DoubleComplexNumberTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((DoubleComplexNumberType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
