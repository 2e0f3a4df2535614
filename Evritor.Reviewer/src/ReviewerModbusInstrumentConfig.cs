using System;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace Evritor.Reviewer
{
	#region ModbusInstrumentConfig Class
	#if (!OPCUA_EXCLUDE_ReviewerModbusInstrumentConfig)

	/// <summary>
	/// Stores an instance of the ModbusInstrumentConfig DataType.
	/// </summary>
	[DataContract(Namespace="http://evritor.com/reviewer/Types.xsd")]
	public class ReviewerModbusInstrumentConfig : IEncodeable, ICloneable
	{
		#region Model Constructors

		public ReviewerModbusInstrumentConfig(ReviewerServices.Data.Models.ModbusInstrumentInfo instrumentInfo)
		{
			SampleRate = instrumentInfo.SampleRate;
			RecordingTimespan = instrumentInfo.RecordingTimespan;
			NetAddr = instrumentInfo.NetAddr;
			NetPort = instrumentInfo.NetPort;
			ModbusSlaveAddr = instrumentInfo.ModbusSlaveAddr;
            ProductId = instrumentInfo.ProductId;
            ProductType = instrumentInfo.ProductType;
            InstName = instrumentInfo.InstrumentName;
            ConfigCounter = instrumentInfo.ConfigCounter;
        }

		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ReviewerModbusInstrumentConfig()
		{
			Initialize();
		}

		/// <summary>
		/// Called when the object is deserialized.
		/// </summary>
		[OnDeserializing()]
		private void Initialize(StreamingContext context)
		{
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_SampleRate = 0;
			m_RecordingTimespan = 0;
			m_NetAddr = null;
			m_NetPort = 0;
			m_ModbusSlaveAddr = 0;
			m_ProductId = 0;
			m_ProductType = 0;
			m_InstName = null;
			m_ConfigCounter = 0;
		}
		#endregion
		
		#region Public Properties
		
		/// <summary>
		/// Gets or sets the samplerate.
		/// </summary>
		/// <value>The samplerate.</value>
		[DataMember(Name="SampleRate", IsRequired=false, Order=1)]
		public int SampleRate
		{
			get { return m_SampleRate;  }
			set { m_SampleRate = value;}
		}

		/// <summary>
		/// Gets or sets the recordingtimespan.
		/// </summary>
		/// <value>The recordingtimespan.</value>
		[DataMember(Name="RecordingTimespan", IsRequired=false, Order=2)]
		public int RecordingTimespan
		{
			get { return m_RecordingTimespan;  }
			set { m_RecordingTimespan = value;}
		}

		/// <summary>
		/// Gets or sets the netaddr.
		/// </summary>
		/// <value>The netaddr.</value>
		[DataMember(Name="NetAddr", IsRequired=false, Order=3)]
		public string NetAddr
		{
			get { return m_NetAddr;  }
			set { m_NetAddr = value;}
		}

		/// <summary>
		/// Gets or sets the netport.
		/// </summary>
		/// <value>The netport.</value>
		[DataMember(Name="NetPort", IsRequired=false, Order=4)]
		public int NetPort
		{
			get { return m_NetPort;  }
			set { m_NetPort = value;}
		}

		/// <summary>
		/// Gets or sets the modbusslaveaddr.
		/// </summary>
		/// <value>The modbusslaveaddr.</value>
		[DataMember(Name="ModbusSlaveAddr", IsRequired=false, Order=5)]
		public int ModbusSlaveAddr
		{
			get { return m_ModbusSlaveAddr;  }
			set { m_ModbusSlaveAddr = value;}
		}
        /// <summary>
        /// Gets or sets the productid.
        /// </summary>
        /// <value>The productid.</value>
        [DataMember(Name="ProductId", IsRequired=false, Order=6)]
        public int ProductId
        {
            get { return m_ProductId;  }
            set { m_ProductId = value;}
        }

        /// <summary>
        /// Gets or sets the producttype.
        /// </summary>
        /// <value>The producttype.</value>
        [DataMember(Name="ProductType", IsRequired=false, Order=7)]
        public int ProductType
        {
            get { return m_ProductType;  }
            set { m_ProductType = value;}
        }

 		/// <summary>
		/// Gets or sets the instname.
		/// </summary>
		/// <value>The instname.</value>
		[DataMember(Name="InstName", IsRequired=false, Order=8)]
		public string InstName
		{
			get { return m_InstName;  }
			set { m_InstName = value;}
		}

        /// <summary>
        /// Gets or sets the configcounter.
        /// </summary>
        /// <value>The configcounter.</value>
        [DataMember(Name = "ConfigCounter", IsRequired = false, Order = 9)]
        public int ConfigCounter
        {
            get { return m_ConfigCounter;  }
            set { m_ConfigCounter = value;}
        }

		#endregion
		
		#region IEncodeable Members

		/// <summary>
		/// Changed SchemaType ID of the data type object.
		/// </summary>
		public virtual ExpandedNodeId TypeId 
		{
			get { return DataTypeIds.ReviewerModbusInstrumentConfig; }
		}

		/// <summary>
		/// Changed SchemaType Encoding ID of the data type object.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ReviewerModbusInstrumentConfig_Encoding_DefaultBinary; }
		}

		/// <summary>
		/// Changed SchemaType Encoding ID of the data type object.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ReviewerModbusInstrumentConfig_Encoding_DefaultXml; }
		}		

		/// <summary>
		/// Encodes the object using a binary stream.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://evritor.com/reviewer/Types.xsd");
			encoder.WriteInt32("SampleRate", SampleRate);
			encoder.WriteInt32("RecordingTimespan", RecordingTimespan);
			encoder.WriteString("NetAddr", NetAddr);
			encoder.WriteInt32("NetPort", NetPort);
			encoder.WriteInt32("ModbusSlaveAddr", ModbusSlaveAddr);
            encoder.WriteInt32("ProductId", ProductId);
            encoder.WriteInt32("ProductType", ProductType);
			encoder.WriteString("InstName", InstName);
            encoder.WriteInt32("ConfigCounter", ConfigCounter);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object using a binary stream.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://evritor.com/reviewer/Types.xsd");
			SampleRate = decoder.ReadInt32("SampleRate");
			RecordingTimespan = decoder.ReadInt32("RecordingTimespan");
			NetAddr = decoder.ReadString("NetAddr");
			NetPort = decoder.ReadInt32("NetPort");
			ModbusSlaveAddr = decoder.ReadInt32("ModbusSlaveAddr");
            ProductId = decoder.ReadInt32("ProductId");
            ProductType = decoder.ReadInt32("ProductType");
			InstName = decoder.ReadString("InstName");
            ConfigCounter = decoder.ReadInt32("ConfigCounter");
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

			ReviewerModbusInstrumentConfig value = encodeable as ReviewerModbusInstrumentConfig;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_SampleRate, value.m_SampleRate)) return false;
			if (!TypeUtils.IsEqual(m_RecordingTimespan, value.m_RecordingTimespan)) return false;
			if (!TypeUtils.IsEqual(m_NetAddr, value.m_NetAddr)) return false;
			if (!TypeUtils.IsEqual(m_NetPort, value.m_NetPort)) return false;
			if (!TypeUtils.IsEqual(m_ModbusSlaveAddr, value.m_ModbusSlaveAddr)) return false;
            if (!TypeUtils.IsEqual(m_ProductId, value.m_ProductId)) return false;
            if (!TypeUtils.IsEqual(m_ProductType, value.m_ProductType)) return false;
			if (!TypeUtils.IsEqual(m_InstName, value.m_InstName)) return false;
			if (!TypeUtils.IsEqual(m_ConfigCounter, value.m_ConfigCounter)) return false;
			return true;
		}
		
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ReviewerModbusInstrumentConfig clone = (ReviewerModbusInstrumentConfig)base.MemberwiseClone();
			clone.m_SampleRate = (int)TypeUtils.Clone(m_SampleRate);
			clone.m_RecordingTimespan = (int)TypeUtils.Clone(m_RecordingTimespan);
			clone.m_NetAddr = (string)TypeUtils.Clone(m_NetAddr);
			clone.m_NetPort = (int)TypeUtils.Clone(m_NetPort);
			clone.m_ModbusSlaveAddr = (int)TypeUtils.Clone(m_ModbusSlaveAddr);
            clone.m_ProductId = (int)TypeUtils.Clone(m_ProductId);
            clone.m_ProductType = (int)TypeUtils.Clone(m_ProductType);
			clone.m_InstName = (string)TypeUtils.Clone(m_InstName);
			clone.m_ConfigCounter = (int)TypeUtils.Clone(m_ConfigCounter);
			return clone;
		}
		#endregion
		
		#region Private Fields
		private int m_SampleRate;
		private int m_RecordingTimespan;
		private string m_NetAddr;
		private int m_NetPort;
		private int m_ModbusSlaveAddr;
        private int m_ProductId;
        private int m_ProductType;
		private string m_InstName;
		private int m_ConfigCounter;
		#endregion
	}

	#endif
	#endregion
}
