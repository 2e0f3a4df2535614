using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region HistoryData Class
	/// <summary>
	/// The HistoryData structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class HistoryData : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public HistoryData()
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
			m_dataValues = new DataValueCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The DataValues.
		/// </summary>
		[DataMember(Name = "DataValues", IsRequired = false, Order = 1)]
		public DataValueCollection DataValues
		{
			get { return m_dataValues; }

			set
			{
				m_dataValues = value;

				if (value == null)
				{
					m_dataValues = new DataValueCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for HistoryData.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.HistoryData; } }

		/// <summary>
		/// The BinaryEncodingId for HistoryData.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.HistoryData_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for HistoryData.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.HistoryData_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteDataValueArray("DataValues", DataValues);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			DataValues = decoder.ReadDataValueArray("DataValues");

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

			HistoryData value = encodeable as HistoryData;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_dataValues, value.m_dataValues)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			HistoryData clone = (HistoryData)this.MemberwiseClone();

			clone.m_dataValues = (DataValueCollection)TypeUtils.Clone(m_dataValues);

			return clone;
		}
		#endregion

		#region Private Fields
		private DataValueCollection m_dataValues;
		#endregion
	}
	#endregion
}
