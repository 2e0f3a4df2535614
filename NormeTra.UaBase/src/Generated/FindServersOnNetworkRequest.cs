using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region FindServersOnNetworkRequest Class
	/// <summary>
	/// The FindServersOnNetworkRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class FindServersOnNetworkRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public FindServersOnNetworkRequest()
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
			// RequestHeader starts as a new instance rather than null. Its setter accepts null,
			// however, so a caller can still clear it.
			m_requestHeader = new RequestHeader();
			m_startingRecordId = (uint)0;
			m_maxRecordsToReturn = (uint)0;
			m_serverCapabilityFilter = new StringCollection();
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
		/// The StartingRecordId.
		/// </summary>
		[DataMember(Name = "StartingRecordId", IsRequired = false, Order = 2)]
		public uint StartingRecordId
		{
			get { return m_startingRecordId; }
			set { m_startingRecordId = value; }
		}

		/// <summary>
		/// The MaxRecordsToReturn.
		/// </summary>
		[DataMember(Name = "MaxRecordsToReturn", IsRequired = false, Order = 3)]
		public uint MaxRecordsToReturn
		{
			get { return m_maxRecordsToReturn; }
			set { m_maxRecordsToReturn = value; }
		}

		/// <summary>
		/// The ServerCapabilityFilter.
		/// </summary>
		[DataMember(Name = "ServerCapabilityFilter", IsRequired = false, Order = 4)]
		public StringCollection ServerCapabilityFilter
		{
			get { return m_serverCapabilityFilter; }

			set
			{
				m_serverCapabilityFilter = value;

				// A null filter becomes an empty collection, so the getter never returns null
				// after a set and Encode always has a collection to write.
				if (value == null)
				{
					m_serverCapabilityFilter = new StringCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for FindServersOnNetworkRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.FindServersOnNetworkRequest; } }

		/// <summary>
		/// The BinaryEncodingId for FindServersOnNetworkRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.FindServersOnNetworkRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for FindServersOnNetworkRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.FindServersOnNetworkRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Decode must read these four fields in this same order.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteUInt32("StartingRecordId", StartingRecordId);
			encoder.WriteUInt32("MaxRecordsToReturn", MaxRecordsToReturn);
			encoder.WriteStringArray("ServerCapabilityFilter", ServerCapabilityFilter);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// RequestHeader is written with WriteEncodeable but read through
			// DecodeHelpers.DecodeRequestHeader. Both must agree on its name and layout, or every
			// field read after it is misaligned.
			RequestHeader = DecodeHelpers.DecodeRequestHeader(decoder, true);
			StartingRecordId = decoder.ReadUInt32("StartingRecordId");
			MaxRecordsToReturn = decoder.ReadUInt32("MaxRecordsToReturn");
			ServerCapabilityFilter = decoder.ReadStringArray("ServerCapabilityFilter");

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

			// A null argument or an object of another type fails the cast and compares unequal.
			FindServersOnNetworkRequest value = encodeable as FindServersOnNetworkRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_startingRecordId, value.m_startingRecordId)) return false;
			if (!TypeUtils.IsEqual(m_maxRecordsToReturn, value.m_maxRecordsToReturn)) return false;
			if (!TypeUtils.IsEqual(m_serverCapabilityFilter, value.m_serverCapabilityFilter)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// The header and the filter collection are copied so the clone can be changed without
			// touching this request.
			FindServersOnNetworkRequest clone = (FindServersOnNetworkRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			clone.m_startingRecordId = (uint)TypeUtils.Clone(m_startingRecordId);
			clone.m_maxRecordsToReturn = (uint)TypeUtils.Clone(m_maxRecordsToReturn);
			clone.m_serverCapabilityFilter = (StringCollection)TypeUtils.Clone(m_serverCapabilityFilter);

			return clone;
		}
		#endregion

		#region Private Fields
		private RequestHeader m_requestHeader;
		private uint m_startingRecordId;
		private uint m_maxRecordsToReturn;
		private StringCollection m_serverCapabilityFilter;
		#endregion
	}
	#endregion
}
