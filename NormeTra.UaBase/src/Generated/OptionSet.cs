using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region OptionSet Class
	/// <summary>
	/// The OptionSet structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class OptionSet : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public OptionSet()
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
			m_value = null;
			m_validBits = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Value.
		/// </summary>
		[DataMember(Name = "Value", IsRequired = false, Order = 1)]
		public byte[] Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		/// <summary>
		/// The ValidBits.
		/// </summary>
		[DataMember(Name = "ValidBits", IsRequired = false, Order = 2)]
		public byte[] ValidBits
		{
			get { return m_validBits; }
			set { m_validBits = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for OptionSet.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.OptionSet; } }

		/// <summary>
		/// The BinaryEncodingId for OptionSet.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.OptionSet_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for OptionSet.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.OptionSet_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteByteString("Value", Value);
			encoder.WriteByteString("ValidBits", ValidBits);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Value = decoder.ReadByteString("Value");
			ValidBits = decoder.ReadByteString("ValidBits");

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

			OptionSet value = encodeable as OptionSet;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_value, value.m_value)) return false;
			if (!TypeUtils.IsEqual(m_validBits, value.m_validBits)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			OptionSet clone = (OptionSet)this.MemberwiseClone();

			clone.m_value = (byte[])TypeUtils.Clone(m_value);
			clone.m_validBits = (byte[])TypeUtils.Clone(m_validBits);

			return clone;
		}
		#endregion

		#region Private Fields
		private byte[] m_value;
		private byte[] m_validBits;
		#endregion
	}
	#endregion
}
