using System;
using System.Runtime.Serialization;
using NormeTra.UaBase;
using Evritor.Reviewer;

namespace Evritor.Reviewer
{
	#region ReviewerBatchStatus Class
	#if (!OPCUA_EXCLUDE_ReviewerBatchStatus)
	[DataContract(Namespace="http://instruments.example/reviewer/Types.xsd")]
	public class ReviewerBatchStatus : IEncodeable, System.ICloneable
	{
		#region Constructors
		public ReviewerBatchStatus()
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
			m_Date = System.DateTime.MinValue;
			m_User = null;
			m_SignedBy = null;
			m_AuthorizedBy = null;
			m_StatusDetailText = null;
			m_BatchStatusType = ReviewerBatchStatusType.None;
		}
		#endregion

		#region Public Properties

		[DataMember(Name="Date", IsRequired=false, Order=1)]
		public System.DateTime Date
		{
			get { return m_Date;  }
			set { m_Date = value; }
		}


		[DataMember(Name="User", IsRequired=false, Order=2)]
		public System.String User
		{
			get { return m_User;  }
			set { m_User = value; }
		}


		[DataMember(Name="SignedBy", IsRequired=false, Order=3)]
		public System.String SignedBy
		{
			get { return m_SignedBy;  }
			set { m_SignedBy = value; }
		}


		[DataMember(Name="AuthorizedBy", IsRequired=false, Order=4)]
		public System.String AuthorizedBy
		{
			get { return m_AuthorizedBy;  }
			set { m_AuthorizedBy = value; }
		}


		[DataMember(Name="StatusDetailText", IsRequired=false, Order=5)]
		public System.String StatusDetailText
		{
			get { return m_StatusDetailText;  }
			set { m_StatusDetailText = value; }
		}


		[DataMember(Name="BatchStatusType", IsRequired=false, Order=6)]
		public ReviewerBatchStatusType BatchStatusType
		{
			get { return m_BatchStatusType;  }
			set { m_BatchStatusType = value; }
		}
		#endregion

		#region IEncodeable Members
		public virtual ExpandedNodeId TypeId => DataTypeIds.ReviewerBatchStatus;

		public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.ReviewerBatchStatus_Encoding_DefaultBinary;

		public virtual ExpandedNodeId XmlEncodingId => ObjectIds.ReviewerBatchStatus_Encoding_DefaultXml;

		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://instruments.example/reviewer/Types.xsd");

			encoder.WriteDateTime("Date", Date);
			encoder.WriteString("User", User);
			encoder.WriteString("SignedBy", SignedBy);
			encoder.WriteString("AuthorizedBy", AuthorizedBy);
			encoder.WriteString("StatusDetailText", StatusDetailText);
			encoder.WriteEnumerated("BatchStatusType", (ReviewerBatchStatusType)BatchStatusType);

			encoder.PopNamespace();
		}

		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://instruments.example/reviewer/Types.xsd");

			Date = decoder.ReadDateTime("Date");
			User = decoder.ReadString("User");
			SignedBy = decoder.ReadString("SignedBy");
			AuthorizedBy = decoder.ReadString("AuthorizedBy");
			StatusDetailText = decoder.ReadString("StatusDetailText");
			BatchStatusType = (ReviewerBatchStatusType)decoder.ReadEnumerated("BatchStatusType", typeof(ReviewerBatchStatusType));

			decoder.PopNamespace();
		}

		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ReviewerBatchStatus value = encodeable as ReviewerBatchStatus;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_Date, value.m_Date)) return false;
			if (!TypeUtils.IsEqual(m_User, value.m_User)) return false;
			if (!TypeUtils.IsEqual(m_SignedBy, value.m_SignedBy)) return false;
			if (!TypeUtils.IsEqual(m_AuthorizedBy, value.m_AuthorizedBy)) return false;
			if (!TypeUtils.IsEqual(m_StatusDetailText, value.m_StatusDetailText)) return false;
			if (!TypeUtils.IsEqual(m_BatchStatusType, value.m_BatchStatusType)) return false;

			return true;
		}

		public virtual System.Object Clone()
		{
			ReviewerBatchStatus clone = (ReviewerBatchStatus)base.MemberwiseClone();

			clone.m_Date = (System.DateTime)TypeUtils.Clone(this.m_Date);
			clone.m_User = (System.String)TypeUtils.Clone(this.m_User);
			clone.m_SignedBy = (System.String)TypeUtils.Clone(this.m_SignedBy);
			clone.m_AuthorizedBy = (System.String)TypeUtils.Clone(this.m_AuthorizedBy);
			clone.m_StatusDetailText = (System.String)TypeUtils.Clone(this.m_StatusDetailText);
			clone.m_BatchStatusType = (ReviewerBatchStatusType)TypeUtils.Clone(this.m_BatchStatusType);

			return clone;
		}
		#endregion

		#region Private Fields
		private System.DateTime m_Date;
		private System.String m_User;
		private System.String m_SignedBy;
		private System.String m_AuthorizedBy;
		private System.String m_StatusDetailText;
		private ReviewerBatchStatusType m_BatchStatusType;
		#endregion
	}
	#endif
	#endregion
}
