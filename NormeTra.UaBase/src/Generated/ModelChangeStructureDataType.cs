using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ModelChangeStructureDataType Class
	/// <summary>
	/// The ModelChangeStructureDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ModelChangeStructureDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ModelChangeStructureDataType()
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
			m_affected = null;
			m_affectedType = null;
			m_verb = (byte)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Affected.
		/// </summary>
		[DataMember(Name = "Affected", IsRequired = false, Order = 1)]
		public NodeId Affected
		{
			get { return m_affected; }
			set { m_affected = value; }
		}

		/// <summary>
		/// The AffectedType.
		/// </summary>
		[DataMember(Name = "AffectedType", IsRequired = false, Order = 2)]
		public NodeId AffectedType
		{
			get { return m_affectedType; }
			set { m_affectedType = value; }
		}

		/// <summary>
		/// The Verb.
		/// </summary>
		[DataMember(Name = "Verb", IsRequired = false, Order = 3)]
		public byte Verb
		{
			get { return m_verb; }
			set { m_verb = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ModelChangeStructureDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ModelChangeStructureDataType; } }

		/// <summary>
		/// The BinaryEncodingId for ModelChangeStructureDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ModelChangeStructureDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ModelChangeStructureDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ModelChangeStructureDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("Affected", Affected);
			encoder.WriteNodeId("AffectedType", AffectedType);
			encoder.WriteByte("Verb", Verb);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Affected = decoder.ReadNodeId("Affected");
			AffectedType = decoder.ReadNodeId("AffectedType");
			Verb = decoder.ReadByte("Verb");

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

			ModelChangeStructureDataType value = encodeable as ModelChangeStructureDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_affected, value.m_affected)) return false;
			if (!TypeUtils.IsEqual(m_affectedType, value.m_affectedType)) return false;
			if (!TypeUtils.IsEqual(m_verb, value.m_verb)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ModelChangeStructureDataType clone = (ModelChangeStructureDataType)this.MemberwiseClone();

			clone.m_affected = (NodeId)TypeUtils.Clone(m_affected);
			clone.m_affectedType = (NodeId)TypeUtils.Clone(m_affectedType);
			clone.m_verb = (byte)TypeUtils.Clone(m_verb);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_affected;
		private NodeId m_affectedType;
		private byte m_verb;
		#endregion
	}
	#endregion
}
