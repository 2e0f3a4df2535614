using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region EventFilter Class
	/// <summary>
	/// The EventFilter structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class EventFilter : MonitoringFilter
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public EventFilter()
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
			m_selectClauses = new SimpleAttributeOperandCollection();
			m_whereClause = new ContentFilter();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The SelectClauses.
		/// </summary>
		[DataMember(Name = "SelectClauses", IsRequired = false, Order = 1)]
		public SimpleAttributeOperandCollection SelectClauses
		{
			get { return m_selectClauses; }

			set
			{
				m_selectClauses = value;

				if (value == null)
				{
					m_selectClauses = new SimpleAttributeOperandCollection();
				}
			}
		}

		/// <summary>
		/// The WhereClause.
		/// </summary>
		[DataMember(Name = "WhereClause", IsRequired = false, Order = 2)]
		public ContentFilter WhereClause
		{
			get { return m_whereClause; }
			set { m_whereClause = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for EventFilter.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.EventFilter; } }

		/// <summary>
		/// The BinaryEncodingId for EventFilter.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.EventFilter_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for EventFilter.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.EventFilter_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeableArray("SelectClauses", SelectClauses.ToArray(), typeof(SimpleAttributeOperand));
			encoder.WriteEncodeable("WhereClause", WhereClause, typeof(ContentFilter));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			SelectClauses = (SimpleAttributeOperandCollection)(SimpleAttributeOperand[])decoder.ReadEncodeableArray("SelectClauses", typeof(SimpleAttributeOperand));
			WhereClause = (ContentFilter)decoder.ReadEncodeable("WhereClause", typeof(ContentFilter));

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

			EventFilter value = encodeable as EventFilter;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_selectClauses, value.m_selectClauses)) return false;
			if (!TypeUtils.IsEqual(m_whereClause, value.m_whereClause)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			EventFilter clone = (EventFilter)base.Clone();

			clone.m_selectClauses = (SimpleAttributeOperandCollection)TypeUtils.Clone(m_selectClauses);
			clone.m_whereClause = (ContentFilter)TypeUtils.Clone(m_whereClause);

			return clone;
		}
		#endregion

		#region Private Fields
		private SimpleAttributeOperandCollection m_selectClauses;
		private ContentFilter m_whereClause;
		#endregion
	}
	#endregion
}
