using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of DiscoveryConfiguration.
    /// </summary>
#if (!OPCUA_EXCLUDE_DataContracts)
    [CollectionDataContract(Name = "ListOfDiscoveryConfiguration", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "DiscoveryConfiguration")]
#endif
    public class DiscoveryConfigurationCollection : List<DiscoveryConfiguration>, ICloneable
    {
        #region Constructors
        /// <remarks />
        public DiscoveryConfigurationCollection() {}
        
        /// <remarks />
        public DiscoveryConfigurationCollection(int capacity) : base(capacity) {}

        /// <remarks />
        public DiscoveryConfigurationCollection(IEnumerable<DiscoveryConfiguration> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <remarks />
        public static implicit operator DiscoveryConfigurationCollection(DiscoveryConfiguration[] values)
        {
            if (values != null)
            {
                return new DiscoveryConfigurationCollection(values);
            }
            
            return new DiscoveryConfigurationCollection();
        }

        /// <remarks />
        public static explicit operator DiscoveryConfiguration[](DiscoveryConfigurationCollection values)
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
            var clone = new DiscoveryConfigurationCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((DiscoveryConfiguration)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
