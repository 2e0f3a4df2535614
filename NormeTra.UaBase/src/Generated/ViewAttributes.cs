using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ViewAttributes Class
	/// <summary>
	/// The ViewAttributes structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ViewAttributes : NodeAttributes
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ViewAttributes()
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
			m_containsNoLoops = false;
			m_eventNotifier = (byte)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ContainsNoLoops.
		/// </summary>
		[DataMember(Name = "ContainsNoLoops", IsRequired = false, Order = 1)]
		public bool ContainsNoLoops
		{
			get { return m_containsNoLoops; }
			set { m_containsNoLoops = value; }
		}

		/// <summary>
		/// The EventNotifier.
		/// </summary>
		[DataMember(Name = "EventNotifier", IsRequired = false, Order = 2)]
		public byte EventNotifier
		{
			get { return m_eventNotifier; }
			set { m_eventNotifier = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ViewAttributes.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.ViewAttributes; } }

		/// <summary>
		/// The BinaryEncodingId for ViewAttributes.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ViewAttributes_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ViewAttributes.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.ViewAttributes_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteBoolean("ContainsNoLoops", ContainsNoLoops);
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

			ContainsNoLoops = decoder.ReadBoolean("ContainsNoLoops");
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

			ViewAttributes value = encodeable as ViewAttributes;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_containsNoLoops, value.m_containsNoLoops)) return false;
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
			ViewAttributes clone = (ViewAttributes)base.Clone();

			clone.m_containsNoLoops = (bool)TypeUtils.Clone(m_containsNoLoops);
			clone.m_eventNotifier = (byte)TypeUtils.Clone(m_eventNotifier);

			return clone;
		}
		#endregion

		#region Private Fields
		private bool m_containsNoLoops;
		private byte m_eventNotifier;
		#endregion
	}
	#endregion
}
