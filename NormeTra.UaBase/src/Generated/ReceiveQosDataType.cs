using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ReceiveQosDataType Class
	/// <summary>
	/// The ReceiveQosDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ReceiveQosDataType : QosDataType
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ReceiveQosDataType()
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
		/// The DataType Id for ReceiveQosDataType.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.ReceiveQosDataType; } }

		/// <summary>
		/// The BinaryEncodingId for ReceiveQosDataType.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ReceiveQosDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ReceiveQosDataType.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.ReceiveQosDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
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

			ReceiveQosDataType value = encodeable as ReceiveQosDataType;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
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
		public override object Clone()
		{
			ReceiveQosDataType clone = (ReceiveQosDataType)base.Clone();
			return clone;
		}
		#endregion
	}
	#endregion
}
