using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of EndpointConfiguration.
    /// </summary>
#if (!OPCUA_EXCLUDE_DataContracts)
    [CollectionDataContract(Name = "ListOfEndpointConfiguration", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "EndpointConfiguration")]
#endif
    public class EndpointConfigurationCollection : List<EndpointConfiguration>, ICloneable
    {
        #region Constructors
        /// <remarks />
        public EndpointConfigurationCollection() {}
        
        /// <remarks />
        public EndpointConfigurationCollection(int capacity) : base(capacity) {}

        /// <remarks />
        public EndpointConfigurationCollection(IEnumerable<EndpointConfiguration> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <remarks />
        public static implicit operator EndpointConfigurationCollection(EndpointConfiguration[] values)
        {
            if (values != null)
            {
                return new EndpointConfigurationCollection(values);
            }
            
            return new EndpointConfigurationCollection();
        }

        /// <remarks />
        public static explicit operator EndpointConfiguration[](EndpointConfigurationCollection values)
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
            var clone = new EndpointConfigurationCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((EndpointConfiguration)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
