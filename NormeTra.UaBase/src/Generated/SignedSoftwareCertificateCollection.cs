using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region SignedSoftwareCertificateCollection Class
	/// <summary>
	/// A collection of SignedSoftwareCertificate objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfSignedSoftwareCertificate", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "SignedSoftwareCertificate")]
	public class SignedSoftwareCertificateCollection : List<SignedSoftwareCertificate>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public SignedSoftwareCertificateCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public SignedSoftwareCertificateCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public SignedSoftwareCertificateCollection(IEnumerable<SignedSoftwareCertificate> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator SignedSoftwareCertificateCollection(SignedSoftwareCertificate[] values)
		{
			if (values != null)
			{
				return new SignedSoftwareCertificateCollection(values);
			}

			return new SignedSoftwareCertificateCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator SignedSoftwareCertificate[](SignedSoftwareCertificateCollection values)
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
			SignedSoftwareCertificateCollection clone = new SignedSoftwareCertificateCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((SignedSoftwareCertificate)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
