using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A collection of Int64 values.
	/// </summary>
	[CollectionDataContract(Name = "ListOfInt64", Namespace = Namespaces.OpcUaXsd, ItemName = "Int64")]
	public class Int64Collection : System.Collections.Generic.List<long>, ICloneable
	{
        #region Public Methods
		/// <summary>
		/// The default constructor.
		/// </summary>
		public Int64Collection()
		{
		}

		/// <summary>
		/// Creates a collection from another collection.
		/// </summary>
		public Int64Collection(System.Collections.Generic.IEnumerable<long> values) : base(values)
		{
		}
		
		/// <summary>
        /// Initializes the collection with a specified capacity.
		/// </summary>
		/// <param name="capacity">The capacity.</param>
		public Int64Collection(int capacity) : base(capacity)
		{
		}
		
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator Int64Collection(long[] values)
		{
			if (values != null) 
			{
				return new Int64Collection(values);
			}
			
			return new Int64Collection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator long[](Int64Collection values)
		{
			if (values != null) 
			{
				return values.ToArray();
			}
			
			return new long[0];
		}
		
		/// <summary>
		/// Makes a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			// Long is a value type, so copying the list produces independent values.
			return new Int64Collection(this);
		}
		#endregion
	}
}
