using System;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace Evritor.Reviewer
{
	#region ModbusGroupResponse Class
	#if (!OPCUA_EXCLUDE_ReviewerModbusGroupResponse)

	/// <summary>
	/// Stores an instance of the ModbusGroupResponse DataType.
	/// </summary>
	[DataContract(Namespace="http://evritor.com/reviewer/Types.xsd")]
	public class ReviewerModbusGroupResponse : IEncodeable, ICloneable
	{
		#region Model Constructors

		public ReviewerModbusGroupResponse(ReviewerServices.Data.Models.ModbusGroupInfo modbusGroupInfo)
		{
			Initialize();

			GroupNo = modbusGroupInfo.GroupNo;
			GroupName = modbusGroupInfo.GroupName;
			Channels = new ReviewerModbusChannelResponseCollection();
		}

		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ReviewerModbusGroupResponse()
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
			m_Id = null;
			m_GroupNo = 0;
            m_GroupName = null;
			m_Channels = new ReviewerModbusChannelResponseCollection();
            m_BatchRunning = false;
			m_BatchFields = new ReviewerModbusBatchFieldResponseCollection();
			m_DataValues = new ReviewerModbusDataValueCollection();
			m_Messages = new ReviewerModbusMessageCollection();
		}
		#endregion
		
		#region Public Properties
		
		/// <summary>
		/// Gets or sets the id.
		/// </summary>
		/// <value>The id.</value>
		[DataMember(Name="Id", IsRequired=false, Order=1)]
		public string Id
		{
			get { return m_Id;  }
			set { m_Id = value;}
		}

		/// <summary>
		/// Gets or sets the groupno.
		/// </summary>
		/// <value>The groupno.</value>
		[DataMember(Name="GroupNo", IsRequired=false, Order=2)]
		public int GroupNo
		{
			get { return m_GroupNo;  }
			set { m_GroupNo = value;}
		}

		/// <summary>
		/// Gets or sets the groupname.
		/// </summary>
		/// <value>The groupname.</value>
		[DataMember(Name="GroupName", IsRequired=false, Order=3)]
		public string GroupName
		{
			get { return m_GroupName;  }
			set { m_GroupName = value;}
		}

		/// <summary>
		/// Gets or sets the channels
		/// </summary>
		[DataMember(Name="Channels", IsRequired=false, Order=4)]
		public ReviewerModbusChannelResponseCollection Channels
		{
			get { return m_Channels; }
			set { m_Channels = value; if (value == null){m_Channels = new ReviewerModbusChannelResponseCollection();} }
		}
		
		/// <summary>
		/// Gets or sets the batchrunning.
		/// </summary>
		/// <value>The batchrunning.</value>
		[DataMember(Name="BatchRunning", IsRequired=false, Order=5)]
		public bool BatchRunning
		{
			get { return m_BatchRunning;  }
			set { m_BatchRunning = value;}
		}

		/// <summary>
		/// Gets or sets the batchfields.
		/// </summary>
		/// <value>The batchfields.</value>
		[DataMember(Name="BatchFields", IsRequired=false, Order=6)]
		public ReviewerModbusBatchFieldResponseCollection BatchFields
		{
			get { return m_BatchFields;  }
			set { m_BatchFields = value; if (value == null){m_BatchFields = new ReviewerModbusBatchFieldResponseCollection();} }
		}

		/// <summary>
		/// Gets or sets the data values
		/// </summary>
		[DataMember(Name="DataValues", IsRequired=false, Order=7)]
		public ReviewerModbusDataValueCollection DataValues
		{
			get { return m_DataValues; }
			set { m_DataValues = value; if (value == null){m_DataValues = new ReviewerModbusDataValueCollection();} }
		}

		/// <summary>
		/// Gets or sets the messages.
		/// </summary>
		/// <value>The messages.</value>
		[DataMember(Name="Messages", IsRequired=false, Order=8)]
		public ReviewerModbusMessageCollection Messages
		{
			get { return m_Messages; }
			set { m_Messages = value; if (value == null){m_Messages = new ReviewerModbusMessageCollection();} }
		}
		#endregion
		
		#region IEncodeable Members

		/// <summary>
		/// Changed SchemaType ID of the data type object.
		/// </summary>
		public virtual ExpandedNodeId TypeId 
		{
			get { return DataTypeIds.ReviewerModbusGroupResponse; }
		}

		/// <summary>
		/// Changed SchemaType Encoding ID of the data type object.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ReviewerModbusGroupResponse_Encoding_DefaultBinary; }
		}

		/// <summary>
		/// Changed SchemaType Encoding ID of the data type object.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ReviewerModbusGroupResponse_Encoding_DefaultXml; }
		}		

		/// <summary>
		/// Encodes the object using a binary stream.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://evritor.com/reviewer/Types.xsd");
			encoder.WriteString("Id", Id);
			encoder.WriteInt32("GroupNo", GroupNo);
			encoder.WriteString("GroupName", GroupName);
			encoder.WriteEncodeableArray("Channels", Channels.ToArray(), typeof(ReviewerModbusChannelResponse));
			encoder.WriteBoolean("BatchRunning", BatchRunning);
			encoder.WriteEncodeableArray("BatchFields", BatchFields.ToArray(), typeof(ReviewerModbusBatchFieldResponse));
			encoder.WriteEncodeableArray("DataValues", DataValues.ToArray(), typeof(ReviewerModbusDataValue));
			encoder.WriteEncodeableArray("Messages", Messages.ToArray(), typeof(ReviewerModbusMessage));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object using a binary stream.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://evritor.com/reviewer/Types.xsd");
			Id = decoder.ReadString("Id");
			GroupNo = decoder.ReadInt32("GroupNo");
			GroupName = decoder.ReadString("GroupName");
            Channels = (ReviewerModbusChannelResponseCollection)decoder.ReadEncodeableArray("Channels", typeof(ReviewerModbusChannelResponse));
			BatchRunning = decoder.ReadBoolean("BatchRunning");
            BatchFields = (ReviewerModbusBatchFieldResponseCollection)decoder.ReadEncodeableArray("BatchFields", typeof(ReviewerModbusBatchFieldResponse));
			DataValues = (ReviewerModbusDataValueCollection)decoder.ReadEncodeableArray("DataValues", typeof(ReviewerModbusDataValue));
			Messages = (ReviewerModbusMessageCollection)decoder.ReadEncodeableArray("Messages", typeof(ReviewerModbusMessage));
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

			ReviewerModbusGroupResponse value = encodeable as ReviewerModbusGroupResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_Id, value.m_Id)) return false;
			if (!TypeUtils.IsEqual(m_GroupNo, value.m_GroupNo)) return false;
			if (!TypeUtils.IsEqual(m_GroupName, value.m_GroupName)) return false;
			if (!TypeUtils.IsEqual(m_Channels, value.m_Channels)) return false;
			if (!TypeUtils.IsEqual(m_BatchRunning, value.m_BatchRunning)) return false;
			if (!TypeUtils.IsEqual(m_BatchFields, value.m_BatchFields)) return false;
			if (!TypeUtils.IsEqual(m_DataValues, value.m_DataValues)) return false;
			if (!TypeUtils.IsEqual(m_Messages, value.m_Messages)) return false;
			return true;
		}
		
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ReviewerModbusGroupResponse clone = (ReviewerModbusGroupResponse)base.MemberwiseClone();
			clone.m_Id = (string)TypeUtils.Clone(m_Id);
			clone.m_GroupNo = (int)TypeUtils.Clone(m_GroupNo);
			clone.m_GroupName = (string)TypeUtils.Clone(m_GroupName);
			clone.m_Channels = (ReviewerModbusChannelResponseCollection)TypeUtils.Clone(m_Channels);
			clone.m_BatchRunning = (bool)TypeUtils.Clone(m_BatchRunning);
			clone.m_BatchFields = (ReviewerModbusBatchFieldResponseCollection)TypeUtils.Clone(m_BatchFields);
			clone.m_DataValues = (ReviewerModbusDataValueCollection)TypeUtils.Clone(m_DataValues);
			clone.m_Messages = (ReviewerModbusMessageCollection)TypeUtils.Clone(m_Messages);
			return clone;
		}
		#endregion
		
		#region Private Fields
		private string m_Id;
		private int m_GroupNo;
		private string m_GroupName;
		private ReviewerModbusChannelResponseCollection m_Channels;
		private bool m_BatchRunning;
		private ReviewerModbusBatchFieldResponseCollection m_BatchFields;
		private ReviewerModbusDataValueCollection m_DataValues;
		private ReviewerModbusMessageCollection m_Messages;
		#endregion
	}

	#endif
	#endregion
}
