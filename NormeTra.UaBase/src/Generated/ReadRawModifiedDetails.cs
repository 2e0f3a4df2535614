using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ReadRawModifiedDetails Class
	/// <summary>
	/// The ReadRawModifiedDetails structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ReadRawModifiedDetails : HistoryReadDetails
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ReadRawModifiedDetails()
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
			m_isReadModified = false;
			m_startTime = DateTime.MinValue;
			m_endTime = DateTime.MinValue;
			m_numValuesPerNode = (uint)0;
			m_returnBounds = false;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The IsReadModified.
		/// </summary>
		[DataMember(Name = "IsReadModified", IsRequired = false, Order = 1)]
		public bool IsReadModified
		{
			get { return m_isReadModified; }
			set { m_isReadModified = value; }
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
		/// The NumValuesPerNode.
		/// </summary>
		[DataMember(Name = "NumValuesPerNode", IsRequired = false, Order = 4)]
		public uint NumValuesPerNode
		{
			get { return m_numValuesPerNode; }
			set { m_numValuesPerNode = value; }
		}

		/// <summary>
		/// The ReturnBounds.
		/// </summary>
		[DataMember(Name = "ReturnBounds", IsRequired = false, Order = 5)]
		public bool ReturnBounds
		{
			get { return m_returnBounds; }
			set { m_returnBounds = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ReadRawModifiedDetails.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.ReadRawModifiedDetails; } }

		/// <summary>
		/// The BinaryEncodingId for ReadRawModifiedDetails.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ReadRawModifiedDetails_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ReadRawModifiedDetails.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.ReadRawModifiedDetails_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteBoolean("IsReadModified", IsReadModified);
			encoder.WriteDateTime("StartTime", StartTime);
			encoder.WriteDateTime("EndTime", EndTime);
			encoder.WriteUInt32("NumValuesPerNode", NumValuesPerNode);
			encoder.WriteBoolean("ReturnBounds", ReturnBounds);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			IsReadModified = decoder.ReadBoolean("IsReadModified");
			StartTime = decoder.ReadDateTime("StartTime");
			EndTime = decoder.ReadDateTime("EndTime");
			NumValuesPerNode = decoder.ReadUInt32("NumValuesPerNode");
			ReturnBounds = decoder.ReadBoolean("ReturnBounds");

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

			ReadRawModifiedDetails value = encodeable as ReadRawModifiedDetails;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_isReadModified, value.m_isReadModified)) return false;
			if (!TypeUtils.IsEqual(m_startTime, value.m_startTime)) return false;
			if (!TypeUtils.IsEqual(m_endTime, value.m_endTime)) return false;
			if (!TypeUtils.IsEqual(m_numValuesPerNode, value.m_numValuesPerNode)) return false;
			if (!TypeUtils.IsEqual(m_returnBounds, value.m_returnBounds)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			ReadRawModifiedDetails clone = (ReadRawModifiedDetails)base.Clone();

			clone.m_isReadModified = (bool)TypeUtils.Clone(m_isReadModified);
			clone.m_startTime = (DateTime)TypeUtils.Clone(m_startTime);
			clone.m_endTime = (DateTime)TypeUtils.Clone(m_endTime);
			clone.m_numValuesPerNode = (uint)TypeUtils.Clone(m_numValuesPerNode);
			clone.m_returnBounds = (bool)TypeUtils.Clone(m_returnBounds);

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
		private bool m_isReadModified;
		private DateTime m_startTime;
		private DateTime m_endTime;
		private uint m_numValuesPerNode;
		private bool m_returnBounds;
		#endregion
	}
	#endregion
}
