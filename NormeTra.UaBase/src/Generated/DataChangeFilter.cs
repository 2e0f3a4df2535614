using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region DataChangeFilter Class
	/// <summary>
	/// The DataChangeFilter structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class DataChangeFilter : MonitoringFilter
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DataChangeFilter()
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
			m_trigger = (DataChangeTrigger)0;
			m_deadbandType = (uint)0;
			m_deadbandValue = (double)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Trigger.
		/// </summary>
		[DataMember(Name = "Trigger", IsRequired = false, Order = 1)]
		public DataChangeTrigger Trigger
		{
			get { return m_trigger; }
			set { m_trigger = value; }
		}

		/// <summary>
		/// The DeadbandType.
		/// </summary>
		[DataMember(Name = "DeadbandType", IsRequired = false, Order = 2)]
		public uint DeadbandType
		{
			get { return m_deadbandType; }
			set { m_deadbandType = value; }
		}

		/// <summary>
		/// The DeadbandValue.
		/// </summary>
		[DataMember(Name = "DeadbandValue", IsRequired = false, Order = 3)]
		public double DeadbandValue
		{
			get { return m_deadbandValue; }
			set { m_deadbandValue = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for DataChangeFilter.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.DataChangeFilter; } }

		/// <summary>
		/// The BinaryEncodingId for DataChangeFilter.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.DataChangeFilter_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for DataChangeFilter.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.DataChangeFilter_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEnumerated("Trigger", Trigger);
			encoder.WriteUInt32("DeadbandType", DeadbandType);
			encoder.WriteDouble("DeadbandValue", DeadbandValue);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Trigger = (DataChangeTrigger)decoder.ReadEnumerated("Trigger", typeof(DataChangeTrigger));
			DeadbandType = decoder.ReadUInt32("DeadbandType");
			DeadbandValue = decoder.ReadDouble("DeadbandValue");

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

			DataChangeFilter value = encodeable as DataChangeFilter;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_trigger, value.m_trigger)) return false;
			if (!TypeUtils.IsEqual(m_deadbandType, value.m_deadbandType)) return false;
			if (!TypeUtils.IsEqual(m_deadbandValue, value.m_deadbandValue)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			DataChangeFilter clone = (DataChangeFilter)base.Clone();

			clone.m_trigger = (DataChangeTrigger)TypeUtils.Clone(m_trigger);
			clone.m_deadbandType = (uint)TypeUtils.Clone(m_deadbandType);
			clone.m_deadbandValue = (double)TypeUtils.Clone(m_deadbandValue);

			return clone;
		}
		#endregion

		#region Private Fields
		private DataChangeTrigger m_trigger;
		private uint m_deadbandType;
		private double m_deadbandValue;
		#endregion
	}
	#endregion
}
