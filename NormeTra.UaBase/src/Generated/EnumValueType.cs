using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region EnumValueType Class
	/// <summary>
	/// The EnumValueType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class EnumValueType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public EnumValueType()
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
			m_value = (long)0;
			m_displayName = null;
			m_description = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Value.
		/// </summary>
		[DataMember(Name = "Value", IsRequired = false, Order = 1)]
		public long Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		/// <summary>
		/// The DisplayName.
		/// </summary>
		[DataMember(Name = "DisplayName", IsRequired = false, Order = 2)]
		public LocalizedText DisplayName
		{
			get { return m_displayName; }
			set { m_displayName = value; }
		}

		/// <summary>
		/// The Description.
		/// </summary>
		[DataMember(Name = "Description", IsRequired = false, Order = 3)]
		public LocalizedText Description
		{
			get { return m_description; }
			set { m_description = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for EnumValueType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.EnumValueType; } }

		/// <summary>
		/// The BinaryEncodingId for EnumValueType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.EnumValueType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for EnumValueType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.EnumValueType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteInt64("Value", Value);
			encoder.WriteLocalizedText("DisplayName", DisplayName);
			encoder.WriteLocalizedText("Description", Description);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Value = decoder.ReadInt64("Value");
			DisplayName = decoder.ReadLocalizedText("DisplayName");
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

			EnumValueType value = encodeable as EnumValueType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_value, value.m_value)) return false;
			if (!TypeUtils.IsEqual(m_displayName, value.m_displayName)) return false;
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
			EnumValueType clone = (EnumValueType)this.MemberwiseClone();

			clone.m_value = (long)TypeUtils.Clone(m_value);
			clone.m_displayName = (LocalizedText)TypeUtils.Clone(m_displayName);
			clone.m_description = (LocalizedText)TypeUtils.Clone(m_description);

			return clone;
		}
		#endregion

		#region Private Fields
		private long m_value;
		private LocalizedText m_displayName;
		private LocalizedText m_description;
		#endregion
	}
	#endregion
}
