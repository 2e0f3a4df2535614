using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ReadAtTimeDetails Class
	/// <summary>
	/// The ReadAtTimeDetails structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ReadAtTimeDetails : HistoryReadDetails
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ReadAtTimeDetails()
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
			m_reqTimes = new DateTimeCollection();
			m_useSimpleBounds = false;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ReqTimes.
		/// </summary>
		[DataMember(Name = "ReqTimes", IsRequired = false, Order = 1)]
		public DateTimeCollection ReqTimes
		{
			get { return m_reqTimes; }

			set
			{
				m_reqTimes = value;

				if (value == null)
				{
					m_reqTimes = new DateTimeCollection();
				}
			}
		}

		/// <summary>
		/// The UseSimpleBounds.
		/// </summary>
		[DataMember(Name = "UseSimpleBounds", IsRequired = false, Order = 2)]
		public bool UseSimpleBounds
		{
			get { return m_useSimpleBounds; }
			set { m_useSimpleBounds = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ReadAtTimeDetails.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.ReadAtTimeDetails; } }

		/// <summary>
		/// The BinaryEncodingId for ReadAtTimeDetails.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ReadAtTimeDetails_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ReadAtTimeDetails.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.ReadAtTimeDetails_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteDateTimeArray("ReqTimes", ReqTimes);
			encoder.WriteBoolean("UseSimpleBounds", UseSimpleBounds);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ReqTimes = decoder.ReadDateTimeArray("ReqTimes");
			UseSimpleBounds = decoder.ReadBoolean("UseSimpleBounds");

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

			ReadAtTimeDetails value = encodeable as ReadAtTimeDetails;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_reqTimes, value.m_reqTimes)) return false;
			if (!TypeUtils.IsEqual(m_useSimpleBounds, value.m_useSimpleBounds)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			ReadAtTimeDetails clone = (ReadAtTimeDetails)base.Clone();

			clone.m_reqTimes = (DateTimeCollection)TypeUtils.Clone(m_reqTimes);
			clone.m_useSimpleBounds = (bool)TypeUtils.Clone(m_useSimpleBounds);

			return clone;
		}
		#endregion

		#region Private Fields
		private DateTimeCollection m_reqTimes;
		private bool m_useSimpleBounds;
		#endregion
	}
	#endregion
}
