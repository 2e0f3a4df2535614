#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
#endregion

namespace NormeTra.UaBase
{
    #region ServerStatusDataType Sequence Class
    #if (!OPCUA_EXCLUDE_ServerStatusDataType)
    /// <summary>
    /// A sequences of ServerStatusDataType.
    /// </summary>
    [CollectionDataContract(Name = "ListOfServerStatusDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ServerStatusDataType")]
    public class ServerStatusDataTypeCollection : List<ServerStatusDataType>, ICloneable
    {
        #region Public Methods

        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ServerStatusDataTypeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public ServerStatusDataTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public ServerStatusDataTypeCollection(IEnumerable<ServerStatusDataType> collection) : base(collection) {}

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator ServerStatusDataTypeCollection(ServerStatusDataType[] values)
        {
            if (values != null)
            {
                return new ServerStatusDataTypeCollection(values);
            }
            
            return new ServerStatusDataTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator ServerStatusDataType[](ServerStatusDataTypeCollection values)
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
            ServerStatusDataTypeCollection clone = new ServerStatusDataTypeCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((ServerStatusDataType)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
    #endif
    #endregion
}
