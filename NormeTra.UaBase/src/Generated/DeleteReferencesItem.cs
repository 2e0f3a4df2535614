/*
 * Holds one request to delete a reference between two nodes and converts it to and from an encoded
 * form. Constructor and deserialization both reset the five fields through Initialize. Encode and
 * Decode handle the fields in the same fixed order, inside a pushed namespace. IsEqual compares
 * the fields one by one, and Clone copies them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region DeleteReferencesItem Class
	/// <summary>
	/// The DeleteReferencesItem structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class DeleteReferencesItem : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DeleteReferencesItem()
		{
			// Both the constructor and the deserialization hook go through Initialize, so every
			// instance starts with the same defaults.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// The data contract serializer does not run constructors, so this hook is what sets
			// the defaults on deserialized instances; members missing from the input keep these
			// values.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// Node id fields start as null rather than as empty ids, and Encode passes them to the
			// encoder unchanged.
			m_sourceNodeId = null;
			m_referenceTypeId = null;
			m_isForward = false;
			m_targetNodeId = null;
			m_deleteBidirectional = false;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The SourceNodeId.
		/// </summary>
		[DataMember(Name = "SourceNodeId", IsRequired = false, Order = 1)]
		public NodeId SourceNodeId
		{
			get { return m_sourceNodeId; }
			set { m_sourceNodeId = value; }
		}

		/// <summary>
		/// The ReferenceTypeId.
		/// </summary>
		[DataMember(Name = "ReferenceTypeId", IsRequired = false, Order = 2)]
		public NodeId ReferenceTypeId
		{
			get { return m_referenceTypeId; }
			set { m_referenceTypeId = value; }
		}

		/// <summary>
		/// The IsForward.
		/// </summary>
		[DataMember(Name = "IsForward", IsRequired = false, Order = 3)]
		public bool IsForward
		{
			get { return m_isForward; }
			set { m_isForward = value; }
		}

		/// <summary>
		/// The TargetNodeId.
		/// </summary>
		[DataMember(Name = "TargetNodeId", IsRequired = false, Order = 4)]
		public ExpandedNodeId TargetNodeId
		{
			get { return m_targetNodeId; }
			set { m_targetNodeId = value; }
		}

		/// <summary>
		/// The DeleteBidirectional.
		/// </summary>
		[DataMember(Name = "DeleteBidirectional", IsRequired = false, Order = 5)]
		public bool DeleteBidirectional
		{
			get { return m_deleteBidirectional; }
			set { m_deleteBidirectional = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for DeleteReferencesItem.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.DeleteReferencesItem; } }

		/// <summary>
		/// The BinaryEncodingId for DeleteReferencesItem.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.DeleteReferencesItem_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for DeleteReferencesItem.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.DeleteReferencesItem_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// The writes sit between PushNamespace and PopNamespace, and their order matches both
			// Decode and the DataMember Order values 1 to 5. An encoder that works by position
			// would pair values wrongly if one side were reordered.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("SourceNodeId", SourceNodeId);
			encoder.WriteNodeId("ReferenceTypeId", ReferenceTypeId);
			encoder.WriteBoolean("IsForward", IsForward);
			encoder.WriteExpandedNodeId("TargetNodeId", TargetNodeId);
			encoder.WriteBoolean("DeleteBidirectional", DeleteBidirectional);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Values are read in the same order Encode writes them and are assigned through the
			// property setters, which accept anything, including null.
			SourceNodeId = decoder.ReadNodeId("SourceNodeId");
			ReferenceTypeId = decoder.ReadNodeId("ReferenceTypeId");
			IsForward = decoder.ReadBoolean("IsForward");
			TargetNodeId = decoder.ReadExpandedNodeId("TargetNodeId");
			DeleteBidirectional = decoder.ReadBoolean("DeleteBidirectional");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// The same instance is equal to itself without any field comparison.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			// The as cast gives null both for a null argument and for another type, so both of
			// those cases return false; subclass instances pass the cast.
			DeleteReferencesItem value = encodeable as DeleteReferencesItem;

			if (value == null)
			{
				return false;
			}

			// The comparisons stop at the first field that differs; TypeUtils.IsEqual also
			// compares the two bool fields.
			if (!TypeUtils.IsEqual(m_sourceNodeId, value.m_sourceNodeId)) return false;
			if (!TypeUtils.IsEqual(m_referenceTypeId, value.m_referenceTypeId)) return false;
			if (!TypeUtils.IsEqual(m_isForward, value.m_isForward)) return false;
			if (!TypeUtils.IsEqual(m_targetNodeId, value.m_targetNodeId)) return false;
			if (!TypeUtils.IsEqual(m_deleteBidirectional, value.m_deleteBidirectional)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone copies every field, and the reference fields are then replaced with
			// the results of TypeUtils.Clone. The bool lines box the value and unbox the result,
			// so they only copy it.
			DeleteReferencesItem clone = (DeleteReferencesItem)this.MemberwiseClone();

			clone.m_sourceNodeId = (NodeId)TypeUtils.Clone(m_sourceNodeId);
			clone.m_referenceTypeId = (NodeId)TypeUtils.Clone(m_referenceTypeId);
			clone.m_isForward = (bool)TypeUtils.Clone(m_isForward);
			clone.m_targetNodeId = (ExpandedNodeId)TypeUtils.Clone(m_targetNodeId);
			clone.m_deleteBidirectional = (bool)TypeUtils.Clone(m_deleteBidirectional);

			return clone;
		}
		#endregion

		#region Private Fields
		/// <summary>
		/// These fields back the public properties one to one; nothing enforces a non-null value.
		/// </summary>
		private NodeId m_sourceNodeId;
		private NodeId m_referenceTypeId;
		private bool m_isForward;
		private ExpandedNodeId m_targetNodeId;
		private bool m_deleteBidirectional;
		#endregion
	}
	#endregion
}
