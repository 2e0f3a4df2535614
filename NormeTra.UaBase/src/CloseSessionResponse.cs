using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region CloseSessionResponse Class

	/// <summary>
	/// Closes a session with the server.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class CloseSessionResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Members
		private ResponseHeader m_responseHeader;
		
		/// <summary>
		/// Constructors are skipped by DataContract deserialization, so this hook sets the default
		/// header before members are read.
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
		public CloseSessionResponse()
		{
			Initialize();
		}

		private void Initialize()
		{
			// An empty header instead of null keeps Encode and IsEqual working on a fresh
			// instance.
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
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.CloseSessionResponse; } }

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.CloseSessionResponse_Encoding_DefaultBinary; } }

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.CloseSessionResponse_Encoding_DefaultXml; } }

		/// <remarks />
		public virtual void Encode(IEncoder encoder)
		{
			// The namespace must be popped after the header is written, matching this push.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));

			encoder.PopNamespace();
		}

		/// <remarks />
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The decoded header replaces the default one set at construction.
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

			CloseSessionResponse value = encodeable as CloseSessionResponse;

			if (value == null)
			{
				return false;
			}

			// The header is the only field compared.
			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader))
			{
				return false;
			}

			return true;
		}

		/// <remarks />
		public virtual object Clone()
		{
			// After the shallow copy the header is deep-copied, so the clone owns its own header.
			CloseSessionResponse clone = (CloseSessionResponse)base.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(m_responseHeader);

			return clone;
		}
		#endregion
	}

	#endregion

	#region CloseSessionResponseCollection Class

	/// <summary>
	/// A collection of CloseSessionResponse objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfCloseSessionResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "CloseSessionResponse")]
	public class CloseSessionResponseCollection : List<CloseSessionResponse>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public CloseSessionResponseCollection() {}

		/// <summary>
		/// Initializes an empty collection with the specified capacity.
		/// </summary>
		public CloseSessionResponseCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with the specified values.
		/// </summary>
		public CloseSessionResponseCollection(IEnumerable<CloseSessionResponse> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		/// <param name="values">An array to convert to a collection.</param>
		/// <returns>A CloseSessionResponseCollection object.</returns>
		public static implicit operator CloseSessionResponseCollection(CloseSessionResponse[] values) 
		{
			// A null array becomes an empty collection.
			if (values != null)
			{
				return new CloseSessionResponseCollection(values);
			}
			
			return new CloseSessionResponseCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		/// <param name="values">A CloseSessionResponseCollection object.</param>
		/// <returns>An array.</returns>
		public static explicit operator CloseSessionResponse[](CloseSessionResponseCollection values) 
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
			CloseSessionResponseCollection clone = new CloseSessionResponseCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				// Each response is deep-copied into the new collection.
				clone.Add((CloseSessionResponse)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
		#endregion
	}

	#endregion
}
