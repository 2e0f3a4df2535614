using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region CloseSessionRequest Class
	/// <summary>
	/// The CloseSessionRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class CloseSessionRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public CloseSessionRequest()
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
			m_deleteSubscriptions = false;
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
		/// The DeleteSubscriptions.
		/// </summary>
		[DataMember(Name = "DeleteSubscriptions", IsRequired = false, Order = 2)]
		public bool DeleteSubscriptions
		{
			get { return m_deleteSubscriptions; }
			set { m_deleteSubscriptions = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for CloseSessionRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.CloseSessionRequest; } }

		/// <summary>
		/// The BinaryEncodingId for CloseSessionRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.CloseSessionRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for CloseSessionRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.CloseSessionRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteBoolean("DeleteSubscriptions", DeleteSubscriptions);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			RequestHeader = DecodeHelpers.DecodeRequestHeader(decoder, true);
			DeleteSubscriptions = decoder.ReadBoolean("DeleteSubscriptions");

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

			CloseSessionRequest value = encodeable as CloseSessionRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_deleteSubscriptions, value.m_deleteSubscriptions)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			CloseSessionRequest clone = (CloseSessionRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			clone.m_deleteSubscriptions = (bool)TypeUtils.Clone(m_deleteSubscriptions);

			return clone;
		}
		#endregion

		#region Private Fields
		private RequestHeader m_requestHeader;
		private bool m_deleteSubscriptions;
		#endregion
	}
	#endregion
}
