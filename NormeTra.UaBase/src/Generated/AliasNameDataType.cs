using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region AliasNameDataType Class
	/// <summary>
	/// The AliasNameDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class AliasNameDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public AliasNameDataType()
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
			m_aliasName = null;
			m_referencedNodes = new ExpandedNodeIdCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The AliasName.
		/// </summary>
		[DataMember(Name = "AliasName", IsRequired = false, Order = 1)]
		public QualifiedName AliasName
		{
			get { return m_aliasName; }
			set { m_aliasName = value; }
		}

		/// <summary>
		/// The ReferencedNodes.
		/// </summary>
		[DataMember(Name = "ReferencedNodes", IsRequired = false, Order = 2)]
		public ExpandedNodeIdCollection ReferencedNodes
		{
			get { return m_referencedNodes; }

			set
			{
				m_referencedNodes = value;

				if (value == null)
				{
					m_referencedNodes = new ExpandedNodeIdCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for AliasNameDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.AliasNameDataType; } }

		/// <summary>
		/// The BinaryEncodingId for AliasNameDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.AliasNameDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for AliasNameDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.AliasNameDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteQualifiedName("AliasName", AliasName);
			encoder.WriteExpandedNodeIdArray("ReferencedNodes", ReferencedNodes);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			AliasName = decoder.ReadQualifiedName("AliasName");
			ReferencedNodes = decoder.ReadExpandedNodeIdArray("ReferencedNodes");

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

			AliasNameDataType value = encodeable as AliasNameDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_aliasName, value.m_aliasName)) return false;
			if (!TypeUtils.IsEqual(m_referencedNodes, value.m_referencedNodes)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			AliasNameDataType clone = (AliasNameDataType)this.MemberwiseClone();

			clone.m_aliasName = (QualifiedName)TypeUtils.Clone(m_aliasName);
			clone.m_referencedNodes = (ExpandedNodeIdCollection)TypeUtils.Clone(m_referencedNodes);

			return clone;
		}
		#endregion

		#region Private Fields
		private QualifiedName m_aliasName;
		private ExpandedNodeIdCollection m_referencedNodes;
		#endregion
	}
	#endregion
}
