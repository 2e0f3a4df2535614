using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A collection of UInt64 values.
	/// </summary>
	[CollectionDataContract(Name = "ListOfUInt64", Namespace = Namespaces.OpcUaXsd, ItemName = "UInt64")]
	public class UInt64Collection : System.Collections.Generic.List<ulong>, ICloneable
	{
        #region Public Methods
		/// <summary>
		/// The default constructor.
		/// </summary>
		public UInt64Collection()
		{
		}

		/// <summary>
		/// Creates a collection from another collection.
		/// </summary>
		public UInt64Collection(System.Collections.Generic.IEnumerable<ulong> values) : base(values)
		{
		}
		
		/// <summary>
        /// Initializes the collection with a specified capacity.
		/// </summary>
		/// <param name="capacity">The capacity.</param>
		public UInt64Collection(int capacity) : base(capacity)
		{
		}
		
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator UInt64Collection(ulong[] values)
		{
			if (values != null) 
			{
				return new UInt64Collection(values);
			}
			
			return new UInt64Collection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator ulong[](UInt64Collection values)
		{
			if (values != null) 
			{
				return values.ToArray();
			}
			
			return new ulong[0];
		}
		
		/// <summary>
		/// Makes a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			// UInt64 is a value type, so copying the list produces independent values.
			return new UInt64Collection(this);
		}
		#endregion
	}
}
