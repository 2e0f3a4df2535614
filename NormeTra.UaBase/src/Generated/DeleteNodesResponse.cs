using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region DeleteNodesResponse Class
	/// <summary>
	/// The DeleteNodesResponse structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class DeleteNodesResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DeleteNodesResponse()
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
		/// The Results.
		/// </summary>
		[DataMember(Name = "Results", IsRequired = false, Order = 2)]
		public StatusCodeCollection Results
		{
			get { return m_results; }

			set
			{
				m_results = value;

				if (value == null)
				{
					m_results = new StatusCodeCollection();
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

				if (value == null)
				{
					m_diagnosticInfos = new DiagnosticInfoCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for DeleteNodesResponse.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.DeleteNodesResponse; } }

		/// <summary>
		/// The BinaryEncodingId for DeleteNodesResponse.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.DeleteNodesResponse_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for DeleteNodesResponse.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.DeleteNodesResponse_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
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

			ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);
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

			DeleteNodesResponse value = encodeable as DeleteNodesResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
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
			DeleteNodesResponse clone = (DeleteNodesResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(m_responseHeader);
			clone.m_results = (StatusCodeCollection)TypeUtils.Clone(m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(m_diagnosticInfos);

			return clone;
		}
		#endregion

		#region Private Fields
		private ResponseHeader m_responseHeader;
		private StatusCodeCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion
	}
	#endregion
}
