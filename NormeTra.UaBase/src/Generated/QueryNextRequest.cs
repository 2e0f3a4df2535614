using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region QueryNextRequest Class
	/// <summary>
	/// The QueryNextRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class QueryNextRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public QueryNextRequest()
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
			m_requestHeader = new RequestHeader();
			m_releaseContinuationPoint = false;
			m_continuationPoint = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The RequestHeader.
		/// </summary>
		[DataMember(Name = "RequestHeader", IsRequired = false, Order = 1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader; }
			set { m_requestHeader = value; }
		}

		/// <summary>
		/// The ReleaseContinuationPoint.
		/// </summary>
		[DataMember(Name = "ReleaseContinuationPoint", IsRequired = false, Order = 2)]
		public bool ReleaseContinuationPoint
		{
			get { return m_releaseContinuationPoint; }
			set { m_releaseContinuationPoint = value; }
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
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for QueryNextRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.QueryNextRequest; } }

		/// <summary>
		/// The BinaryEncodingId for QueryNextRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.QueryNextRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for QueryNextRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.QueryNextRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteBoolean("ReleaseContinuationPoint", ReleaseContinuationPoint);
			encoder.WriteByteString("ContinuationPoint", ContinuationPoint);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			RequestHeader = DecodeHelpers.DecodeRequestHeader(decoder, true);
			ReleaseContinuationPoint = decoder.ReadBoolean("ReleaseContinuationPoint");
			ContinuationPoint = decoder.ReadByteString("ContinuationPoint");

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

			QueryNextRequest value = encodeable as QueryNextRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_releaseContinuationPoint, value.m_releaseContinuationPoint)) return false;
			if (!TypeUtils.IsEqual(m_continuationPoint, value.m_continuationPoint)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			QueryNextRequest clone = (QueryNextRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			clone.m_releaseContinuationPoint = (bool)TypeUtils.Clone(m_releaseContinuationPoint);
			clone.m_continuationPoint = (byte[])TypeUtils.Clone(m_continuationPoint);

			return clone;
		}
		#endregion

		#region Private Fields
		private RequestHeader m_requestHeader;
		private bool m_releaseContinuationPoint;
		private byte[] m_continuationPoint;
		#endregion
	}
	#endregion
}
