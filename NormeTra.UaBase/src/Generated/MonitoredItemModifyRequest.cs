using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region MonitoredItemModifyRequest Class
	/// <summary>
	/// The MonitoredItemModifyRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class MonitoredItemModifyRequest : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public MonitoredItemModifyRequest()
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
			m_monitoredItemId = (uint)0;
			m_requestedParameters = new MonitoringParameters();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The MonitoredItemId.
		/// </summary>
		[DataMember(Name = "MonitoredItemId", IsRequired = false, Order = 1)]
		public uint MonitoredItemId
		{
			get { return m_monitoredItemId; }
			set { m_monitoredItemId = value; }
		}

		/// <summary>
		/// The RequestedParameters.
		/// </summary>
		[DataMember(Name = "RequestedParameters", IsRequired = false, Order = 2)]
		public MonitoringParameters RequestedParameters
		{
			get { return m_requestedParameters; }
			set { m_requestedParameters = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for MonitoredItemModifyRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.MonitoredItemModifyRequest; } }

		/// <summary>
		/// The BinaryEncodingId for MonitoredItemModifyRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.MonitoredItemModifyRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for MonitoredItemModifyRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.MonitoredItemModifyRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt32("MonitoredItemId", MonitoredItemId);
			encoder.WriteEncodeable("RequestedParameters", RequestedParameters, typeof(MonitoringParameters));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			MonitoredItemId = decoder.ReadUInt32("MonitoredItemId");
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

			MonitoredItemModifyRequest value = encodeable as MonitoredItemModifyRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_monitoredItemId, value.m_monitoredItemId)) return false;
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
			MonitoredItemModifyRequest clone = (MonitoredItemModifyRequest)this.MemberwiseClone();

			clone.m_monitoredItemId = (uint)TypeUtils.Clone(m_monitoredItemId);
			clone.m_requestedParameters = (MonitoringParameters)TypeUtils.Clone(m_requestedParameters);

			return clone;
		}
		#endregion

		#region Private Fields
		private uint m_monitoredItemId;
		private MonitoringParameters m_requestedParameters;
		#endregion
	}
	#endregion
}
