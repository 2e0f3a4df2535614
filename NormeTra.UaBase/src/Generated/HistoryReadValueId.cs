using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region HistoryReadValueId Class
	/// <summary>
	/// The HistoryReadValueId structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class HistoryReadValueId : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public HistoryReadValueId()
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
			m_nodeId = null;
			m_indexRange = null;
			m_dataEncoding = null;
			m_continuationPoint = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The NodeId.
		/// </summary>
		[DataMember(Name = "NodeId", IsRequired = false, Order = 1)]
		public NodeId NodeId
		{
			get { return m_nodeId; }
			set { m_nodeId = value; }
		}

		/// <summary>
		/// The IndexRange.
		/// </summary>
		[DataMember(Name = "IndexRange", IsRequired = false, Order = 2)]
		public string IndexRange
		{
			get { return m_indexRange; }
			set { m_indexRange = value; }
		}

		/// <summary>
		/// The DataEncoding.
		/// </summary>
		[DataMember(Name = "DataEncoding", IsRequired = false, Order = 3)]
		public QualifiedName DataEncoding
		{
			get { return m_dataEncoding; }
			set { m_dataEncoding = value; }
		}

		/// <summary>
		/// The ContinuationPoint.
		/// </summary>
		[DataMember(Name = "ContinuationPoint", IsRequired = false, Order = 4)]
		public byte[] ContinuationPoint
		{
			get { return m_continuationPoint; }
			set { m_continuationPoint = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for HistoryReadValueId.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.HistoryReadValueId; } }

		/// <summary>
		/// The BinaryEncodingId for HistoryReadValueId.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.HistoryReadValueId_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for HistoryReadValueId.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.HistoryReadValueId_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("NodeId", NodeId);
			encoder.WriteString("IndexRange", IndexRange);
			encoder.WriteQualifiedName("DataEncoding", DataEncoding);
			encoder.WriteByteString("ContinuationPoint", ContinuationPoint);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			NodeId = decoder.ReadNodeId("NodeId");
			IndexRange = decoder.ReadString("IndexRange");
			DataEncoding = decoder.ReadQualifiedName("DataEncoding");
			ContinuationPoint = decoder.ReadByteString("ContinuationPoint");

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

			HistoryReadValueId value = encodeable as HistoryReadValueId;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_nodeId, value.m_nodeId)) return false;
			if (!TypeUtils.IsEqual(m_indexRange, value.m_indexRange)) return false;
			if (!TypeUtils.IsEqual(m_dataEncoding, value.m_dataEncoding)) return false;
			if (!TypeUtils.IsEqual(m_continuationPoint, value.m_continuationPoint)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			HistoryReadValueId clone = (HistoryReadValueId)this.MemberwiseClone();

			clone.m_nodeId = (NodeId)TypeUtils.Clone(m_nodeId);
			clone.m_indexRange = (string)TypeUtils.Clone(m_indexRange);
			clone.m_dataEncoding = (QualifiedName)TypeUtils.Clone(m_dataEncoding);
			clone.m_continuationPoint = (byte[])TypeUtils.Clone(m_continuationPoint);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_nodeId;
		private string m_indexRange;
		private QualifiedName m_dataEncoding;
		private byte[] m_continuationPoint;
		#endregion
	}
	#endregion
}
