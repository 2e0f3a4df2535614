using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region DeleteEventDetails Class
	/// <summary>
	/// The DeleteEventDetails structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class DeleteEventDetails : HistoryUpdateDetails
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DeleteEventDetails()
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
			m_eventIds = new ByteStringCollection();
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
		/// The EventIds.
		/// </summary>
		[DataMember(Name = "EventIds", IsRequired = false, Order = 2)]
		public ByteStringCollection EventIds
		{
			get { return m_eventIds; }

			set
			{
				m_eventIds = value;

				if (value == null)
				{
					m_eventIds = new ByteStringCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for DeleteEventDetails.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.DeleteEventDetails; } }

		/// <summary>
		/// The BinaryEncodingId for DeleteEventDetails.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.DeleteEventDetails_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for DeleteEventDetails.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.DeleteEventDetails_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("NodeId", NodeId);
			encoder.WriteByteStringArray("EventIds", EventIds);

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
			EventIds = decoder.ReadByteStringArray("EventIds");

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

			DeleteEventDetails value = encodeable as DeleteEventDetails;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_nodeId, value.m_nodeId)) return false;
			if (!TypeUtils.IsEqual(m_eventIds, value.m_eventIds)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			DeleteEventDetails clone = (DeleteEventDetails)base.Clone();

			clone.m_nodeId = (NodeId)TypeUtils.Clone(m_nodeId);
			clone.m_eventIds = (ByteStringCollection)TypeUtils.Clone(m_eventIds);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_nodeId;
		private ByteStringCollection m_eventIds;
		#endregion
	}
	#endregion
}
