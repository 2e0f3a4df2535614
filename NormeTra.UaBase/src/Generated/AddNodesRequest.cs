using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region AddNodesRequest Class
	/// <summary>
	/// The AddNodesRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class AddNodesRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public AddNodesRequest()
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
			m_requestHeader = new RequestHeader();
			m_nodesToAdd = new AddNodesItemCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The RequestHeader.
		/// </summary>
		[DataMember(Name = "RequestHeader", IsRequired = false, Order = 1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader; }
			set { m_requestHeader = value; }
		}

		/// <summary>
		/// The NodesToAdd.
		/// </summary>
		[DataMember(Name = "NodesToAdd", IsRequired = false, Order = 2)]
		public AddNodesItemCollection NodesToAdd
		{
			get { return m_nodesToAdd; }

			set
			{
				m_nodesToAdd = value;

				if (value == null)
				{
					m_nodesToAdd = new AddNodesItemCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for AddNodesRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.AddNodesRequest; } }

		/// <summary>
		/// The BinaryEncodingId for AddNodesRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.AddNodesRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for AddNodesRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.AddNodesRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteEncodeableArray("NodesToAdd", NodesToAdd.ToArray(), typeof(AddNodesItem));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			RequestHeader = DecodeHelpers.DecodeRequestHeader(decoder, true);
			NodesToAdd = (AddNodesItemCollection)(AddNodesItem[])decoder.ReadEncodeableArray("NodesToAdd", typeof(AddNodesItem));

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

			AddNodesRequest value = encodeable as AddNodesRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_nodesToAdd, value.m_nodesToAdd)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			AddNodesRequest clone = (AddNodesRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			clone.m_nodesToAdd = (AddNodesItemCollection)TypeUtils.Clone(m_nodesToAdd);

			return clone;
		}
		#endregion

		#region Private Fields
		private RequestHeader m_requestHeader;
		private AddNodesItemCollection m_nodesToAdd;
		#endregion
	}
	#endregion
}
