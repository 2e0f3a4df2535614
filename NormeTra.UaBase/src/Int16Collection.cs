using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A collection of Int16 values.
	/// </summary>
	[CollectionDataContract(Name = "ListOfInt16", Namespace = Namespaces.OpcUaXsd, ItemName = "Int16")]
	public class Int16Collection : System.Collections.Generic.List<short>, ICloneable
	{
        #region Public Methods
		/// <summary>
		/// The default constructor.
		/// </summary>
		public Int16Collection()
		{
		}

		/// <summary>
		/// Creates a collection from another collection.
		/// </summary>
		public Int16Collection(System.Collections.Generic.IEnumerable<short> values) : base(values)
		{
		}
		
		/// <summary>
        /// Initializes the collection with a specified capacity.
		/// </summary>
		/// <param name="capacity">The capacity.</param>
		public Int16Collection(int capacity) : base(capacity)
		{
		}
		
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator Int16Collection(short[] values)
		{
			if (values != null) 
			{
				return new Int16Collection(values);
			}
			
			return new Int16Collection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator short[](Int16Collection values)
		{
			if (values != null) 
			{
				return values.ToArray();
			}
			
			return new short[0];
		}
		
		/// <summary>
		/// Makes a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			// Short is a value type, so copying the list produces independent values.
			return new Int16Collection(this);
		}
		#endregion
	}
}
