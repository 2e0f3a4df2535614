using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A collection of Float values.
	/// </summary>
	[CollectionDataContract(Name = "ListOfFloat", Namespace = Namespaces.OpcUaXsd, ItemName = "Float")]
	public class FloatCollection : System.Collections.Generic.List<float>, ICloneable
	{
		/// <summary>
		/// The default constructor.
		/// </summary>
		public FloatCollection()
		{
		}

		/// <summary>
		/// Creates a collection from another collection.
		/// </summary>
		public FloatCollection(System.Collections.Generic.IEnumerable<float> values) : base(values)
		{
		}

		/// <summary>
        /// Initializes the collection with a specified capacity.
		/// </summary>
		/// <param name="capacity">The capacity.</param>
		public FloatCollection(int capacity) : base(capacity)
		{
		}
		#region Public Methods
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator FloatCollection(float[] values)
		{
			if (values != null) 
			{
				return new FloatCollection(values);
			}
			
			return new FloatCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator float[](FloatCollection values)
		{
			if (values != null) 
			{
				return values.ToArray();
			}
			
			return new float[0];
		}
		
		/// <summary>
		/// Makes a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			// Float is a value type, so copying the list produces independent values.
			return new FloatCollection(this);
		}
		#endregion
	}
}
