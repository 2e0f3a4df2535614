using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region CancelResponse Class
	/// <summary>
	/// The CancelResponse structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class CancelResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public CancelResponse()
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
			m_cancelCount = (uint)0;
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
		/// The CancelCount.
		/// </summary>
		[DataMember(Name = "CancelCount", IsRequired = false, Order = 2)]
		public uint CancelCount
		{
			get { return m_cancelCount; }
			set { m_cancelCount = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for CancelResponse.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.CancelResponse; } }

		/// <summary>
		/// The BinaryEncodingId for CancelResponse.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.CancelResponse_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for CancelResponse.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.CancelResponse_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteUInt32("CancelCount", CancelCount);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);
			CancelCount = decoder.ReadUInt32("CancelCount");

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

			CancelResponse value = encodeable as CancelResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_cancelCount, value.m_cancelCount)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			CancelResponse clone = (CancelResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(m_responseHeader);
			clone.m_cancelCount = (uint)TypeUtils.Clone(m_cancelCount);

			return clone;
		}
		#endregion

		#region Private Fields
		private ResponseHeader m_responseHeader;
		private uint m_cancelCount;
		#endregion
	}
	#endregion
}
