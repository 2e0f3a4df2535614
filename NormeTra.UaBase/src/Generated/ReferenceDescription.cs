/*
 * Holds one reference to a target node: its reference type, direction, target id, browse and
 * display names, node class and type definition. Values arrive through the properties or Decode
 * and leave through Encode in the same seven-field order. IsEqual compares them field by field,
 * and Clone copies them field by field. Both the constructor and the deserialization callback run
 * Initialize, so an instance built either way starts with null ids and names, IsForward false and
 * NodeClass zero. ToString picks the most readable label available for the target.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ReferenceDescription Class
	/// <summary>
	/// The ReferenceDescription structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ReferenceDescription : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ReferenceDescription()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContract deserialization creates the object without running the constructor, so
			// this callback is where the fields get their defaults before members are read in.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_referenceTypeId = null;
			m_isForward = false;
			m_nodeId = null;
			m_browseName = null;
			m_displayName = null;
			// Zero cast to NodeClass, whether or not NodeClass names a member with that value.
			m_nodeClass = (NodeClass)0;
			m_typeDefinition = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ReferenceTypeId.
		/// </summary>
		[DataMember(Name = "ReferenceTypeId", IsRequired = false, Order = 1)]
		public NodeId ReferenceTypeId
		{
			get { return m_referenceTypeId; }
			set { m_referenceTypeId = value; }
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
		/// The NodeId.
		/// </summary>
		[DataMember(Name = "NodeId", IsRequired = false, Order = 3)]
		public ExpandedNodeId NodeId
		{
			get { return m_nodeId; }
			set { m_nodeId = value; }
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
		/// The DisplayName.
		/// </summary>
		[DataMember(Name = "DisplayName", IsRequired = false, Order = 5)]
		public LocalizedText DisplayName
		{
			get { return m_displayName; }
			set { m_displayName = value; }
		}

		/// <summary>
		/// The NodeClass.
		/// </summary>
		[DataMember(Name = "NodeClass", IsRequired = false, Order = 6)]
		public NodeClass NodeClass
		{
			get { return m_nodeClass; }
			set { m_nodeClass = value; }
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
		/// The DataType Id for ReferenceDescription.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ReferenceDescription; } }

		/// <summary>
		/// The BinaryEncodingId for ReferenceDescription.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ReferenceDescription_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ReferenceDescription.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ReferenceDescription_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// These writes must stay in the same order as the reads in Decode; a decoder that
			// reads by position would otherwise shift every later field.
			encoder.WriteNodeId("ReferenceTypeId", ReferenceTypeId);
			encoder.WriteBoolean("IsForward", IsForward);
			encoder.WriteExpandedNodeId("NodeId", NodeId);
			encoder.WriteQualifiedName("BrowseName", BrowseName);
			encoder.WriteLocalizedText("DisplayName", DisplayName);
			// The enumerated writer is used here, and Decode reads the value back by passing
			// typeof(NodeClass) and casting the result.
			encoder.WriteEnumerated("NodeClass", NodeClass);
			encoder.WriteExpandedNodeId("TypeDefinition", TypeDefinition);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Each value goes straight through its setter, so decoding overwrites whatever the
			// instance held before.
			ReferenceTypeId = decoder.ReadNodeId("ReferenceTypeId");
			IsForward = decoder.ReadBoolean("IsForward");
			NodeId = decoder.ReadExpandedNodeId("NodeId");
			BrowseName = decoder.ReadQualifiedName("BrowseName");
			DisplayName = decoder.ReadLocalizedText("DisplayName");
			NodeClass = (NodeClass)decoder.ReadEnumerated("NodeClass", typeof(NodeClass));
			TypeDefinition = decoder.ReadExpandedNodeId("TypeDefinition");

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

			// The as cast yields null for a null argument or any other type, so those compare
			// unequal. An instance of a derived class still passes and is compared on these seven
			// fields only.
			ReferenceDescription value = encodeable as ReferenceDescription;

			if (value == null)
			{
				return false;
			}

			// Checks stop at the first differing field; how two null fields compare is left to
			// TypeUtils.IsEqual.
			if (!TypeUtils.IsEqual(m_referenceTypeId, value.m_referenceTypeId)) return false;
			if (!TypeUtils.IsEqual(m_isForward, value.m_isForward)) return false;
			if (!TypeUtils.IsEqual(m_nodeId, value.m_nodeId)) return false;
			if (!TypeUtils.IsEqual(m_browseName, value.m_browseName)) return false;
			if (!TypeUtils.IsEqual(m_displayName, value.m_displayName)) return false;
			if (!TypeUtils.IsEqual(m_nodeClass, value.m_nodeClass)) return false;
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
			// MemberwiseClone copies every field at once, including IsForward and NodeClass. Each
			// field is then reassigned from TypeUtils.Clone, so what the copy shares with this
			// instance depends on what that call returns.
			ReferenceDescription clone = (ReferenceDescription)this.MemberwiseClone();

			clone.m_referenceTypeId = (NodeId)TypeUtils.Clone(m_referenceTypeId);
			clone.m_isForward = (bool)TypeUtils.Clone(m_isForward);
			clone.m_nodeId = (ExpandedNodeId)TypeUtils.Clone(m_nodeId);
			clone.m_browseName = (QualifiedName)TypeUtils.Clone(m_browseName);
			clone.m_displayName = (LocalizedText)TypeUtils.Clone(m_displayName);
			clone.m_nodeClass = (NodeClass)TypeUtils.Clone(m_nodeClass);
			clone.m_typeDefinition = (ExpandedNodeId)TypeUtils.Clone(m_typeDefinition);

			return clone;
		}
		#endregion

		#region Overridden Methods
		/// <summary>
		/// Returns the display name of the target node; its browse name or node id when it has none.
		/// </summary>
		public override string ToString()
		{
			// A null display name or one with empty text falls through. Example: display text ""
			// and browse name "Pump" skip this branch and return "Pump".
			if (m_displayName != null && !String.IsNullOrEmpty(m_displayName.Text))
			{
				return m_displayName.Text;
			}

			// The browse name is used only when QualifiedName.IsNull reports it as set, so a null
			// browse name is not dereferenced here.
			if (!QualifiedName.IsNull(m_browseName))
			{
				return m_browseName.Name;
			}

			// When neither name is usable, the node id's own string is returned, or String.Empty
			// when NodeId is null.
			return (m_nodeId != null) ? m_nodeId.ToString() : String.Empty;
		}
		#endregion

		#region Private Fields
		private NodeId m_referenceTypeId;
		private bool m_isForward;
		/// <summary>
		/// The target and type definition are expanded ids, while the reference type is a plain
		/// NodeId, matching the writer each one uses in Encode.
		/// </summary>
		private ExpandedNodeId m_nodeId;
		private QualifiedName m_browseName;
		private LocalizedText m_displayName;
		private NodeClass m_nodeClass;
		private ExpandedNodeId m_typeDefinition;
		#endregion
	}
	#endregion
}
