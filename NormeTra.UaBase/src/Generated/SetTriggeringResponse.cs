using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region SetTriggeringResponse Class
	/// <summary>
	/// The SetTriggeringResponse structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class SetTriggeringResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SetTriggeringResponse()
		{
			// Initialize gives a non-null header and four empty collections on every construction
			// path.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer skips constructors. This hook supplies the same defaults
			// before members are read, so absent members stay empty rather than null.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_responseHeader = new ResponseHeader();
			// Each result list and its diagnostics list start empty and separate. Nothing in this
			// class ties their lengths to each other or to the request's link lists.
			m_addResults = new StatusCodeCollection();
			m_addDiagnosticInfos = new DiagnosticInfoCollection();
			m_removeResults = new StatusCodeCollection();
			m_removeDiagnosticInfos = new DiagnosticInfoCollection();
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
			// Unlike the collections, the header setter stores null as given.
			set { m_responseHeader = value; }
		}

		/// <summary>
		/// The AddResults.
		/// </summary>
		[DataMember(Name = "AddResults", IsRequired = false, Order = 2)]
		public StatusCodeCollection AddResults
		{
			get { return m_addResults; }

			set
			{
				m_addResults = value;

				// A null value, including one returned by the decoder, is replaced by an empty
				// collection, so the getter never returns null.
				if (value == null)
				{
					m_addResults = new StatusCodeCollection();
				}
			}
		}

		/// <summary>
		/// The AddDiagnosticInfos.
		/// </summary>
		[DataMember(Name = "AddDiagnosticInfos", IsRequired = false, Order = 3)]
		public DiagnosticInfoCollection AddDiagnosticInfos
		{
			get { return m_addDiagnosticInfos; }

			set
			{
				m_addDiagnosticInfos = value;

				if (value == null)
				{
					m_addDiagnosticInfos = new DiagnosticInfoCollection();
				}
			}
		}

		/// <summary>
		/// The RemoveResults.
		/// </summary>
		[DataMember(Name = "RemoveResults", IsRequired = false, Order = 4)]
		public StatusCodeCollection RemoveResults
		{
			get { return m_removeResults; }

			set
			{
				m_removeResults = value;

				if (value == null)
				{
					m_removeResults = new StatusCodeCollection();
				}
			}
		}

		/// <summary>
		/// The RemoveDiagnosticInfos.
		/// </summary>
		[DataMember(Name = "RemoveDiagnosticInfos", IsRequired = false, Order = 5)]
		public DiagnosticInfoCollection RemoveDiagnosticInfos
		{
			get { return m_removeDiagnosticInfos; }

			set
			{
				m_removeDiagnosticInfos = value;

				if (value == null)
				{
					m_removeDiagnosticInfos = new DiagnosticInfoCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for SetTriggeringResponse.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.SetTriggeringResponse; } }

		/// <summary>
		/// The BinaryEncodingId for SetTriggeringResponse.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.SetTriggeringResponse_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for SetTriggeringResponse.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.SetTriggeringResponse_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Encode and Decode must keep the same field order, which also matches the DataMember
			// Order values, because binary decoding is positional.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			// Each results array is written immediately before its diagnostics array, and Decode
			// reads them back in the same pairs.
			encoder.WriteStatusCodeArray("AddResults", AddResults);
			encoder.WriteDiagnosticInfoArray("AddDiagnosticInfos", AddDiagnosticInfos);
			encoder.WriteStatusCodeArray("RemoveResults", RemoveResults);
			encoder.WriteDiagnosticInfoArray("RemoveDiagnosticInfos", RemoveDiagnosticInfos);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The header goes through DecodeHelpers rather than ReadEncodeable. It must stay first
			// to match Encode.
			ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);
			AddResults = decoder.ReadStatusCodeArray("AddResults");
			AddDiagnosticInfos = decoder.ReadDiagnosticInfoArray("AddDiagnosticInfos");
			RemoveResults = decoder.ReadStatusCodeArray("RemoveResults");
			RemoveDiagnosticInfos = decoder.ReadDiagnosticInfoArray("RemoveDiagnosticInfos");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// The same instance short-circuits here. A null argument or another type fails the
			// as-cast below and returns false.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			SetTriggeringResponse value = encodeable as SetTriggeringResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_addResults, value.m_addResults)) return false;
			if (!TypeUtils.IsEqual(m_addDiagnosticInfos, value.m_addDiagnosticInfos)) return false;
			if (!TypeUtils.IsEqual(m_removeResults, value.m_removeResults)) return false;
			if (!TypeUtils.IsEqual(m_removeDiagnosticInfos, value.m_removeDiagnosticInfos)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// Every field is reassigned after MemberwiseClone. A new field left out here would be
			// shared between the clone and the original.
			SetTriggeringResponse clone = (SetTriggeringResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(m_responseHeader);
			clone.m_addResults = (StatusCodeCollection)TypeUtils.Clone(m_addResults);
			clone.m_addDiagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(m_addDiagnosticInfos);
			clone.m_removeResults = (StatusCodeCollection)TypeUtils.Clone(m_removeResults);
			clone.m_removeDiagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(m_removeDiagnosticInfos);

			return clone;
		}
		#endregion

		#region Private Fields
		private ResponseHeader m_responseHeader;
		private StatusCodeCollection m_addResults;
		private DiagnosticInfoCollection m_addDiagnosticInfos;
		private StatusCodeCollection m_removeResults;
		private DiagnosticInfoCollection m_removeDiagnosticInfos;
		#endregion
	}
	#endregion
}
