using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region RelativePathElement Class
	/// <summary>
	/// The RelativePathElement structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class RelativePathElement : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public RelativePathElement()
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
			m_referenceTypeId = null;
			m_isInverse = false;
			m_includeSubtypes = false;
			m_targetName = null;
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
		/// The IsInverse.
		/// </summary>
		[DataMember(Name = "IsInverse", IsRequired = false, Order = 2)]
		public bool IsInverse
		{
			get { return m_isInverse; }
			set { m_isInverse = value; }
		}

		/// <summary>
		/// The IncludeSubtypes.
		/// </summary>
		[DataMember(Name = "IncludeSubtypes", IsRequired = false, Order = 3)]
		public bool IncludeSubtypes
		{
			get { return m_includeSubtypes; }
			set { m_includeSubtypes = value; }
		}

		/// <summary>
		/// The TargetName.
		/// </summary>
		[DataMember(Name = "TargetName", IsRequired = false, Order = 4)]
		public QualifiedName TargetName
		{
			get { return m_targetName; }
			set { m_targetName = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for RelativePathElement.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.RelativePathElement; } }

		/// <summary>
		/// The BinaryEncodingId for RelativePathElement.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.RelativePathElement_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for RelativePathElement.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.RelativePathElement_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("ReferenceTypeId", ReferenceTypeId);
			encoder.WriteBoolean("IsInverse", IsInverse);
			encoder.WriteBoolean("IncludeSubtypes", IncludeSubtypes);
			encoder.WriteQualifiedName("TargetName", TargetName);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ReferenceTypeId = decoder.ReadNodeId("ReferenceTypeId");
			IsInverse = decoder.ReadBoolean("IsInverse");
			IncludeSubtypes = decoder.ReadBoolean("IncludeSubtypes");
			TargetName = decoder.ReadQualifiedName("TargetName");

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

			RelativePathElement value = encodeable as RelativePathElement;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_referenceTypeId, value.m_referenceTypeId)) return false;
			if (!TypeUtils.IsEqual(m_isInverse, value.m_isInverse)) return false;
			if (!TypeUtils.IsEqual(m_includeSubtypes, value.m_includeSubtypes)) return false;
			if (!TypeUtils.IsEqual(m_targetName, value.m_targetName)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			RelativePathElement clone = (RelativePathElement)this.MemberwiseClone();

			clone.m_referenceTypeId = (NodeId)TypeUtils.Clone(m_referenceTypeId);
			clone.m_isInverse = (bool)TypeUtils.Clone(m_isInverse);
			clone.m_includeSubtypes = (bool)TypeUtils.Clone(m_includeSubtypes);
			clone.m_targetName = (QualifiedName)TypeUtils.Clone(m_targetName);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_referenceTypeId;
		private bool m_isInverse;
		private bool m_includeSubtypes;
		private QualifiedName m_targetName;
		#endregion
	}
	#endregion
}
