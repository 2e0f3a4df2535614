using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region AddReferencesRequest Class
	/// <summary>
	/// The AddReferencesRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class AddReferencesRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public AddReferencesRequest()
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
			m_referencesToAdd = new AddReferencesItemCollection();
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
		/// The ReferencesToAdd.
		/// </summary>
		[DataMember(Name = "ReferencesToAdd", IsRequired = false, Order = 2)]
		public AddReferencesItemCollection ReferencesToAdd
		{
			get { return m_referencesToAdd; }

			set
			{
				m_referencesToAdd = value;

				if (value == null)
				{
					m_referencesToAdd = new AddReferencesItemCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for AddReferencesRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.AddReferencesRequest; } }

		/// <summary>
		/// The BinaryEncodingId for AddReferencesRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.AddReferencesRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for AddReferencesRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.AddReferencesRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteEncodeableArray("ReferencesToAdd", ReferencesToAdd.ToArray(), typeof(AddReferencesItem));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			RequestHeader = DecodeHelpers.DecodeRequestHeader(decoder, true);
			ReferencesToAdd = (AddReferencesItemCollection)(AddReferencesItem[])decoder.ReadEncodeableArray("ReferencesToAdd", typeof(AddReferencesItem));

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

			AddReferencesRequest value = encodeable as AddReferencesRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_referencesToAdd, value.m_referencesToAdd)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			AddReferencesRequest clone = (AddReferencesRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			clone.m_referencesToAdd = (AddReferencesItemCollection)TypeUtils.Clone(m_referencesToAdd);

			return clone;
		}
		#endregion

		#region Private Fields
		private RequestHeader m_requestHeader;
		private AddReferencesItemCollection m_referencesToAdd;
		#endregion
	}
	#endregion
}
