using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region DataTypeDescription Class
	/// <summary>
	/// The DataTypeDescription structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class DataTypeDescription : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DataTypeDescription()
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
			m_dataTypeId = null;
			m_name = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The DataTypeId.
		/// </summary>
		[DataMember(Name = "DataTypeId", IsRequired = false, Order = 1)]
		public NodeId DataTypeId
		{
			get { return m_dataTypeId; }
			set { m_dataTypeId = value; }
		}

		/// <summary>
		/// The Name.
		/// </summary>
		[DataMember(Name = "Name", IsRequired = false, Order = 2)]
		public QualifiedName Name
		{
			get { return m_name; }
			set { m_name = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for DataTypeDescription.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.DataTypeDescription; } }

		/// <summary>
		/// The BinaryEncodingId for DataTypeDescription.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.DataTypeDescription_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for DataTypeDescription.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.DataTypeDescription_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("DataTypeId", DataTypeId);
			encoder.WriteQualifiedName("Name", Name);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			DataTypeId = decoder.ReadNodeId("DataTypeId");
			Name = decoder.ReadQualifiedName("Name");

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

			DataTypeDescription value = encodeable as DataTypeDescription;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_dataTypeId, value.m_dataTypeId)) return false;
			if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			DataTypeDescription clone = (DataTypeDescription)this.MemberwiseClone();

			clone.m_dataTypeId = (NodeId)TypeUtils.Clone(m_dataTypeId);
			clone.m_name = (QualifiedName)TypeUtils.Clone(m_name);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_dataTypeId;
		private QualifiedName m_name;
		#endregion
	}
	#endregion
}
