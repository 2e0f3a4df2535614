using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A collection of UInt32 values.
	/// </summary>
	[CollectionDataContract(Name = "ListOfUInt32", Namespace = Namespaces.OpcUaXsd, ItemName = "UInt32")]
	public class UInt32Collection : System.Collections.Generic.List<uint>, ICloneable
	{
        #region Public Methods
		/// <summary>
		/// The default constructor.
		/// </summary>
		public UInt32Collection()
		{
		}

		/// <summary>
		/// Creates a collection from another collection.
		/// </summary>
		public UInt32Collection(System.Collections.Generic.IEnumerable<uint> values) : base(values)
		{
		}
		
		/// <summary>
        /// Initializes the collection with a specified capacity.
		/// </summary>
		/// <param name="capacity">The capacity.</param>
		public UInt32Collection(int capacity) : base(capacity)
		{
		}
		
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator UInt32Collection(uint[] values)
		{
			if (values != null) 
			{
				return new UInt32Collection(values);
			}
			
			return new UInt32Collection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator uint[](UInt32Collection values)
		{
			if (values != null) 
			{
				return values.ToArray();
			}
			
			return new uint[0];
		}
		
		/// <summary>
		/// Makes a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			// UInt32 is a value type, so copying the list produces independent values.
			return new UInt32Collection(this);
		}
		#endregion
	}
}
