using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region IdentityMappingRuleType Class
	/// <summary>
	/// The IdentityMappingRuleType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class IdentityMappingRuleType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public IdentityMappingRuleType()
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
			m_criteriaType = (IdentityCriteriaType)0;
			m_criteria = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The CriteriaType.
		/// </summary>
		[DataMember(Name = "CriteriaType", IsRequired = false, Order = 1)]
		public IdentityCriteriaType CriteriaType
		{
			get { return m_criteriaType; }
			set { m_criteriaType = value; }
		}

		/// <summary>
		/// The Criteria.
		/// </summary>
		[DataMember(Name = "Criteria", IsRequired = false, Order = 2)]
		public string Criteria
		{
			get { return m_criteria; }
			set { m_criteria = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for IdentityMappingRuleType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.IdentityMappingRuleType; } }

		/// <summary>
		/// The BinaryEncodingId for IdentityMappingRuleType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.IdentityMappingRuleType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for IdentityMappingRuleType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.IdentityMappingRuleType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEnumerated("CriteriaType", CriteriaType);
			encoder.WriteString("Criteria", Criteria);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			CriteriaType = (IdentityCriteriaType)decoder.ReadEnumerated("CriteriaType", typeof(IdentityCriteriaType));
			Criteria = decoder.ReadString("Criteria");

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

			IdentityMappingRuleType value = encodeable as IdentityMappingRuleType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_criteriaType, value.m_criteriaType)) return false;
			if (!TypeUtils.IsEqual(m_criteria, value.m_criteria)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			IdentityMappingRuleType clone = (IdentityMappingRuleType)this.MemberwiseClone();

			clone.m_criteriaType = (IdentityCriteriaType)TypeUtils.Clone(m_criteriaType);
			clone.m_criteria = (string)TypeUtils.Clone(m_criteria);

			return clone;
		}
		#endregion

		#region Private Fields
		private IdentityCriteriaType m_criteriaType;
		private string m_criteria;
		#endregion
	}
	#endregion
}
