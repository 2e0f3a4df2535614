namespace NormeTra.UaGds
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using NormeTra.UaBase;

    #region ApplicationRecordDataTypeCollection Class
    /// <summary>
    /// A collection of ApplicationRecordDataType objects.
    /// </summary>
    [GeneratedCode("Opc.Ua.ModelCompiler", "1.0.0.0")]
    #if (!OPCUA_EXCLUDE_DataContractsAttribute)
    [CollectionDataContract(Name = "ListOfApplicationRecordDataType", Namespace = "http://opcfoundation.org/UA/GDS/Types.xsd", ItemName = "ApplicationRecordDataType")]
    #endif
    public class ApplicationRecordDataTypeCollection : List<ApplicationRecordDataType>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public ApplicationRecordDataTypeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ApplicationRecordDataTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public ApplicationRecordDataTypeCollection(IEnumerable<ApplicationRecordDataType> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ApplicationRecordDataTypeCollection(ApplicationRecordDataType[] values)
        {
            if (values != null)
            {
                return new ApplicationRecordDataTypeCollection(values);
            }

            return new ApplicationRecordDataTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ApplicationRecordDataType[](ApplicationRecordDataTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region IClonable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            var clone = new ApplicationRecordDataTypeCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((ApplicationRecordDataType)Utils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
