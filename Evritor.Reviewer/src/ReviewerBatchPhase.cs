using System;
using System.Runtime.Serialization;
using NormeTra.UaBase;
using Evritor.Reviewer;

namespace Evritor.Reviewer
{
	#region ReviewerBatchPhase Class
	#if (!OPCUA_EXCLUDE_ReviewerBatchPhase)
	[DataContract(Namespace="http://instruments.example/reviewer/Types.xsd")]
	public class ReviewerBatchPhase : IEncodeable, System.ICloneable
	{
		#region Constructors
		public ReviewerBatchPhase()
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
			m_Time = System.DateTime.MinValue;
			m_PhaseNo = 0;
			m_PhaseName = null;
			m_ActionedBy = null;
		}
		#endregion

		#region Public Properties

		[DataMember(Name="Time", IsRequired=false, Order=1)]
		public System.DateTime Time
		{
			get { return m_Time;  }
			set { m_Time = value; }
		}


		[DataMember(Name="PhaseNo", IsRequired=false, Order=2)]
		public System.Int32 PhaseNo
		{
			get { return m_PhaseNo;  }
			set { m_PhaseNo = value; }
		}


		[DataMember(Name="PhaseName", IsRequired=false, Order=3)]
		public System.String PhaseName
		{
			get { return m_PhaseName;  }
			set { m_PhaseName = value; }
		}


		[DataMember(Name="ActionedBy", IsRequired=false, Order=4)]
		public System.String ActionedBy
		{
			get { return m_ActionedBy;  }
			set { m_ActionedBy = value; }
		}
		#endregion

		#region IEncodeable Members
		public virtual ExpandedNodeId TypeId => DataTypeIds.ReviewerBatchPhase;

		public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.ReviewerBatchPhase_Encoding_DefaultBinary;

		public virtual ExpandedNodeId XmlEncodingId => ObjectIds.ReviewerBatchPhase_Encoding_DefaultXml;

		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://instruments.example/reviewer/Types.xsd");

			encoder.WriteDateTime("Time", Time);
			encoder.WriteInt32("PhaseNo", PhaseNo);
			encoder.WriteString("PhaseName", PhaseName);
			encoder.WriteString("ActionedBy", ActionedBy);

			encoder.PopNamespace();
		}

		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://instruments.example/reviewer/Types.xsd");

			Time = decoder.ReadDateTime("Time");
			PhaseNo = decoder.ReadInt32("PhaseNo");
			PhaseName = decoder.ReadString("PhaseName");
			ActionedBy = decoder.ReadString("ActionedBy");

			decoder.PopNamespace();
		}

		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ReviewerBatchPhase value = encodeable as ReviewerBatchPhase;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_Time, value.m_Time)) return false;
			if (!TypeUtils.IsEqual(m_PhaseNo, value.m_PhaseNo)) return false;
			if (!TypeUtils.IsEqual(m_PhaseName, value.m_PhaseName)) return false;
			if (!TypeUtils.IsEqual(m_ActionedBy, value.m_ActionedBy)) return false;

			return true;
		}

		public virtual System.Object Clone()
		{
			ReviewerBatchPhase clone = (ReviewerBatchPhase)base.MemberwiseClone();

			clone.m_Time = (System.DateTime)TypeUtils.Clone(this.m_Time);
			clone.m_PhaseNo = (System.Int32)TypeUtils.Clone(this.m_PhaseNo);
			clone.m_PhaseName = (System.String)TypeUtils.Clone(this.m_PhaseName);
			clone.m_ActionedBy = (System.String)TypeUtils.Clone(this.m_ActionedBy);

			return clone;
		}
		#endregion

		#region Private Fields
		private System.DateTime m_Time;
		private System.Int32 m_PhaseNo;
		private System.String m_PhaseName;
		private System.String m_ActionedBy;
		#endregion
	}
	#endif
	#endregion
}
