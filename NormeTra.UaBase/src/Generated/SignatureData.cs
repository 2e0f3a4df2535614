using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region SignatureData Class
	/// <summary>
	/// The SignatureData structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class SignatureData : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SignatureData()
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
			m_algorithm = null;
			m_signature = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Algorithm.
		/// </summary>
		[DataMember(Name = "Algorithm", IsRequired = false, Order = 1)]
		public string Algorithm
		{
			get { return m_algorithm; }
			set { m_algorithm = value; }
		}

		/// <summary>
		/// The Signature.
		/// </summary>
		[DataMember(Name = "Signature", IsRequired = false, Order = 2)]
		public byte[] Signature
		{
			get { return m_signature; }
			set { m_signature = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for SignatureData.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.SignatureData; } }

		/// <summary>
		/// The BinaryEncodingId for SignatureData.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.SignatureData_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for SignatureData.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.SignatureData_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("Algorithm", Algorithm);
			encoder.WriteByteString("Signature", Signature);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Algorithm = decoder.ReadString("Algorithm");
			Signature = decoder.ReadByteString("Signature");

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

			SignatureData value = encodeable as SignatureData;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_algorithm, value.m_algorithm)) return false;
			if (!TypeUtils.IsEqual(m_signature, value.m_signature)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			SignatureData clone = (SignatureData)this.MemberwiseClone();

			clone.m_algorithm = (string)TypeUtils.Clone(m_algorithm);
			clone.m_signature = (byte[])TypeUtils.Clone(m_signature);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_algorithm;
		private byte[] m_signature;
		#endregion
	}
	#endregion
}
