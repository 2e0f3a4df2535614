using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region PublishedDataItemsDataType Class
	/// <summary>
	/// The PublishedDataItemsDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class PublishedDataItemsDataType : PublishedDataSetSourceDataType
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public PublishedDataItemsDataType()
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
			m_publishedData = new PublishedVariableDataTypeCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The PublishedData.
		/// </summary>
		[DataMember(Name = "PublishedData", IsRequired = false, Order = 1)]
		public PublishedVariableDataTypeCollection PublishedData
		{
			get { return m_publishedData; }

			set
			{
				m_publishedData = value;

				if (value == null)
				{
					m_publishedData = new PublishedVariableDataTypeCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for PublishedDataItemsDataType.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.PublishedDataItemsDataType; } }

		/// <summary>
		/// The BinaryEncodingId for PublishedDataItemsDataType.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.PublishedDataItemsDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for PublishedDataItemsDataType.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.PublishedDataItemsDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeableArray("PublishedData", PublishedData.ToArray(), typeof(PublishedVariableDataType));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			PublishedData = (PublishedVariableDataTypeCollection)(PublishedVariableDataType[])decoder.ReadEncodeableArray("PublishedData", typeof(PublishedVariableDataType));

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

			PublishedDataItemsDataType value = encodeable as PublishedDataItemsDataType;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_publishedData, value.m_publishedData)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			PublishedDataItemsDataType clone = (PublishedDataItemsDataType)base.Clone();

			clone.m_publishedData = (PublishedVariableDataTypeCollection)TypeUtils.Clone(m_publishedData);

			return clone;
		}
		#endregion

		#region Private Fields
		private PublishedVariableDataTypeCollection m_publishedData;
		#endregion
	}
	#endregion
}
