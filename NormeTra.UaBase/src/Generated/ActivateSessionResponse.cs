using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ActivateSessionResponse Class
	/// <summary>
	/// The ActivateSessionResponse structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ActivateSessionResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ActivateSessionResponse()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// The constructor and this deserialization hook share Initialize, so both paths start
			// from the same defaults.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_responseHeader = new ResponseHeader();
			// ServerNonce starts as null rather than an empty array, and its setter keeps null.
			// Unlike Results and DiagnosticInfos, callers must check it before use.
			m_serverNonce = null;
			m_results = new StatusCodeCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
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
		/// The ServerNonce.
		/// </summary>
		[DataMember(Name = "ServerNonce", IsRequired = false, Order = 2)]
		public byte[] ServerNonce
		{
			get { return m_serverNonce; }
			set { m_serverNonce = value; }
		}

		/// <summary>
		/// The Results.
		/// </summary>
		[DataMember(Name = "Results", IsRequired = false, Order = 3)]
		public StatusCodeCollection Results
		{
			get { return m_results; }

			set
			{
				m_results = value;

				// A null assignment becomes an empty collection, so Results is never null after a
				// setter call or a Decode.
				if (value == null)
				{
					m_results = new StatusCodeCollection();
				}
			}
		}

		/// <summary>
		/// The DiagnosticInfos.
		/// </summary>
		[DataMember(Name = "DiagnosticInfos", IsRequired = false, Order = 4)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos; }

			set
			{
				m_diagnosticInfos = value;

				if (value == null)
				{
					m_diagnosticInfos = new DiagnosticInfoCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ActivateSessionResponse.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ActivateSessionResponse; } }

		/// <summary>
		/// The BinaryEncodingId for ActivateSessionResponse.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ActivateSessionResponse_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ActivateSessionResponse.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ActivateSessionResponse_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Write order and names must match Decode and the DataMember Order values: header,
			// nonce, results, diagnostics.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteByteString("ServerNonce", ServerNonce);
			encoder.WriteStatusCodeArray("Results", Results);
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Decoded values go through the property setters, so null arrays for Results and
			// DiagnosticInfos become empty collections.
			ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);
			ServerNonce = decoder.ReadByteString("ServerNonce");
			Results = decoder.ReadStatusCodeArray("Results");
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");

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

			ActivateSessionResponse value = encodeable as ActivateSessionResponse;

			if (value == null)
			{
				return false;
			}

			// Members are compared in declaration order, and the first mismatch returns false.
			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_serverNonce, value.m_serverNonce)) return false;
			if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ActivateSessionResponse clone = (ActivateSessionResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(m_responseHeader);
			// The array reference copied by MemberwiseClone is replaced with the result of
			// TypeUtils.Clone, like the other reference members.
			clone.m_serverNonce = (byte[])TypeUtils.Clone(m_serverNonce);
			clone.m_results = (StatusCodeCollection)TypeUtils.Clone(m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(m_diagnosticInfos);

			return clone;
		}
		#endregion

		#region Private Fields
		private ResponseHeader m_responseHeader;
		private byte[] m_serverNonce;
		private StatusCodeCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion
	}
	#endregion
}
