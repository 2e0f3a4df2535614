using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region UadpDataSetReaderMessageDataType Class
	/// <summary>
	/// The UadpDataSetReaderMessageDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class UadpDataSetReaderMessageDataType : DataSetReaderMessageDataType
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public UadpDataSetReaderMessageDataType()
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
			// DataContractSerializer does not run constructors, so this callback restores the
			// defaults before members are read. Callbacks declared on the base type run as well,
			// so each class resets only its own fields.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// Every field is a value type, so none of them can be null. The defaults are zero, and
			// Uuid.Empty for DataSetClassId.
			m_groupVersion = (uint)0;
			m_networkMessageNumber = (ushort)0;
			m_dataSetOffset = (ushort)0;
			m_dataSetClassId = Uuid.Empty;
			m_networkMessageContentMask = (UadpNetworkMessageContentMask)0;
			m_dataSetMessageContentMask = (UadpDataSetMessageContentMask)0;
			m_publishingInterval = (double)0;
			m_receiveOffset = (double)0;
			m_processingOffset = (double)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The GroupVersion.
		/// </summary>
		[DataMember(Name = "GroupVersion", IsRequired = false, Order = 1)]
		public uint GroupVersion
		{
			get { return m_groupVersion; }
			set { m_groupVersion = value; }
		}

		/// <summary>
		/// The NetworkMessageNumber.
		/// </summary>
		[DataMember(Name = "NetworkMessageNumber", IsRequired = false, Order = 2)]
		public ushort NetworkMessageNumber
		{
			get { return m_networkMessageNumber; }
			set { m_networkMessageNumber = value; }
		}

		/// <summary>
		/// The DataSetOffset.
		/// </summary>
		[DataMember(Name = "DataSetOffset", IsRequired = false, Order = 3)]
		public ushort DataSetOffset
		{
			get { return m_dataSetOffset; }
			set { m_dataSetOffset = value; }
		}

		/// <summary>
		/// The DataSetClassId.
		/// </summary>
		[DataMember(Name = "DataSetClassId", IsRequired = false, Order = 4)]
		public Uuid DataSetClassId
		{
			get { return m_dataSetClassId; }
			set { m_dataSetClassId = value; }
		}

		/// <summary>
		/// The NetworkMessageContentMask.
		/// </summary>
		[DataMember(Name = "NetworkMessageContentMask", IsRequired = false, Order = 5)]
		public UadpNetworkMessageContentMask NetworkMessageContentMask
		{
			get { return m_networkMessageContentMask; }
			set { m_networkMessageContentMask = value; }
		}

		/// <summary>
		/// The DataSetMessageContentMask.
		/// </summary>
		[DataMember(Name = "DataSetMessageContentMask", IsRequired = false, Order = 6)]
		public UadpDataSetMessageContentMask DataSetMessageContentMask
		{
			get { return m_dataSetMessageContentMask; }
			set { m_dataSetMessageContentMask = value; }
		}

		/// <summary>
		/// The PublishingInterval.
		/// </summary>
		[DataMember(Name = "PublishingInterval", IsRequired = false, Order = 7)]
		public double PublishingInterval
		{
			get { return m_publishingInterval; }
			set { m_publishingInterval = value; }
		}

		/// <summary>
		/// The ReceiveOffset.
		/// </summary>
		[DataMember(Name = "ReceiveOffset", IsRequired = false, Order = 8)]
		public double ReceiveOffset
		{
			get { return m_receiveOffset; }
			set { m_receiveOffset = value; }
		}

		/// <summary>
		/// The ProcessingOffset.
		/// </summary>
		[DataMember(Name = "ProcessingOffset", IsRequired = false, Order = 9)]
		public double ProcessingOffset
		{
			get { return m_processingOffset; }
			set { m_processingOffset = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for UadpDataSetReaderMessageDataType.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.UadpDataSetReaderMessageDataType; } }

		/// <summary>
		/// The BinaryEncodingId for UadpDataSetReaderMessageDataType.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.UadpDataSetReaderMessageDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for UadpDataSetReaderMessageDataType.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.UadpDataSetReaderMessageDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			// Base fields are written first, and Decode reads them first too. Both methods must
			// keep the same order of calls, or the positional binary stream shifts.
			base.Encode(encoder);

			// The namespace is pushed only after base.Encode returns, so it applies to this
			// class's fields alone. Every Push must stay paired with the Pop below.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt32("GroupVersion", GroupVersion);
			encoder.WriteUInt16("NetworkMessageNumber", NetworkMessageNumber);
			encoder.WriteUInt16("DataSetOffset", DataSetOffset);
			encoder.WriteGuid("DataSetClassId", DataSetClassId);
			// Both flag enums are sent as plain UInt32. Decode casts them back without checking
			// the bits, so undefined flag bits survive a round trip unchanged.
			encoder.WriteUInt32("NetworkMessageContentMask", (uint)NetworkMessageContentMask);
			encoder.WriteUInt32("DataSetMessageContentMask", (uint)DataSetMessageContentMask);
			encoder.WriteDouble("PublishingInterval", PublishingInterval);
			encoder.WriteDouble("ReceiveOffset", ReceiveOffset);
			encoder.WriteDouble("ProcessingOffset", ProcessingOffset);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			GroupVersion = decoder.ReadUInt32("GroupVersion");
			NetworkMessageNumber = decoder.ReadUInt16("NetworkMessageNumber");
			DataSetOffset = decoder.ReadUInt16("DataSetOffset");
			DataSetClassId = decoder.ReadGuid("DataSetClassId");
			NetworkMessageContentMask = (UadpNetworkMessageContentMask)decoder.ReadUInt32("NetworkMessageContentMask");
			DataSetMessageContentMask = (UadpDataSetMessageContentMask)decoder.ReadUInt32("DataSetMessageContentMask");
			PublishingInterval = decoder.ReadDouble("PublishingInterval");
			ReceiveOffset = decoder.ReadDouble("ReceiveOffset");
			ProcessingOffset = decoder.ReadDouble("ProcessingOffset");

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

			UadpDataSetReaderMessageDataType value = encodeable as UadpDataSetReaderMessageDataType;

			if (value == null)
			{
				return false;
			}

			// The base comparison covers the inherited fields, so only this class's fields are
			// compared below. The type check above runs first so a wrong type fails before the
			// base is consulted.
			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			// A field added to this class must also be added here, in Encode, Decode and Clone.
			if (!TypeUtils.IsEqual(m_groupVersion, value.m_groupVersion)) return false;
			if (!TypeUtils.IsEqual(m_networkMessageNumber, value.m_networkMessageNumber)) return false;
			if (!TypeUtils.IsEqual(m_dataSetOffset, value.m_dataSetOffset)) return false;
			if (!TypeUtils.IsEqual(m_dataSetClassId, value.m_dataSetClassId)) return false;
			if (!TypeUtils.IsEqual(m_networkMessageContentMask, value.m_networkMessageContentMask)) return false;
			if (!TypeUtils.IsEqual(m_dataSetMessageContentMask, value.m_dataSetMessageContentMask)) return false;
			if (!TypeUtils.IsEqual(m_publishingInterval, value.m_publishingInterval)) return false;
			if (!TypeUtils.IsEqual(m_receiveOffset, value.m_receiveOffset)) return false;
			if (!TypeUtils.IsEqual(m_processingOffset, value.m_processingOffset)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			// The cast requires base.Clone to return an object of this runtime type. The lines
			// below then reassign only the fields this class declares.
			UadpDataSetReaderMessageDataType clone = (UadpDataSetReaderMessageDataType)base.Clone();

			clone.m_groupVersion = (uint)TypeUtils.Clone(m_groupVersion);
			clone.m_networkMessageNumber = (ushort)TypeUtils.Clone(m_networkMessageNumber);
			clone.m_dataSetOffset = (ushort)TypeUtils.Clone(m_dataSetOffset);
			clone.m_dataSetClassId = (Uuid)TypeUtils.Clone(m_dataSetClassId);
			clone.m_networkMessageContentMask = (UadpNetworkMessageContentMask)TypeUtils.Clone(m_networkMessageContentMask);
			clone.m_dataSetMessageContentMask = (UadpDataSetMessageContentMask)TypeUtils.Clone(m_dataSetMessageContentMask);
			clone.m_publishingInterval = (double)TypeUtils.Clone(m_publishingInterval);
			clone.m_receiveOffset = (double)TypeUtils.Clone(m_receiveOffset);
			clone.m_processingOffset = (double)TypeUtils.Clone(m_processingOffset);

			return clone;
		}
		#endregion

		#region Private Fields
		private uint m_groupVersion;
		private ushort m_networkMessageNumber;
		private ushort m_dataSetOffset;
		private Uuid m_dataSetClassId;
		private UadpNetworkMessageContentMask m_networkMessageContentMask;
		private UadpDataSetMessageContentMask m_dataSetMessageContentMask;
		private double m_publishingInterval;
		private double m_receiveOffset;
		private double m_processingOffset;
		#endregion
	}
	#endregion
}
