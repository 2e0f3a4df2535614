using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region DeleteReferencesRequest Class
	/// <summary>
	/// The DeleteReferencesRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class DeleteReferencesRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DeleteReferencesRequest()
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
			m_referencesToDelete = new DeleteReferencesItemCollection();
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
		/// The ReferencesToDelete.
		/// </summary>
		[DataMember(Name = "ReferencesToDelete", IsRequired = false, Order = 2)]
		public DeleteReferencesItemCollection ReferencesToDelete
		{
			get { return m_referencesToDelete; }

			set
			{
				m_referencesToDelete = value;

				if (value == null)
				{
					m_referencesToDelete = new DeleteReferencesItemCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for DeleteReferencesRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.DeleteReferencesRequest; } }

		/// <summary>
		/// The BinaryEncodingId for DeleteReferencesRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.DeleteReferencesRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for DeleteReferencesRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.DeleteReferencesRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteEncodeableArray("ReferencesToDelete", ReferencesToDelete.ToArray(), typeof(DeleteReferencesItem));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			RequestHeader = DecodeHelpers.DecodeRequestHeader(decoder, true);
			ReferencesToDelete = (DeleteReferencesItemCollection)(DeleteReferencesItem[])decoder.ReadEncodeableArray("ReferencesToDelete", typeof(DeleteReferencesItem));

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

			DeleteReferencesRequest value = encodeable as DeleteReferencesRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_referencesToDelete, value.m_referencesToDelete)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			DeleteReferencesRequest clone = (DeleteReferencesRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			clone.m_referencesToDelete = (DeleteReferencesItemCollection)TypeUtils.Clone(m_referencesToDelete);

			return clone;
		}
		#endregion

		#region Private Fields
		private RequestHeader m_requestHeader;
		private DeleteReferencesItemCollection m_referencesToDelete;
		#endregion
	}
	#endregion
}
