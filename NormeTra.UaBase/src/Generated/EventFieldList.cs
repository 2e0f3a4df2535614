using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region EventFieldList Class
	/// <summary>
	/// The EventFieldList structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class EventFieldList : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public EventFieldList()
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
			m_clientHandle = (uint)0;
			m_eventFields = new VariantCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ClientHandle.
		/// </summary>
		[DataMember(Name = "ClientHandle", IsRequired = false, Order = 1)]
		public uint ClientHandle
		{
			get { return m_clientHandle; }
			set { m_clientHandle = value; }
		}

		/// <summary>
		/// The EventFields.
		/// </summary>
		[DataMember(Name = "EventFields", IsRequired = false, Order = 2)]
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
		/// The DataType Id for EventFieldList.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.EventFieldList; } }

		/// <summary>
		/// The BinaryEncodingId for EventFieldList.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.EventFieldList_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for EventFieldList.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.EventFieldList_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt32("ClientHandle", ClientHandle);
			encoder.WriteVariantArray("EventFields", EventFields);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ClientHandle = decoder.ReadUInt32("ClientHandle");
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

			EventFieldList value = encodeable as EventFieldList;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_clientHandle, value.m_clientHandle)) return false;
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
			EventFieldList clone = (EventFieldList)this.MemberwiseClone();

			clone.m_clientHandle = (uint)TypeUtils.Clone(m_clientHandle);
			clone.m_eventFields = (VariantCollection)TypeUtils.Clone(m_eventFields);

			return clone;
		}
		#endregion

		#region Server Data
		/// <summary>
		/// The EventId of the event the fields were taken from; it is not encoded.
		/// </summary>
		public byte[] EventId { get; set; }

		/// <summary>
		/// The access information of the node that raised the event; it is not encoded.
		/// </summary>
		public INodeAccessInfo NodeAccessInfo { get; set; }

		/// <summary>
		/// The access restrictions of the node that raised the event; it is not encoded.
		/// </summary>
		public AccessRestrictionType? AccessRestriction { get; set; }

		/// <summary>
		/// The role permissions of the node that raised the event; it is not encoded.
		/// </summary>
		public IRolePermissions RolePermissions { get; set; }
		#endregion

		#region Private Fields
		private uint m_clientHandle;
		private VariantCollection m_eventFields;
		#endregion
	}
	#endregion
}
