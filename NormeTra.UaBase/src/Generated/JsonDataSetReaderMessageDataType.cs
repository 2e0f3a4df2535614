using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region JsonDataSetReaderMessageDataType Class
	/// <summary>
	/// The JsonDataSetReaderMessageDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class JsonDataSetReaderMessageDataType : DataSetReaderMessageDataType
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public JsonDataSetReaderMessageDataType()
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
			m_networkMessageContentMask = (JsonNetworkMessageContentMask)0;
			m_dataSetMessageContentMask = (JsonDataSetMessageContentMask)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The NetworkMessageContentMask.
		/// </summary>
		[DataMember(Name = "NetworkMessageContentMask", IsRequired = false, Order = 1)]
		public JsonNetworkMessageContentMask NetworkMessageContentMask
		{
			get { return m_networkMessageContentMask; }
			set { m_networkMessageContentMask = value; }
		}

		/// <summary>
		/// The DataSetMessageContentMask.
		/// </summary>
		[DataMember(Name = "DataSetMessageContentMask", IsRequired = false, Order = 2)]
		public JsonDataSetMessageContentMask DataSetMessageContentMask
		{
			get { return m_dataSetMessageContentMask; }
			set { m_dataSetMessageContentMask = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for JsonDataSetReaderMessageDataType.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.JsonDataSetReaderMessageDataType; } }

		/// <summary>
		/// The BinaryEncodingId for JsonDataSetReaderMessageDataType.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.JsonDataSetReaderMessageDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for JsonDataSetReaderMessageDataType.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.JsonDataSetReaderMessageDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt32("NetworkMessageContentMask", (uint)NetworkMessageContentMask);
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

			NetworkMessageContentMask = (JsonNetworkMessageContentMask)decoder.ReadUInt32("NetworkMessageContentMask");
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

			JsonDataSetReaderMessageDataType value = encodeable as JsonDataSetReaderMessageDataType;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_networkMessageContentMask, value.m_networkMessageContentMask)) return false;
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
			JsonDataSetReaderMessageDataType clone = (JsonDataSetReaderMessageDataType)base.Clone();

			clone.m_networkMessageContentMask = (JsonNetworkMessageContentMask)TypeUtils.Clone(m_networkMessageContentMask);
			clone.m_dataSetMessageContentMask = (JsonDataSetMessageContentMask)TypeUtils.Clone(m_dataSetMessageContentMask);

			return clone;
		}
		#endregion

		#region Private Fields
		private JsonNetworkMessageContentMask m_networkMessageContentMask;
		private JsonDataSetMessageContentMask m_dataSetMessageContentMask;
		#endregion
	}
	#endregion
}
