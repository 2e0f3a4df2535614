using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ChannelSecurityTokenCollection Class

	/// <summary>
	/// A collection of ChannelSecurityToken objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfChannelSecurityToken", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ChannelSecurityToken")]
	public class ChannelSecurityTokenCollection : List<ChannelSecurityToken>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public ChannelSecurityTokenCollection() {}

		/// <summary>
		/// Initializes an empty collection with the specified capacity.
		/// </summary>
		public ChannelSecurityTokenCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with the specified values.
		/// </summary>
		public ChannelSecurityTokenCollection(IEnumerable<ChannelSecurityToken> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		/// <param name="values">An array to convert to a collection.</param>
		/// <returns>A ChannelSecurityTokenCollection object.</returns>
		public static implicit operator ChannelSecurityTokenCollection(ChannelSecurityToken[] values) 
		{
			// A null array becomes an empty collection rather than null, so callers can always
			// enumerate the result.
			if (values != null)
			{
				return new ChannelSecurityTokenCollection(values);
			}
			
			return new ChannelSecurityTokenCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		/// <param name="values">A ChannelSecurityTokenCollection object.</param>
		/// <returns>An array.</returns>
		public static explicit operator ChannelSecurityToken[](ChannelSecurityTokenCollection values) 
		{
			// This direction keeps null as null, unlike the array-to-collection operator, which
			// turns null into an empty collection.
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
			// Presizing to Count avoids regrowth while the copies are added.
			ChannelSecurityTokenCollection clone = new ChannelSecurityTokenCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				// Each element is copied through TypeUtils.Clone, so the clone shares no token
				// instances with this collection.
				clone.Add((ChannelSecurityToken)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
		#endregion
	}
	#endregion
}
