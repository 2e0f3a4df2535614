using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region JsonDataSetWriterMessageDataType Class
	/// <summary>
	/// The JsonDataSetWriterMessageDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class JsonDataSetWriterMessageDataType : DataSetWriterMessageDataType
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public JsonDataSetWriterMessageDataType()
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
			m_dataSetMessageContentMask = (JsonDataSetMessageContentMask)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The DataSetMessageContentMask.
		/// </summary>
		[DataMember(Name = "DataSetMessageContentMask", IsRequired = false, Order = 1)]
		public JsonDataSetMessageContentMask DataSetMessageContentMask
		{
			get { return m_dataSetMessageContentMask; }
			set { m_dataSetMessageContentMask = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for JsonDataSetWriterMessageDataType.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.JsonDataSetWriterMessageDataType; } }

		/// <summary>
		/// The BinaryEncodingId for JsonDataSetWriterMessageDataType.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.JsonDataSetWriterMessageDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for JsonDataSetWriterMessageDataType.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.JsonDataSetWriterMessageDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt32("DataSetMessageContentMask", (uint)DataSetMessageContentMask);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			DataSetMessageContentMask = (JsonDataSetMessageContentMask)decoder.ReadUInt32("DataSetMessageContentMask");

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

			JsonDataSetWriterMessageDataType value = encodeable as JsonDataSetWriterMessageDataType;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_dataSetMessageContentMask, value.m_dataSetMessageContentMask)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			JsonDataSetWriterMessageDataType clone = (JsonDataSetWriterMessageDataType)base.Clone();

			clone.m_dataSetMessageContentMask = (JsonDataSetMessageContentMask)TypeUtils.Clone(m_dataSetMessageContentMask);

			return clone;
		}
		#endregion

		#region Private Fields
		private JsonDataSetMessageContentMask m_dataSetMessageContentMask;
		#endregion
	}
	#endregion
}
