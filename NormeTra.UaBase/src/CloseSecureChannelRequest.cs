using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region CloseSecureChannelRequest Class

	/// <summary>
	/// Closes a secure channel.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class CloseSecureChannelRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Members
		private RequestHeader m_requestHeader;
		
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// On deserialization this publishes an already-set MessageContext as the thread
			// context and creates the default header the way the response classes do.
			if (MessageContext != null) MessageContext.ThreadContext = MessageContext;
			Initialize();
		}
		#endregion
		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public CloseSecureChannelRequest()
		{
			Initialize();
		}

		private void Initialize()
		{
			// A new request starts with an empty header rather than null, so encoding a default
			// instance has a header to write.
			m_requestHeader = new RequestHeader();
		}
		#endregion
		#region Public Members
		/// <summary>
		/// The header used for an OPC UA client request.
		/// </summary>
		[DataMember(Name = "RequestHeader", IsRequired = false, Order = 1)]
		public RequestHeader RequestHeader 
		{
			get { return m_requestHeader; }
			set { m_requestHeader = value; }
		}
		#endregion
		#region IEncodeable Members		
		/// <remarks />
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.CloseSecureChannelRequest; } }

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.CloseSecureChannelRequest_Encoding_DefaultBinary; } }

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.CloseSecureChannelRequest_Encoding_DefaultXml; } }

		/// <remarks />
		public virtual void Encode(IEncoder encoder)
		{
			// The namespace is pushed before any field is written and popped after, so the field
			// names resolve in the Types.xsd namespace; the push and pop must stay paired.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));

			encoder.PopNamespace();
		}

		/// <remarks />
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Decoding reads the header through DecodeHelpers rather than reading an encodeable
			// directly, so it is not the exact mirror of Encode; the field name still has to match
			// the one written there.
			RequestHeader = DecodeHelpers.DecodeRequestHeader(decoder, true);

			decoder.PopNamespace();
		}

		/// <remarks />
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// Reference equality is checked first; an argument that is null or of another type is
			// then rejected by the cast check.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			CloseSecureChannelRequest value = encodeable as CloseSecureChannelRequest;

			if (value == null)
			{
				return false;
			}

			// Equality rests only on the header, compared by value through TypeUtils.
			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader))
			{
				return false;
			}

			return true;
		}

		/// <remarks />
		public virtual object Clone()
		{
			// MemberwiseClone copies every field, including MessageContext by reference; the
			// header is then replaced with a deep copy so the two objects do not share it.
			CloseSecureChannelRequest clone = (CloseSecureChannelRequest)base.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);

			return clone;
		}
		#endregion
		#region Internal Members
		internal MessageContext MessageContext { get; set;}
		#endregion
	}

	#endregion

	#region CloseSecureChannelRequestCollection Class

	/// <summary>
	/// A collection of CloseSecureChannelRequest objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfCloseSecureChannelRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "CloseSecureChannelRequest")]
	public class CloseSecureChannelRequestCollection : List<CloseSecureChannelRequest>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public CloseSecureChannelRequestCollection() {}

		/// <summary>
		/// Initializes an empty collection with the specified capacity.
		/// </summary>
		public CloseSecureChannelRequestCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with the specified values.
		/// </summary>
		public CloseSecureChannelRequestCollection(IEnumerable<CloseSecureChannelRequest> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		/// <param name="values">An array to convert to a collection.</param>
		/// <returns>A CloseSecureChannelRequestCollection object.</returns>
		public static implicit operator CloseSecureChannelRequestCollection(CloseSecureChannelRequest[] values) 
		{
			// A null array becomes an empty collection rather than null.
			if (values != null)
			{
				return new CloseSecureChannelRequestCollection(values);
			}
			
			return new CloseSecureChannelRequestCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		/// <param name="values">A CloseSecureChannelRequestCollection object.</param>
		/// <returns>An array.</returns>
		public static explicit operator CloseSecureChannelRequest[](CloseSecureChannelRequestCollection values) 
		{
			// A null collection converts to a null array, not an empty one.
			if (values != null)
			{
				return values.ToArray();
			}
			
			return null;
		}
		#endregion

		#region ICloneable Members

		/// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public object Clone()
		{			
			CloseSecureChannelRequestCollection clone = new CloseSecureChannelRequestCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				// Each request is deep-copied, so changing a clone's header leaves the source
				// untouched.
				clone.Add((CloseSecureChannelRequest)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
		#endregion
	}

	#endregion
}
