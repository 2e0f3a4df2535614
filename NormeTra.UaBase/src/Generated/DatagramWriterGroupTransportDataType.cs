using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region DatagramWriterGroupTransportDataType Class
	/// <summary>
	/// The DatagramWriterGroupTransportDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class DatagramWriterGroupTransportDataType : WriterGroupTransportDataType
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DatagramWriterGroupTransportDataType()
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
			m_messageRepeatCount = (byte)0;
			m_messageRepeatDelay = (double)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The MessageRepeatCount.
		/// </summary>
		[DataMember(Name = "MessageRepeatCount", IsRequired = false, Order = 1)]
		public byte MessageRepeatCount
		{
			get { return m_messageRepeatCount; }
			set { m_messageRepeatCount = value; }
		}

		/// <summary>
		/// The MessageRepeatDelay.
		/// </summary>
		[DataMember(Name = "MessageRepeatDelay", IsRequired = false, Order = 2)]
		public double MessageRepeatDelay
		{
			get { return m_messageRepeatDelay; }
			set { m_messageRepeatDelay = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for DatagramWriterGroupTransportDataType.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.DatagramWriterGroupTransportDataType; } }

		/// <summary>
		/// The BinaryEncodingId for DatagramWriterGroupTransportDataType.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.DatagramWriterGroupTransportDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for DatagramWriterGroupTransportDataType.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.DatagramWriterGroupTransportDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteByte("MessageRepeatCount", MessageRepeatCount);
			encoder.WriteDouble("MessageRepeatDelay", MessageRepeatDelay);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			MessageRepeatCount = decoder.ReadByte("MessageRepeatCount");
			MessageRepeatDelay = decoder.ReadDouble("MessageRepeatDelay");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			DatagramWriterGroupTransportDataType value = encodeable as DatagramWriterGroupTransportDataType;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_messageRepeatCount, value.m_messageRepeatCount)) return false;
			if (!TypeUtils.IsEqual(m_messageRepeatDelay, value.m_messageRepeatDelay)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			DatagramWriterGroupTransportDataType clone = (DatagramWriterGroupTransportDataType)base.Clone();

			clone.m_messageRepeatCount = (byte)TypeUtils.Clone(m_messageRepeatCount);
			clone.m_messageRepeatDelay = (double)TypeUtils.Clone(m_messageRepeatDelay);

			return clone;
		}
		#endregion

		#region Private Fields
		private byte m_messageRepeatCount;
		private double m_messageRepeatDelay;
		#endregion
	}
	#endregion
}
