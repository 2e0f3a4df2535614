using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ReadAnnotationDataDetails Class
	/// <summary>
	/// The ReadAnnotationDataDetails structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ReadAnnotationDataDetails : HistoryReadDetails
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ReadAnnotationDataDetails()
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
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ReadAnnotationDataDetails.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.ReadAnnotationDataDetails; } }

		/// <summary>
		/// The BinaryEncodingId for ReadAnnotationDataDetails.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ReadAnnotationDataDetails_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ReadAnnotationDataDetails.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.ReadAnnotationDataDetails_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteDateTimeArray("ReqTimes", ReqTimes);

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

			ReadAnnotationDataDetails value = encodeable as ReadAnnotationDataDetails;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_reqTimes, value.m_reqTimes)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			ReadAnnotationDataDetails clone = (ReadAnnotationDataDetails)base.Clone();

			clone.m_reqTimes = (DateTimeCollection)TypeUtils.Clone(m_reqTimes);

			return clone;
		}
		#endregion

		#region Private Fields
		private DateTimeCollection m_reqTimes;
		#endregion
	}
	#endregion
}
