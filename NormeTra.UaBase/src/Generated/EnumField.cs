using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region EnumField Class
	/// <summary>
	/// The EnumField structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class EnumField : EnumValueType
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public EnumField()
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
			m_name = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Name.
		/// </summary>
		[DataMember(Name = "Name", IsRequired = false, Order = 1)]
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for EnumField.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.EnumField; } }

		/// <summary>
		/// The BinaryEncodingId for EnumField.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.EnumField_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for EnumField.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.EnumField_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("Name", Name);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Name = decoder.ReadString("Name");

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

			EnumField value = encodeable as EnumField;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			EnumField clone = (EnumField)base.Clone();

			clone.m_name = (string)TypeUtils.Clone(m_name);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_name;
		#endregion
	}
	#endregion
}
