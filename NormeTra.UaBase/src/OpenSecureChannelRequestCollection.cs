#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using NormeTra.UaBase;
#endregion

namespace NormeTra.UaBase
{
    #region OpenSecureChannelRequestCollection Class
    /// <summary>
    /// A collection of OpenSecureChannelRequest objects.
    /// </summary>
    [CollectionDataContract(Name="ListOfOpenSecureChannelRequest", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="OpenSecureChannelRequest")]
    public class OpenSecureChannelRequestCollection : List<OpenSecureChannelRequest>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public OpenSecureChannelRequestCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public OpenSecureChannelRequestCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public OpenSecureChannelRequestCollection(IEnumerable<OpenSecureChannelRequest> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator OpenSecureChannelRequestCollection(OpenSecureChannelRequest[] values)
        {
            // A null array produces an empty collection, never null, so the result of an implicit
            // conversion can be enumerated directly.
            if (values != null)
            {
                // The constructor copies element references, so the request objects are shared
                // with the array while its slots are not.
                return new OpenSecureChannelRequestCollection(values);
            }

            return new OpenSecureChannelRequestCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator OpenSecureChannelRequest[](OpenSecureChannelRequestCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // Null returns null in this direction, unlike the implicit conversion, which gives an
            // empty collection; code that round-trips must not expect null to survive.
            return null;
        }
        #endregion

        #region ICloneable Methods
        /// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public Object Clone()
		{
			// Sized to Count beforehand so that appending each copied request does not reallocate
			// the backing array.
			OpenSecureChannelRequestCollection clone = new OpenSecureChannelRequestCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				// Each request is copied in index order, so positions match the source; the cast
				// throws if the copy is not an OpenSecureChannelRequest.
				clone.Add((OpenSecureChannelRequest)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
        #endregion
    }
    #endregion
}
