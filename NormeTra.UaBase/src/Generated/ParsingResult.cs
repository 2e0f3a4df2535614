using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ParsingResult Class
	/// <summary>
	/// The ParsingResult structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ParsingResult : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ParsingResult()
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
			m_dataStatusCodes = new StatusCodeCollection();
			m_dataDiagnosticInfos = new DiagnosticInfoCollection();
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
		/// The DataStatusCodes.
		/// </summary>
		[DataMember(Name = "DataStatusCodes", IsRequired = false, Order = 2)]
		public StatusCodeCollection DataStatusCodes
		{
			get { return m_dataStatusCodes; }

			set
			{
				m_dataStatusCodes = value;

				if (value == null)
				{
					m_dataStatusCodes = new StatusCodeCollection();
				}
			}
		}

		/// <summary>
		/// The DataDiagnosticInfos.
		/// </summary>
		[DataMember(Name = "DataDiagnosticInfos", IsRequired = false, Order = 3)]
		public DiagnosticInfoCollection DataDiagnosticInfos
		{
			get { return m_dataDiagnosticInfos; }

			set
			{
				m_dataDiagnosticInfos = value;

				if (value == null)
				{
					m_dataDiagnosticInfos = new DiagnosticInfoCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ParsingResult.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ParsingResult; } }

		/// <summary>
		/// The BinaryEncodingId for ParsingResult.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ParsingResult_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ParsingResult.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ParsingResult_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteStatusCode("StatusCode", StatusCode);
			encoder.WriteStatusCodeArray("DataStatusCodes", DataStatusCodes);
			encoder.WriteDiagnosticInfoArray("DataDiagnosticInfos", DataDiagnosticInfos);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			StatusCode = decoder.ReadStatusCode("StatusCode");
			DataStatusCodes = decoder.ReadStatusCodeArray("DataStatusCodes");
			DataDiagnosticInfos = decoder.ReadDiagnosticInfoArray("DataDiagnosticInfos");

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

			ParsingResult value = encodeable as ParsingResult;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_statusCode, value.m_statusCode)) return false;
			if (!TypeUtils.IsEqual(m_dataStatusCodes, value.m_dataStatusCodes)) return false;
			if (!TypeUtils.IsEqual(m_dataDiagnosticInfos, value.m_dataDiagnosticInfos)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ParsingResult clone = (ParsingResult)this.MemberwiseClone();

			clone.m_statusCode = (StatusCode)TypeUtils.Clone(m_statusCode);
			clone.m_dataStatusCodes = (StatusCodeCollection)TypeUtils.Clone(m_dataStatusCodes);
			clone.m_dataDiagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(m_dataDiagnosticInfos);

			return clone;
		}
		#endregion

		#region Private Fields
		private StatusCode m_statusCode;
		private StatusCodeCollection m_dataStatusCodes;
		private DiagnosticInfoCollection m_dataDiagnosticInfos;
		#endregion
	}
	#endregion
}
