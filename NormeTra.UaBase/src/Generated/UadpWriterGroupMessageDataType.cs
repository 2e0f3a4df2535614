using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region UadpWriterGroupMessageDataType Class
	/// <summary>
	/// The UadpWriterGroupMessageDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class UadpWriterGroupMessageDataType : WriterGroupMessageDataType
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public UadpWriterGroupMessageDataType()
		{
			// Shares Initialize with the deserialization callback, so both paths get the same
			// defaults.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer does not call the constructor, so this callback restores the
			// defaults, including the empty PublishingOffset collection.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_groupVersion = (uint)0;
			m_dataSetOrdering = (DataSetOrderingType)0;
			m_networkMessageContentMask = (UadpNetworkMessageContentMask)0;
			m_samplingOffset = (double)0;
			// PublishingOffset is the only reference field. It starts empty, and its setter keeps
			// it non-null.
			m_publishingOffset = new DoubleCollection();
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
		/// The DataSetOrdering.
		/// </summary>
		[DataMember(Name = "DataSetOrdering", IsRequired = false, Order = 2)]
		public DataSetOrderingType DataSetOrdering
		{
			get { return m_dataSetOrdering; }
			set { m_dataSetOrdering = value; }
		}

		/// <summary>
		/// The NetworkMessageContentMask.
		/// </summary>
		[DataMember(Name = "NetworkMessageContentMask", IsRequired = false, Order = 3)]
		public UadpNetworkMessageContentMask NetworkMessageContentMask
		{
			get { return m_networkMessageContentMask; }
			set { m_networkMessageContentMask = value; }
		}

		/// <summary>
		/// The SamplingOffset.
		/// </summary>
		[DataMember(Name = "SamplingOffset", IsRequired = false, Order = 4)]
		public double SamplingOffset
		{
			get { return m_samplingOffset; }
			set { m_samplingOffset = value; }
		}

		/// <summary>
		/// The PublishingOffset.
		/// </summary>
		[DataMember(Name = "PublishingOffset", IsRequired = false, Order = 5)]
		public DoubleCollection PublishingOffset
		{
			get { return m_publishingOffset; }

			// Assigning null stores an empty collection instead, so the getter never returns null.
			set
			{
				m_publishingOffset = value;

				if (value == null)
				{
					m_publishingOffset = new DoubleCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for UadpWriterGroupMessageDataType.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.UadpWriterGroupMessageDataType; } }

		/// <summary>
		/// The BinaryEncodingId for UadpWriterGroupMessageDataType.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.UadpWriterGroupMessageDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for UadpWriterGroupMessageDataType.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.UadpWriterGroupMessageDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			// The inherited fields are written first, and Decode reads them first in the same
			// order.
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt32("GroupVersion", GroupVersion);
			// DataSetOrdering is a plain enumeration and goes through WriteEnumerated, while
			// NetworkMessageContentMask is a flag set written as a raw UInt32. Decode must use the
			// matching read for each.
			encoder.WriteEnumerated("DataSetOrdering", DataSetOrdering);
			encoder.WriteUInt32("NetworkMessageContentMask", (uint)NetworkMessageContentMask);
			encoder.WriteDouble("SamplingOffset", SamplingOffset);
			encoder.WriteDoubleArray("PublishingOffset", PublishingOffset);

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
			// ReadEnumerated is given the enum type, and its result is cast back to
			// DataSetOrderingType.
			DataSetOrdering = (DataSetOrderingType)decoder.ReadEnumerated("DataSetOrdering", typeof(DataSetOrderingType));
			NetworkMessageContentMask = (UadpNetworkMessageContentMask)decoder.ReadUInt32("NetworkMessageContentMask");
			SamplingOffset = decoder.ReadDouble("SamplingOffset");
			// The result goes through the setter, so a null array ends up as an empty collection.
			PublishingOffset = decoder.ReadDoubleArray("PublishingOffset");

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

			UadpWriterGroupMessageDataType value = encodeable as UadpWriterGroupMessageDataType;

			if (value == null)
			{
				return false;
			}

			// The base comparison covers the inherited fields, so only this class's fields are
			// compared below.
			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_groupVersion, value.m_groupVersion)) return false;
			if (!TypeUtils.IsEqual(m_dataSetOrdering, value.m_dataSetOrdering)) return false;
			if (!TypeUtils.IsEqual(m_networkMessageContentMask, value.m_networkMessageContentMask)) return false;
			if (!TypeUtils.IsEqual(m_samplingOffset, value.m_samplingOffset)) return false;
			if (!TypeUtils.IsEqual(m_publishingOffset, value.m_publishingOffset)) return false;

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
			// below then reassign only this class's fields.
			UadpWriterGroupMessageDataType clone = (UadpWriterGroupMessageDataType)base.Clone();

			clone.m_groupVersion = (uint)TypeUtils.Clone(m_groupVersion);
			clone.m_dataSetOrdering = (DataSetOrderingType)TypeUtils.Clone(m_dataSetOrdering);
			clone.m_networkMessageContentMask = (UadpNetworkMessageContentMask)TypeUtils.Clone(m_networkMessageContentMask);
			clone.m_samplingOffset = (double)TypeUtils.Clone(m_samplingOffset);
			clone.m_publishingOffset = (DoubleCollection)TypeUtils.Clone(m_publishingOffset);

			return clone;
		}
		#endregion

		#region Private Fields
		private uint m_groupVersion;
		private DataSetOrderingType m_dataSetOrdering;
		private UadpNetworkMessageContentMask m_networkMessageContentMask;
		private double m_samplingOffset;
		private DoubleCollection m_publishingOffset;
		#endregion
	}
	#endregion
}
