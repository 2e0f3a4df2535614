using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region DeleteAtTimeDetails Class
	/// <summary>
	/// The DeleteAtTimeDetails structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class DeleteAtTimeDetails : HistoryUpdateDetails
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DeleteAtTimeDetails()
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
			m_reqTimes = new DateTimeCollection();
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
		/// The ReqTimes.
		/// </summary>
		[DataMember(Name = "ReqTimes", IsRequired = false, Order = 2)]
		public DateTimeCollection ReqTimes
		{
			get { return m_reqTimes; }

			set
			{
				m_reqTimes = value;

				if (value == null)
				{
					m_reqTimes = new DateTimeCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for DeleteAtTimeDetails.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.DeleteAtTimeDetails; } }

		/// <summary>
		/// The BinaryEncodingId for DeleteAtTimeDetails.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.DeleteAtTimeDetails_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for DeleteAtTimeDetails.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.DeleteAtTimeDetails_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("NodeId", NodeId);
			encoder.WriteDateTimeArray("ReqTimes", ReqTimes);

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
			ReqTimes = decoder.ReadDateTimeArray("ReqTimes");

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

			DeleteAtTimeDetails value = encodeable as DeleteAtTimeDetails;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_nodeId, value.m_nodeId)) return false;
			if (!TypeUtils.IsEqual(m_reqTimes, value.m_reqTimes)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			DeleteAtTimeDetails clone = (DeleteAtTimeDetails)base.Clone();

			clone.m_nodeId = (NodeId)TypeUtils.Clone(m_nodeId);
			clone.m_reqTimes = (DateTimeCollection)TypeUtils.Clone(m_reqTimes);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_nodeId;
		private DateTimeCollection m_reqTimes;
		#endregion
	}
	#endregion
}
