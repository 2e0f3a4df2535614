using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A collection of UInt16 values.
	/// </summary>
	[CollectionDataContract(Name = "ListOfUInt16", Namespace = Namespaces.OpcUaXsd, ItemName = "UInt16")]
	public class UInt16Collection : System.Collections.Generic.List<ushort>, ICloneable
	{
        #region Public Methods
		/// <summary>
		/// The default constructor.
		/// </summary>
		public UInt16Collection()
		{
		}

		/// <summary>
		/// Creates a collection from another collection.
		/// </summary>
		public UInt16Collection(System.Collections.Generic.IEnumerable<ushort> values) : base(values)
		{
		}
		
		/// <summary>
        /// Initializes the collection with a specified capacity.
		/// </summary>
		/// <param name="capacity">The capacity.</param>
		public UInt16Collection(int capacity) : base(capacity)
		{
		}
		
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator UInt16Collection(ushort[] values)
		{
			if (values != null) 
			{
				return new UInt16Collection(values);
			}
			
			return new UInt16Collection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator ushort[](UInt16Collection values)
		{
			if (values != null) 
			{
				return values.ToArray();
			}
			
			return new ushort[0];
		}
		
		/// <summary>
		/// Makes a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			// UInt16 is a value type, so copying the list produces independent values.
			return new UInt16Collection(this);
		}
		#endregion
	}
}
