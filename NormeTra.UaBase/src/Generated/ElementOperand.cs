using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ElementOperand Class
	/// <summary>
	/// The ElementOperand structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ElementOperand : FilterOperand
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ElementOperand()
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
			m_index = (uint)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Index.
		/// </summary>
		[DataMember(Name = "Index", IsRequired = false, Order = 1)]
		public uint Index
		{
			get { return m_index; }
			set { m_index = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ElementOperand.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.ElementOperand; } }

		/// <summary>
		/// The BinaryEncodingId for ElementOperand.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ElementOperand_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ElementOperand.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.ElementOperand_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt32("Index", Index);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Index = decoder.ReadUInt32("Index");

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

			ElementOperand value = encodeable as ElementOperand;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_index, value.m_index)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			ElementOperand clone = (ElementOperand)base.Clone();

			clone.m_index = (uint)TypeUtils.Clone(m_index);

			return clone;
		}
		#endregion

		#region Private Fields
		private uint m_index;
		#endregion
	}
	#endregion
}
