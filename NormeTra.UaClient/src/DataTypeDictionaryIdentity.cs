#region Using Directives
using System;
using System.Linq;
using NormeTra.UaBase;
#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// The three items that uniquely identify a type dictionary from a server.
    /// </summary>
    public class DataTypeDictionaryIdentity
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets the DataTypeDictionary's NodeId.
        /// </summary>
        /// <value>The DataTypeDictionary's NodeId</value>
        public ExpandedNodeId DictionaryId { get; set; }

        /// <summary>
        /// Gets or sets the NodeId of the TypeSystem node
        /// which contains this DataTypeDictionary.
        /// </summary>
        /// <value>The associated TypeSystems NodeId</value>
        public NodeId TypeSystemId { get; set; }

        /// <summary>
        /// Gets or sets the DataTypeDictionary's namespace.
        /// </summary>
        /// <value>The DataTypeDictionary's namespace</value>
        public string NamespaceUri { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether this instance is in cache.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is in cache; otherwise, <c>false</c>.
        /// </value>
        public bool IsInCache { get; set; }

        /// <summary>
        /// Gets or sets the UserData.
        /// </summary>
        /// <value>The User Data.</value>
        public object UserData { get; set; }

        #endregion
    }

     /// <summary>
     /// This class represents a server dataTypeDictionary
     /// </summary>
     public class DataTypeDictionary : DataTypeDictionaryIdentity
     {
         #region Public Properties

        /// <summary>
        /// Gets or sets the schemaData
        /// </summary>
        /// <value>The SchemaData</value>
        public Byte[] SchemaData { get; set; }

         ///<summary>
         ///Gets or sets the schema object.
         ///</summary>
         ///<value>The schema.</value>
         public object Schema { get; set; }

         #endregion
    }
}
