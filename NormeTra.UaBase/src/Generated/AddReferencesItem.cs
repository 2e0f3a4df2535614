using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region AddReferencesItem Class
	/// <summary>
	/// The AddReferencesItem structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class AddReferencesItem : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public AddReferencesItem()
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
			// IsForward defaults to false and the enum to its zero value. The remaining members
			// are null, and no setter replaces null with a default.
			m_sourceNodeId = null;
			m_referenceTypeId = null;
			m_isForward = false;
			m_targetServerUri = null;
			m_targetNodeId = null;
			m_targetNodeClass = (NodeClass)0;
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
		/// The TargetServerUri.
		/// </summary>
		[DataMember(Name = "TargetServerUri", IsRequired = false, Order = 4)]
		public string TargetServerUri
		{
			get { return m_targetServerUri; }
			// TargetServerUri is stored as given, including null. Encode writes it with
			// WriteString without a check.
			set { m_targetServerUri = value; }
		}

		/// <summary>
		/// The TargetNodeId.
		/// </summary>
		[DataMember(Name = "TargetNodeId", IsRequired = false, Order = 5)]
		public ExpandedNodeId TargetNodeId
		{
			get { return m_targetNodeId; }
			set { m_targetNodeId = value; }
		}

		/// <summary>
		/// The TargetNodeClass.
		/// </summary>
		[DataMember(Name = "TargetNodeClass", IsRequired = false, Order = 6)]
		public NodeClass TargetNodeClass
		{
			get { return m_targetNodeClass; }
			set { m_targetNodeClass = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for AddReferencesItem.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.AddReferencesItem; } }

		/// <summary>
		/// The BinaryEncodingId for AddReferencesItem.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.AddReferencesItem_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for AddReferencesItem.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.AddReferencesItem_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// The six writes must keep the same names and order as Decode and the DataMember Order
			// values 1 to 6.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("SourceNodeId", SourceNodeId);
			encoder.WriteNodeId("ReferenceTypeId", ReferenceTypeId);
			// IsForward is a plain bool, so the default false is also what an absent member
			// produces under deserialization.
			encoder.WriteBoolean("IsForward", IsForward);
			encoder.WriteString("TargetServerUri", TargetServerUri);
			encoder.WriteExpandedNodeId("TargetNodeId", TargetNodeId);
			encoder.WriteEnumerated("TargetNodeClass", TargetNodeClass);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			// Reads follow exactly the order of the writes in Encode.
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			SourceNodeId = decoder.ReadNodeId("SourceNodeId");
			ReferenceTypeId = decoder.ReadNodeId("ReferenceTypeId");
			IsForward = decoder.ReadBoolean("IsForward");
			TargetServerUri = decoder.ReadString("TargetServerUri");
			TargetNodeId = decoder.ReadExpandedNodeId("TargetNodeId");
			// The value from ReadEnumerated is cast to NodeClass, which matches the type passed to
			// the decoder.
			TargetNodeClass = (NodeClass)decoder.ReadEnumerated("TargetNodeClass", typeof(NodeClass));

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

			// A subclass instance passes this cast, and is then compared only on the six members
			// declared here.
			AddReferencesItem value = encodeable as AddReferencesItem;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_sourceNodeId, value.m_sourceNodeId)) return false;
			if (!TypeUtils.IsEqual(m_referenceTypeId, value.m_referenceTypeId)) return false;
			if (!TypeUtils.IsEqual(m_isForward, value.m_isForward)) return false;
			if (!TypeUtils.IsEqual(m_targetServerUri, value.m_targetServerUri)) return false;
			if (!TypeUtils.IsEqual(m_targetNodeId, value.m_targetNodeId)) return false;
			if (!TypeUtils.IsEqual(m_targetNodeClass, value.m_targetNodeClass)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// After the shallow copy, each member is reassigned. For bool and NodeClass, the
			// TypeUtils.Clone result equals what MemberwiseClone already copied.
			AddReferencesItem clone = (AddReferencesItem)this.MemberwiseClone();

			clone.m_sourceNodeId = (NodeId)TypeUtils.Clone(m_sourceNodeId);
			clone.m_referenceTypeId = (NodeId)TypeUtils.Clone(m_referenceTypeId);
			clone.m_isForward = (bool)TypeUtils.Clone(m_isForward);
			// The string reference is replaced by the result of TypeUtils.Clone, like the other
			// reference members.
			clone.m_targetServerUri = (string)TypeUtils.Clone(m_targetServerUri);
			clone.m_targetNodeId = (ExpandedNodeId)TypeUtils.Clone(m_targetNodeId);
			clone.m_targetNodeClass = (NodeClass)TypeUtils.Clone(m_targetNodeClass);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_sourceNodeId;
		private NodeId m_referenceTypeId;
		private bool m_isForward;
		private string m_targetServerUri;
		private ExpandedNodeId m_targetNodeId;
		private NodeClass m_targetNodeClass;
		#endregion
	}
	#endregion
}
