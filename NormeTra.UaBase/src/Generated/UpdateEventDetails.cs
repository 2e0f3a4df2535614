using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region UpdateEventDetails Class
	/// <summary>
	/// The UpdateEventDetails structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class UpdateEventDetails : HistoryUpdateDetails
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public UpdateEventDetails()
		{
			// Shares Initialize with the deserialization callback, so both paths get the same
			// defaults.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer does not call the constructor, so this callback recreates
			// Filter and EventData before members are read.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_nodeId = null;
			m_performInsertReplace = (PerformUpdateType)0;
			// Filter starts as a new EventFilter, but unlike EventData its setter accepts null.
			// Filter can therefore be null after an assignment or after Decode.
			m_filter = new EventFilter();
			m_eventData = new HistoryEventFieldListCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The NodeId.
		/// </summary>
		[DataMember(Name = "NodeId", IsRequired = false, Order = 1)]
		public NodeId NodeId
		{
			get { return m_nodeId; }
			set { m_nodeId = value; }
		}

		/// <summary>
		/// The PerformInsertReplace.
		/// </summary>
		[DataMember(Name = "PerformInsertReplace", IsRequired = false, Order = 2)]
		public PerformUpdateType PerformInsertReplace
		{
			get { return m_performInsertReplace; }
			set { m_performInsertReplace = value; }
		}

		/// <summary>
		/// The Filter.
		/// </summary>
		[DataMember(Name = "Filter", IsRequired = false, Order = 3)]
		public EventFilter Filter
		{
			get { return m_filter; }
			set { m_filter = value; }
		}

		/// <summary>
		/// The EventData.
		/// </summary>
		[DataMember(Name = "EventData", IsRequired = false, Order = 4)]
		public HistoryEventFieldListCollection EventData
		{
			get { return m_eventData; }

			// Assigning null stores an empty collection instead, so EventData is never null.
			set
			{
				m_eventData = value;

				if (value == null)
				{
					m_eventData = new HistoryEventFieldListCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for UpdateEventDetails.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.UpdateEventDetails; } }

		/// <summary>
		/// The BinaryEncodingId for UpdateEventDetails.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.UpdateEventDetails_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for UpdateEventDetails.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.UpdateEventDetails_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			// The inherited fields are written first, and Decode reads them first in the same
			// order.
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("NodeId", NodeId);
			encoder.WriteEnumerated("PerformInsertReplace", PerformInsertReplace);
			encoder.WriteEncodeable("Filter", Filter, typeof(EventFilter));
			// ToArray here depends on EventData never being null, which Initialize and the setter
			// ensure.
			encoder.WriteEncodeableArray("EventData", EventData.ToArray(), typeof(HistoryEventFieldList));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			NodeId = decoder.ReadNodeId("NodeId");
			PerformInsertReplace = (PerformUpdateType)decoder.ReadEnumerated("PerformInsertReplace", typeof(PerformUpdateType));
			Filter = (EventFilter)decoder.ReadEncodeable("Filter", typeof(EventFilter));
			// The returned Array is cast to the element array type and then converted to the
			// collection. Assigning through the setter turns a null result into an empty
			// collection.
			EventData = (HistoryEventFieldListCollection)(HistoryEventFieldList[])decoder.ReadEncodeableArray("EventData", typeof(HistoryEventFieldList));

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

			UpdateEventDetails value = encodeable as UpdateEventDetails;

			if (value == null)
			{
				return false;
			}

			// The base comparison covers the inherited fields, so only this class's fields are
			// compared below.
			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_nodeId, value.m_nodeId)) return false;
			if (!TypeUtils.IsEqual(m_performInsertReplace, value.m_performInsertReplace)) return false;
			if (!TypeUtils.IsEqual(m_filter, value.m_filter)) return false;
			if (!TypeUtils.IsEqual(m_eventData, value.m_eventData)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			// The cast requires base.Clone to return an object of this runtime type. A field added
			// to this class must also be added here, in Encode, Decode and IsEqual.
			UpdateEventDetails clone = (UpdateEventDetails)base.Clone();

			clone.m_nodeId = (NodeId)TypeUtils.Clone(m_nodeId);
			clone.m_performInsertReplace = (PerformUpdateType)TypeUtils.Clone(m_performInsertReplace);
			clone.m_filter = (EventFilter)TypeUtils.Clone(m_filter);
			clone.m_eventData = (HistoryEventFieldListCollection)TypeUtils.Clone(m_eventData);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_nodeId;
		private PerformUpdateType m_performInsertReplace;
		private EventFilter m_filter;
		private HistoryEventFieldListCollection m_eventData;
		#endregion
	}
	#endregion
}
