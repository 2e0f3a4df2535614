using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region MonitoredItemNotification Class
	/// <summary>
	/// The MonitoredItemNotification structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class MonitoredItemNotification : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public MonitoredItemNotification()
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
			m_value = null;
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
		/// The Value.
		/// </summary>
		[DataMember(Name = "Value", IsRequired = false, Order = 2)]
		public DataValue Value
		{
			get { return m_value; }
			set { m_value = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for MonitoredItemNotification.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.MonitoredItemNotification; } }

		/// <summary>
		/// The BinaryEncodingId for MonitoredItemNotification.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.MonitoredItemNotification_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for MonitoredItemNotification.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.MonitoredItemNotification_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt32("ClientHandle", ClientHandle);
			encoder.WriteDataValue("Value", Value);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ClientHandle = decoder.ReadUInt32("ClientHandle");
			Value = decoder.ReadDataValue("Value");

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

			MonitoredItemNotification value = encodeable as MonitoredItemNotification;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_clientHandle, value.m_clientHandle)) return false;
			if (!TypeUtils.IsEqual(m_value, value.m_value)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			MonitoredItemNotification clone = (MonitoredItemNotification)this.MemberwiseClone();

			clone.m_clientHandle = (uint)TypeUtils.Clone(m_clientHandle);
			clone.m_value = (DataValue)TypeUtils.Clone(m_value);

			return clone;
		}
		#endregion

		#region Private Fields
		private uint m_clientHandle;
		private DataValue m_value;
		#endregion
	}
	#endregion
}
