using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region DatagramConnectionTransportDataType Class
	/// <summary>
	/// The DatagramConnectionTransportDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class DatagramConnectionTransportDataType : ConnectionTransportDataType
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DatagramConnectionTransportDataType()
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
			m_discoveryAddress = new ExtensionObject();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The DiscoveryAddress, as the extension object that is encoded.
		/// </summary>
		[DataMember(Name = "DiscoveryAddress", IsRequired = false, Order = 1)]
		public ExtensionObject DiscoveryAddress_ExtensionObject
		{
			get { return m_discoveryAddress; }
			private set { m_discoveryAddress = value; }
		}

		/// <summary>
		/// The DiscoveryAddress.
		/// </summary>
		public NetworkAddressDataType DiscoveryAddress
		{
			get
			{
				return ExtensionObject.GetObject<NetworkAddressDataType>(m_discoveryAddress);
			}

			set
			{
				m_discoveryAddress = new ExtensionObject(value);
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for DatagramConnectionTransportDataType.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.DatagramConnectionTransportDataType; } }

		/// <summary>
		/// The BinaryEncodingId for DatagramConnectionTransportDataType.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.DatagramConnectionTransportDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for DatagramConnectionTransportDataType.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.DatagramConnectionTransportDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteExtensionObject("DiscoveryAddress", DiscoveryAddress_ExtensionObject);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			DiscoveryAddress_ExtensionObject = decoder.ReadExtensionObject("DiscoveryAddress");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			DatagramConnectionTransportDataType value = encodeable as DatagramConnectionTransportDataType;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_discoveryAddress, value.m_discoveryAddress)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			DatagramConnectionTransportDataType clone = (DatagramConnectionTransportDataType)base.Clone();

			clone.m_discoveryAddress = (ExtensionObject)TypeUtils.Clone(m_discoveryAddress);

			return clone;
		}
		#endregion

		#region Private Fields
		private ExtensionObject m_discoveryAddress;
		#endregion
	}
	#endregion
}
