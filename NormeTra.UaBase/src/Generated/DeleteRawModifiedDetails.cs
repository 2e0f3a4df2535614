using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region DeleteRawModifiedDetails Class
	/// <summary>
	/// The DeleteRawModifiedDetails structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class DeleteRawModifiedDetails : HistoryUpdateDetails
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DeleteRawModifiedDetails()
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
			m_isDeleteModified = false;
			m_startTime = DateTime.MinValue;
			m_endTime = DateTime.MinValue;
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
		/// The IsDeleteModified.
		/// </summary>
		[DataMember(Name = "IsDeleteModified", IsRequired = false, Order = 2)]
		public bool IsDeleteModified
		{
			get { return m_isDeleteModified; }
			set { m_isDeleteModified = value; }
		}

		/// <summary>
		/// The StartTime.
		/// </summary>
		[DataMember(Name = "StartTime", IsRequired = false, Order = 3)]
		public DateTime StartTime
		{
			get { return m_startTime; }
			set { m_startTime = value; }
		}

		/// <summary>
		/// The EndTime.
		/// </summary>
		[DataMember(Name = "EndTime", IsRequired = false, Order = 4)]
		public DateTime EndTime
		{
			get { return m_endTime; }
			set { m_endTime = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for DeleteRawModifiedDetails.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.DeleteRawModifiedDetails; } }

		/// <summary>
		/// The BinaryEncodingId for DeleteRawModifiedDetails.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.DeleteRawModifiedDetails_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for DeleteRawModifiedDetails.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.DeleteRawModifiedDetails_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("NodeId", NodeId);
			encoder.WriteBoolean("IsDeleteModified", IsDeleteModified);
			encoder.WriteDateTime("StartTime", StartTime);
			encoder.WriteDateTime("EndTime", EndTime);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			NodeId = decoder.ReadNodeId("NodeId");
			IsDeleteModified = decoder.ReadBoolean("IsDeleteModified");
			StartTime = decoder.ReadDateTime("StartTime");
			EndTime = decoder.ReadDateTime("EndTime");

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

			DeleteRawModifiedDetails value = encodeable as DeleteRawModifiedDetails;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_nodeId, value.m_nodeId)) return false;
			if (!TypeUtils.IsEqual(m_isDeleteModified, value.m_isDeleteModified)) return false;
			if (!TypeUtils.IsEqual(m_startTime, value.m_startTime)) return false;
			if (!TypeUtils.IsEqual(m_endTime, value.m_endTime)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			DeleteRawModifiedDetails clone = (DeleteRawModifiedDetails)base.Clone();

			clone.m_nodeId = (NodeId)TypeUtils.Clone(m_nodeId);
			clone.m_isDeleteModified = (bool)TypeUtils.Clone(m_isDeleteModified);
			clone.m_startTime = (DateTime)TypeUtils.Clone(m_startTime);
			clone.m_endTime = (DateTime)TypeUtils.Clone(m_endTime);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_nodeId;
		private bool m_isDeleteModified;
		private DateTime m_startTime;
		private DateTime m_endTime;
		#endregion
	}
	#endregion
}
