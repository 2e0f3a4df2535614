using System;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    [CollectionDataContract(
        Name = "ListOfDiagnosticInfo", 
        Namespace = Namespaces.OpcUa, 
        ItemName = "DiagnosticInfo")]
    public class DiagnosticInfoCollection : List<DiagnosticInfo>, ICloneable
    {
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public DiagnosticInfoCollection() {}
        
        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
        /// <param name="values"></param>
        public DiagnosticInfoCollection(IEnumerable<DiagnosticInfo> values) : base(values)
        {
            // no other initialization required.
        }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity"></param>
        public DiagnosticInfoCollection(int capacity) : base(capacity)
        {
            // no other initialization required.
        }

        #region Static Methods

        /// <summary>
        /// Implicitly converts a DiagnosticInfo[] parameter to a DiagnosticInfoCollection.
        /// </summary>
        public static implicit operator DiagnosticInfoCollection(DiagnosticInfo[] values)
        {
            if (values != null)
            {
                return new DiagnosticInfoCollection(values);
            }

            return new DiagnosticInfoCollection();
        }

        /// <summary>
        /// Explicitly converts a DiagnosticInfoCollection to a DiagnosticInfo[].
        /// </summary>
        public static explicit operator DiagnosticInfo[] (DiagnosticInfoCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return new DiagnosticInfo[0];
        }
        #endregion Static Methods

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            DiagnosticInfoCollection clone = new DiagnosticInfoCollection(this.Count);

            foreach (DiagnosticInfo element in this)
            {
                if (element == null)
                {
                    clone.Add(null);
                    continue;
                }

                clone.Add((DiagnosticInfo)element.Clone());
            }

            return clone;
        }
        #endregion
    }
}
