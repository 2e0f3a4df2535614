using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region CloseSessionRequestCollection Class

	/// <summary>
	/// A collection of CloseSessionRequest objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfCloseSessionRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "CloseSessionRequest")]
	public class CloseSessionRequestCollection : List<CloseSessionRequest>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public CloseSessionRequestCollection() {}

		/// <summary>
		/// Initializes an empty collection with the specified capacity.
		/// </summary>
		public CloseSessionRequestCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with the specified values.
		/// </summary>
		public CloseSessionRequestCollection(IEnumerable<CloseSessionRequest> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		/// <param name="values">An array to convert to a collection.</param>
		/// <returns>A CloseSessionRequestCollection object.</returns>
		public static implicit operator CloseSessionRequestCollection(CloseSessionRequest[] values) 
		{
			// A null array becomes an empty collection rather than null.
			if (values != null)
			{
				return new CloseSessionRequestCollection(values);
			}
			
			return new CloseSessionRequestCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		/// <param name="values">A CloseSessionRequestCollection object.</param>
		/// <returns>An array.</returns>
		public static explicit operator CloseSessionRequest[](CloseSessionRequestCollection values) 
		{
			// This direction returns null for a null collection, not an empty array.
			if (values != null)
			{
				return values.ToArray();
			}
			
			return null;
		}
		#endregion

		#region ICloneable Members

		/// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public object Clone()
		{			
			// The capacity is set up front to the source Count.
			CloseSessionRequestCollection clone = new CloseSessionRequestCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				// Elements are deep-copied through TypeUtils.Clone rather than shared.
				clone.Add((CloseSessionRequest)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
		#endregion
	}
	#endregion
}
