using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region QueryNextResponse Class
	/// <summary>
	/// The QueryNextResponse structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class QueryNextResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public QueryNextResponse()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_responseHeader = new ResponseHeader();
			m_queryDataSets = new QueryDataSetCollection();
			m_revisedContinuationPoint = null;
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

				if (value == null)
				{
					m_queryDataSets = new QueryDataSetCollection();
				}
			}
		}

		/// <summary>
		/// The RevisedContinuationPoint.
		/// </summary>
		[DataMember(Name = "RevisedContinuationPoint", IsRequired = false, Order = 3)]
		public byte[] RevisedContinuationPoint
		{
			get { return m_revisedContinuationPoint; }
			set { m_revisedContinuationPoint = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for QueryNextResponse.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.QueryNextResponse; } }

		/// <summary>
		/// The BinaryEncodingId for QueryNextResponse.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.QueryNextResponse_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for QueryNextResponse.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.QueryNextResponse_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteEncodeableArray("QueryDataSets", QueryDataSets.ToArray(), typeof(QueryDataSet));
			encoder.WriteByteString("RevisedContinuationPoint", RevisedContinuationPoint);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);
			QueryDataSets = (QueryDataSetCollection)(QueryDataSet[])decoder.ReadEncodeableArray("QueryDataSets", typeof(QueryDataSet));
			RevisedContinuationPoint = decoder.ReadByteString("RevisedContinuationPoint");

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

			QueryNextResponse value = encodeable as QueryNextResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_queryDataSets, value.m_queryDataSets)) return false;
			if (!TypeUtils.IsEqual(m_revisedContinuationPoint, value.m_revisedContinuationPoint)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			QueryNextResponse clone = (QueryNextResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(m_responseHeader);
			clone.m_queryDataSets = (QueryDataSetCollection)TypeUtils.Clone(m_queryDataSets);
			clone.m_revisedContinuationPoint = (byte[])TypeUtils.Clone(m_revisedContinuationPoint);

			return clone;
		}
		#endregion

		#region Private Fields
		private ResponseHeader m_responseHeader;
		private QueryDataSetCollection m_queryDataSets;
		private byte[] m_revisedContinuationPoint;
		#endregion
	}
	#endregion
}
