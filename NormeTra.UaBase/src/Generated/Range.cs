using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region Range Class
	/// <summary>
	/// The Range structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class Range : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public Range()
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
			m_low = (double)0;
			m_high = (double)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Low.
		/// </summary>
		[DataMember(Name = "Low", IsRequired = false, Order = 1)]
		public double Low
		{
			get { return m_low; }
			set { m_low = value; }
		}

		/// <summary>
		/// The High.
		/// </summary>
		[DataMember(Name = "High", IsRequired = false, Order = 2)]
		public double High
		{
			get { return m_high; }
			set { m_high = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for Range.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.Range; } }

		/// <summary>
		/// The BinaryEncodingId for Range.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.Range_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for Range.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.Range_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteDouble("Low", Low);
			encoder.WriteDouble("High", High);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Low = decoder.ReadDouble("Low");
			High = decoder.ReadDouble("High");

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

			Range value = encodeable as Range;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_low, value.m_low)) return false;
			if (!TypeUtils.IsEqual(m_high, value.m_high)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			Range clone = (Range)this.MemberwiseClone();

			clone.m_low = (double)TypeUtils.Clone(m_low);
			clone.m_high = (double)TypeUtils.Clone(m_high);

			return clone;
		}
		#endregion

		#region Private Fields
		private double m_low;
		private double m_high;
		#endregion
	}
	#endregion
}
