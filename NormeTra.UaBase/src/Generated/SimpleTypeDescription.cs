using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region SimpleTypeDescription Class
	/// <summary>
	/// The SimpleTypeDescription structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class SimpleTypeDescription : DataTypeDescription
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SimpleTypeDescription()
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
			m_baseDataType = null;
			m_builtInType = (byte)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The BaseDataType.
		/// </summary>
		[DataMember(Name = "BaseDataType", IsRequired = false, Order = 1)]
		public NodeId BaseDataType
		{
			get { return m_baseDataType; }
			set { m_baseDataType = value; }
		}

		/// <summary>
		/// The BuiltInType.
		/// </summary>
		[DataMember(Name = "BuiltInType", IsRequired = false, Order = 2)]
		public byte BuiltInType
		{
			get { return m_builtInType; }
			set { m_builtInType = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for SimpleTypeDescription.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.SimpleTypeDescription; } }

		/// <summary>
		/// The BinaryEncodingId for SimpleTypeDescription.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.SimpleTypeDescription_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for SimpleTypeDescription.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.SimpleTypeDescription_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("BaseDataType", BaseDataType);
			encoder.WriteByte("BuiltInType", BuiltInType);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			BaseDataType = decoder.ReadNodeId("BaseDataType");
			BuiltInType = decoder.ReadByte("BuiltInType");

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

			SimpleTypeDescription value = encodeable as SimpleTypeDescription;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_baseDataType, value.m_baseDataType)) return false;
			if (!TypeUtils.IsEqual(m_builtInType, value.m_builtInType)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			SimpleTypeDescription clone = (SimpleTypeDescription)base.Clone();

			clone.m_baseDataType = (NodeId)TypeUtils.Clone(m_baseDataType);
			clone.m_builtInType = (byte)TypeUtils.Clone(m_builtInType);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_baseDataType;
		private byte m_builtInType;
		#endregion
	}
	#endregion
}
