using System;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace Evritor.Reviewer
{
	/// <summary>
	/// The lowest and highest value of a channel within one sample interval, with the interval's time
	/// and status, in the same units as ReviewerChannelSample.PVData.
	/// </summary>
	[DataContract(Namespace="http://evritor.com/reviewer/Types.xsd")]
	public class ReviewerChannelSampleMinMax : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ReviewerChannelSampleMinMax()
		{
			Initialize();
		}

		/// <summary>
		/// DataContract deserialization skips constructors, so the defaults are set here.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			Initialize();
		}

		private void Initialize()
		{
			m_Time = DateTime.MinValue;
			m_MinPVData = 0d;
			m_MaxPVData = 0d;
			m_Status = 0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The time of the sample interval.
		/// </summary>
		[DataMember(Name = "Time", IsRequired = false, Order = 1)]
		public DateTime Time
		{
			get { return m_Time; }
			set { m_Time = value; }
		}

		/// <summary>
		/// The lowest value in the interval.
		/// </summary>
		[DataMember(Name = "MinPVData", IsRequired = false, Order = 2)]
		public double MinPVData
		{
			get { return m_MinPVData; }
			set { m_MinPVData = value; }
		}

		/// <summary>
		/// The highest value in the interval.
		/// </summary>
		[DataMember(Name = "MaxPVData", IsRequired = false, Order = 3)]
		public double MaxPVData
		{
			get { return m_MaxPVData; }
			set { m_MaxPVData = value; }
		}

		/// <summary>
		/// The sample status of the interval.
		/// </summary>
		[DataMember(Name = "Status", IsRequired = false, Order = 4)]
		public int Status
		{
			get { return m_Status; }
			set { m_Status = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The data type id of the structure.
		/// </summary>
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ReviewerChannelSampleMinMax; }
		}

		/// <summary>
		/// The binary encoding id of the structure.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ReviewerChannelSampleMinMax_Encoding_DefaultBinary; }
		}

		/// <summary>
		/// The XML encoding id of the structure.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ReviewerChannelSampleMinMax_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Writes the fields in their DataMember order; Decode reads them back in the same order.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://evritor.com/reviewer/Types.xsd");
			encoder.WriteDateTime("Time", Time);
			encoder.WriteDouble("MinPVData", MinPVData);
			encoder.WriteDouble("MaxPVData", MaxPVData);
			encoder.WriteInt32("Status", Status);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Reads the fields in the order Encode writes them.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://evritor.com/reviewer/Types.xsd");
			Time = decoder.ReadDateTime("Time");
			MinPVData = decoder.ReadDouble("MinPVData");
			MaxPVData = decoder.ReadDouble("MaxPVData");
			Status = decoder.ReadInt32("Status");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects are equal.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ReviewerChannelSampleMinMax value = encodeable as ReviewerChannelSampleMinMax;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_Time, value.m_Time)) return false;
			if (!TypeUtils.IsEqual(m_MinPVData, value.m_MinPVData)) return false;
			if (!TypeUtils.IsEqual(m_MaxPVData, value.m_MaxPVData)) return false;
			if (!TypeUtils.IsEqual(m_Status, value.m_Status)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Makes a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ReviewerChannelSampleMinMax clone = (ReviewerChannelSampleMinMax)this.MemberwiseClone();

			clone.m_Time = (DateTime)TypeUtils.Clone(m_Time);
			clone.m_MinPVData = (double)TypeUtils.Clone(m_MinPVData);
			clone.m_MaxPVData = (double)TypeUtils.Clone(m_MaxPVData);
			clone.m_Status = (int)TypeUtils.Clone(m_Status);

			return clone;
		}
		#endregion

		#region Private Fields
		private DateTime m_Time;
		private double m_MinPVData;
		private double m_MaxPVData;
		private int m_Status;
		#endregion
	}
}
