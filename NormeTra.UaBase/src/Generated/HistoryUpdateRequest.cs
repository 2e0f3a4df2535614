using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region HistoryUpdateRequest Class
	/// <summary>
	/// The HistoryUpdateRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class HistoryUpdateRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public HistoryUpdateRequest()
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
			m_historyUpdateDetails = new ExtensionObjectCollection();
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
		/// The HistoryUpdateDetails.
		/// </summary>
		[DataMember(Name = "HistoryUpdateDetails", IsRequired = false, Order = 2)]
		public ExtensionObjectCollection HistoryUpdateDetails
		{
			get { return m_historyUpdateDetails; }

			set
			{
				m_historyUpdateDetails = value;

				if (value == null)
				{
					m_historyUpdateDetails = new ExtensionObjectCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for HistoryUpdateRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.HistoryUpdateRequest; } }

		/// <summary>
		/// The BinaryEncodingId for HistoryUpdateRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.HistoryUpdateRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for HistoryUpdateRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.HistoryUpdateRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteExtensionObjectArray("HistoryUpdateDetails", HistoryUpdateDetails);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			RequestHeader = DecodeHelpers.DecodeRequestHeader(decoder, true);
			HistoryUpdateDetails = decoder.ReadExtensionObjectArray("HistoryUpdateDetails");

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

			HistoryUpdateRequest value = encodeable as HistoryUpdateRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_historyUpdateDetails, value.m_historyUpdateDetails)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			HistoryUpdateRequest clone = (HistoryUpdateRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			clone.m_historyUpdateDetails = (ExtensionObjectCollection)TypeUtils.Clone(m_historyUpdateDetails);

			return clone;
		}
		#endregion

		#region Private Fields
		private RequestHeader m_requestHeader;
		private ExtensionObjectCollection m_historyUpdateDetails;
		#endregion
	}
	#endregion
}
