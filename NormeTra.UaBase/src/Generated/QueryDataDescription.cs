using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region QueryDataDescription Class
	/// <summary>
	/// The QueryDataDescription structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class QueryDataDescription : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public QueryDataDescription()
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
			m_relativePath = new RelativePath();
			m_attributeId = (uint)0;
			m_indexRange = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The RelativePath.
		/// </summary>
		[DataMember(Name = "RelativePath", IsRequired = false, Order = 1)]
		public RelativePath RelativePath
		{
			get { return m_relativePath; }
			set { m_relativePath = value; }
		}

		/// <summary>
		/// The AttributeId.
		/// </summary>
		[DataMember(Name = "AttributeId", IsRequired = false, Order = 2)]
		public uint AttributeId
		{
			get { return m_attributeId; }
			set { m_attributeId = value; }
		}

		/// <summary>
		/// The IndexRange.
		/// </summary>
		[DataMember(Name = "IndexRange", IsRequired = false, Order = 3)]
		public string IndexRange
		{
			get { return m_indexRange; }
			set { m_indexRange = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for QueryDataDescription.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.QueryDataDescription; } }

		/// <summary>
		/// The BinaryEncodingId for QueryDataDescription.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.QueryDataDescription_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for QueryDataDescription.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.QueryDataDescription_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("RelativePath", RelativePath, typeof(RelativePath));
			encoder.WriteUInt32("AttributeId", AttributeId);
			encoder.WriteString("IndexRange", IndexRange);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			RelativePath = (RelativePath)decoder.ReadEncodeable("RelativePath", typeof(RelativePath));
			AttributeId = decoder.ReadUInt32("AttributeId");
			IndexRange = decoder.ReadString("IndexRange");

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

			QueryDataDescription value = encodeable as QueryDataDescription;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_relativePath, value.m_relativePath)) return false;
			if (!TypeUtils.IsEqual(m_attributeId, value.m_attributeId)) return false;
			if (!TypeUtils.IsEqual(m_indexRange, value.m_indexRange)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			QueryDataDescription clone = (QueryDataDescription)this.MemberwiseClone();

			clone.m_relativePath = (RelativePath)TypeUtils.Clone(m_relativePath);
			clone.m_attributeId = (uint)TypeUtils.Clone(m_attributeId);
			clone.m_indexRange = (string)TypeUtils.Clone(m_indexRange);

			return clone;
		}
		#endregion

		#region Private Fields
		private RelativePath m_relativePath;
		private uint m_attributeId;
		private string m_indexRange;
		#endregion
	}
	#endregion
}
