using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region TransferResultCollection Class
	/// <summary>
	/// A collection of TransferResult objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfTransferResult", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "TransferResult")]
	public class TransferResultCollection : List<TransferResult>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public TransferResultCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public TransferResultCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public TransferResultCollection(IEnumerable<TransferResult> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator TransferResultCollection(TransferResult[] values)
		{
			if (values != null)
			{
				return new TransferResultCollection(values);
			}

			return new TransferResultCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator TransferResult[](TransferResultCollection values)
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
			TransferResultCollection clone = new TransferResultCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((TransferResult)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
