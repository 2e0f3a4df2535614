using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region TransferResult Class
	/// <summary>
	/// The TransferResult structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class TransferResult : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public TransferResult()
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
			m_availableSequenceNumbers = new UInt32Collection();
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
		/// The AvailableSequenceNumbers.
		/// </summary>
		[DataMember(Name = "AvailableSequenceNumbers", IsRequired = false, Order = 2)]
		public UInt32Collection AvailableSequenceNumbers
		{
			get { return m_availableSequenceNumbers; }

			set
			{
				m_availableSequenceNumbers = value;

				if (value == null)
				{
					m_availableSequenceNumbers = new UInt32Collection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for TransferResult.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.TransferResult; } }

		/// <summary>
		/// The BinaryEncodingId for TransferResult.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.TransferResult_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for TransferResult.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.TransferResult_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteStatusCode("StatusCode", StatusCode);
			encoder.WriteUInt32Array("AvailableSequenceNumbers", AvailableSequenceNumbers);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			StatusCode = decoder.ReadStatusCode("StatusCode");
			AvailableSequenceNumbers = decoder.ReadUInt32Array("AvailableSequenceNumbers");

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

			TransferResult value = encodeable as TransferResult;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_statusCode, value.m_statusCode)) return false;
			if (!TypeUtils.IsEqual(m_availableSequenceNumbers, value.m_availableSequenceNumbers)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			TransferResult clone = (TransferResult)this.MemberwiseClone();

			clone.m_statusCode = (StatusCode)TypeUtils.Clone(m_statusCode);
			clone.m_availableSequenceNumbers = (UInt32Collection)TypeUtils.Clone(m_availableSequenceNumbers);

			return clone;
		}
		#endregion

		#region Private Fields
		private StatusCode m_statusCode;
		private UInt32Collection m_availableSequenceNumbers;
		#endregion
	}
	#endregion
}
