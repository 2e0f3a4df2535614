using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region NetworkAddressUrlDataType Class
	/// <summary>
	/// The NetworkAddressUrlDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class NetworkAddressUrlDataType : NetworkAddressDataType
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public NetworkAddressUrlDataType()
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
			m_url = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Url.
		/// </summary>
		[DataMember(Name = "Url", IsRequired = false, Order = 1)]
		public string Url
		{
			get { return m_url; }
			set { m_url = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for NetworkAddressUrlDataType.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.NetworkAddressUrlDataType; } }

		/// <summary>
		/// The BinaryEncodingId for NetworkAddressUrlDataType.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.NetworkAddressUrlDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for NetworkAddressUrlDataType.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.NetworkAddressUrlDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("Url", Url);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Url = decoder.ReadString("Url");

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

			NetworkAddressUrlDataType value = encodeable as NetworkAddressUrlDataType;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_url, value.m_url)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			NetworkAddressUrlDataType clone = (NetworkAddressUrlDataType)base.Clone();

			clone.m_url = (string)TypeUtils.Clone(m_url);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_url;
		#endregion
	}
	#endregion
}
