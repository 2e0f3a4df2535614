using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region UnsignedRationalNumber Class
	/// <summary>
	/// The UnsignedRationalNumber structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class UnsignedRationalNumber : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public UnsignedRationalNumber()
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
			m_numerator = (uint)0;
			m_denominator = (uint)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Numerator.
		/// </summary>
		[DataMember(Name = "Numerator", IsRequired = false, Order = 1)]
		public uint Numerator
		{
			get { return m_numerator; }
			set { m_numerator = value; }
		}

		/// <summary>
		/// The Denominator.
		/// </summary>
		[DataMember(Name = "Denominator", IsRequired = false, Order = 2)]
		public uint Denominator
		{
			get { return m_denominator; }
			set { m_denominator = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for UnsignedRationalNumber.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.UnsignedRationalNumber; } }

		/// <summary>
		/// The BinaryEncodingId for UnsignedRationalNumber.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.UnsignedRationalNumber_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for UnsignedRationalNumber.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.UnsignedRationalNumber_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt32("Numerator", Numerator);
			encoder.WriteUInt32("Denominator", Denominator);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Numerator = decoder.ReadUInt32("Numerator");
			Denominator = decoder.ReadUInt32("Denominator");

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

			UnsignedRationalNumber value = encodeable as UnsignedRationalNumber;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_numerator, value.m_numerator)) return false;
			if (!TypeUtils.IsEqual(m_denominator, value.m_denominator)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			UnsignedRationalNumber clone = (UnsignedRationalNumber)this.MemberwiseClone();

			clone.m_numerator = (uint)TypeUtils.Clone(m_numerator);
			clone.m_denominator = (uint)TypeUtils.Clone(m_denominator);

			return clone;
		}
		#endregion

		#region Private Fields
		private uint m_numerator;
		private uint m_denominator;
		#endregion
	}
	#endregion
}
