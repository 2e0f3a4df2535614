using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region MonitoredItemCreateRequest Class
	/// <summary>
	/// The MonitoredItemCreateRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class MonitoredItemCreateRequest : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public MonitoredItemCreateRequest()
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
			m_itemToMonitor = new ReadValueId();
			m_monitoringMode = (MonitoringMode)0;
			m_requestedParameters = new MonitoringParameters();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ItemToMonitor.
		/// </summary>
		[DataMember(Name = "ItemToMonitor", IsRequired = false, Order = 1)]
		public ReadValueId ItemToMonitor
		{
			get { return m_itemToMonitor; }
			set { m_itemToMonitor = value; }
		}

		/// <summary>
		/// The MonitoringMode.
		/// </summary>
		[DataMember(Name = "MonitoringMode", IsRequired = false, Order = 2)]
		public MonitoringMode MonitoringMode
		{
			get { return m_monitoringMode; }
			set { m_monitoringMode = value; }
		}

		/// <summary>
		/// The RequestedParameters.
		/// </summary>
		[DataMember(Name = "RequestedParameters", IsRequired = false, Order = 3)]
		public MonitoringParameters RequestedParameters
		{
			get { return m_requestedParameters; }
			set { m_requestedParameters = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for MonitoredItemCreateRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.MonitoredItemCreateRequest; } }

		/// <summary>
		/// The BinaryEncodingId for MonitoredItemCreateRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.MonitoredItemCreateRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for MonitoredItemCreateRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.MonitoredItemCreateRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("ItemToMonitor", ItemToMonitor, typeof(ReadValueId));
			encoder.WriteEnumerated("MonitoringMode", MonitoringMode);
			encoder.WriteEncodeable("RequestedParameters", RequestedParameters, typeof(MonitoringParameters));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ItemToMonitor = (ReadValueId)decoder.ReadEncodeable("ItemToMonitor", typeof(ReadValueId));
			MonitoringMode = (MonitoringMode)decoder.ReadEnumerated("MonitoringMode", typeof(MonitoringMode));
			RequestedParameters = (MonitoringParameters)decoder.ReadEncodeable("RequestedParameters", typeof(MonitoringParameters));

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

			MonitoredItemCreateRequest value = encodeable as MonitoredItemCreateRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_itemToMonitor, value.m_itemToMonitor)) return false;
			if (!TypeUtils.IsEqual(m_monitoringMode, value.m_monitoringMode)) return false;
			if (!TypeUtils.IsEqual(m_requestedParameters, value.m_requestedParameters)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			MonitoredItemCreateRequest clone = (MonitoredItemCreateRequest)this.MemberwiseClone();

			clone.m_itemToMonitor = (ReadValueId)TypeUtils.Clone(m_itemToMonitor);
			clone.m_monitoringMode = (MonitoringMode)TypeUtils.Clone(m_monitoringMode);
			clone.m_requestedParameters = (MonitoringParameters)TypeUtils.Clone(m_requestedParameters);

			return clone;
		}
		#endregion

		#region Private Fields
		private ReadValueId m_itemToMonitor;
		private MonitoringMode m_monitoringMode;
		private MonitoringParameters m_requestedParameters;
		#endregion
	}
	#endregion
}
