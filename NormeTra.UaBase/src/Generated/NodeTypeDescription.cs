using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region NodeTypeDescription Class
	/// <summary>
	/// The NodeTypeDescription structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class NodeTypeDescription : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public NodeTypeDescription()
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
			m_typeDefinitionNode = null;
			m_includeSubTypes = false;
			m_dataToReturn = new QueryDataDescriptionCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The TypeDefinitionNode.
		/// </summary>
		[DataMember(Name = "TypeDefinitionNode", IsRequired = false, Order = 1)]
		public ExpandedNodeId TypeDefinitionNode
		{
			get { return m_typeDefinitionNode; }
			set { m_typeDefinitionNode = value; }
		}

		/// <summary>
		/// The IncludeSubTypes.
		/// </summary>
		[DataMember(Name = "IncludeSubTypes", IsRequired = false, Order = 2)]
		public bool IncludeSubTypes
		{
			get { return m_includeSubTypes; }
			set { m_includeSubTypes = value; }
		}

		/// <summary>
		/// The DataToReturn.
		/// </summary>
		[DataMember(Name = "DataToReturn", IsRequired = false, Order = 3)]
		public QueryDataDescriptionCollection DataToReturn
		{
			get { return m_dataToReturn; }

			set
			{
				m_dataToReturn = value;

				if (value == null)
				{
					m_dataToReturn = new QueryDataDescriptionCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for NodeTypeDescription.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.NodeTypeDescription; } }

		/// <summary>
		/// The BinaryEncodingId for NodeTypeDescription.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.NodeTypeDescription_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for NodeTypeDescription.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.NodeTypeDescription_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteExpandedNodeId("TypeDefinitionNode", TypeDefinitionNode);
			encoder.WriteBoolean("IncludeSubTypes", IncludeSubTypes);
			encoder.WriteEncodeableArray("DataToReturn", DataToReturn.ToArray(), typeof(QueryDataDescription));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			TypeDefinitionNode = decoder.ReadExpandedNodeId("TypeDefinitionNode");
			IncludeSubTypes = decoder.ReadBoolean("IncludeSubTypes");
			DataToReturn = (QueryDataDescriptionCollection)(QueryDataDescription[])decoder.ReadEncodeableArray("DataToReturn", typeof(QueryDataDescription));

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

			NodeTypeDescription value = encodeable as NodeTypeDescription;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_typeDefinitionNode, value.m_typeDefinitionNode)) return false;
			if (!TypeUtils.IsEqual(m_includeSubTypes, value.m_includeSubTypes)) return false;
			if (!TypeUtils.IsEqual(m_dataToReturn, value.m_dataToReturn)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			NodeTypeDescription clone = (NodeTypeDescription)this.MemberwiseClone();

			clone.m_typeDefinitionNode = (ExpandedNodeId)TypeUtils.Clone(m_typeDefinitionNode);
			clone.m_includeSubTypes = (bool)TypeUtils.Clone(m_includeSubTypes);
			clone.m_dataToReturn = (QueryDataDescriptionCollection)TypeUtils.Clone(m_dataToReturn);

			return clone;
		}
		#endregion

		#region Private Fields
		private ExpandedNodeId m_typeDefinitionNode;
		private bool m_includeSubTypes;
		private QueryDataDescriptionCollection m_dataToReturn;
		#endregion
	}
	#endregion
}
