using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A collection of Annotation.
	/// </summary>
	[CollectionDataContract(Name="ListOfAnnotation", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="Annotation")]
	public class AnnotationCollection : List<Annotation>, ICloneable
    {
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public AnnotationCollection() {}

        /// <summary>
        /// Initializes the collection the specified initial capacity.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public AnnotationCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes with the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public AnnotationCollection(IEnumerable<Annotation> collection) : base(collection) {}

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator AnnotationCollection(Annotation[] values)
        {
            // A null array becomes an empty collection, so the implicit conversion never yields
            // null.
            if (values != null)
            {
                return new AnnotationCollection(values);
            }

            return new AnnotationCollection();
        }

        /// <summary>
        /// Converts the collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns>A Annotation array.</returns>
        public static explicit operator Annotation[](AnnotationCollection values)
        {
            // The reverse conversion keeps null as null, unlike the array-to-collection direction.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        #region ICloneable Members

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
			// Sizing the copy to Count avoids regrowing the list while items are added.
			AnnotationCollection clone = new AnnotationCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				// Each element is copied through TypeUtils.Clone rather than shared, so edits to
				// the copy leave the source untouched.
				clone.Add((Annotation)TypeUtils.Clone(this[ii]));
			}
			
            return clone;
        }
        #endregion
    }
}
