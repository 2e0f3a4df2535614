using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A collection of Uuid values.
	/// </summary>
	[CollectionDataContract(Name = "ListOfGuid", Namespace = Namespaces.OpcUaXsd, ItemName = "Guid")]
	public class UuidCollection : System.Collections.Generic.List<Uuid>, ICloneable
	{
        #region Public Methods
		/// <summary>
		/// The default constructor.
		/// </summary>
		public UuidCollection()
		{
		}

		/// <summary>
		/// Creates a collection from another collection.
		/// </summary>
		public UuidCollection(System.Collections.Generic.IEnumerable<Uuid> values) : base(values)
		{
		}
		
		/// <summary>
        /// Initializes the collection with a specified capacity.
		/// </summary>
		/// <param name="capacity">The capacity.</param>
		public UuidCollection(int capacity) : base(capacity)
		{
		}
		
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator UuidCollection(Uuid[] values)
		{
			if (values != null) 
			{
				return new UuidCollection(values);
			}
			
			return new UuidCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator Uuid[](UuidCollection values)
		{
			if (values != null) 
			{
				return values.ToArray();
			}
			
			return new Uuid[0];
		}
		
		/// <summary>
		/// Makes a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			// Uuid is a value type, so copying the list produces independent values.
			return new UuidCollection(this);
		}
		#endregion
	}
}
