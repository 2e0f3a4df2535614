using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region AddNodesItem Class
	/// <summary>
	/// The AddNodesItem structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class AddNodesItem : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public AddNodesItem()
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
			// All reference members start as null, and no setter here substitutes a default. Any
			// of them can still be null when Encode runs.
			m_parentNodeId = null;
			m_referenceTypeId = null;
			m_requestedNewNodeId = null;
			m_browseName = null;
			// (NodeClass)0 is the zero value of the enum, whether or not a named member has that
			// value. It matches what an unassigned field of this type would hold.
			m_nodeClass = (NodeClass)0;
			m_nodeAttributes = null;
			m_typeDefinition = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ParentNodeId.
		/// </summary>
		[DataMember(Name = "ParentNodeId", IsRequired = false, Order = 1)]
		public ExpandedNodeId ParentNodeId
		{
			get { return m_parentNodeId; }
			set { m_parentNodeId = value; }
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
		/// The RequestedNewNodeId.
		/// </summary>
		[DataMember(Name = "RequestedNewNodeId", IsRequired = false, Order = 3)]
		public ExpandedNodeId RequestedNewNodeId
		{
			get { return m_requestedNewNodeId; }
			set { m_requestedNewNodeId = value; }
		}

		/// <summary>
		/// The BrowseName.
		/// </summary>
		[DataMember(Name = "BrowseName", IsRequired = false, Order = 4)]
		public QualifiedName BrowseName
		{
			get { return m_browseName; }
			set { m_browseName = value; }
		}

		/// <summary>
		/// The NodeClass.
		/// </summary>
		[DataMember(Name = "NodeClass", IsRequired = false, Order = 5)]
		public NodeClass NodeClass
		{
			get { return m_nodeClass; }
			set { m_nodeClass = value; }
		}

		/// <summary>
		/// The NodeAttributes.
		/// </summary>
		[DataMember(Name = "NodeAttributes", IsRequired = false, Order = 6)]
		public ExtensionObject NodeAttributes
		{
			get { return m_nodeAttributes; }
			set { m_nodeAttributes = value; }
		}

		/// <summary>
		/// The TypeDefinition.
		/// </summary>
		[DataMember(Name = "TypeDefinition", IsRequired = false, Order = 7)]
		public ExpandedNodeId TypeDefinition
		{
			get { return m_typeDefinition; }
			set { m_typeDefinition = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for AddNodesItem.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.AddNodesItem; } }

		/// <summary>
		/// The BinaryEncodingId for AddNodesItem.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.AddNodesItem_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for AddNodesItem.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.AddNodesItem_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// The names and order of the seven writes must match Decode and the DataMember Order
			// values 1 to 7.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteExpandedNodeId("ParentNodeId", ParentNodeId);
			encoder.WriteNodeId("ReferenceTypeId", ReferenceTypeId);
			encoder.WriteExpandedNodeId("RequestedNewNodeId", RequestedNewNodeId);
			encoder.WriteQualifiedName("BrowseName", BrowseName);
			// The enum is written through WriteEnumerated. Decode reads it back with
			// typeof(NodeClass) and casts it, so the type passed there must stay the field's type.
			encoder.WriteEnumerated("NodeClass", NodeClass);
			encoder.WriteExtensionObject("NodeAttributes", NodeAttributes);
			encoder.WriteExpandedNodeId("TypeDefinition", TypeDefinition);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			// Read order mirrors Encode. Inserting or moving a read without the matching write
			// shifts every later field.
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ParentNodeId = decoder.ReadExpandedNodeId("ParentNodeId");
			ReferenceTypeId = decoder.ReadNodeId("ReferenceTypeId");
			RequestedNewNodeId = decoder.ReadExpandedNodeId("RequestedNewNodeId");
			BrowseName = decoder.ReadQualifiedName("BrowseName");
			// ReadEnumerated returns an object that is cast to NodeClass. Passing a different enum
			// type here would make this cast throw.
			NodeClass = (NodeClass)decoder.ReadEnumerated("NodeClass", typeof(NodeClass));
			NodeAttributes = decoder.ReadExtensionObject("NodeAttributes");
			TypeDefinition = decoder.ReadExpandedNodeId("TypeDefinition");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// A same-reference check comes first. A null or foreign-typed argument then returns
			// false at the cast check.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			AddNodesItem value = encodeable as AddNodesItem;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_parentNodeId, value.m_parentNodeId)) return false;
			if (!TypeUtils.IsEqual(m_referenceTypeId, value.m_referenceTypeId)) return false;
			if (!TypeUtils.IsEqual(m_requestedNewNodeId, value.m_requestedNewNodeId)) return false;
			if (!TypeUtils.IsEqual(m_browseName, value.m_browseName)) return false;
			// The enum value goes through TypeUtils.IsEqual like the reference members, so all
			// fields use one comparison path.
			if (!TypeUtils.IsEqual(m_nodeClass, value.m_nodeClass)) return false;
			if (!TypeUtils.IsEqual(m_nodeAttributes, value.m_nodeAttributes)) return false;
			if (!TypeUtils.IsEqual(m_typeDefinition, value.m_typeDefinition)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// Each reference member is replaced after the shallow copy. NodeClass is a value type
			// already copied by MemberwiseClone; its line reassigns an equal value.
			AddNodesItem clone = (AddNodesItem)this.MemberwiseClone();

			clone.m_parentNodeId = (ExpandedNodeId)TypeUtils.Clone(m_parentNodeId);
			clone.m_referenceTypeId = (NodeId)TypeUtils.Clone(m_referenceTypeId);
			clone.m_requestedNewNodeId = (ExpandedNodeId)TypeUtils.Clone(m_requestedNewNodeId);
			clone.m_browseName = (QualifiedName)TypeUtils.Clone(m_browseName);
			clone.m_nodeClass = (NodeClass)TypeUtils.Clone(m_nodeClass);
			clone.m_nodeAttributes = (ExtensionObject)TypeUtils.Clone(m_nodeAttributes);
			clone.m_typeDefinition = (ExpandedNodeId)TypeUtils.Clone(m_typeDefinition);

			return clone;
		}
		#endregion

		#region Private Fields
		private ExpandedNodeId m_parentNodeId;
		private NodeId m_referenceTypeId;
		private ExpandedNodeId m_requestedNewNodeId;
		private QualifiedName m_browseName;
		private NodeClass m_nodeClass;
		private ExtensionObject m_nodeAttributes;
		private ExpandedNodeId m_typeDefinition;
		#endregion
	}
	#endregion
}
