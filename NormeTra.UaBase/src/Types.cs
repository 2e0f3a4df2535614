using NormeTra.UaBase;
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Collections;

namespace NormeTra.UaBase
{
	#region AddNodesResultCollection Class

	/// <summary>
	/// A collection of AddNodesResult objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfAddNodesResult", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "AddNodesResult")]
	public class AddNodesResultCollection : List<AddNodesResult>, ICloneable
	{
		#region Public Methods
	
		/// <summary>
		/// Initializes the collection from another collection.
		/// </summary>
		/// <param name="collection">The initial contents of the collection.</param>
        public AddNodesResultCollection(IEnumerable<AddNodesResult> collection) : base(collection) { }

        /// <summary>
		/// Initializes the collection with the specified size.
		/// </summary>
		/// <param name="capacity">The size for the collection.</param>
        public AddNodesResultCollection(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
		/// Initializes an empty collection.
		/// </summary>
        public AddNodesResultCollection()
            : base()
        {
        }

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		/// <param name="values">The values to convert.</param>
		/// <returns>The collection.</returns>
		public static implicit operator AddNodesResultCollection(AddNodesResult[] values)
		{
			// A null array becomes an empty collection rather than null, so callers never need a
			// null check after an implicit conversion.
			if (values != null)
			{
				// The list constructor copies the array's references. Resizing the array later
				// does not affect the collection, but the elements are shared.
				return new AddNodesResultCollection(values);
			}

			return new AddNodesResultCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		/// <param name="values">The values to convert.</param>
		/// <returns>The array.</returns>
		public static explicit operator AddNodesResult[](AddNodesResultCollection values)
		{
			// Unlike the implicit conversion from an array, this one keeps null as null, so the
			// two conversions are not symmetric for a null input.
			if (values != null)
			{
				// ToArray copies the element references into a new array. Later adds or removes on
				// the collection do not show in it, but the elements themselves are shared.
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			// The capacity is set to the source count, so the adds below never cause a
			// reallocation. An empty source gives an empty clone with capacity zero.
			AddNodesResultCollection clone = new AddNodesResultCollection(this.Count);

			// Each element is cloned one at a time in index order, so the clone keeps the same
			// order and length as the source.
			for (int ii = 0; ii < this.Count; ii++)
			{
				// The cast assumes TypeUtils.Clone returns an AddNodesResult for each element. Any
				// other result type throws InvalidCastException here.
				clone.Add((AddNodesResult)TypeUtils.Clone(this[ii]));
			}

			// The result is returned as object to satisfy ICloneable, so callers must cast it back
			// to AddNodesResultCollection.
			return clone;
		}
		#endregion
	}
	#endregion

	#region AddReferencesItemCollection Class

	/// <summary>
	/// A collection of AddReferencesItem objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfAddReferencesItem", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "AddReferencesItem")]
	public class AddReferencesItemCollection : List<AddReferencesItem>, ICloneable
	{
		#region Public Methods
	
		/// <summary>
		/// Initializes the collection from another collection.
		/// </summary>
		/// <param name="collection">The initial contents of the collection.</param>
        public AddReferencesItemCollection(IEnumerable<AddReferencesItem> collection) : base(collection) { }

        /// <summary>
		/// Initializes the collection with the specified size.
		/// </summary>
		/// <param name="capacity">The size for the collection.</param>
        public AddReferencesItemCollection(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
		/// Initializes an empty collection.
		/// </summary>
        public AddReferencesItemCollection()
            : base()
        {
        }

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		/// <param name="values">The values to convert.</param>
		/// <returns>The collection.</returns>
		public static implicit operator AddReferencesItemCollection(AddReferencesItem[] values)
		{
			// A null array becomes an empty collection, not null. Converting back therefore gives
			// an empty array, not the original null.
			if (values != null)
			{
				// The elements are copied into the list by reference, not cloned.
				return new AddReferencesItemCollection(values);
			}

			return new AddReferencesItemCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		/// <param name="values">The values to convert.</param>
		/// <returns>The array.</returns>
		public static explicit operator AddReferencesItem[](AddReferencesItemCollection values)
		{
			// A null collection gives a null array, but a null array converts into an empty
			// collection.
			if (values != null)
			{
				// The new array holds the same element objects, so changing an element through the
				// array also changes it in the collection.
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			AddReferencesItemCollection clone = new AddReferencesItemCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				// Each item is cloned separately, so editing an item in the copy leaves the source
				// item unchanged.
				clone.Add((AddReferencesItem)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion

	#region AddReferencesRequestCollection Class

	/// <summary>
	/// A collection of AddReferencesRequest objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfAddReferencesRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "AddReferencesRequest")]
	public class AddReferencesRequestCollection : List<AddReferencesRequest>, ICloneable
	{
		#region Public Methods
	
		/// <summary>
		/// Initializes the collection from another collection.
		/// </summary>
		/// <param name="collection">The initial contents of the collection.</param>
        public AddReferencesRequestCollection(IEnumerable<AddReferencesRequest> collection) : base(collection) { }

        /// <summary>
		/// Initializes the collection with the specified size.
		/// </summary>
		/// <param name="capacity">The size for the collection.</param>
        public AddReferencesRequestCollection(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
		/// Initializes an empty collection.
		/// </summary>
        public AddReferencesRequestCollection()
            : base()
        {
        }

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		/// <param name="values">The values to convert.</param>
		/// <returns>The collection.</returns>
		public static implicit operator AddReferencesRequestCollection(AddReferencesRequest[] values)
		{
			// A null array becomes an empty collection, so a null and an empty array look the same
			// after conversion.
			if (values != null)
			{
				return new AddReferencesRequestCollection(values);
			}

			return new AddReferencesRequestCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		/// <param name="values">The values to convert.</param>
		/// <returns>The array.</returns>
		public static explicit operator AddReferencesRequest[](AddReferencesRequestCollection values)
		{
			// Null is passed through here, while the opposite conversion turns null into an empty
			// collection.
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			AddReferencesRequestCollection clone = new AddReferencesRequestCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				// The cast back to AddReferencesRequest throws if the cloned value has a different
				// type.
				clone.Add((AddReferencesRequest)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion

	#region AddReferencesResponseCollection Class

	/// <summary>
	/// A collection of AddReferencesResponse objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfAddReferencesResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "AddReferencesResponse")]
	public class AddReferencesResponseCollection : List<AddReferencesResponse>, ICloneable
	{
		#region Public Methods
	
		/// <summary>
		/// Initializes the collection from another collection.
		/// </summary>
		/// <param name="collection">The initial contents of the collection.</param>
        public AddReferencesResponseCollection(IEnumerable<AddReferencesResponse> collection) : base(collection) { }

        /// <summary>
		/// Initializes the collection with the specified size.
		/// </summary>
		/// <param name="capacity">The size for the collection.</param>
        public AddReferencesResponseCollection(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
		/// Initializes an empty collection.
		/// </summary>
        public AddReferencesResponseCollection()
            : base()
        {
        }

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		/// <param name="values">The values to convert.</param>
		/// <returns>The collection.</returns>
		public static implicit operator AddReferencesResponseCollection(AddReferencesResponse[] values)
		{
			// A null array becomes an empty collection. Code that must tell a missing list from an
			// empty one has to check before converting.
			if (values != null)
			{
				return new AddReferencesResponseCollection(values);
			}

			return new AddReferencesResponseCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		/// <param name="values">The values to convert.</param>
		/// <returns>The array.</returns>
		public static explicit operator AddReferencesResponse[](AddReferencesResponseCollection values)
		{
			// A null collection maps to a null array, not an empty one.
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			AddReferencesResponseCollection clone = new AddReferencesResponseCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				// Items go through TypeUtils.Clone rather than being added directly. That is what
				// makes this a deep copy instead of a second list sharing the same items.
				clone.Add((AddReferencesResponse)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion

	#region AggregateConfigurationCollection Class

	/// <summary>
	/// A collection of AggregateConfiguration objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfAggregateConfiguration", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "AggregateConfiguration")]
	public class AggregateConfigurationCollection : List<AggregateConfiguration>, ICloneable
	{
		#region Public Methods
	
		/// <summary>
		/// Initializes the collection from another collection.
		/// </summary>
		/// <param name="collection">The initial contents of the collection.</param>
        public AggregateConfigurationCollection(IEnumerable<AggregateConfiguration> collection) : base(collection) { }

        /// <summary>
		/// Initializes the collection with the specified size.
		/// </summary>
		/// <param name="capacity">The size for the collection.</param>
        public AggregateConfigurationCollection(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
		/// Initializes an empty collection.
		/// </summary>
        public AggregateConfigurationCollection()
            : base()
        {
        }

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		/// <param name="values">The values to convert.</param>
		/// <returns>The collection.</returns>
		public static implicit operator AggregateConfigurationCollection(AggregateConfiguration[] values)
		{
			// A null array becomes an empty collection, never null.
			if (values != null)
			{
				return new AggregateConfigurationCollection(values);
			}

			return new AggregateConfigurationCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		/// <param name="values">The values to convert.</param>
		/// <returns>The array.</returns>
		public static explicit operator AggregateConfiguration[](AggregateConfigurationCollection values)
		{
			// Null is kept as null, while the opposite conversion never yields null.
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			AggregateConfigurationCollection clone = new AggregateConfigurationCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				// Cloning each configuration keeps the copy independent of later edits to the
				// source items.
				clone.Add((AggregateConfiguration)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion

}
