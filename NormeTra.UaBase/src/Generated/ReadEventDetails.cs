using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ReadEventDetails Class
	/// <summary>
	/// The ReadEventDetails structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ReadEventDetails : HistoryReadDetails
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ReadEventDetails()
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
			m_numValuesPerNode = (uint)0;
			m_startTime = DateTime.MinValue;
			m_endTime = DateTime.MinValue;
			m_filter = new EventFilter();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The NumValuesPerNode.
		/// </summary>
		[DataMember(Name = "NumValuesPerNode", IsRequired = false, Order = 1)]
		public uint NumValuesPerNode
		{
			get { return m_numValuesPerNode; }
			set { m_numValuesPerNode = value; }
		}

		/// <summary>
		/// The StartTime.
		/// </summary>
		[DataMember(Name = "StartTime", IsRequired = false, Order = 2)]
		public DateTime StartTime
		{
			get { return m_startTime; }
			set { m_startTime = value; }
		}

		/// <summary>
		/// The EndTime.
		/// </summary>
		[DataMember(Name = "EndTime", IsRequired = false, Order = 3)]
		public DateTime EndTime
		{
			get { return m_endTime; }
			set { m_endTime = value; }
		}

		/// <summary>
		/// The Filter.
		/// </summary>
		[DataMember(Name = "Filter", IsRequired = false, Order = 4)]
		public EventFilter Filter
		{
			get { return m_filter; }
			set { m_filter = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ReadEventDetails.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.ReadEventDetails; } }

		/// <summary>
		/// The BinaryEncodingId for ReadEventDetails.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ReadEventDetails_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ReadEventDetails.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.ReadEventDetails_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt32("NumValuesPerNode", NumValuesPerNode);
			encoder.WriteDateTime("StartTime", StartTime);
			encoder.WriteDateTime("EndTime", EndTime);
			encoder.WriteEncodeable("Filter", Filter, typeof(EventFilter));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			NumValuesPerNode = decoder.ReadUInt32("NumValuesPerNode");
			StartTime = decoder.ReadDateTime("StartTime");
			EndTime = decoder.ReadDateTime("EndTime");
			Filter = (EventFilter)decoder.ReadEncodeable("Filter", typeof(EventFilter));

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

			ReadEventDetails value = encodeable as ReadEventDetails;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_numValuesPerNode, value.m_numValuesPerNode)) return false;
			if (!TypeUtils.IsEqual(m_startTime, value.m_startTime)) return false;
			if (!TypeUtils.IsEqual(m_endTime, value.m_endTime)) return false;
			if (!TypeUtils.IsEqual(m_filter, value.m_filter)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			ReadEventDetails clone = (ReadEventDetails)base.Clone();

			clone.m_numValuesPerNode = (uint)TypeUtils.Clone(m_numValuesPerNode);
			clone.m_startTime = (DateTime)TypeUtils.Clone(m_startTime);
			clone.m_endTime = (DateTime)TypeUtils.Clone(m_endTime);
			clone.m_filter = (EventFilter)TypeUtils.Clone(m_filter);

			return clone;
		}
		#endregion

		#region HistoryReadDetails Members
		/// <summary>
		/// Checks that the details select a valid time range.
		/// </summary>
		public override bool IsValid()
		{
			return ValidateHistoryDetails(StartTime, EndTime, NumValuesPerNode);
		}
		#endregion

		#region Private Fields
		private uint m_numValuesPerNode;
		private DateTime m_startTime;
		private DateTime m_endTime;
		private EventFilter m_filter;
		#endregion
	}
	#endregion
}
