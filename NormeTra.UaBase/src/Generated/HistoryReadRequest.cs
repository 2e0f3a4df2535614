using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region HistoryReadRequest Class
	/// <summary>
	/// The HistoryReadRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class HistoryReadRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public HistoryReadRequest()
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
			m_requestHeader = new RequestHeader();
			// HistoryReadDetails alone starts null. It has no setter guard, so Encode can be
			// handed a null extension object.
			m_historyReadDetails = null;
			m_timestampsToReturn = (TimestampsToReturn)0;
			m_releaseContinuationPoints = false;
			// NodesToRead starts empty, and its setter keeps it non-null, because Encode calls
			// NodesToRead.ToArray without a check.
			m_nodesToRead = new HistoryReadValueIdCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The RequestHeader.
		/// </summary>
		[DataMember(Name = "RequestHeader", IsRequired = false, Order = 1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader; }
			set { m_requestHeader = value; }
		}

		/// <summary>
		/// The HistoryReadDetails.
		/// </summary>
		[DataMember(Name = "HistoryReadDetails", IsRequired = false, Order = 2)]
		public ExtensionObject HistoryReadDetails
		{
			get { return m_historyReadDetails; }
			set { m_historyReadDetails = value; }
		}

		/// <summary>
		/// The TimestampsToReturn.
		/// </summary>
		[DataMember(Name = "TimestampsToReturn", IsRequired = false, Order = 3)]
		public TimestampsToReturn TimestampsToReturn
		{
			get { return m_timestampsToReturn; }
			set { m_timestampsToReturn = value; }
		}

		/// <summary>
		/// The ReleaseContinuationPoints.
		/// </summary>
		[DataMember(Name = "ReleaseContinuationPoints", IsRequired = false, Order = 4)]
		public bool ReleaseContinuationPoints
		{
			get { return m_releaseContinuationPoints; }
			set { m_releaseContinuationPoints = value; }
		}

		/// <summary>
		/// The NodesToRead.
		/// </summary>
		[DataMember(Name = "NodesToRead", IsRequired = false, Order = 5)]
		public HistoryReadValueIdCollection NodesToRead
		{
			get { return m_nodesToRead; }

			set
			{
				m_nodesToRead = value;

				// A null assignment, including one from Decode, becomes an empty collection, which
				// keeps the ToArray call in Encode from throwing.
				if (value == null)
				{
					m_nodesToRead = new HistoryReadValueIdCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for HistoryReadRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.HistoryReadRequest; } }

		/// <summary>
		/// The BinaryEncodingId for HistoryReadRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.HistoryReadRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for HistoryReadRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.HistoryReadRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Decode reads these five fields in the same order under the same namespace. Changing
			// one method without the other misaligns every later field.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteExtensionObject("HistoryReadDetails", HistoryReadDetails);
			// TimestampsToReturn is written as an enumeration, and Decode reads it back with
			// ReadEnumerated for the same type.
			encoder.WriteEnumerated("TimestampsToReturn", TimestampsToReturn);
			encoder.WriteBoolean("ReleaseContinuationPoints", ReleaseContinuationPoints);
			encoder.WriteEncodeableArray("NodesToRead", NodesToRead.ToArray(), typeof(HistoryReadValueId));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The header is read through the shared helper rather than ReadEncodeable, and it must
			// consume exactly what WriteEncodeable produced.
			RequestHeader = DecodeHelpers.DecodeRequestHeader(decoder, true);
			HistoryReadDetails = decoder.ReadExtensionObject("HistoryReadDetails");
			TimestampsToReturn = (TimestampsToReturn)decoder.ReadEnumerated("TimestampsToReturn", typeof(TimestampsToReturn));
			ReleaseContinuationPoints = decoder.ReadBoolean("ReleaseContinuationPoints");
			// The decoded array is converted to the collection type, and the setter turns a null
			// result into an empty collection.
			NodesToRead = (HistoryReadValueIdCollection)(HistoryReadValueId[])decoder.ReadEncodeableArray("NodesToRead", typeof(HistoryReadValueId));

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

			// The as cast rejects null and other types, so both compare unequal.
			HistoryReadRequest value = encodeable as HistoryReadRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_historyReadDetails, value.m_historyReadDetails)) return false;
			if (!TypeUtils.IsEqual(m_timestampsToReturn, value.m_timestampsToReturn)) return false;
			if (!TypeUtils.IsEqual(m_releaseContinuationPoints, value.m_releaseContinuationPoints)) return false;
			if (!TypeUtils.IsEqual(m_nodesToRead, value.m_nodesToRead)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// The shallow copy is followed by per-field copies, so the header, the details and the
			// node list are not shared with the source.
			HistoryReadRequest clone = (HistoryReadRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			clone.m_historyReadDetails = (ExtensionObject)TypeUtils.Clone(m_historyReadDetails);
			clone.m_timestampsToReturn = (TimestampsToReturn)TypeUtils.Clone(m_timestampsToReturn);
			clone.m_releaseContinuationPoints = (bool)TypeUtils.Clone(m_releaseContinuationPoints);
			clone.m_nodesToRead = (HistoryReadValueIdCollection)TypeUtils.Clone(m_nodesToRead);

			return clone;
		}
		#endregion

		#region Private Fields
		private RequestHeader m_requestHeader;
		private ExtensionObject m_historyReadDetails;
		private TimestampsToReturn m_timestampsToReturn;
		private bool m_releaseContinuationPoints;
		private HistoryReadValueIdCollection m_nodesToRead;
		#endregion
	}
	#endregion
}
