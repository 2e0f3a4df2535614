using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A collection of Int32 values.
	/// </summary>
	[CollectionDataContract(Name = "ListOfInt32", Namespace = Namespaces.OpcUaXsd, ItemName = "Int32")]
	public class Int32Collection : System.Collections.Generic.List<int>, ICloneable
	{
        #region Public Methods
		/// <summary>
		/// The default constructor.
		/// </summary>
		public Int32Collection()
		{
		}

		/// <summary>
		/// Creates a collection from another collection.
		/// </summary>
		public Int32Collection(System.Collections.Generic.IEnumerable<int> values) : base(values)
		{
		}
		
		/// <summary>
        /// Initializes the collection with a specified capacity.
		/// </summary>
		/// <param name="capacity">The capacity.</param>
		public Int32Collection(int capacity) : base(capacity)
		{
		}
		
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator Int32Collection(int[] values)
		{
			if (values != null) 
			{
				return new Int32Collection(values);
			}
			
			return new Int32Collection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator int[](Int32Collection values)
		{
			if (values != null) 
			{
				return values.ToArray();
			}
			
			return new int[0];
		}
		
		/// <summary>
		/// Makes a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			// Int is a value type, so copying the list produces independent values.
			return new Int32Collection(this);
		}
		#endregion
	}
}
