using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region HistoryUpdateResult Class
	/// <summary>
	/// The HistoryUpdateResult structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class HistoryUpdateResult : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public HistoryUpdateResult()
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
			m_statusCode = StatusCodes.Good;
			m_operationResults = new StatusCodeCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The StatusCode.
		/// </summary>
		[DataMember(Name = "StatusCode", IsRequired = false, Order = 1)]
		public StatusCode StatusCode
		{
			get { return m_statusCode; }
			set { m_statusCode = value; }
		}

		/// <summary>
		/// The OperationResults.
		/// </summary>
		[DataMember(Name = "OperationResults", IsRequired = false, Order = 2)]
		public StatusCodeCollection OperationResults
		{
			get { return m_operationResults; }

			set
			{
				m_operationResults = value;

				if (value == null)
				{
					m_operationResults = new StatusCodeCollection();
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
		/// The DataType Id for HistoryUpdateResult.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.HistoryUpdateResult; } }

		/// <summary>
		/// The BinaryEncodingId for HistoryUpdateResult.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.HistoryUpdateResult_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for HistoryUpdateResult.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.HistoryUpdateResult_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteStatusCode("StatusCode", StatusCode);
			encoder.WriteStatusCodeArray("OperationResults", OperationResults);
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			StatusCode = decoder.ReadStatusCode("StatusCode");
			OperationResults = decoder.ReadStatusCodeArray("OperationResults");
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

			HistoryUpdateResult value = encodeable as HistoryUpdateResult;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_statusCode, value.m_statusCode)) return false;
			if (!TypeUtils.IsEqual(m_operationResults, value.m_operationResults)) return false;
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
			HistoryUpdateResult clone = (HistoryUpdateResult)this.MemberwiseClone();

			clone.m_statusCode = (StatusCode)TypeUtils.Clone(m_statusCode);
			clone.m_operationResults = (StatusCodeCollection)TypeUtils.Clone(m_operationResults);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(m_diagnosticInfos);

			return clone;
		}
		#endregion

		#region Private Fields
		private StatusCode m_statusCode;
		private StatusCodeCollection m_operationResults;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion
	}
	#endregion
}
