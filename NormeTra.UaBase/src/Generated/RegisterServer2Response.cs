/*
 * Holds the reply to a register-server-2 call: a response header, a collection of
 * per-configuration status codes and a collection of diagnostic infos. Encode and Decode push the
 * types namespace, handle the three fields in one fixed order, then pop it, so the two methods
 * must change together. Initialize runs from both the constructor and the deserialization
 * callback, and both collection setters turn null into an empty collection, so those two
 * collections are not null after construction or assignment. Clone and IsEqual walk the same three
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region RegisterServer2Response Class
	/// <summary>
	/// The RegisterServer2Response structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class RegisterServer2Response : IEncodeable, ICloneable, IServiceResponse
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public RegisterServer2Response()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContract deserialization does not run constructors, so this callback gives the
			// fields the same defaults the constructor does before any member values are read in.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_responseHeader = new ResponseHeader();
			m_configurationResults = new StatusCodeCollection();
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
			// Unlike the two collection setters, null is stored here as is.
			set { m_responseHeader = value; }
		}

		/// <summary>
		/// The ConfigurationResults.
		/// </summary>
		[DataMember(Name = "ConfigurationResults", IsRequired = false, Order = 2)]
		public StatusCodeCollection ConfigurationResults
		{
			get { return m_configurationResults; }

			set
			{
				m_configurationResults = value;

				// Swapping null for an empty collection means that if the decoder yields null for
				// an absent array, readers still get an empty collection.
				if (value == null)
				{
					m_configurationResults = new StatusCodeCollection();
				}
			}
		}

		/// <summary>
		/// The DiagnosticInfos.
		/// </summary>
		[DataMember(Name = "DiagnosticInfos", IsRequired = false, Order = 3)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos; }

			set
			{
				m_diagnosticInfos = value;

				// Same null-to-empty rule as ConfigurationResults, so the diagnostics collection
				// is not left null by assignment.
				if (value == null)
				{
					m_diagnosticInfos = new DiagnosticInfoCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for RegisterServer2Response.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.RegisterServer2Response; } }

		/// <summary>
		/// The BinaryEncodingId for RegisterServer2Response.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.RegisterServer2Response_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for RegisterServer2Response.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.RegisterServer2Response_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Fields are written header, results, diagnostics; Decode reads them in this same
			// order, and changing one without the other misaligns fields in an order-dependent
			// encoding.
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteStatusCodeArray("ConfigurationResults", ConfigurationResults);
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);
			ConfigurationResults = decoder.ReadStatusCodeArray("ConfigurationResults");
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

			// The as-cast yields null for a null argument or an unrelated type, which returns
			// false below.
			RegisterServer2Response value = encodeable as RegisterServer2Response;

			if (value == null)
			{
				return false;
			}

			// Fields are compared in declaration order and the method returns false at the first
			// mismatch.
			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_configurationResults, value.m_configurationResults)) return false;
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
			// MemberwiseClone keeps the runtime type and copies every field; the lines below
			// replace each copied reference with the result of TypeUtils.Clone.
			RegisterServer2Response clone = (RegisterServer2Response)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(m_responseHeader);
			clone.m_configurationResults = (StatusCodeCollection)TypeUtils.Clone(m_configurationResults);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(m_diagnosticInfos);

			return clone;
		}
		#endregion

		#region Private Fields
		private ResponseHeader m_responseHeader;
		private StatusCodeCollection m_configurationResults;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion
	}
	#endregion
}
