using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region RequestHeader Class
	/// <summary>
	/// The RequestHeader structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class RequestHeader : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public RequestHeader()
		{
			// The constructor and the deserialization callback share Initialize, so both paths
			// start from the same defaults.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer does not run constructors, so this callback is what sets
			// defaults before members are read. Every DataMember has IsRequired = false, so a
			// member absent from the input keeps the value Initialize gave it.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_authenticationToken = null;
			// The default is DateTime.MinValue, not the current time, so a caller that wants a
			// real timestamp must set one.
			m_timestamp = DateTime.MinValue;
			m_requestHandle = (uint)0;
			m_returnDiagnostics = (uint)0;
			m_auditEntryId = null;
			m_timeoutHint = (uint)0;
			m_additionalHeader = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The AuthenticationToken.
		/// </summary>
		[DataMember(Name = "AuthenticationToken", IsRequired = false, Order = 1)]
		public NodeId AuthenticationToken
		{
			get { return m_authenticationToken; }
			set { m_authenticationToken = value; }
		}

		/// <summary>
		/// The Timestamp.
		/// </summary>
		[DataMember(Name = "Timestamp", IsRequired = false, Order = 2)]
		public DateTime Timestamp
		{
			get { return m_timestamp; }
			set { m_timestamp = value; }
		}

		/// <summary>
		/// The RequestHandle.
		/// </summary>
		[DataMember(Name = "RequestHandle", IsRequired = false, Order = 3)]
		public uint RequestHandle
		{
			get { return m_requestHandle; }
			set { m_requestHandle = value; }
		}

		/// <summary>
		/// The ReturnDiagnostics.
		/// </summary>
		[DataMember(Name = "ReturnDiagnostics", IsRequired = false, Order = 4)]
		public uint ReturnDiagnostics
		{
			get { return m_returnDiagnostics; }
			set { m_returnDiagnostics = value; }
		}

		/// <summary>
		/// The AuditEntryId.
		/// </summary>
		[DataMember(Name = "AuditEntryId", IsRequired = false, Order = 5)]
		public string AuditEntryId
		{
			get { return m_auditEntryId; }
			set { m_auditEntryId = value; }
		}

		/// <summary>
		/// The TimeoutHint.
		/// </summary>
		[DataMember(Name = "TimeoutHint", IsRequired = false, Order = 6)]
		public uint TimeoutHint
		{
			get { return m_timeoutHint; }
			set { m_timeoutHint = value; }
		}

		/// <summary>
		/// The AdditionalHeader.
		/// </summary>
		[DataMember(Name = "AdditionalHeader", IsRequired = false, Order = 7)]
		public ExtensionObject AdditionalHeader
		{
			get { return m_additionalHeader; }
			set { m_additionalHeader = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for RequestHeader.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.RequestHeader; } }

		/// <summary>
		/// The BinaryEncodingId for RequestHeader.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.RequestHeader_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for RequestHeader.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.RequestHeader_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Push and Pop must stay paired around the writes. A return or throw between them
			// would leave this namespace pushed on the encoder.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The write order must match the read order in Decode and the DataMember Order values
			// 1 to 7. A positional encoding reads fields back by sequence, so reordering only one
			// side breaks round trips without any error.
			encoder.WriteNodeId("AuthenticationToken", AuthenticationToken);
			encoder.WriteDateTime("Timestamp", Timestamp);
			encoder.WriteUInt32("RequestHandle", RequestHandle);
			encoder.WriteUInt32("ReturnDiagnostics", ReturnDiagnostics);
			encoder.WriteString("AuditEntryId", AuditEntryId);
			encoder.WriteUInt32("TimeoutHint", TimeoutHint);
			encoder.WriteExtensionObject("AdditionalHeader", AdditionalHeader);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Reads follow exactly the sequence Encode writes.
			AuthenticationToken = decoder.ReadNodeId("AuthenticationToken");
			Timestamp = decoder.ReadDateTime("Timestamp");
			RequestHandle = decoder.ReadUInt32("RequestHandle");
			ReturnDiagnostics = decoder.ReadUInt32("ReturnDiagnostics");
			AuditEntryId = decoder.ReadString("AuditEntryId");
			TimeoutHint = decoder.ReadUInt32("TimeoutHint");
			AdditionalHeader = decoder.ReadExtensionObject("AdditionalHeader");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// The same instance is equal without comparing any field.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			// The as cast yields null both for a null argument and for an object of an unrelated
			// type, so both cases return false. A subclass instance passes the cast and is
			// compared field by field.
			RequestHeader value = encodeable as RequestHeader;

			if (value == null)
			{
				return false;
			}

			// A field added to the class needs a line here too. Otherwise two headers that differ
			// only in that field compare equal.
			if (!TypeUtils.IsEqual(m_authenticationToken, value.m_authenticationToken)) return false;
			if (!TypeUtils.IsEqual(m_timestamp, value.m_timestamp)) return false;
			if (!TypeUtils.IsEqual(m_requestHandle, value.m_requestHandle)) return false;
			if (!TypeUtils.IsEqual(m_returnDiagnostics, value.m_returnDiagnostics)) return false;
			if (!TypeUtils.IsEqual(m_auditEntryId, value.m_auditEntryId)) return false;
			if (!TypeUtils.IsEqual(m_timeoutHint, value.m_timeoutHint)) return false;
			if (!TypeUtils.IsEqual(m_additionalHeader, value.m_additionalHeader)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone leaves the reference fields shared with the original. Each field is
			// then reassigned from TypeUtils.Clone so the clone does not keep the original's
			// references.
			RequestHeader clone = (RequestHeader)this.MemberwiseClone();

			clone.m_authenticationToken = (NodeId)TypeUtils.Clone(m_authenticationToken);
			clone.m_timestamp = (DateTime)TypeUtils.Clone(m_timestamp);
			clone.m_requestHandle = (uint)TypeUtils.Clone(m_requestHandle);
			clone.m_returnDiagnostics = (uint)TypeUtils.Clone(m_returnDiagnostics);
			clone.m_auditEntryId = (string)TypeUtils.Clone(m_auditEntryId);
			clone.m_timeoutHint = (uint)TypeUtils.Clone(m_timeoutHint);
			clone.m_additionalHeader = (ExtensionObject)TypeUtils.Clone(m_additionalHeader);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_authenticationToken;
		private DateTime m_timestamp;
		private uint m_requestHandle;
		private uint m_returnDiagnostics;
		private string m_auditEntryId;
		private uint m_timeoutHint;
		private ExtensionObject m_additionalHeader;
		#endregion
	}
	#endregion
}
