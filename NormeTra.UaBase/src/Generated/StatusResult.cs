using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region StatusResult Class
	/// <summary>
	/// The StatusResult structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class StatusResult : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public StatusResult()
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
			m_diagnosticInfo = null;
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
		/// The DiagnosticInfo.
		/// </summary>
		[DataMember(Name = "DiagnosticInfo", IsRequired = false, Order = 2)]
		public DiagnosticInfo DiagnosticInfo
		{
			get { return m_diagnosticInfo; }
			set { m_diagnosticInfo = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for StatusResult.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.StatusResult; } }

		/// <summary>
		/// The BinaryEncodingId for StatusResult.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.StatusResult_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for StatusResult.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.StatusResult_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteStatusCode("StatusCode", StatusCode);
			encoder.WriteDiagnosticInfo("DiagnosticInfo", DiagnosticInfo);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			StatusCode = decoder.ReadStatusCode("StatusCode");
			DiagnosticInfo = decoder.ReadDiagnosticInfo("DiagnosticInfo");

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

			StatusResult value = encodeable as StatusResult;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_statusCode, value.m_statusCode)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfo, value.m_diagnosticInfo)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			StatusResult clone = (StatusResult)this.MemberwiseClone();

			clone.m_statusCode = (StatusCode)TypeUtils.Clone(m_statusCode);
			clone.m_diagnosticInfo = (DiagnosticInfo)TypeUtils.Clone(m_diagnosticInfo);

			return clone;
		}
		#endregion

		#region Private Fields
		private StatusCode m_statusCode;
		private DiagnosticInfo m_diagnosticInfo;
		#endregion
	}
	#endregion
}
