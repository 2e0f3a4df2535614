using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ObjectAttributes Class
	/// <summary>
	/// The ObjectAttributes structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ObjectAttributes : NodeAttributes
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ObjectAttributes()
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
			m_eventNotifier = (byte)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The EventNotifier.
		/// </summary>
		[DataMember(Name = "EventNotifier", IsRequired = false, Order = 1)]
		public byte EventNotifier
		{
			get { return m_eventNotifier; }
			set { m_eventNotifier = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ObjectAttributes.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.ObjectAttributes; } }

		/// <summary>
		/// The BinaryEncodingId for ObjectAttributes.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ObjectAttributes_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ObjectAttributes.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.ObjectAttributes_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteByte("EventNotifier", EventNotifier);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			EventNotifier = decoder.ReadByte("EventNotifier");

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

			ObjectAttributes value = encodeable as ObjectAttributes;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_eventNotifier, value.m_eventNotifier)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			ObjectAttributes clone = (ObjectAttributes)base.Clone();

			clone.m_eventNotifier = (byte)TypeUtils.Clone(m_eventNotifier);

			return clone;
		}
		#endregion

		#region Private Fields
		private byte m_eventNotifier;
		#endregion
	}
	#endregion
}
