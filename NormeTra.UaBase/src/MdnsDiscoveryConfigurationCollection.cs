using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of MdnsDiscoveryConfiguration.
    /// </summary>
#if (!OPCUA_EXCLUDE_DataContracts)
    [CollectionDataContract(Name = "ListOfMdnsDiscoveryConfiguration", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "MdnsDiscoveryConfiguration")]
#endif
    public class MdnsDiscoveryConfigurationCollection : List<MdnsDiscoveryConfiguration>, ICloneable
    {
        #region Constructors
        /// <remarks />
        public MdnsDiscoveryConfigurationCollection() {}
        
        /// <remarks />
        public MdnsDiscoveryConfigurationCollection(int capacity) : base(capacity) {}

        /// <remarks />
        public MdnsDiscoveryConfigurationCollection(IEnumerable<MdnsDiscoveryConfiguration> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <remarks />
        public static implicit operator MdnsDiscoveryConfigurationCollection(MdnsDiscoveryConfiguration[] values)
        {
            if (values != null)
            {
                return new MdnsDiscoveryConfigurationCollection(values);
            }
            
            return new MdnsDiscoveryConfigurationCollection();
        }

        /// <remarks />
        public static explicit operator MdnsDiscoveryConfiguration[](MdnsDiscoveryConfigurationCollection values)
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
            var clone = new MdnsDiscoveryConfigurationCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((MdnsDiscoveryConfiguration)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
