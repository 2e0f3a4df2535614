using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ObjectTypeAttributes Class
	/// <summary>
	/// The ObjectTypeAttributes structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ObjectTypeAttributes : NodeAttributes
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ObjectTypeAttributes()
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
			m_isAbstract = false;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The IsAbstract.
		/// </summary>
		[DataMember(Name = "IsAbstract", IsRequired = false, Order = 1)]
		public bool IsAbstract
		{
			get { return m_isAbstract; }
			set { m_isAbstract = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ObjectTypeAttributes.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.ObjectTypeAttributes; } }

		/// <summary>
		/// The BinaryEncodingId for ObjectTypeAttributes.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ObjectTypeAttributes_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ObjectTypeAttributes.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.ObjectTypeAttributes_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteBoolean("IsAbstract", IsAbstract);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			IsAbstract = decoder.ReadBoolean("IsAbstract");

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

			ObjectTypeAttributes value = encodeable as ObjectTypeAttributes;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_isAbstract, value.m_isAbstract)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			ObjectTypeAttributes clone = (ObjectTypeAttributes)base.Clone();

			clone.m_isAbstract = (bool)TypeUtils.Clone(m_isAbstract);

			return clone;
		}
		#endregion

		#region Private Fields
		private bool m_isAbstract;
		#endregion
	}
	#endregion
}
