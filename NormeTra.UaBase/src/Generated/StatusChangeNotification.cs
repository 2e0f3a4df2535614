using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region StatusChangeNotification Class
	/// <summary>
	/// The StatusChangeNotification structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class StatusChangeNotification : NotificationData
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public StatusChangeNotification()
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
			m_status = StatusCodes.Good;
			m_diagnosticInfo = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Status.
		/// </summary>
		[DataMember(Name = "Status", IsRequired = false, Order = 1)]
		public StatusCode Status
		{
			get { return m_status; }
			set { m_status = value; }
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
		/// The DataType Id for StatusChangeNotification.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.StatusChangeNotification; } }

		/// <summary>
		/// The BinaryEncodingId for StatusChangeNotification.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.StatusChangeNotification_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for StatusChangeNotification.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.StatusChangeNotification_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteStatusCode("Status", Status);
			encoder.WriteDiagnosticInfo("DiagnosticInfo", DiagnosticInfo);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Status = decoder.ReadStatusCode("Status");
			DiagnosticInfo = decoder.ReadDiagnosticInfo("DiagnosticInfo");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			StatusChangeNotification value = encodeable as StatusChangeNotification;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_status, value.m_status)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfo, value.m_diagnosticInfo)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			StatusChangeNotification clone = (StatusChangeNotification)base.Clone();

			clone.m_status = (StatusCode)TypeUtils.Clone(m_status);
			clone.m_diagnosticInfo = (DiagnosticInfo)TypeUtils.Clone(m_diagnosticInfo);

			return clone;
		}
		#endregion

		#region Private Fields
		private StatusCode m_status;
		private DiagnosticInfo m_diagnosticInfo;
		#endregion
	}
	#endregion
}
