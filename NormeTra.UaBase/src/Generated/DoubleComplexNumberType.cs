using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region DoubleComplexNumberType Class
	/// <summary>
	/// The DoubleComplexNumberType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class DoubleComplexNumberType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DoubleComplexNumberType()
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
			m_real = (double)0;
			m_imaginary = (double)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Real.
		/// </summary>
		[DataMember(Name = "Real", IsRequired = false, Order = 1)]
		public double Real
		{
			get { return m_real; }
			set { m_real = value; }
		}

		/// <summary>
		/// The Imaginary.
		/// </summary>
		[DataMember(Name = "Imaginary", IsRequired = false, Order = 2)]
		public double Imaginary
		{
			get { return m_imaginary; }
			set { m_imaginary = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for DoubleComplexNumberType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.DoubleComplexNumberType; } }

		/// <summary>
		/// The BinaryEncodingId for DoubleComplexNumberType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.DoubleComplexNumberType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for DoubleComplexNumberType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.DoubleComplexNumberType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteDouble("Real", Real);
			encoder.WriteDouble("Imaginary", Imaginary);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Real = decoder.ReadDouble("Real");
			Imaginary = decoder.ReadDouble("Imaginary");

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

			DoubleComplexNumberType value = encodeable as DoubleComplexNumberType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_real, value.m_real)) return false;
			if (!TypeUtils.IsEqual(m_imaginary, value.m_imaginary)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			DoubleComplexNumberType clone = (DoubleComplexNumberType)this.MemberwiseClone();

			clone.m_real = (double)TypeUtils.Clone(m_real);
			clone.m_imaginary = (double)TypeUtils.Clone(m_imaginary);

			return clone;
		}
		#endregion

		#region Private Fields
		private double m_real;
		private double m_imaginary;
		#endregion
	}
	#endregion
}
