using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region JsonWriterGroupMessageDataType Class
	/// <summary>
	/// The JsonWriterGroupMessageDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class JsonWriterGroupMessageDataType : WriterGroupMessageDataType
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public JsonWriterGroupMessageDataType()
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
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for JsonWriterGroupMessageDataType.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.JsonWriterGroupMessageDataType; } }

		/// <summary>
		/// The BinaryEncodingId for JsonWriterGroupMessageDataType.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.JsonWriterGroupMessageDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for JsonWriterGroupMessageDataType.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.JsonWriterGroupMessageDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt32("NetworkMessageContentMask", (uint)NetworkMessageContentMask);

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

			JsonWriterGroupMessageDataType value = encodeable as JsonWriterGroupMessageDataType;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_networkMessageContentMask, value.m_networkMessageContentMask)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			JsonWriterGroupMessageDataType clone = (JsonWriterGroupMessageDataType)base.Clone();

			clone.m_networkMessageContentMask = (JsonNetworkMessageContentMask)TypeUtils.Clone(m_networkMessageContentMask);

			return clone;
		}
		#endregion

		#region Private Fields
		private JsonNetworkMessageContentMask m_networkMessageContentMask;
		#endregion
	}
	#endregion
}
