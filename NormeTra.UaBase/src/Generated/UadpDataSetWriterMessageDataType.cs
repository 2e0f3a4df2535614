using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region UadpDataSetWriterMessageDataType Class
	/// <summary>
	/// The UadpDataSetWriterMessageDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class UadpDataSetWriterMessageDataType : DataSetWriterMessageDataType
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public UadpDataSetWriterMessageDataType()
		{
			// Shares Initialize with the deserialization callback, so both paths get the same zero
			// defaults.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer does not call the constructor, so this callback resets the
			// fields before members are read.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// All four fields are value types and default to zero. ConfiguredSize,
			// NetworkMessageNumber and DataSetOffset each range from 0 to 65535.
			m_dataSetMessageContentMask = (UadpDataSetMessageContentMask)0;
			m_configuredSize = (ushort)0;
			m_networkMessageNumber = (ushort)0;
			m_dataSetOffset = (ushort)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The DataSetMessageContentMask.
		/// </summary>
		[DataMember(Name = "DataSetMessageContentMask", IsRequired = false, Order = 1)]
		public UadpDataSetMessageContentMask DataSetMessageContentMask
		{
			get { return m_dataSetMessageContentMask; }
			set { m_dataSetMessageContentMask = value; }
		}

		/// <summary>
		/// The ConfiguredSize.
		/// </summary>
		[DataMember(Name = "ConfiguredSize", IsRequired = false, Order = 2)]
		public ushort ConfiguredSize
		{
			get { return m_configuredSize; }
			set { m_configuredSize = value; }
		}

		/// <summary>
		/// The NetworkMessageNumber.
		/// </summary>
		[DataMember(Name = "NetworkMessageNumber", IsRequired = false, Order = 3)]
		public ushort NetworkMessageNumber
		{
			get { return m_networkMessageNumber; }
			set { m_networkMessageNumber = value; }
		}

		/// <summary>
		/// The DataSetOffset.
		/// </summary>
		[DataMember(Name = "DataSetOffset", IsRequired = false, Order = 4)]
		public ushort DataSetOffset
		{
			get { return m_dataSetOffset; }
			set { m_dataSetOffset = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for UadpDataSetWriterMessageDataType.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.UadpDataSetWriterMessageDataType; } }

		/// <summary>
		/// The BinaryEncodingId for UadpDataSetWriterMessageDataType.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.UadpDataSetWriterMessageDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for UadpDataSetWriterMessageDataType.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.UadpDataSetWriterMessageDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			// The inherited fields are written first. Decode must read them first, in the same
			// order, before this class's fields.
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The flag enum is sent as a plain UInt32. Decode casts it back without checking which
			// bits are defined.
			encoder.WriteUInt32("DataSetMessageContentMask", (uint)DataSetMessageContentMask);
			encoder.WriteUInt16("ConfiguredSize", ConfiguredSize);
			encoder.WriteUInt16("NetworkMessageNumber", NetworkMessageNumber);
			encoder.WriteUInt16("DataSetOffset", DataSetOffset);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			DataSetMessageContentMask = (UadpDataSetMessageContentMask)decoder.ReadUInt32("DataSetMessageContentMask");
			ConfiguredSize = decoder.ReadUInt16("ConfiguredSize");
			NetworkMessageNumber = decoder.ReadUInt16("NetworkMessageNumber");
			DataSetOffset = decoder.ReadUInt16("DataSetOffset");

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

			UadpDataSetWriterMessageDataType value = encodeable as UadpDataSetWriterMessageDataType;

			if (value == null)
			{
				return false;
			}

			// The base comparison covers the inherited fields, so only this class's own fields
			// follow.
			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_dataSetMessageContentMask, value.m_dataSetMessageContentMask)) return false;
			if (!TypeUtils.IsEqual(m_configuredSize, value.m_configuredSize)) return false;
			if (!TypeUtils.IsEqual(m_networkMessageNumber, value.m_networkMessageNumber)) return false;
			if (!TypeUtils.IsEqual(m_dataSetOffset, value.m_dataSetOffset)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			// The cast requires base.Clone to return an object of this runtime type.
			UadpDataSetWriterMessageDataType clone = (UadpDataSetWriterMessageDataType)base.Clone();

			clone.m_dataSetMessageContentMask = (UadpDataSetMessageContentMask)TypeUtils.Clone(m_dataSetMessageContentMask);
			clone.m_configuredSize = (ushort)TypeUtils.Clone(m_configuredSize);
			clone.m_networkMessageNumber = (ushort)TypeUtils.Clone(m_networkMessageNumber);
			clone.m_dataSetOffset = (ushort)TypeUtils.Clone(m_dataSetOffset);

			return clone;
		}
		#endregion

		#region Private Fields
		private UadpDataSetMessageContentMask m_dataSetMessageContentMask;
		private ushort m_configuredSize;
		private ushort m_networkMessageNumber;
		private ushort m_dataSetOffset;
		#endregion
	}
	#endregion
}
