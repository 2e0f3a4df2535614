using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region RegisterNodesResponse Class
	/// <summary>
	/// The RegisterNodesResponse structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class RegisterNodesResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public RegisterNodesResponse()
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
			m_registeredNodeIds = new NodeIdCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ResponseHeader.
		/// </summary>
		[DataMember(Name = "ResponseHeader", IsRequired = false, Order = 1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader; }
			set { m_responseHeader = value; }
		}

		/// <summary>
		/// The RegisteredNodeIds.
		/// </summary>
		[DataMember(Name = "RegisteredNodeIds", IsRequired = false, Order = 2)]
		public NodeIdCollection RegisteredNodeIds
		{
			get { return m_registeredNodeIds; }

			set
			{
				m_registeredNodeIds = value;

				if (value == null)
				{
					m_registeredNodeIds = new NodeIdCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for RegisterNodesResponse.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.RegisterNodesResponse; } }

		/// <summary>
		/// The BinaryEncodingId for RegisterNodesResponse.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.RegisterNodesResponse_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for RegisterNodesResponse.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.RegisterNodesResponse_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteNodeIdArray("RegisteredNodeIds", RegisteredNodeIds);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);
			RegisteredNodeIds = decoder.ReadNodeIdArray("RegisteredNodeIds");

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

			RegisterNodesResponse value = encodeable as RegisterNodesResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_registeredNodeIds, value.m_registeredNodeIds)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			RegisterNodesResponse clone = (RegisterNodesResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(m_responseHeader);
			clone.m_registeredNodeIds = (NodeIdCollection)TypeUtils.Clone(m_registeredNodeIds);

			return clone;
		}
		#endregion

		#region Private Fields
		private ResponseHeader m_responseHeader;
		private NodeIdCollection m_registeredNodeIds;
		#endregion
	}
	#endregion
}
