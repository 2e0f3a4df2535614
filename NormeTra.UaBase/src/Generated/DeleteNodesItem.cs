using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region DeleteNodesItem Class
	/// <summary>
	/// The DeleteNodesItem structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class DeleteNodesItem : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DeleteNodesItem()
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
			m_deleteTargetReferences = false;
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
		/// The DeleteTargetReferences.
		/// </summary>
		[DataMember(Name = "DeleteTargetReferences", IsRequired = false, Order = 2)]
		public bool DeleteTargetReferences
		{
			get { return m_deleteTargetReferences; }
			set { m_deleteTargetReferences = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for DeleteNodesItem.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.DeleteNodesItem; } }

		/// <summary>
		/// The BinaryEncodingId for DeleteNodesItem.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.DeleteNodesItem_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for DeleteNodesItem.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.DeleteNodesItem_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("NodeId", NodeId);
			encoder.WriteBoolean("DeleteTargetReferences", DeleteTargetReferences);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			NodeId = decoder.ReadNodeId("NodeId");
			DeleteTargetReferences = decoder.ReadBoolean("DeleteTargetReferences");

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

			DeleteNodesItem value = encodeable as DeleteNodesItem;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_nodeId, value.m_nodeId)) return false;
			if (!TypeUtils.IsEqual(m_deleteTargetReferences, value.m_deleteTargetReferences)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			DeleteNodesItem clone = (DeleteNodesItem)this.MemberwiseClone();

			clone.m_nodeId = (NodeId)TypeUtils.Clone(m_nodeId);
			clone.m_deleteTargetReferences = (bool)TypeUtils.Clone(m_deleteTargetReferences);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_nodeId;
		private bool m_deleteTargetReferences;
		#endregion
	}
	#endregion
}
