#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
#endregion

namespace NormeTra.UaBase
{
    #region ServerDiagnosticsSummaryDataType Sequence Class
    #if (!OPCUA_EXCLUDE_ServerDiagnosticsSummaryDataType)
    /// <summary>
    /// A sequences of ServerDiagnosticsSummaryDataType.
    /// </summary>
    [CollectionDataContract(Name = "ListOfServerDiagnosticsSummaryDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ServerDiagnosticsSummaryDataType")]
    public class ServerDiagnosticsSummaryDataTypeCollection : List<ServerDiagnosticsSummaryDataType>, ICloneable
    {
        #region Public Methods

        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ServerDiagnosticsSummaryDataTypeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public ServerDiagnosticsSummaryDataTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public ServerDiagnosticsSummaryDataTypeCollection(IEnumerable<ServerDiagnosticsSummaryDataType> collection) : base(collection) {}

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator ServerDiagnosticsSummaryDataTypeCollection(ServerDiagnosticsSummaryDataType[] values)
        {
            if (values != null)
            {
                return new ServerDiagnosticsSummaryDataTypeCollection(values);
            }
            
            return new ServerDiagnosticsSummaryDataTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator ServerDiagnosticsSummaryDataType[](ServerDiagnosticsSummaryDataTypeCollection values)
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
            ServerDiagnosticsSummaryDataTypeCollection clone = new ServerDiagnosticsSummaryDataTypeCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((ServerDiagnosticsSummaryDataType)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
    #endif
    #endregion
}
