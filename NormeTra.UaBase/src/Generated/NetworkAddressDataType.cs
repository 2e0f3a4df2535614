using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region NetworkAddressDataType Class
	/// <summary>
	/// The NetworkAddressDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class NetworkAddressDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public NetworkAddressDataType()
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
			m_networkInterface = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The NetworkInterface.
		/// </summary>
		[DataMember(Name = "NetworkInterface", IsRequired = false, Order = 1)]
		public string NetworkInterface
		{
			get { return m_networkInterface; }
			set { m_networkInterface = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for NetworkAddressDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.NetworkAddressDataType; } }

		/// <summary>
		/// The BinaryEncodingId for NetworkAddressDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.NetworkAddressDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for NetworkAddressDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.NetworkAddressDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("NetworkInterface", NetworkInterface);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			NetworkInterface = decoder.ReadString("NetworkInterface");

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

			NetworkAddressDataType value = encodeable as NetworkAddressDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_networkInterface, value.m_networkInterface)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			NetworkAddressDataType clone = (NetworkAddressDataType)this.MemberwiseClone();

			clone.m_networkInterface = (string)TypeUtils.Clone(m_networkInterface);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_networkInterface;
		#endregion
	}
	#endregion
}
