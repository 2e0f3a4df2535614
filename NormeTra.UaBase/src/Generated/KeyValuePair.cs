using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region KeyValuePair Class
	/// <summary>
	/// The KeyValuePair structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class KeyValuePair : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public KeyValuePair()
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
			m_key = null;
			m_value = Variant.Null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Key.
		/// </summary>
		[DataMember(Name = "Key", IsRequired = false, Order = 1)]
		public QualifiedName Key
		{
			get { return m_key; }
			set { m_key = value; }
		}

		/// <summary>
		/// The Value.
		/// </summary>
		[DataMember(Name = "Value", IsRequired = false, Order = 2)]
		public Variant Value
		{
			get { return m_value; }
			set { m_value = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for KeyValuePair.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.KeyValuePair; } }

		/// <summary>
		/// The BinaryEncodingId for KeyValuePair.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.KeyValuePair_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for KeyValuePair.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.KeyValuePair_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteQualifiedName("Key", Key);
			encoder.WriteVariant("Value", Value);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Key = decoder.ReadQualifiedName("Key");
			Value = decoder.ReadVariant("Value");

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

			KeyValuePair value = encodeable as KeyValuePair;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_key, value.m_key)) return false;
			if (!TypeUtils.IsEqual(m_value, value.m_value)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			KeyValuePair clone = (KeyValuePair)this.MemberwiseClone();

			clone.m_key = (QualifiedName)TypeUtils.Clone(m_key);
			clone.m_value = (Variant)TypeUtils.Clone(m_value);

			return clone;
		}
		#endregion

		#region Private Fields
		private QualifiedName m_key;
		private Variant m_value;
		#endregion
	}
	#endregion
}
