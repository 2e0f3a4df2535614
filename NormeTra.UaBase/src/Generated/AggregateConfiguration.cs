using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region AggregateConfiguration Class
	/// <summary>
	/// The AggregateConfiguration structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class AggregateConfiguration : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public AggregateConfiguration()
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
			// Every member is a value type with its zero value, so no member of this class can be
			// null.
			m_useServerCapabilitiesDefaults = false;
			m_treatUncertainAsBad = false;
			m_percentDataBad = (byte)0;
			m_percentDataGood = (byte)0;
			m_useSlopedExtrapolation = false;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The UseServerCapabilitiesDefaults.
		/// </summary>
		[DataMember(Name = "UseServerCapabilitiesDefaults", IsRequired = false, Order = 1)]
		public bool UseServerCapabilitiesDefaults
		{
			get { return m_useServerCapabilitiesDefaults; }
			set { m_useServerCapabilitiesDefaults = value; }
		}

		/// <summary>
		/// The TreatUncertainAsBad.
		/// </summary>
		[DataMember(Name = "TreatUncertainAsBad", IsRequired = false, Order = 2)]
		public bool TreatUncertainAsBad
		{
			get { return m_treatUncertainAsBad; }
			set { m_treatUncertainAsBad = value; }
		}

		/// <summary>
		/// The PercentDataBad.
		/// </summary>
		[DataMember(Name = "PercentDataBad", IsRequired = false, Order = 3)]
		public byte PercentDataBad
		{
			// The range is that of byte, 0 to 255, and the setter applies no further limit. For
			// example, 150 is stored and encoded as 150.
			get { return m_percentDataBad; }
			set { m_percentDataBad = value; }
		}

		/// <summary>
		/// The PercentDataGood.
		/// </summary>
		[DataMember(Name = "PercentDataGood", IsRequired = false, Order = 4)]
		public byte PercentDataGood
		{
			// Stored as given, like PercentDataBad. Nothing here checks the two percentages
			// against each other or against 100.
			get { return m_percentDataGood; }
			set { m_percentDataGood = value; }
		}

		/// <summary>
		/// The UseSlopedExtrapolation.
		/// </summary>
		[DataMember(Name = "UseSlopedExtrapolation", IsRequired = false, Order = 5)]
		public bool UseSlopedExtrapolation
		{
			get { return m_useSlopedExtrapolation; }
			set { m_useSlopedExtrapolation = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for AggregateConfiguration.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.AggregateConfiguration; } }

		/// <summary>
		/// The BinaryEncodingId for AggregateConfiguration.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.AggregateConfiguration_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for AggregateConfiguration.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.AggregateConfiguration_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Five values are written in the order of the DataMember Order values 1 to 5, and
			// Decode reads them in the same order.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteBoolean("UseServerCapabilitiesDefaults", UseServerCapabilitiesDefaults);
			encoder.WriteBoolean("TreatUncertainAsBad", TreatUncertainAsBad);
			// Both percentages go out as single bytes through WriteByte. Decode must read them
			// with ReadByte, not a wider type.
			encoder.WriteByte("PercentDataBad", PercentDataBad);
			encoder.WriteByte("PercentDataGood", PercentDataGood);
			encoder.WriteBoolean("UseSlopedExtrapolation", UseSlopedExtrapolation);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			// The read order and names must stay identical to Encode.
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			UseServerCapabilitiesDefaults = decoder.ReadBoolean("UseServerCapabilitiesDefaults");
			TreatUncertainAsBad = decoder.ReadBoolean("TreatUncertainAsBad");
			PercentDataBad = decoder.ReadByte("PercentDataBad");
			PercentDataGood = decoder.ReadByte("PercentDataGood");
			UseSlopedExtrapolation = decoder.ReadBoolean("UseSlopedExtrapolation");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// The same reference returns true at once. A null or different-typed argument fails
			// the cast and returns false.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			AggregateConfiguration value = encodeable as AggregateConfiguration;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_useServerCapabilitiesDefaults, value.m_useServerCapabilitiesDefaults)) return false;
			if (!TypeUtils.IsEqual(m_treatUncertainAsBad, value.m_treatUncertainAsBad)) return false;
			if (!TypeUtils.IsEqual(m_percentDataBad, value.m_percentDataBad)) return false;
			if (!TypeUtils.IsEqual(m_percentDataGood, value.m_percentDataGood)) return false;
			if (!TypeUtils.IsEqual(m_useSlopedExtrapolation, value.m_useSlopedExtrapolation)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// All members are value types, so MemberwiseClone already yields an independent copy.
			// The TypeUtils.Clone lines below reassign equal values.
			AggregateConfiguration clone = (AggregateConfiguration)this.MemberwiseClone();

			clone.m_useServerCapabilitiesDefaults = (bool)TypeUtils.Clone(m_useServerCapabilitiesDefaults);
			clone.m_treatUncertainAsBad = (bool)TypeUtils.Clone(m_treatUncertainAsBad);
			clone.m_percentDataBad = (byte)TypeUtils.Clone(m_percentDataBad);
			clone.m_percentDataGood = (byte)TypeUtils.Clone(m_percentDataGood);
			clone.m_useSlopedExtrapolation = (bool)TypeUtils.Clone(m_useSlopedExtrapolation);

			return clone;
		}
		#endregion

		#region Private Fields
		private bool m_useServerCapabilitiesDefaults;
		private bool m_treatUncertainAsBad;
		private byte m_percentDataBad;
		private byte m_percentDataGood;
		private bool m_useSlopedExtrapolation;
		#endregion
	}
	#endregion
}
