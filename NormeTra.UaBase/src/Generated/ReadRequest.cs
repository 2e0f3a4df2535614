using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ReadRequest Class
	/// <summary>
	/// The ReadRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ReadRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ReadRequest()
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
			m_maxAge = (double)0;
			m_timestampsToReturn = (TimestampsToReturn)0;
			m_nodesToRead = new ReadValueIdCollection();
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
		/// The MaxAge.
		/// </summary>
		[DataMember(Name = "MaxAge", IsRequired = false, Order = 2)]
		public double MaxAge
		{
			get { return m_maxAge; }
			set { m_maxAge = value; }
		}

		/// <summary>
		/// The TimestampsToReturn.
		/// </summary>
		[DataMember(Name = "TimestampsToReturn", IsRequired = false, Order = 3)]
		public TimestampsToReturn TimestampsToReturn
		{
			get { return m_timestampsToReturn; }
			set { m_timestampsToReturn = value; }
		}

		/// <summary>
		/// The NodesToRead.
		/// </summary>
		[DataMember(Name = "NodesToRead", IsRequired = false, Order = 4)]
		public ReadValueIdCollection NodesToRead
		{
			get { return m_nodesToRead; }

			set
			{
				m_nodesToRead = value;

				if (value == null)
				{
					m_nodesToRead = new ReadValueIdCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ReadRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ReadRequest; } }

		/// <summary>
		/// The BinaryEncodingId for ReadRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ReadRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ReadRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ReadRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteDouble("MaxAge", MaxAge);
			encoder.WriteEnumerated("TimestampsToReturn", TimestampsToReturn);
			encoder.WriteEncodeableArray("NodesToRead", NodesToRead.ToArray(), typeof(ReadValueId));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			RequestHeader = DecodeHelpers.DecodeRequestHeader(decoder, true);
			MaxAge = decoder.ReadDouble("MaxAge");
			TimestampsToReturn = (TimestampsToReturn)decoder.ReadEnumerated("TimestampsToReturn", typeof(TimestampsToReturn));
			NodesToRead = (ReadValueIdCollection)(ReadValueId[])decoder.ReadEncodeableArray("NodesToRead", typeof(ReadValueId));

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

			ReadRequest value = encodeable as ReadRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_maxAge, value.m_maxAge)) return false;
			if (!TypeUtils.IsEqual(m_timestampsToReturn, value.m_timestampsToReturn)) return false;
			if (!TypeUtils.IsEqual(m_nodesToRead, value.m_nodesToRead)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ReadRequest clone = (ReadRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			clone.m_maxAge = (double)TypeUtils.Clone(m_maxAge);
			clone.m_timestampsToReturn = (TimestampsToReturn)TypeUtils.Clone(m_timestampsToReturn);
			clone.m_nodesToRead = (ReadValueIdCollection)TypeUtils.Clone(m_nodesToRead);

			return clone;
		}
		#endregion

		#region Private Fields
		private RequestHeader m_requestHeader;
		private double m_maxAge;
		private TimestampsToReturn m_timestampsToReturn;
		private ReadValueIdCollection m_nodesToRead;
		#endregion
	}
	#endregion
}
