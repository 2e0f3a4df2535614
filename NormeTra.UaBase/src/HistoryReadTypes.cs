using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;

namespace NormeTra.UaBase
{
	#region ReadRawModifiedDetails Collection Class

	/// <summary>
	/// A collection of ReadRawModifiedDetails objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfReadRawModifiedDetails", Namespace = Namespaces.OpcUaXsd, ItemName = "ReadRawModifiedDetails")]
	public class ReadRawModifiedDetailsCollection : List<ReadRawModifiedDetails>, ICloneable
	{
		#region Public Methods

		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public ReadRawModifiedDetailsCollection()
		{
		}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		/// <param name="capacity">The number of elements that the new list can initially store.</param>
		public ReadRawModifiedDetailsCollection(int capacity) : base(capacity)
		{
		}

		/// <summary>
		/// Initializes the contents of the collection from an IEnumerable.
		/// </summary>
		/// <param name="collection">The collection whose elements are copied to the new list.</param>
		public ReadRawModifiedDetailsCollection(IEnumerable<ReadRawModifiedDetails> collection) : base(collection)
		{
		}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		/// <param name="values">The array to convert.</param>
		public static implicit operator ReadRawModifiedDetailsCollection(ReadRawModifiedDetails[] values)
		{
			// A null array becomes an empty collection rather than null, so code assigning an
			// array never ends up with a null list.
			if (values != null)
			{
				return new ReadRawModifiedDetailsCollection(values);
			}

			return new ReadRawModifiedDetailsCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		/// <param name="values">The collection to convert.</param>
		public static explicit operator ReadRawModifiedDetails[](ReadRawModifiedDetailsCollection values)
		{
			// The reverse conversion keeps null as null, so null does not round trip to itself:
			// array null gives an empty collection, and an empty collection gives an empty array.
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <inheritdoc/>
		public object Clone()
		{
			// The capacity is preset to the current count so the copy never reallocates while it
			// is filled.
			var copy = new ReadRawModifiedDetailsCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				// Each element is cloned on its own, so the copy and the original share no items;
				// a null element is passed to TypeUtils.Clone as it is.
				copy.Add((ReadRawModifiedDetails)TypeUtils.Clone((ReadRawModifiedDetails)this[ii]));
			}

			return copy;
		}
		#endregion
	}
	#endregion

	#region HistoryReadRequest Collection Class

	/// <summary>
	/// A collection of HistoryReadRequest objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfHistoryReadRequest", Namespace = Namespaces.OpcUaXsd, ItemName = "HistoryReadRequest")]
	public class HistoryReadRequestCollection : List<HistoryReadRequest>, ICloneable
	{
		#region Public Methods

		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public HistoryReadRequestCollection()
		{
		}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		/// <param name="capacity">The number of elements that the new list can initially store.</param>
		public HistoryReadRequestCollection(int capacity) : base(capacity)
		{
		}

		/// <summary>
		/// Initializes the contents of the collection from an IEnumerable.
		/// </summary>
		/// <param name="collection">The collection whose elements are copied to the new list.</param>
		public HistoryReadRequestCollection(IEnumerable<HistoryReadRequest> collection) : base(collection)
		{
		}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		/// <param name="values">The array to convert.</param>
		public static implicit operator HistoryReadRequestCollection(HistoryReadRequest[] values)
		{
			// A null array gives an empty collection, not null.
			if (values != null)
			{
				return new HistoryReadRequestCollection(values);
			}

			return new HistoryReadRequestCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		/// <param name="values">The collection to convert.</param>
		public static explicit operator HistoryReadRequest[](HistoryReadRequestCollection values)
		{
			// Null stays null in this direction, unlike the conversion from an array.
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <inheritdoc/>
		public object Clone()
		{
			var copy = new HistoryReadRequestCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				// Elements are cloned one by one so edits to the copy do not reach the original's
				// requests.
				copy.Add((HistoryReadRequest)TypeUtils.Clone((HistoryReadRequest)this[ii]));
			}

			return copy;
		}
		#endregion
	}
	#endregion
	#region HistoryReadResponse Class

	/// <summary>
	/// Contains the response structure for the HistoryRead service.
	/// </summary>
	[DataContract(Namespace = Namespaces.OpcUaXsd)]
	public class HistoryReadResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Constructors

		/// <summary>
		/// The default constructor.
		/// </summary>
		public HistoryReadResponse()
		{
			Initialize();
		}

		/// <summary>
		/// Called when the object is created prior to deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context) { Initialize(); }

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// Every reference member starts non-null, so code reading a fresh or deserialized
			// response can touch the collections without checks.
			m_responseHeader = new ResponseHeader();
			m_results = new HistoryReadResultCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}

		#endregion
		#region Public Properties

		/// <summary>
		/// A common response header for all responses returned by a server.
		/// </summary>
		[DataMember(Name = "ResponseHeader", IsRequired = false, Order = 1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader; }
			set { m_responseHeader = value; }
		}

		/// <summary>
		/// The historical values for the requested data items.
		/// </summary>
		[DataMember(Name = "Results", IsRequired = false, Order = 2)]
		public HistoryReadResultCollection Results
		{
			get { return m_results; }

			set
			{
				m_results = value;

				// A null assignment is replaced by an empty collection, so this property never
				// returns null; the ResponseHeader setter has no such guard and can hold null.
				if (value == null)
				{
					m_results = new HistoryReadResultCollection();
				}
			}
		}
		/// <summary>
		/// List of diagnostic information for the data items.
		/// </summary>
		[DataMember(Name = "DiagnosticInfos", IsRequired = false, Order = 3)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos; }

			set
			{
				m_diagnosticInfos = value;

				// Same rule as Results: null becomes an empty collection, so encoders and callers
				// always see a list, possibly with zero items.
				if (value == null)
				{
					m_diagnosticInfos = new DiagnosticInfoCollection();
				}
			}
		}

		#endregion
		#region IEncodeable Members

		/// <summary>
		/// The id of the object used when it is encoded in a NodeId.
		/// </summary>
		public virtual ExpandedNodeId TypeId => DataTypeIds.HistoryReadResponse;

		/// <summary>
		/// The id used when the object is encoded as a ExpandedNodeId.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.HistoryReadResponse_Encoding_DefaultBinary;

		/// <summary>
		/// The id used when the object is encoded as a ExpandedNodeId.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId => ObjectIds.HistoryReadResponse_Encoding_DefaultXml;

		/// <summary>
		/// Encodes the object in the encoder.
		/// </summary>
		/// <param name="encoder">The encoder.</param>
		public virtual void Encode(IEncoder encoder)
		{
			// The namespace is pushed before any field is written and popped after the last one,
			// so the field names resolve against the OPC UA schema namespace; Decode must push and
			// pop the same namespace in the same place.
			encoder.PushNamespace(Namespaces.OpcUaXsd);

			// Fields are written in the same order as the DataMember Order values (header,
			// results, diagnostics), and Decode reads them in that order; changing one order
			// without the others breaks binary round trips.
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			// Results is dereferenced without a null check; this relies on the setter and
			// Initialize never leaving m_results null.
			encoder.WriteEncodeableArray("Results", Results.ToArray(), typeof(HistoryReadResult));
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object from the encoder.
		/// </summary>
		/// <param name="decoder">The decoder.</param>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);

			// Decoding always goes through the property setters, so a null array from the decoder
			// becomes an empty collection and Results and DiagnosticInfos are never null
			// afterwards.
			ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);
			// The double cast through object and the array type is needed because the decoder
			// returns a general array; the explicit array cast followed by the implicit operator
			// turns a null array into an empty HistoryReadResultCollection.
			Results = (HistoryReadResultCollection)(HistoryReadResult[])(object)decoder.ReadEncodeableArray("Results", typeof(HistoryReadResult));
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if two objects have the same values.
		/// </summary>
		/// <param name="encodeable">The object to compare.</param>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// The same reference is equal without comparing members; a null argument or a
			// different type fails the cast below and yields false.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}
			var value = encodeable as HistoryReadResponse;

			if (value == null)
			{
				return false;
			}

			// Members are compared by value, in declaration order, stopping at the first
			// difference.
			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			return true;
		}

		/// <inheritdoc/>
		public virtual object Clone()
		{
			// MemberwiseClone keeps the runtime type of a derived response; the reference members
			// are then replaced with copies so the clone shares no header or collection with the
			// original.
			var copy = (HistoryReadResponse)MemberwiseClone();
			copy.m_responseHeader = (ResponseHeader)TypeUtils.Clone(m_responseHeader);
			copy.m_results = (HistoryReadResultCollection)TypeUtils.Clone(m_results);
			copy.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(m_diagnosticInfos);
			return copy;
		}

		#endregion
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private HistoryReadResultCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion
	}
	#endregion

	#region HistoryReadResponse Collection Class

	/// <summary>
	/// A collection of HistoryReadResponse objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfHistoryReadResponse", Namespace = Namespaces.OpcUaXsd, ItemName = "HistoryReadResponse")]
	public class HistoryReadResponseCollection : List<HistoryReadResponse>, ICloneable
	{
		#region Public Methods

		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public HistoryReadResponseCollection()
		{
		}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		/// <param name="capacity">The number of elements that the new list can initially store.</param>
		public HistoryReadResponseCollection(int capacity) : base(capacity)
		{
		}

		/// <summary>
		/// Initializes the contents of the collection from an IEnumerable.
		/// </summary>
		/// <param name="collection">The collection whose elements are copied to the new list.</param>
		public HistoryReadResponseCollection(IEnumerable<HistoryReadResponse> collection) : base(collection)
		{
		}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		/// <param name="values">The array to convert.</param>
		public static implicit operator HistoryReadResponseCollection(HistoryReadResponse[] values)
		{
			// A null array gives an empty collection, not null.
			if (values != null)
			{
				return new HistoryReadResponseCollection(values);
			}

			return new HistoryReadResponseCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		/// <param name="values">The collection to convert.</param>
		public static explicit operator HistoryReadResponse[](HistoryReadResponseCollection values)
		{
			// Null stays null in this direction, unlike the conversion from an array.
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <inheritdoc/>
		public object Clone()
		{
			var copy = new HistoryReadResponseCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				// Each response is cloned through its own Clone, which deep-copies its header and
				// collections.
				copy.Add((HistoryReadResponse)TypeUtils.Clone((HistoryReadResponse)this[ii]));
			}

			return copy;
		}
		#endregion
	}
	#endregion

	#region HistoryReadResult Collection Class

	/// <summary>
	/// A collection of HistoryReadResult objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfHistoryReadResult", Namespace = Namespaces.OpcUaXsd, ItemName = "HistoryReadResult")]
	public class HistoryReadResultCollection : List<HistoryReadResult>, ICloneable
	{
		#region Public Methods

		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public HistoryReadResultCollection()
		{
		}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		/// <param name="capacity">The number of elements that the new list can initially store.</param>
		public HistoryReadResultCollection(int capacity) : base(capacity)
		{
		}

		/// <summary>
		/// Initializes the contents of the collection from an IEnumerable.
		/// </summary>
		/// <param name="collection">The collection whose elements are copied to the new list.</param>
		public HistoryReadResultCollection(IEnumerable<HistoryReadResult> collection) : base(collection)
		{
		}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		/// <param name="values">The array to convert.</param>
		public static implicit operator HistoryReadResultCollection(HistoryReadResult[] values)
		{
			// A null array gives an empty collection; Decode in HistoryReadResponse relies on this
			// to keep Results non-null.
			if (values != null)
			{
				return new HistoryReadResultCollection(values);
			}

			return new HistoryReadResultCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		/// <param name="values">The collection to convert.</param>
		public static explicit operator HistoryReadResult[](HistoryReadResultCollection values)
		{
			// Null stays null here, while a non-null collection gives a new array of its items.
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <inheritdoc/>
		public object Clone()
		{
			var copy = new HistoryReadResultCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				// Each result is cloned on its own so the copy shares no items with the original.
				copy.Add((HistoryReadResult)TypeUtils.Clone((HistoryReadResult)this[ii]));
			}

			return copy;
		}
		#endregion
	}
	#endregion

	#region HistoryReadValueId Collection Class

	/// <summary>
	/// A collection of HistoryReadValueId objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfHistoryReadValueId", Namespace = Namespaces.OpcUaXsd, ItemName = "HistoryReadValueId")]
	public class HistoryReadValueIdCollection : List<HistoryReadValueId>, ICloneable
	{
		#region Public Methods

		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public HistoryReadValueIdCollection()
		{
		}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		/// <param name="capacity">The number of elements that the new list can initially store.</param>
		public HistoryReadValueIdCollection(int capacity) : base(capacity)
		{
		}

		/// <summary>
		/// Initializes the contents of the collection from an IEnumerable.
		/// </summary>
		/// <param name="collection">The collection whose elements are copied to the new list.</param>
		public HistoryReadValueIdCollection(IEnumerable<HistoryReadValueId> collection) : base(collection)
		{
		}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		/// <param name="values">The array to convert.</param>
		public static implicit operator HistoryReadValueIdCollection(HistoryReadValueId[] values)
		{
			// A null array gives an empty collection, not null.
			if (values != null)
			{
				return new HistoryReadValueIdCollection(values);
			}

			return new HistoryReadValueIdCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		/// <param name="values">The collection to convert.</param>
		public static explicit operator HistoryReadValueId[](HistoryReadValueIdCollection values)
		{
			// Null stays null in this direction, unlike the conversion from an array.
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <inheritdoc/>
		public object Clone()
		{
			var copy = new HistoryReadValueIdCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				// Each value id is cloned on its own so the copy shares no items with the
				// original.
				copy.Add((HistoryReadValueId)TypeUtils.Clone((HistoryReadValueId)this[ii]));
			}

			return copy;
		}
		#endregion
	}
	#endregion
}
