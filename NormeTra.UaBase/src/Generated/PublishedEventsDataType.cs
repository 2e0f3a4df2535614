using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region PublishedEventsDataType Class
	/// <summary>
	/// The PublishedEventsDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class PublishedEventsDataType : PublishedDataSetSourceDataType
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public PublishedEventsDataType()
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
			m_eventNotifier = null;
			m_selectedFields = new SimpleAttributeOperandCollection();
			m_filter = new ContentFilter();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The EventNotifier.
		/// </summary>
		[DataMember(Name = "EventNotifier", IsRequired = false, Order = 1)]
		public NodeId EventNotifier
		{
			get { return m_eventNotifier; }
			set { m_eventNotifier = value; }
		}

		/// <summary>
		/// The SelectedFields.
		/// </summary>
		[DataMember(Name = "SelectedFields", IsRequired = false, Order = 2)]
		public SimpleAttributeOperandCollection SelectedFields
		{
			get { return m_selectedFields; }

			set
			{
				m_selectedFields = value;

				if (value == null)
				{
					m_selectedFields = new SimpleAttributeOperandCollection();
				}
			}
		}

		/// <summary>
		/// The Filter.
		/// </summary>
		[DataMember(Name = "Filter", IsRequired = false, Order = 3)]
		public ContentFilter Filter
		{
			get { return m_filter; }
			set { m_filter = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for PublishedEventsDataType.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.PublishedEventsDataType; } }

		/// <summary>
		/// The BinaryEncodingId for PublishedEventsDataType.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.PublishedEventsDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for PublishedEventsDataType.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.PublishedEventsDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("EventNotifier", EventNotifier);
			encoder.WriteEncodeableArray("SelectedFields", SelectedFields.ToArray(), typeof(SimpleAttributeOperand));
			encoder.WriteEncodeable("Filter", Filter, typeof(ContentFilter));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			EventNotifier = decoder.ReadNodeId("EventNotifier");
			SelectedFields = (SimpleAttributeOperandCollection)(SimpleAttributeOperand[])decoder.ReadEncodeableArray("SelectedFields", typeof(SimpleAttributeOperand));
			Filter = (ContentFilter)decoder.ReadEncodeable("Filter", typeof(ContentFilter));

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

			PublishedEventsDataType value = encodeable as PublishedEventsDataType;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_eventNotifier, value.m_eventNotifier)) return false;
			if (!TypeUtils.IsEqual(m_selectedFields, value.m_selectedFields)) return false;
			if (!TypeUtils.IsEqual(m_filter, value.m_filter)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			PublishedEventsDataType clone = (PublishedEventsDataType)base.Clone();

			clone.m_eventNotifier = (NodeId)TypeUtils.Clone(m_eventNotifier);
			clone.m_selectedFields = (SimpleAttributeOperandCollection)TypeUtils.Clone(m_selectedFields);
			clone.m_filter = (ContentFilter)TypeUtils.Clone(m_filter);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_eventNotifier;
		private SimpleAttributeOperandCollection m_selectedFields;
		private ContentFilter m_filter;
		#endregion
	}
	#endregion
}
