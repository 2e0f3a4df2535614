/*
 * Wraps a list of signed bytes as a data-contract collection, with conversions to and from arrays
 * and a Clone that copies the elements.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	// Type: NormeTra.UaBase.SByteCollection
	[CollectionDataContract(Name = "ListOfSByte", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "SByte")]
	public class SByteCollection : List<SByte>, ICloneable
	{
		public SByteCollection() { }

		public SByteCollection(IEnumerable<SByte> values) : base(values) { }

		public SByteCollection(Int32 capacity) : base(capacity) { }

		public static implicit operator SByteCollection(SByte[] values)
		{
			if (values != null)
			{
				return new SByteCollection((IEnumerable<SByte>)values);
			}

			// A null array converts to an empty collection, never to null.
			return new SByteCollection();
		}

		public static explicit operator SByte[](SByteCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			// A null collection converts to an empty array, so callers get no null back.
			return new SByte[0];
		}

		public Object Clone()
		{
			// The copy is a separate list, so changes to the clone leave this one untouched.
			return new SByteCollection((IEnumerable<SByte>)this);
		}
	}
}
