using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region HistoryEventFieldList Class
	/// <summary>
	/// The HistoryEventFieldList structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class HistoryEventFieldList : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public HistoryEventFieldList()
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
			m_eventFields = new VariantCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The EventFields.
		/// </summary>
		[DataMember(Name = "EventFields", IsRequired = false, Order = 1)]
		public VariantCollection EventFields
		{
			get { return m_eventFields; }

			set
			{
				m_eventFields = value;

				if (value == null)
				{
					m_eventFields = new VariantCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for HistoryEventFieldList.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.HistoryEventFieldList; } }

		/// <summary>
		/// The BinaryEncodingId for HistoryEventFieldList.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.HistoryEventFieldList_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for HistoryEventFieldList.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.HistoryEventFieldList_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteVariantArray("EventFields", EventFields);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			EventFields = decoder.ReadVariantArray("EventFields");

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

			HistoryEventFieldList value = encodeable as HistoryEventFieldList;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_eventFields, value.m_eventFields)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			HistoryEventFieldList clone = (HistoryEventFieldList)this.MemberwiseClone();

			clone.m_eventFields = (VariantCollection)TypeUtils.Clone(m_eventFields);

			return clone;
		}
		#endregion

		#region Private Fields
		private VariantCollection m_eventFields;
		#endregion
	}
	#endregion
}
