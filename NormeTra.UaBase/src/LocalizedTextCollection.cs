using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A list of LocalizedText objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfLocalizedText", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "LocalizedText")]
	public class LocalizedTextCollection : List<LocalizedText>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public LocalizedTextCollection()
		{
		}

		/// <summary>
		/// Initializes the collection from another collection.
		/// </summary>
		/// <param name="values">The values.</param>
		public LocalizedTextCollection(IEnumerable<LocalizedText> values) : base(values)
		{
		}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		/// <param name="capacity">The capacity.</param>
		public LocalizedTextCollection(int capacity) : base(capacity)
		{
		}

		/// <summary>
		/// Creates a collection from a list of values.
		/// </summary>
		/// <param name="values">The values.</param>
		/// <remarks>
		/// This method avoids the need to cast null values to LocalizedTextCollection objects in switch statements.
		/// </remarks>
		public static implicit operator LocalizedTextCollection(LocalizedText[] values)
		{
			// A null array gives an empty collection, never null, so the result can be used
			// without a null check.
			if (values != null)
			{
				return new LocalizedTextCollection(values);
			}

			return new LocalizedTextCollection();
		}

		/// <summary>
		/// Converts a LocalizedText collection to an array.
		/// </summary>
		/// <param name="values">The values.</param>
		/// <remarks>
		/// This method avoids the need to cast null values to LocalizedText[] objects in switch statements.
		/// </remarks>
		public static explicit operator LocalizedText[](LocalizedTextCollection values)
		{
			// A null collection gives an empty array, never null.
			if (values != null)
			{
				return values.ToArray();
			}

			return new LocalizedText[0];
		}

		/// <summary>
		/// Makes a copy of the collection.
		/// </summary>
		/// <returns>
		/// A copy of the collection.
		/// </returns>
		public object Clone()
		{
			// This is a shallow copy: the list is new, but it holds the same LocalizedText
			// objects.
			return new LocalizedTextCollection(this);
		}
	}
}
