using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region Argument Class
	/// <summary>
	/// The Argument structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class Argument : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public Argument()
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
			m_name = null;
			m_dataType = null;
			m_valueRank = (int)0;
			m_arrayDimensions = new UInt32Collection();
			m_description = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Name.
		/// </summary>
		[DataMember(Name = "Name", IsRequired = false, Order = 1)]
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		/// <summary>
		/// The DataType.
		/// </summary>
		[DataMember(Name = "DataType", IsRequired = false, Order = 2)]
		public NodeId DataType
		{
			get { return m_dataType; }
			set { m_dataType = value; }
		}

		/// <summary>
		/// The ValueRank.
		/// </summary>
		[DataMember(Name = "ValueRank", IsRequired = false, Order = 3)]
		public int ValueRank
		{
			get { return m_valueRank; }
			set { m_valueRank = value; }
		}

		/// <summary>
		/// The ArrayDimensions.
		/// </summary>
		[DataMember(Name = "ArrayDimensions", IsRequired = false, Order = 4)]
		public UInt32Collection ArrayDimensions
		{
			get { return m_arrayDimensions; }

			set
			{
				m_arrayDimensions = value;

				if (value == null)
				{
					m_arrayDimensions = new UInt32Collection();
				}
			}
		}

		/// <summary>
		/// The Description.
		/// </summary>
		[DataMember(Name = "Description", IsRequired = false, Order = 5)]
		public LocalizedText Description
		{
			get { return m_description; }
			set { m_description = value; }
		}

		/// <summary>
		/// The value given with the argument (kept with the object; not part of the encoded structure).
		/// </summary>
		public Variant Value { get; set; }
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for Argument.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.Argument; } }

		/// <summary>
		/// The BinaryEncodingId for Argument.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.Argument_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for Argument.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.Argument_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("Name", Name);
			encoder.WriteNodeId("DataType", DataType);
			encoder.WriteInt32("ValueRank", ValueRank);
			encoder.WriteUInt32Array("ArrayDimensions", ArrayDimensions);
			encoder.WriteLocalizedText("Description", Description);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Name = decoder.ReadString("Name");
			DataType = decoder.ReadNodeId("DataType");
			ValueRank = decoder.ReadInt32("ValueRank");
			ArrayDimensions = decoder.ReadUInt32Array("ArrayDimensions");
			Description = decoder.ReadLocalizedText("Description");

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

			Argument value = encodeable as Argument;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;
			if (!TypeUtils.IsEqual(m_dataType, value.m_dataType)) return false;
			if (!TypeUtils.IsEqual(m_valueRank, value.m_valueRank)) return false;
			if (!TypeUtils.IsEqual(m_arrayDimensions, value.m_arrayDimensions)) return false;
			if (!TypeUtils.IsEqual(m_description, value.m_description)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			Argument clone = (Argument)this.MemberwiseClone();

			clone.m_name = (string)TypeUtils.Clone(m_name);
			clone.m_dataType = (NodeId)TypeUtils.Clone(m_dataType);
			clone.m_valueRank = (int)TypeUtils.Clone(m_valueRank);
			clone.m_arrayDimensions = (UInt32Collection)TypeUtils.Clone(m_arrayDimensions);
			clone.m_description = (LocalizedText)TypeUtils.Clone(m_description);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_name;
		private NodeId m_dataType;
		private int m_valueRank;
		private UInt32Collection m_arrayDimensions;
		private LocalizedText m_description;
		#endregion
	}
	#endregion
}
