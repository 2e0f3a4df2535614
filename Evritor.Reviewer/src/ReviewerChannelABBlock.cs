using System;
using System.Runtime.Serialization;
using NormeTra.UaBase;
using Evritor.Reviewer;

namespace Evritor.Reviewer
{
	#region ReviewerChannelABBlock Class
	#if (!OPCUA_EXCLUDE_ReviewerChannelABBlock)
	[DataContract(Namespace="http://instruments.example/reviewer/Types.xsd")]
	public class ReviewerChannelABBlock : IEncodeable, System.ICloneable
	{
		#region Constructors
		public ReviewerChannelABBlock()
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
			m_Colour = 0;
			m_Spanlo = 0;
			m_SpanHi = 0;
			m_ZoneLo = 0;
			m_ZoneHi = 0;
			m_ScaleType = 0;
			m_ScaleDivsMajor = 0;
			m_ScaleTypeText = null;
		}
		#endregion

		#region Public Properties

		[DataMember(Name="Colour", IsRequired=false, Order=1)]
		public System.Int32 Colour
		{
			get { return m_Colour;  }
			set { m_Colour = value; }
		}


		[DataMember(Name="Spanlo", IsRequired=false, Order=2)]
		public System.Double Spanlo
		{
			get { return m_Spanlo;  }
			set { m_Spanlo = value; }
		}


		[DataMember(Name="SpanHi", IsRequired=false, Order=3)]
		public System.Double SpanHi
		{
			get { return m_SpanHi;  }
			set { m_SpanHi = value; }
		}


		[DataMember(Name="ZoneLo", IsRequired=false, Order=4)]
		public System.Double ZoneLo
		{
			get { return m_ZoneLo;  }
			set { m_ZoneLo = value; }
		}


		[DataMember(Name="ZoneHi", IsRequired=false, Order=5)]
		public System.Double ZoneHi
		{
			get { return m_ZoneHi;  }
			set { m_ZoneHi = value; }
		}


		[DataMember(Name="ScaleType", IsRequired=false, Order=6)]
		public System.Int32 ScaleType
		{
			get { return m_ScaleType;  }
			set { m_ScaleType = value; }
		}


		[DataMember(Name="ScaleDivsMajor", IsRequired=false, Order=7)]
		public System.Int32 ScaleDivsMajor
		{
			get { return m_ScaleDivsMajor;  }
			set { m_ScaleDivsMajor = value; }
		}


		[DataMember(Name="ScaleTypeText", IsRequired=false, Order=8)]
		public System.String ScaleTypeText
		{
			get { return m_ScaleTypeText;  }
			set { m_ScaleTypeText = value; }
		}
		#endregion

		#region IEncodeable Members
		public virtual ExpandedNodeId TypeId => DataTypeIds.ReviewerChannelABBlock;

		public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.ReviewerChannelABBlock_Encoding_DefaultBinary;

		public virtual ExpandedNodeId XmlEncodingId => ObjectIds.ReviewerChannelABBlock_Encoding_DefaultXml;

		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://instruments.example/reviewer/Types.xsd");

			encoder.WriteInt32("Colour", Colour);
			encoder.WriteDouble("Spanlo", Spanlo);
			encoder.WriteDouble("SpanHi", SpanHi);
			encoder.WriteDouble("ZoneLo", ZoneLo);
			encoder.WriteDouble("ZoneHi", ZoneHi);
			encoder.WriteInt32("ScaleType", ScaleType);
			encoder.WriteInt32("ScaleDivsMajor", ScaleDivsMajor);
			encoder.WriteString("ScaleTypeText", ScaleTypeText);

			encoder.PopNamespace();
		}

		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://instruments.example/reviewer/Types.xsd");

			Colour = decoder.ReadInt32("Colour");
			Spanlo = decoder.ReadDouble("Spanlo");
			SpanHi = decoder.ReadDouble("SpanHi");
			ZoneLo = decoder.ReadDouble("ZoneLo");
			ZoneHi = decoder.ReadDouble("ZoneHi");
			ScaleType = decoder.ReadInt32("ScaleType");
			ScaleDivsMajor = decoder.ReadInt32("ScaleDivsMajor");
			ScaleTypeText = decoder.ReadString("ScaleTypeText");

			decoder.PopNamespace();
		}

		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ReviewerChannelABBlock value = encodeable as ReviewerChannelABBlock;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_Colour, value.m_Colour)) return false;
			if (!TypeUtils.IsEqual(m_Spanlo, value.m_Spanlo)) return false;
			if (!TypeUtils.IsEqual(m_SpanHi, value.m_SpanHi)) return false;
			if (!TypeUtils.IsEqual(m_ZoneLo, value.m_ZoneLo)) return false;
			if (!TypeUtils.IsEqual(m_ZoneHi, value.m_ZoneHi)) return false;
			if (!TypeUtils.IsEqual(m_ScaleType, value.m_ScaleType)) return false;
			if (!TypeUtils.IsEqual(m_ScaleDivsMajor, value.m_ScaleDivsMajor)) return false;
			if (!TypeUtils.IsEqual(m_ScaleTypeText, value.m_ScaleTypeText)) return false;

			return true;
		}

		public virtual System.Object Clone()
		{
			ReviewerChannelABBlock clone = (ReviewerChannelABBlock)base.MemberwiseClone();

			clone.m_Colour = (System.Int32)TypeUtils.Clone(this.m_Colour);
			clone.m_Spanlo = (System.Double)TypeUtils.Clone(this.m_Spanlo);
			clone.m_SpanHi = (System.Double)TypeUtils.Clone(this.m_SpanHi);
			clone.m_ZoneLo = (System.Double)TypeUtils.Clone(this.m_ZoneLo);
			clone.m_ZoneHi = (System.Double)TypeUtils.Clone(this.m_ZoneHi);
			clone.m_ScaleType = (System.Int32)TypeUtils.Clone(this.m_ScaleType);
			clone.m_ScaleDivsMajor = (System.Int32)TypeUtils.Clone(this.m_ScaleDivsMajor);
			clone.m_ScaleTypeText = (System.String)TypeUtils.Clone(this.m_ScaleTypeText);

			return clone;
		}
		#endregion

		#region Private Fields
		private System.Int32 m_Colour;
		private System.Double m_Spanlo;
		private System.Double m_SpanHi;
		private System.Double m_ZoneLo;
		private System.Double m_ZoneHi;
		private System.Int32 m_ScaleType;
		private System.Int32 m_ScaleDivsMajor;
		private System.String m_ScaleTypeText;
		#endregion
	}
	#endif
	#endregion
}
