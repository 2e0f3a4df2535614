using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region DataChangeNotification Class
	/// <summary>
	/// The DataChangeNotification structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class DataChangeNotification : NotificationData
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DataChangeNotification()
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
			m_monitoredItems = new MonitoredItemNotificationCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The MonitoredItems.
		/// </summary>
		[DataMember(Name = "MonitoredItems", IsRequired = false, Order = 1)]
		public MonitoredItemNotificationCollection MonitoredItems
		{
			get { return m_monitoredItems; }

			set
			{
				m_monitoredItems = value;

				if (value == null)
				{
					m_monitoredItems = new MonitoredItemNotificationCollection();
				}
			}
		}

		/// <summary>
		/// The DiagnosticInfos.
		/// </summary>
		[DataMember(Name = "DiagnosticInfos", IsRequired = false, Order = 2)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos; }

			set
			{
				m_diagnosticInfos = value;

				if (value == null)
				{
					m_diagnosticInfos = new DiagnosticInfoCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for DataChangeNotification.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.DataChangeNotification; } }

		/// <summary>
		/// The BinaryEncodingId for DataChangeNotification.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.DataChangeNotification_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for DataChangeNotification.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.DataChangeNotification_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeableArray("MonitoredItems", MonitoredItems.ToArray(), typeof(MonitoredItemNotification));
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			MonitoredItems = (MonitoredItemNotificationCollection)(MonitoredItemNotification[])decoder.ReadEncodeableArray("MonitoredItems", typeof(MonitoredItemNotification));
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");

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

			DataChangeNotification value = encodeable as DataChangeNotification;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_monitoredItems, value.m_monitoredItems)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			DataChangeNotification clone = (DataChangeNotification)base.Clone();

			clone.m_monitoredItems = (MonitoredItemNotificationCollection)TypeUtils.Clone(m_monitoredItems);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(m_diagnosticInfos);

			return clone;
		}
		#endregion

		#region Private Fields
		private MonitoredItemNotificationCollection m_monitoredItems;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion
	}
	#endregion
}
