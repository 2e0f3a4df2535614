using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ReferenceListEntryDataType Class
	/// <summary>
	/// The ReferenceListEntryDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ReferenceListEntryDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ReferenceListEntryDataType()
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
			m_referenceType = null;
			m_isForward = false;
			m_targetNode = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ReferenceType.
		/// </summary>
		[DataMember(Name = "ReferenceType", IsRequired = false, Order = 1)]
		public NodeId ReferenceType
		{
			get { return m_referenceType; }
			set { m_referenceType = value; }
		}

		/// <summary>
		/// The IsForward.
		/// </summary>
		[DataMember(Name = "IsForward", IsRequired = false, Order = 2)]
		public bool IsForward
		{
			get { return m_isForward; }
			set { m_isForward = value; }
		}

		/// <summary>
		/// The TargetNode.
		/// </summary>
		[DataMember(Name = "TargetNode", IsRequired = false, Order = 3)]
		public ExpandedNodeId TargetNode
		{
			get { return m_targetNode; }
			set { m_targetNode = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ReferenceListEntryDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ReferenceListEntryDataType; } }

		/// <summary>
		/// The BinaryEncodingId for ReferenceListEntryDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ReferenceListEntryDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ReferenceListEntryDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ReferenceListEntryDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("ReferenceType", ReferenceType);
			encoder.WriteBoolean("IsForward", IsForward);
			encoder.WriteExpandedNodeId("TargetNode", TargetNode);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ReferenceType = decoder.ReadNodeId("ReferenceType");
			IsForward = decoder.ReadBoolean("IsForward");
			TargetNode = decoder.ReadExpandedNodeId("TargetNode");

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

			ReferenceListEntryDataType value = encodeable as ReferenceListEntryDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_referenceType, value.m_referenceType)) return false;
			if (!TypeUtils.IsEqual(m_isForward, value.m_isForward)) return false;
			if (!TypeUtils.IsEqual(m_targetNode, value.m_targetNode)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ReferenceListEntryDataType clone = (ReferenceListEntryDataType)this.MemberwiseClone();

			clone.m_referenceType = (NodeId)TypeUtils.Clone(m_referenceType);
			clone.m_isForward = (bool)TypeUtils.Clone(m_isForward);
			clone.m_targetNode = (ExpandedNodeId)TypeUtils.Clone(m_targetNode);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_referenceType;
		private bool m_isForward;
		private ExpandedNodeId m_targetNode;
		#endregion
	}
	#endregion
}
