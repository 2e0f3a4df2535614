using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region TransactionErrorType Class
	/// <summary>
	/// The TransactionErrorType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class TransactionErrorType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public TransactionErrorType()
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
			m_targetId = null;
			m_error = StatusCodes.Good;
			m_message = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The TargetId.
		/// </summary>
		[DataMember(Name = "TargetId", IsRequired = false, Order = 1)]
		public NodeId TargetId
		{
			get { return m_targetId; }
			set { m_targetId = value; }
		}

		/// <summary>
		/// The Error.
		/// </summary>
		[DataMember(Name = "Error", IsRequired = false, Order = 2)]
		public StatusCode Error
		{
			get { return m_error; }
			set { m_error = value; }
		}

		/// <summary>
		/// The Message.
		/// </summary>
		[DataMember(Name = "Message", IsRequired = false, Order = 3)]
		public LocalizedText Message
		{
			get { return m_message; }
			set { m_message = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for TransactionErrorType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.TransactionErrorType; } }

		/// <summary>
		/// The BinaryEncodingId for TransactionErrorType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.TransactionErrorType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for TransactionErrorType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.TransactionErrorType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("TargetId", TargetId);
			encoder.WriteStatusCode("Error", Error);
			encoder.WriteLocalizedText("Message", Message);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			TargetId = decoder.ReadNodeId("TargetId");
			Error = decoder.ReadStatusCode("Error");
			Message = decoder.ReadLocalizedText("Message");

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

			TransactionErrorType value = encodeable as TransactionErrorType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_targetId, value.m_targetId)) return false;
			if (!TypeUtils.IsEqual(m_error, value.m_error)) return false;
			if (!TypeUtils.IsEqual(m_message, value.m_message)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			TransactionErrorType clone = (TransactionErrorType)this.MemberwiseClone();

			clone.m_targetId = (NodeId)TypeUtils.Clone(m_targetId);
			clone.m_error = (StatusCode)TypeUtils.Clone(m_error);
			clone.m_message = (LocalizedText)TypeUtils.Clone(m_message);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_targetId;
		private StatusCode m_error;
		private LocalizedText m_message;
		#endregion
	}
	#endregion
}
