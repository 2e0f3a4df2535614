using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ServiceCounterDataType Class
	/// <summary>
	/// The ServiceCounterDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ServiceCounterDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ServiceCounterDataType()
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
			m_totalCount = (uint)0;
			m_errorCount = (uint)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The TotalCount.
		/// </summary>
		[DataMember(Name = "TotalCount", IsRequired = false, Order = 1)]
		public uint TotalCount
		{
			get { return m_totalCount; }
			set { m_totalCount = value; }
		}

		/// <summary>
		/// The ErrorCount.
		/// </summary>
		[DataMember(Name = "ErrorCount", IsRequired = false, Order = 2)]
		public uint ErrorCount
		{
			get { return m_errorCount; }
			set { m_errorCount = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ServiceCounterDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ServiceCounterDataType; } }

		/// <summary>
		/// The BinaryEncodingId for ServiceCounterDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ServiceCounterDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ServiceCounterDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ServiceCounterDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt32("TotalCount", TotalCount);
			encoder.WriteUInt32("ErrorCount", ErrorCount);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			TotalCount = decoder.ReadUInt32("TotalCount");
			ErrorCount = decoder.ReadUInt32("ErrorCount");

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

			ServiceCounterDataType value = encodeable as ServiceCounterDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_totalCount, value.m_totalCount)) return false;
			if (!TypeUtils.IsEqual(m_errorCount, value.m_errorCount)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ServiceCounterDataType clone = (ServiceCounterDataType)this.MemberwiseClone();

			clone.m_totalCount = (uint)TypeUtils.Clone(m_totalCount);
			clone.m_errorCount = (uint)TypeUtils.Clone(m_errorCount);

			return clone;
		}
		#endregion

		#region Private Fields
		private uint m_totalCount;
		private uint m_errorCount;
		#endregion
	}
	#endregion
}
