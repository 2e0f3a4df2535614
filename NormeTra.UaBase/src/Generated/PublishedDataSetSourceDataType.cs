using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region PublishedDataSetSourceDataType Class
	/// <summary>
	/// The PublishedDataSetSourceDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class PublishedDataSetSourceDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public PublishedDataSetSourceDataType()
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
		}
		#endregion

		#region Public Properties
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for PublishedDataSetSourceDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.PublishedDataSetSourceDataType; } }

		/// <summary>
		/// The BinaryEncodingId for PublishedDataSetSourceDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.PublishedDataSetSourceDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for PublishedDataSetSourceDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.PublishedDataSetSourceDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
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

			PublishedDataSetSourceDataType value = encodeable as PublishedDataSetSourceDataType;

			if (value == null)
			{
				return false;
			}

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			PublishedDataSetSourceDataType clone = (PublishedDataSetSourceDataType)this.MemberwiseClone();
			return clone;
		}
		#endregion
	}
	#endregion
}
