using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region PubSubConfigurationValueDataType Class
	/// <summary>
	/// The PubSubConfigurationValueDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class PubSubConfigurationValueDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public PubSubConfigurationValueDataType()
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
			m_configurationElement = new PubSubConfigurationRefDataType();
			m_name = null;
			m_identifier = Variant.Null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ConfigurationElement.
		/// </summary>
		[DataMember(Name = "ConfigurationElement", IsRequired = false, Order = 1)]
		public PubSubConfigurationRefDataType ConfigurationElement
		{
			get { return m_configurationElement; }
			set { m_configurationElement = value; }
		}

		/// <summary>
		/// The Name.
		/// </summary>
		[DataMember(Name = "Name", IsRequired = false, Order = 2)]
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		/// <summary>
		/// The Identifier.
		/// </summary>
		[DataMember(Name = "Identifier", IsRequired = false, Order = 3)]
		public Variant Identifier
		{
			get { return m_identifier; }
			set { m_identifier = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for PubSubConfigurationValueDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.PubSubConfigurationValueDataType; } }

		/// <summary>
		/// The BinaryEncodingId for PubSubConfigurationValueDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.PubSubConfigurationValueDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for PubSubConfigurationValueDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.PubSubConfigurationValueDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("ConfigurationElement", ConfigurationElement, typeof(PubSubConfigurationRefDataType));
			encoder.WriteString("Name", Name);
			encoder.WriteVariant("Identifier", Identifier);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ConfigurationElement = (PubSubConfigurationRefDataType)decoder.ReadEncodeable("ConfigurationElement", typeof(PubSubConfigurationRefDataType));
			Name = decoder.ReadString("Name");
			Identifier = decoder.ReadVariant("Identifier");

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

			PubSubConfigurationValueDataType value = encodeable as PubSubConfigurationValueDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_configurationElement, value.m_configurationElement)) return false;
			if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;
			if (!TypeUtils.IsEqual(m_identifier, value.m_identifier)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			PubSubConfigurationValueDataType clone = (PubSubConfigurationValueDataType)this.MemberwiseClone();

			clone.m_configurationElement = (PubSubConfigurationRefDataType)TypeUtils.Clone(m_configurationElement);
			clone.m_name = (string)TypeUtils.Clone(m_name);
			clone.m_identifier = (Variant)TypeUtils.Clone(m_identifier);

			return clone;
		}
		#endregion

		#region Private Fields
		private PubSubConfigurationRefDataType m_configurationElement;
		private string m_name;
		private Variant m_identifier;
		#endregion
	}
	#endregion
}
