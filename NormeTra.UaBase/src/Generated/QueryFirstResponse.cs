using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region QueryFirstResponse Class
	/// <summary>
	/// The QueryFirstResponse structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class QueryFirstResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public QueryFirstResponse()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer does not call constructors. This hook gives a deserialized
			// response its empty collections and default header and filter result.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_responseHeader = new ResponseHeader();
			m_queryDataSets = new QueryDataSetCollection();
			// ContinuationPoint alone starts null rather than empty, and its setter does not
			// replace null. Callers must allow for a null byte array.
			m_continuationPoint = null;
			m_parsingResults = new ParsingResultCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
			m_filterResult = new ContentFilterResult();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ResponseHeader.
		/// </summary>
		[DataMember(Name = "ResponseHeader", IsRequired = false, Order = 1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader; }
			set { m_responseHeader = value; }
		}

		/// <summary>
		/// The QueryDataSets.
		/// </summary>
		[DataMember(Name = "QueryDataSets", IsRequired = false, Order = 2)]
		public QueryDataSetCollection QueryDataSets
		{
			get { return m_queryDataSets; }

			set
			{
				m_queryDataSets = value;

				// QueryDataSets must never be null, because Encode calls ToArray on it.
				if (value == null)
				{
					m_queryDataSets = new QueryDataSetCollection();
				}
			}
		}

		/// <summary>
		/// The ContinuationPoint.
		/// </summary>
		[DataMember(Name = "ContinuationPoint", IsRequired = false, Order = 3)]
		public byte[] ContinuationPoint
		{
			get { return m_continuationPoint; }
			set { m_continuationPoint = value; }
		}

		/// <summary>
		/// The ParsingResults.
		/// </summary>
		[DataMember(Name = "ParsingResults", IsRequired = false, Order = 4)]
		public ParsingResultCollection ParsingResults
		{
			get { return m_parsingResults; }

			set
			{
				m_parsingResults = value;

				if (value == null)
				{
					// The same guard keeps ParsingResults non-null for its ToArray call in Encode.
					m_parsingResults = new ParsingResultCollection();
				}
			}
		}

		/// <summary>
		/// The DiagnosticInfos.
		/// </summary>
		[DataMember(Name = "DiagnosticInfos", IsRequired = false, Order = 5)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos; }

			set
			{
				m_diagnosticInfos = value;

				if (value == null)
				{
					// DiagnosticInfos is kept non-null as well, although Encode passes the
					// collection itself rather than an array.
					m_diagnosticInfos = new DiagnosticInfoCollection();
				}
			}
		}

		/// <summary>
		/// The FilterResult.
		/// </summary>
		[DataMember(Name = "FilterResult", IsRequired = false, Order = 6)]
		public ContentFilterResult FilterResult
		{
			get { return m_filterResult; }
			set { m_filterResult = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for QueryFirstResponse.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.QueryFirstResponse; } }

		/// <summary>
		/// The BinaryEncodingId for QueryFirstResponse.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.QueryFirstResponse_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for QueryFirstResponse.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.QueryFirstResponse_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The write order must match Decode exactly. In a binary stream, moving one field
			// shifts every field after it.
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			// QueryDataSets and ParsingResults go through ToArray, so they depend on their setters
			// never storing null.
			encoder.WriteEncodeableArray("QueryDataSets", QueryDataSets.ToArray(), typeof(QueryDataSet));
			// A null ContinuationPoint is passed to WriteByteString unchanged.
			encoder.WriteByteString("ContinuationPoint", ContinuationPoint);
			encoder.WriteEncodeableArray("ParsingResults", ParsingResults.ToArray(), typeof(ParsingResult));
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
			encoder.WriteEncodeable("FilterResult", FilterResult, typeof(ContentFilterResult));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The header is read through DecodeHelpers but keeps the first position that Encode
			// gives it.
			ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);
			// The decoded array is converted and assigned through the setter, which turns a null
			// result into an empty collection.
			QueryDataSets = (QueryDataSetCollection)(QueryDataSet[])decoder.ReadEncodeableArray("QueryDataSets", typeof(QueryDataSet));
			ContinuationPoint = decoder.ReadByteString("ContinuationPoint");
			ParsingResults = (ParsingResultCollection)(ParsingResult[])decoder.ReadEncodeableArray("ParsingResults", typeof(ParsingResult));
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
			FilterResult = (ContentFilterResult)decoder.ReadEncodeable("FilterResult", typeof(ContentFilterResult));

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			// A null argument or another type compares unequal. A subclass passes the as-cast and
			// is compared on these six fields only.
			QueryFirstResponse value = encodeable as QueryFirstResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_queryDataSets, value.m_queryDataSets)) return false;
			if (!TypeUtils.IsEqual(m_continuationPoint, value.m_continuationPoint)) return false;
			if (!TypeUtils.IsEqual(m_parsingResults, value.m_parsingResults)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			if (!TypeUtils.IsEqual(m_filterResult, value.m_filterResult)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// Every field copied by MemberwiseClone is then replaced with its own clone. A field
			// added later needs a line here, or the copy shares it.
			QueryFirstResponse clone = (QueryFirstResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(m_responseHeader);
			clone.m_queryDataSets = (QueryDataSetCollection)TypeUtils.Clone(m_queryDataSets);
			clone.m_continuationPoint = (byte[])TypeUtils.Clone(m_continuationPoint);
			clone.m_parsingResults = (ParsingResultCollection)TypeUtils.Clone(m_parsingResults);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(m_diagnosticInfos);
			clone.m_filterResult = (ContentFilterResult)TypeUtils.Clone(m_filterResult);

			return clone;
		}
		#endregion

		#region Private Fields
		private ResponseHeader m_responseHeader;
		private QueryDataSetCollection m_queryDataSets;
		private byte[] m_continuationPoint;
		private ParsingResultCollection m_parsingResults;
		private DiagnosticInfoCollection m_diagnosticInfos;
		private ContentFilterResult m_filterResult;
		#endregion
	}
	#endregion
}
