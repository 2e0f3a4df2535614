using System;
using System.Runtime.Serialization;
using NormeTra.UaBase;
using Evritor.Reviewer;

namespace Evritor.Reviewer
{
	#region ReviewerBatchField Class
	#if (!OPCUA_EXCLUDE_ReviewerBatchField)
	[DataContract(Namespace="http://instruments.example/reviewer/Types.xsd")]
	public class ReviewerBatchField : IEncodeable, System.ICloneable
	{
		#region Constructors
		public ReviewerBatchField()
		{
			Initialize();
		}
		#endregion

		#region Initialization
		[OnDeserializing]
		void Initialize(StreamingContext context)
		{
			Initialize();
		}

		private void Initialize()
		{
			m_Descriptor = null;
			m_Data = null;
		}
		#endregion

		#region Public Properties

		[DataMember(Name="Descriptor", IsRequired=false, Order=1)]
		public System.String Descriptor
		{
			get { return m_Descriptor;  }
			set { m_Descriptor = value; }
		}


		[DataMember(Name="Data", IsRequired=false, Order=2)]
		public System.String Data
		{
			get { return m_Data;  }
			set { m_Data = value; }
		}
		#endregion

		#region IEncodeable Members
		public virtual ExpandedNodeId TypeId => DataTypeIds.ReviewerBatchField;

		public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.ReviewerBatchField_Encoding_DefaultBinary;

		public virtual ExpandedNodeId XmlEncodingId => ObjectIds.ReviewerBatchField_Encoding_DefaultXml;

		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://instruments.example/reviewer/Types.xsd");

			encoder.WriteString("Descriptor", Descriptor);
			encoder.WriteString("Data", Data);

			encoder.PopNamespace();
		}

		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://instruments.example/reviewer/Types.xsd");

			Descriptor = decoder.ReadString("Descriptor");
			Data = decoder.ReadString("Data");

			decoder.PopNamespace();
		}

		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ReviewerBatchField value = encodeable as ReviewerBatchField;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_Descriptor, value.m_Descriptor)) return false;
			if (!TypeUtils.IsEqual(m_Data, value.m_Data)) return false;

			return true;
		}

		public virtual System.Object Clone()
		{
			ReviewerBatchField clone = (ReviewerBatchField)base.MemberwiseClone();

			clone.m_Descriptor = (System.String)TypeUtils.Clone(this.m_Descriptor);
			clone.m_Data = (System.String)TypeUtils.Clone(this.m_Data);

			return clone;
		}
		#endregion

		#region Private Fields
		private System.String m_Descriptor;
		private System.String m_Data;
		#endregion
	}
	#endif
	#endregion
}
