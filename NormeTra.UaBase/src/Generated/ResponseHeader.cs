using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ResponseHeader Class
	/// <summary>
	/// The ResponseHeader structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ResponseHeader : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ResponseHeader()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// This also gives StringTable an empty collection before deserialization, because no
			// constructor runs on that path.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_timestamp = DateTime.MinValue;
			m_requestHandle = (uint)0;
			// The default result is Good, so a header built without setting ServiceResult reports
			// success.
			m_serviceResult = StatusCodes.Good;
			m_serviceDiagnostics = null;
			// StringTable starts empty rather than null. The setter keeps it that way.
			m_stringTable = new StringCollection();
			m_additionalHeader = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Timestamp.
		/// </summary>
		[DataMember(Name = "Timestamp", IsRequired = false, Order = 1)]
		public DateTime Timestamp
		{
			get { return m_timestamp; }
			set { m_timestamp = value; }
		}

		/// <summary>
		/// The RequestHandle.
		/// </summary>
		[DataMember(Name = "RequestHandle", IsRequired = false, Order = 2)]
		public uint RequestHandle
		{
			get { return m_requestHandle; }
			set { m_requestHandle = value; }
		}

		/// <summary>
		/// The ServiceResult.
		/// </summary>
		[DataMember(Name = "ServiceResult", IsRequired = false, Order = 3)]
		public StatusCode ServiceResult
		{
			get { return m_serviceResult; }
			set { m_serviceResult = value; }
		}

		/// <summary>
		/// The ServiceDiagnostics.
		/// </summary>
		[DataMember(Name = "ServiceDiagnostics", IsRequired = false, Order = 4)]
		public DiagnosticInfo ServiceDiagnostics
		{
			get { return m_serviceDiagnostics; }
			set { m_serviceDiagnostics = value; }
		}

		/// <summary>
		/// The StringTable.
		/// </summary>
		[DataMember(Name = "StringTable", IsRequired = false, Order = 5)]
		public StringCollection StringTable
		{
			get { return m_stringTable; }

			set
			{
				m_stringTable = value;

				// Null is replaced by an empty collection, so the getter never returns null and
				// Encode always receives a collection.
				if (value == null)
				{
					m_stringTable = new StringCollection();
				}
			}
		}

		/// <summary>
		/// The AdditionalHeader.
		/// </summary>
		[DataMember(Name = "AdditionalHeader", IsRequired = false, Order = 6)]
		public ExtensionObject AdditionalHeader
		{
			get { return m_additionalHeader; }
			set { m_additionalHeader = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ResponseHeader.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ResponseHeader; } }

		/// <summary>
		/// The BinaryEncodingId for ResponseHeader.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ResponseHeader_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ResponseHeader.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ResponseHeader_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Push and Pop must stay paired, and nothing between them may return early.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The write order must match Decode and the DataMember Order values 1 to 6. Reordering
			// only one side breaks round trips.
			encoder.WriteDateTime("Timestamp", Timestamp);
			encoder.WriteUInt32("RequestHandle", RequestHandle);
			encoder.WriteStatusCode("ServiceResult", ServiceResult);
			encoder.WriteDiagnosticInfo("ServiceDiagnostics", ServiceDiagnostics);
			encoder.WriteStringArray("StringTable", StringTable);
			encoder.WriteExtensionObject("AdditionalHeader", AdditionalHeader);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Timestamp = decoder.ReadDateTime("Timestamp");
			RequestHandle = decoder.ReadUInt32("RequestHandle");
			ServiceResult = decoder.ReadStatusCode("ServiceResult");
			ServiceDiagnostics = decoder.ReadDiagnosticInfo("ServiceDiagnostics");
			// This assigns through the property rather than the field, so a null array from the
			// decoder becomes an empty collection.
			StringTable = decoder.ReadStringArray("StringTable");
			AdditionalHeader = decoder.ReadExtensionObject("AdditionalHeader");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// The same instance short-circuits before any field comparison. The as cast below
			// returns null for null or unrelated types, which yields false.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ResponseHeader value = encodeable as ResponseHeader;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_timestamp, value.m_timestamp)) return false;
			if (!TypeUtils.IsEqual(m_requestHandle, value.m_requestHandle)) return false;
			if (!TypeUtils.IsEqual(m_serviceResult, value.m_serviceResult)) return false;
			if (!TypeUtils.IsEqual(m_serviceDiagnostics, value.m_serviceDiagnostics)) return false;
			if (!TypeUtils.IsEqual(m_stringTable, value.m_stringTable)) return false;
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
			// MemberwiseClone shares the StringCollection, DiagnosticInfo and ExtensionObject
			// references with the original. These fields are reassigned from TypeUtils.Clone so
			// they are not left shared.
			ResponseHeader clone = (ResponseHeader)this.MemberwiseClone();

			clone.m_timestamp = (DateTime)TypeUtils.Clone(m_timestamp);
			clone.m_requestHandle = (uint)TypeUtils.Clone(m_requestHandle);
			clone.m_serviceResult = (StatusCode)TypeUtils.Clone(m_serviceResult);
			clone.m_serviceDiagnostics = (DiagnosticInfo)TypeUtils.Clone(m_serviceDiagnostics);
			clone.m_stringTable = (StringCollection)TypeUtils.Clone(m_stringTable);
			clone.m_additionalHeader = (ExtensionObject)TypeUtils.Clone(m_additionalHeader);

			return clone;
		}
		#endregion

		#region Private Fields
		private DateTime m_timestamp;
		private uint m_requestHandle;
		private StatusCode m_serviceResult;
		private DiagnosticInfo m_serviceDiagnostics;
		private StringCollection m_stringTable;
		private ExtensionObject m_additionalHeader;
		#endregion
	}
	#endregion
}
