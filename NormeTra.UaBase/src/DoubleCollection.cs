using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A collection of Double values.
	/// </summary>
	[CollectionDataContract(Name = "ListOfDouble", Namespace = Namespaces.OpcUaXsd, ItemName = "Double")]
	public class DoubleCollection : System.Collections.Generic.List<double>, ICloneable
	{
        #region Public Methods
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DoubleCollection()
		{
		}

		/// <summary>
		/// Creates a collection from another collection.
		/// </summary>
		public DoubleCollection(System.Collections.Generic.IEnumerable<double> values) : base(values)
		{
		}
		
		/// <summary>
        /// Initializes the collection with a specified capacity.
		/// </summary>
		/// <param name="capacity">The capacity.</param>
		public DoubleCollection(int capacity) : base(capacity)
		{
		}
		
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator DoubleCollection(double[] values)
		{
			if (values != null) 
			{
				return new DoubleCollection(values);
			}
			
			return new DoubleCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator double[](DoubleCollection values)
		{
			if (values != null) 
			{
				return values.ToArray();
			}
			
			return new double[0];
		}
		
		/// <summary>
		/// Makes a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			// Double is a value type, so copying the list produces independent values.
			return new DoubleCollection(this);
		}
		#endregion
	}
}
