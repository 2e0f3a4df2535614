using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region HistoryReadResult Class
	/// <summary>
	/// The HistoryReadResult structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class HistoryReadResult : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public HistoryReadResult()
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
			m_statusCode = StatusCodes.Good;
			m_continuationPoint = null;
			m_historyData = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The StatusCode.
		/// </summary>
		[DataMember(Name = "StatusCode", IsRequired = false, Order = 1)]
		public StatusCode StatusCode
		{
			get { return m_statusCode; }
			set { m_statusCode = value; }
		}

		/// <summary>
		/// The ContinuationPoint.
		/// </summary>
		[DataMember(Name = "ContinuationPoint", IsRequired = false, Order = 2)]
		public byte[] ContinuationPoint
		{
			get { return m_continuationPoint; }
			set { m_continuationPoint = value; }
		}

		/// <summary>
		/// The HistoryData.
		/// </summary>
		[DataMember(Name = "HistoryData", IsRequired = false, Order = 3)]
		public ExtensionObject HistoryData
		{
			get { return m_historyData; }
			set { m_historyData = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for HistoryReadResult.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.HistoryReadResult; } }

		/// <summary>
		/// The BinaryEncodingId for HistoryReadResult.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.HistoryReadResult_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for HistoryReadResult.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.HistoryReadResult_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteStatusCode("StatusCode", StatusCode);
			encoder.WriteByteString("ContinuationPoint", ContinuationPoint);
			encoder.WriteExtensionObject("HistoryData", HistoryData);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			StatusCode = decoder.ReadStatusCode("StatusCode");
			ContinuationPoint = decoder.ReadByteString("ContinuationPoint");
			HistoryData = decoder.ReadExtensionObject("HistoryData");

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

			HistoryReadResult value = encodeable as HistoryReadResult;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_statusCode, value.m_statusCode)) return false;
			if (!TypeUtils.IsEqual(m_continuationPoint, value.m_continuationPoint)) return false;
			if (!TypeUtils.IsEqual(m_historyData, value.m_historyData)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			HistoryReadResult clone = (HistoryReadResult)this.MemberwiseClone();

			clone.m_statusCode = (StatusCode)TypeUtils.Clone(m_statusCode);
			clone.m_continuationPoint = (byte[])TypeUtils.Clone(m_continuationPoint);
			clone.m_historyData = (ExtensionObject)TypeUtils.Clone(m_historyData);

			return clone;
		}
		#endregion

		#region Private Fields
		private StatusCode m_statusCode;
		private byte[] m_continuationPoint;
		private ExtensionObject m_historyData;
		#endregion
	}
	#endregion
}
