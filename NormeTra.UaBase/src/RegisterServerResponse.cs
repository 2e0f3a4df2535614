using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace NormeTra.UaBase
{
	#region RegisterServerResponse Class
    #if !OPCUA_EXCLUDE_RegisterServerResponse
	/// <summary>
	/// The response returned by the RegisterServer service.
    /// </summary>
	[DataContract(Namespace=Namespaces.OpcUaTypes)]
	public class RegisterServerResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public RegisterServerResponse()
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
			m_responseHeader = new ResponseHeader();
		}
        #endregion
        #region Public Properties
		/// <summary>
		/// The ResponseHeader.
        /// </summary>
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		#endregion

        #region Encoded Type and Encoding Ids
        /// <summary>
		/// The DataType Id for RegisterServerResponse.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.RegisterServerResponse; } }

        /// <summary>
		/// The BinaryEncodingId for RegisterServerResponse.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.RegisterServerResponse_Encoding_DefaultBinary;; } }

        /// <summary>
		/// The XmlEncodingId for RegisterServerResponse.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.RegisterServerResponse_Encoding_DefaultXml;; } }
		#endregion

		#region IEncodeable Members
        /// <summary>
        /// Encodes the object.
        /// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaTypes);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the object.
        /// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaTypes);
			ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);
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

			RegisterServerResponse value = encodeable as RegisterServerResponse;
            
			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;

			return true;
		}
        #endregion
        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the object.
        /// </summary>
		public virtual object Clone()
        {
            RegisterServerResponse clone = (RegisterServerResponse) this.MemberwiseClone();
            clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(m_responseHeader);
            return clone;
        }
		#endregion

		#region Private Fields
		private ResponseHeader m_responseHeader;
		#endregion
	}
    #endif
	#endregion
}
