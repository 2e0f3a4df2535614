using System;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace Evritor.Reviewer
{
	/// <summary>
	/// The text of one batch field of a Modbus instrument group, as read from the instrument. It
	/// travels inside ReviewerModbusGroupResponse.BatchFields.
	/// </summary>
	[DataContract(Namespace="http://evritor.com/reviewer/Types.xsd")]
	public class ReviewerModbusBatchFieldResponse : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ReviewerModbusBatchFieldResponse()
		{
			Initialize();
		}

		/// <summary>
		/// DataContract deserialization skips constructors, so the defaults are set here.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			Initialize();
		}

		private void Initialize()
		{
			m_FieldNo = 0;
			m_Description = null;
			m_Value = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The batch field number in the group.
		/// </summary>
		[DataMember(Name = "FieldNo", IsRequired = false, Order = 1)]
		public int FieldNo
		{
			get { return m_FieldNo; }
			set { m_FieldNo = value; }
		}

		/// <summary>
		/// The field's description from the group configuration.
		/// </summary>
		[DataMember(Name = "Description", IsRequired = false, Order = 2)]
		public string Description
		{
			get { return m_Description; }
			set { m_Description = value; }
		}

		/// <summary>
		/// The text the instrument holds for the field.
		/// </summary>
		[DataMember(Name = "Value", IsRequired = false, Order = 3)]
		public string Value
		{
			get { return m_Value; }
			set { m_Value = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The data type id of the structure.
		/// </summary>
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ReviewerModbusBatchFieldResponse; }
		}

		/// <summary>
		/// The binary encoding id of the structure.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ReviewerModbusBatchFieldResponse_Encoding_DefaultBinary; }
		}

		/// <summary>
		/// The XML encoding id of the structure.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ReviewerModbusBatchFieldResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Writes the fields in their DataMember order; Decode reads them back in the same order.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://evritor.com/reviewer/Types.xsd");
			encoder.WriteInt32("FieldNo", FieldNo);
			encoder.WriteString("Description", Description);
			encoder.WriteString("Value", Value);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Reads the fields in the order Encode writes them.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://evritor.com/reviewer/Types.xsd");
			FieldNo = decoder.ReadInt32("FieldNo");
			Description = decoder.ReadString("Description");
			Value = decoder.ReadString("Value");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects are equal.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ReviewerModbusBatchFieldResponse value = encodeable as ReviewerModbusBatchFieldResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_FieldNo, value.m_FieldNo)) return false;
			if (!TypeUtils.IsEqual(m_Description, value.m_Description)) return false;
			if (!TypeUtils.IsEqual(m_Value, value.m_Value)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Makes a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ReviewerModbusBatchFieldResponse clone = (ReviewerModbusBatchFieldResponse)this.MemberwiseClone();

			clone.m_FieldNo = (int)TypeUtils.Clone(m_FieldNo);
			clone.m_Description = (string)TypeUtils.Clone(m_Description);
			clone.m_Value = (string)TypeUtils.Clone(m_Value);

			return clone;
		}
		#endregion

		#region Private Fields
		private int m_FieldNo;
		private string m_Description;
		private string m_Value;
		#endregion
	}
}
