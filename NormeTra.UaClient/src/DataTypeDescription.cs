#region Using Directives
using System.Collections.Generic;
using NormeTra.UaBase;
#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// This class contains dataType information.
    /// </summary>
    public class DataTypeDescription
    {
        #region Public Properties
        /// <summary>
        /// Gets the NodeId of the dataType.
        /// </summary>
        /// <value>NodeId of the dataType</value>
        public NodeId DataTypeId { get; internal set; }

        /// <summary>
        /// Gets the encoding NodeId for a structure.
        /// </summary>
        /// <value>the encoding NodeId for the structure</value>
        public NodeId EncodingId { get; internal set; }

        /// <summary>
        /// Gets the TypeName.
        /// This is the value of DataTypeDescription.Name from the BSD file.
        /// </summary>
        /// <value>The TypeName of the structure.</value>
        public string TypeName { get; internal set; }

        /// <summary>
        /// Gets the data type dictionary.
        /// </summary>
        /// <value>the data type dictionary</value>
        public DataTypeDictionary Dictionary { get; internal set; }

        /// <summary>
        /// Gets or sets the UserData.
        /// </summary>
        /// <value>The User Data.</value>
        public object UserData { get; set; }
        #endregion
    }
}
