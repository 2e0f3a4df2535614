/*
 * Carries one message record (its time, text, category, sequence, category list, and alarm and
 * annotation details) as an encodeable type that can also be serialized as a data contract. The
 * mapping constructor fills it from a stored MessageRecord, while the parameterless constructor
 * and the deserialization hook start from defaults through Initialize. Encode and Decode handle
 * all eleven members every time, in one fixed order, and IsEqual and Clone cover the same eleven.
 */
namespace Evritor.Reviewer;
using System;
using System.Runtime.Serialization;
using NormeTra.UaBase;

using Evritor.Reviewer.Data.ElasticSearch.DataModels;

[DataContract(Namespace = "http://reviewer.example/Types.xsd")]
public class ReviewerMessage : IEncodeable, ICloneable
{
	private DateTime m_Time;
	private String m_Message;
	private Int32 m_Category;
	private Int32 m_Sequence;
	private Int32Collection m_CatList;
	private Int32 m_AlarmType;
	private String m_AlarmTypeText;
	private Boolean m_AlarmActive;
	private Boolean m_AlarmAck;
	private Int32 m_AnnotationType;
	private String m_AnnotationTypeText;

	/// <summary>
	/// Maps a stored message. Category comes from the record's MessageTypeId, and the alarm and
	/// annotation types are each kept twice: as their numeric value and as their ToString text.
	/// </summary>
	public ReviewerMessage(MessageRecord message)
	{
		this.Time = message.Timestamp;
		this.Message = message.Message;

		this.Category = message.MessageTypeId;
		this.Sequence = message.Sequence;
		this.CatList = new Int32Collection(message.CatList);

		this.AlarmType= (int) message.AlarmType;
		// The text comes from the same value that was just cast, so when built here AlarmType and
		// AlarmTypeText describe one source value; the annotation pair below works the same way.
		this.AlarmTypeText= message.AlarmType.ToString();
		this.AlarmActive = message.AlarmActive;
		this.AlarmAck = message.AlarmAcknowledge;

		this.AnnotationType = (int) message.AnnotationType;
		this.AnnotationTypeText = message.AnnotationType.ToString();
	}

	public ReviewerMessage()
	{
		Initialize();
	}

	/// <summary>
	/// Data-contract deserialization skips constructors, so this hook resets every member before
	/// values are read in.
	/// </summary>
	[OnDeserializing]
	private void Initialize(StreamingContext context)
	{
		Initialize();
	}

	/// <summary>
	/// CatList starts as an empty collection rather than null, so a fresh instance never has a null
	/// CatList. The strings start as null.
	/// </summary>
	private void Initialize()
	{
		m_Time = DateTime.MinValue;
		m_Message = null;
		m_Category = 0;
		m_Sequence = 0;
		m_CatList = new Int32Collection();
		m_AlarmType = 0;
		m_AlarmTypeText = null;
		m_AlarmActive = false;
		m_AlarmAck = false;
		m_AnnotationType = 0;
		m_AnnotationTypeText = null;
	}

	#region DataContract Properties
	[DataMember(Name = "Time", IsRequired = false, Order = 1)]
	public DateTime Time
	{
		get
		{
			return m_Time;
		}

		set
		{
			m_Time = value;
		}
	}

	[DataMember(Name = "Message", IsRequired = false, Order = 2)]
	public String Message
	{
		get
		{
			return m_Message;
		}

		set
		{
			m_Message = value;
		}
	}

	/// <summary>
	/// Filled from the record's MessageTypeId by the mapping constructor.
	/// </summary>
	[DataMember(Name = "Category", IsRequired = false, Order = 3)]
	public Int32 Category
	{
		get
		{
			return m_Category;
		}

		set
		{
			m_Category = value;
		}
	}

	[DataMember(Name = "Sequence", IsRequired = false, Order = 4)]
	public Int32 Sequence
	{
		get
		{
			return m_Sequence;
		}

		set
		{
			m_Sequence = value;
		}
	}

	[DataMember(Name = "CatList", IsRequired = false, Order = 5)]
	public Int32Collection CatList
	{
		get
		{
			return m_CatList;
		}

		set
		{
			m_CatList = value;

			// Null is replaced by an empty collection. Decode assigns through this property so
			// that the rule also holds after decoding.
			if (value == null)
			{
				m_CatList = new Int32Collection();
			}
		}
	}

	[DataMember(Name = "AlarmType", IsRequired = false, Order = 6)]
	public Int32 AlarmType
	{
		get
		{
			return m_AlarmType;
		}

		set
		{
			m_AlarmType = value;
		}
	}

	[DataMember(Name = "AlarmTypeText", IsRequired = false, Order = 7)]
	public String AlarmTypeText
	{
		get
		{
			return m_AlarmTypeText;
		}

		set
		{
			m_AlarmTypeText = value;
		}
	}

	[DataMember(Name = "AlarmActive", IsRequired = false, Order = 8)]
	public Boolean AlarmActive
	{
		get
		{
			return m_AlarmActive;
		}

		set
		{
			m_AlarmActive = value;
		}
	}

	[DataMember(Name = "AlarmAck", IsRequired = false, Order = 9)]
	public Boolean AlarmAck
	{
		get
		{
			return m_AlarmAck;
		}

		set
		{
			m_AlarmAck = value;
		}
	}

	[DataMember(Name = "AnnotationType", IsRequired = false, Order = 10)]
	public Int32 AnnotationType
	{
		get
		{
			return m_AnnotationType;
		}

		set
		{
			m_AnnotationType = value;
		}
	}

	[DataMember(Name = "AnnotationTypeText", IsRequired = false, Order = 11)]
	public String AnnotationTypeText
	{
		get
		{
			return m_AnnotationTypeText;
		}

		set
		{
			m_AnnotationTypeText = value;
		}
	}
	#endregion

	#region IEncodeable Members
	public virtual ExpandedNodeId TypeId
	{
		get { return DataTypeIds.ReviewerMessage; }
	}

	public virtual ExpandedNodeId BinaryEncodingId
	{
		get { return ObjectIds.ReviewerMessage_Encoding_DefaultBinary; }
	}

	public virtual ExpandedNodeId XmlEncodingId
	{
		get { return ObjectIds.ReviewerMessage_Encoding_DefaultXml; }
	}
	/// <summary>
	/// Every member is written each time, with no presence mask, in the order Decode reads them.
	/// Adding or reordering a member needs the same change in both methods.
	/// </summary>
	public virtual void Encode(IEncoder encoder)
	{
		encoder.PushNamespace("http://reviewer.example/Types.xsd");

		encoder.WriteDateTime("Time", m_Time);
		encoder.WriteString("Message", m_Message);
		encoder.WriteInt32("Category", m_Category);
		encoder.WriteInt32("Sequence", m_Sequence);
		encoder.WriteInt32Array("CatList", m_CatList);
		encoder.WriteInt32("AlarmType", m_AlarmType);
		encoder.WriteString("AlarmTypeText", m_AlarmTypeText);
		encoder.WriteBoolean("AlarmActive", m_AlarmActive);
		encoder.WriteBoolean("AlarmAck", m_AlarmAck);
		encoder.WriteInt32("AnnotationType", m_AnnotationType);
		encoder.WriteString("AnnotationTypeText", m_AnnotationTypeText);
		encoder.PopNamespace();

	}
	/// <summary>
	/// All eleven members are overwritten, so decoding into a used instance leaves no earlier
	/// values behind.
	/// </summary>
	public virtual void Decode(IDecoder decoder)
	{
		decoder.PushNamespace("http://reviewer.example/Types.xsd");

		m_Time = decoder.ReadDateTime("Time");
		m_Message = decoder.ReadString("Message");
		m_Category = decoder.ReadInt32("Category");
		m_Sequence = decoder.ReadInt32("Sequence");
		// Unlike the other members, this goes through the property, so a null array becomes an
		// empty collection.
		CatList = decoder.ReadInt32Array("CatList");
		m_AlarmType = decoder.ReadInt32("AlarmType");
		m_AlarmTypeText = decoder.ReadString("AlarmTypeText");
		m_AlarmActive = decoder.ReadBoolean("AlarmActive");
		m_AlarmAck = decoder.ReadBoolean("AlarmAck");
		m_AnnotationType = decoder.ReadInt32("AnnotationType");
		m_AnnotationTypeText = decoder.ReadString("AnnotationTypeText");
		decoder.PopNamespace();
	}
	/// <summary>
	/// Returns false at the first differing member. Any argument that is not a ReviewerMessage,
	/// including null, is unequal. The text members are compared as well, so two messages with the
	/// same AlarmType number but different AlarmTypeText are unequal.
	/// </summary>
	public virtual bool IsEqual(IEncodeable encodeable)
	{
		if (Object.ReferenceEquals(this, encodeable))
		{
			return true;
		}

		ReviewerMessage value = encodeable as ReviewerMessage;

		if (value == null)
		{
			return false;
		}

		if (!TypeUtils.IsEqual(m_Time, value.m_Time)) { return false; }

		if (!TypeUtils.IsEqual(m_Message, value.m_Message)) { return false; }

		if (!TypeUtils.IsEqual(m_Category, value.m_Category)) { return false; }

		if (!TypeUtils.IsEqual(m_Sequence, value.m_Sequence)) { return false; }

		if (!TypeUtils.IsEqual(m_CatList, value.m_CatList)) { return false; }

		if (!TypeUtils.IsEqual(m_AlarmType, value.m_AlarmType)) { return false; }

		if (!TypeUtils.IsEqual(m_AlarmTypeText, value.m_AlarmTypeText)) { return false; }

		if (!TypeUtils.IsEqual(m_AlarmActive, value.m_AlarmActive)) { return false; }

		if (!TypeUtils.IsEqual(m_AlarmAck, value.m_AlarmAck)) { return false; }

		if (!TypeUtils.IsEqual(m_AnnotationType, value.m_AnnotationType)) { return false; }

		if (!TypeUtils.IsEqual(m_AnnotationTypeText, value.m_AnnotationTypeText)) { return false; }

		return true;
	}
	/// <summary>
	/// Makes a memberwise copy, then reassigns each member from TypeUtils.Clone, casting the
	/// returned object back to the member's type.
	/// </summary>
	public virtual System.Object Clone()
	{
		var clone = (ReviewerMessage)this.MemberwiseClone();

		clone.m_Time = (DateTime)TypeUtils.Clone(m_Time);
		clone.m_Message = (String)TypeUtils.Clone(m_Message);
		clone.m_Category = (Int32)TypeUtils.Clone(m_Category);
		clone.m_Sequence = (Int32)TypeUtils.Clone(m_Sequence);
		clone.m_CatList = (Int32Collection)TypeUtils.Clone(m_CatList);
		clone.m_AlarmType = (Int32)TypeUtils.Clone(m_AlarmType);
		clone.m_AlarmTypeText = (String)TypeUtils.Clone(m_AlarmTypeText);
		clone.m_AlarmActive = (Boolean)TypeUtils.Clone(m_AlarmActive);
		clone.m_AlarmAck = (Boolean)TypeUtils.Clone(m_AlarmAck);
		clone.m_AnnotationType = (Int32)TypeUtils.Clone(m_AnnotationType);
		clone.m_AnnotationTypeText = (String)TypeUtils.Clone(m_AnnotationTypeText);

		return clone;
	}
	#endregion
}
