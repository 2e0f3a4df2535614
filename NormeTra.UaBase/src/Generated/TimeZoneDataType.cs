using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region TimeZoneDataType Class
	/// <summary>
	/// The TimeZoneDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class TimeZoneDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public TimeZoneDataType()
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
			m_offset = (short)0;
			m_daylightSavingInOffset = false;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Offset.
		/// </summary>
		[DataMember(Name = "Offset", IsRequired = false, Order = 1)]
		public short Offset
		{
			get { return m_offset; }
			set { m_offset = value; }
		}

		/// <summary>
		/// The DaylightSavingInOffset.
		/// </summary>
		[DataMember(Name = "DaylightSavingInOffset", IsRequired = false, Order = 2)]
		public bool DaylightSavingInOffset
		{
			get { return m_daylightSavingInOffset; }
			set { m_daylightSavingInOffset = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for TimeZoneDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.TimeZoneDataType; } }

		/// <summary>
		/// The BinaryEncodingId for TimeZoneDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.TimeZoneDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for TimeZoneDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.TimeZoneDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteInt16("Offset", Offset);
			encoder.WriteBoolean("DaylightSavingInOffset", DaylightSavingInOffset);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Offset = decoder.ReadInt16("Offset");
			DaylightSavingInOffset = decoder.ReadBoolean("DaylightSavingInOffset");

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

			TimeZoneDataType value = encodeable as TimeZoneDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_offset, value.m_offset)) return false;
			if (!TypeUtils.IsEqual(m_daylightSavingInOffset, value.m_daylightSavingInOffset)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			TimeZoneDataType clone = (TimeZoneDataType)this.MemberwiseClone();

			clone.m_offset = (short)TypeUtils.Clone(m_offset);
			clone.m_daylightSavingInOffset = (bool)TypeUtils.Clone(m_daylightSavingInOffset);

			return clone;
		}
		#endregion

		#region Private Fields
		private short m_offset;
		private bool m_daylightSavingInOffset;
		#endregion
	}
	#endregion
}
