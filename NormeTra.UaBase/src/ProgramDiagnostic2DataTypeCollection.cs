using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace NormeTra.UaBase
{
    #region ProgramDiagnostic2DataTypeCollection Class
    /// <summary>
    /// A collection of ProgramDiagnostic2DataType objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfProgramDiagnostic2DataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="ProgramDiagnostic2DataType")]
    public class ProgramDiagnostic2DataTypeCollection : List<ProgramDiagnostic2DataType>, ICloneable
    {
        #region Public Methods

        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ProgramDiagnostic2DataTypeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ProgramDiagnostic2DataTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public ProgramDiagnostic2DataTypeCollection(IEnumerable<ProgramDiagnostic2DataType> collection) : base(collection) {}

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ProgramDiagnostic2DataTypeCollection(ProgramDiagnostic2DataType[] values)
        {
            // A null array yields an empty collection rather than null, so implicit conversion
            // never produces a null collection.
            if (values != null)
            {   
                return new ProgramDiagnostic2DataTypeCollection(values);
            }

            return new ProgramDiagnostic2DataTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ProgramDiagnostic2DataType[](ProgramDiagnostic2DataTypeCollection values)
        {
            // Unlike the implicit conversion, a null collection maps back to a null array, so a
            // round trip turns null into an empty array.
            if (values != null)
            {   
                return values.ToArray();
            }

            return null;
        }
        #endregion
        
        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {        
            // Presizing to Count avoids regrowth, since exactly Count items are added.
            ProgramDiagnostic2DataTypeCollection clone = new ProgramDiagnostic2DataTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element goes through TypeUtils.Clone so the copy does not share items with
                // the original; the cast assumes the clone keeps the element type.
                clone.Add((ProgramDiagnostic2DataType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
