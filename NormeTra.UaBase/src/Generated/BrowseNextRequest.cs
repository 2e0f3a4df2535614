using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region BrowseNextRequest Class
	/// <summary>
	/// The BrowseNextRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class BrowseNextRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public BrowseNextRequest()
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
			m_releaseContinuationPoints = false;
			m_continuationPoints = new ByteStringCollection();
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
		/// The ReleaseContinuationPoints.
		/// </summary>
		[DataMember(Name = "ReleaseContinuationPoints", IsRequired = false, Order = 2)]
		public bool ReleaseContinuationPoints
		{
			get { return m_releaseContinuationPoints; }
			set { m_releaseContinuationPoints = value; }
		}

		/// <summary>
		/// The ContinuationPoints.
		/// </summary>
		[DataMember(Name = "ContinuationPoints", IsRequired = false, Order = 3)]
		public ByteStringCollection ContinuationPoints
		{
			get { return m_continuationPoints; }

			set
			{
				m_continuationPoints = value;

				if (value == null)
				{
					m_continuationPoints = new ByteStringCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for BrowseNextRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.BrowseNextRequest; } }

		/// <summary>
		/// The BinaryEncodingId for BrowseNextRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.BrowseNextRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for BrowseNextRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.BrowseNextRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteBoolean("ReleaseContinuationPoints", ReleaseContinuationPoints);
			encoder.WriteByteStringArray("ContinuationPoints", ContinuationPoints);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			RequestHeader = DecodeHelpers.DecodeRequestHeader(decoder, true);
			ReleaseContinuationPoints = decoder.ReadBoolean("ReleaseContinuationPoints");
			ContinuationPoints = decoder.ReadByteStringArray("ContinuationPoints");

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

			BrowseNextRequest value = encodeable as BrowseNextRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_releaseContinuationPoints, value.m_releaseContinuationPoints)) return false;
			if (!TypeUtils.IsEqual(m_continuationPoints, value.m_continuationPoints)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			BrowseNextRequest clone = (BrowseNextRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			clone.m_releaseContinuationPoints = (bool)TypeUtils.Clone(m_releaseContinuationPoints);
			clone.m_continuationPoints = (ByteStringCollection)TypeUtils.Clone(m_continuationPoints);

			return clone;
		}
		#endregion

		#region Private Fields
		private RequestHeader m_requestHeader;
		private bool m_releaseContinuationPoints;
		private ByteStringCollection m_continuationPoints;
		#endregion
	}
	#endregion
}
