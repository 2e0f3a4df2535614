using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ArgumentCollection Class
	/// <summary>
	/// A collection of Argument objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfArgument", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "Argument")]
	public class ArgumentCollection : List<Argument>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public ArgumentCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public ArgumentCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public ArgumentCollection(IEnumerable<Argument> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator ArgumentCollection(Argument[] values)
		{
			if (values != null)
			{
				return new ArgumentCollection(values);
			}

			return new ArgumentCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator Argument[](ArgumentCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}
		#endregion

		#region ICloneable Methods
		/// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			ArgumentCollection clone = new ArgumentCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((Argument)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
