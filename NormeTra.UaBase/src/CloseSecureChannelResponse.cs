using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region CloseSecureChannelResponse Class

	/// <summary>
	/// Closes a secure channel.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class CloseSecureChannelResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Members
		private ResponseHeader m_responseHeader;
		
		/// <summary>
		/// DataContract deserialization does not run constructors, so this hook recreates the
		/// default header before members are read in; a payload without the header then still
		/// leaves a non-null one.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			Initialize();
		}
		#endregion
		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public CloseSecureChannelResponse()
		{
			Initialize();
		}

		private void Initialize()
		{
			// The header starts as an empty instance rather than null.
			m_responseHeader = new ResponseHeader();
		}
		#endregion
		#region Public Members
		/// <summary>
		/// The header used for an OPC UA server response.
		/// </summary>
		[DataMember(Name = "ResponseHeader", IsRequired = false, Order = 1)]
		public ResponseHeader ResponseHeader 
		{
			get { return m_responseHeader; }
			set { m_responseHeader = value; }
		}
		#endregion
		#region IEncodeable Members		
		/// <remarks />
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.CloseSecureChannelResponse; } }

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.CloseSecureChannelResponse_Encoding_DefaultBinary; } }

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.CloseSecureChannelResponse_Encoding_DefaultXml; } }

		/// <remarks />
		public virtual void Encode(IEncoder encoder)
		{
			// The namespace push and pop bracket the written fields and must stay paired.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));

			encoder.PopNamespace();
		}

		/// <remarks />
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The header is read through DecodeHelpers and assigned through the property,
			// replacing the default header.
			ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);

			decoder.PopNamespace();
		}

		/// <remarks />
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// Reference equality is checked first; null or another type is then rejected by the
			// cast check.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			CloseSecureChannelResponse value = encodeable as CloseSecureChannelResponse;

			if (value == null)
			{
				return false;
			}

			// Two responses are equal exactly when their headers are equal by value.
			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader))
			{
				return false;
			}

			return true;
		}

		/// <remarks />
		public virtual object Clone()
		{
			// MemberwiseClone gives a shallow copy; the header is then deep-copied so the clone
			// can be changed on its own.
			CloseSecureChannelResponse clone = (CloseSecureChannelResponse)base.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(m_responseHeader);

			return clone;
		}
		#endregion
	}

	#endregion

	#region CloseSecureChannelResponseCollection Class

	/// <summary>
	/// A collection of CloseSecureChannelResponse objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfCloseSecureChannelResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "CloseSecureChannelResponse")]
	public class CloseSecureChannelResponseCollection : List<CloseSecureChannelResponse>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public CloseSecureChannelResponseCollection() {}

		/// <summary>
		/// Initializes an empty collection with the specified capacity.
		/// </summary>
		public CloseSecureChannelResponseCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with the specified values.
		/// </summary>
		public CloseSecureChannelResponseCollection(IEnumerable<CloseSecureChannelResponse> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		/// <param name="values">An array to convert to a collection.</param>
		/// <returns>A CloseSecureChannelResponseCollection object.</returns>
		public static implicit operator CloseSecureChannelResponseCollection(CloseSecureChannelResponse[] values) 
		{
			// A null array becomes an empty collection rather than null.
			if (values != null)
			{
				return new CloseSecureChannelResponseCollection(values);
			}
			
			return new CloseSecureChannelResponseCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		/// <param name="values">A CloseSecureChannelResponseCollection object.</param>
		/// <returns>An array.</returns>
		public static explicit operator CloseSecureChannelResponse[](CloseSecureChannelResponseCollection values) 
		{
			// A null collection converts to a null array.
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
			CloseSecureChannelResponseCollection clone = new CloseSecureChannelResponseCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				// Each response is deep-copied.
				clone.Add((CloseSecureChannelResponse)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
		#endregion
	}

	#endregion
}
