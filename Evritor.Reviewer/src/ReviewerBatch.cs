/*
 * Holds one batch record (start and stop times and who actioned them, paired field descriptors and
 * data, phases and status entries) as a type that can be encoded, decoded, compared and cloned
 * through IEncodeable, and also serialized as a data contract. Instances are either filled from a
 * stored batch model by the mapping constructor or start from defaults set by Initialize, which
 * also runs before data-contract deserialization. Phases is the one optional member: a bit in
 * m_encodingMask records whether it is present. Encode, Decode and IsEqual all check that bit, so
 * the mask must stay in step with m_Phases.
 */
namespace Evritor.Reviewer;
using System;
using System.Runtime.Serialization;
using NormeTra.UaBase;

[DataContract(Namespace = "http://reviewer.example/Types.xsd")]
public class ReviewerBatch : IEncodeable, ICloneable
{
    /// <summary>
    /// Presence bits for optional members, with values from ReviewerBatchSet.
    /// </summary>
    protected uint m_encodingMask;
    private DateTime m_StartTime;
    private string m_StartActionedBy;
    private ReviewerBatchFieldCollection m_Fields;
    private DateTime m_StopTime;
    private string m_StopActionedBy;
    private ReviewerBatchPhaseCollection m_Phases;
    private ReviewerBatchStatusCollection m_BatchStatuses;

    /// <summary>
    /// Maps a stored batch model onto this type. Initialize is not called here, so m_encodingMask
    /// starts at zero and the Phases setter below turns its bit on, which means a batch built this
    /// way encodes its phases.
    /// </summary>
    public ReviewerBatch(Evritor.Reviewer.Data.ElasticSearch.DataModels.Batch batch)
    {
        this.StartTime = batch.StartTime;
        this.StartActionedBy = batch.StartActionBy;

        this.Fields = new ReviewerBatchFieldCollection();
        // Field data is paired with descriptors by index, so FieldData is expected to hold at
        // least as many entries as FieldDescriptors. Extra data entries are ignored: 3 descriptors
        // and 4 data values give 3 fields.
        for (int i = 0; i < batch.FieldDescriptors.Count; i++)
        {
            this.Fields.Add(new ReviewerBatchField() {
                Data = batch.FieldData[i],
                Descriptor = batch.FieldDescriptors[i]
            });
        }

        this.StopTime = batch.EndTime;
        this.StopActionedBy = batch.StopActionBy;

        this.Phases = new ReviewerBatchPhaseCollection();
        // BatchPhases has to be non-null here. BatchStatuses below may be null, and then the batch
        // keeps an empty status collection.
        foreach (var phase in batch.BatchPhases)
        {
            this.Phases.Add(new ReviewerBatchPhase() { Time = phase.PhaseStartTime, PhaseNo = phase.PhaseNo, PhaseName = phase.PhaseName, ActionedBy = phase.ActionBy });
        }

        this.BatchStatuses = new ReviewerBatchStatusCollection();
        if (batch.BatchStatuses != null)
        {
            foreach (var batchStatus in batch.BatchStatuses)
            {
                // The enum cast keeps the numeric value, so a model status type becomes the
                // ReviewerBatchStatusType member with the same number.
                var item = new ReviewerBatchStatus() {
                    AuthorizedBy = batchStatus.AuthorizedBy,
                    BatchStatusType = (ReviewerBatchStatusType)batchStatus.BatchStatusType,
                    Date = batchStatus.Date,
                    User = batchStatus.User,
                    SignedBy = batchStatus.SignedBy,
                    StatusDetailText = batchStatus.StatusDetailText
                };
                this.BatchStatuses.Add(item);
            }
        }
    }

    public ReviewerBatch()
    {
        Initialize();
    }

    /// <summary>
    /// Data-contract deserialization creates the object without running a constructor, so this hook
    /// restores the defaults before any member is read.
    /// </summary>
    [OnDeserializing]
    private void Initialize(StreamingContext context)
    {
        Initialize();
    }

    /// <summary>
    /// A fresh instance has empty Fields and BatchStatuses, but Phases is null and its mask bit is
    /// clear. It therefore encodes no Phases, and the Phases getter returns null until something is
    /// assigned.
    /// </summary>
    private void Initialize()
    {
        m_encodingMask = 0;
        m_StartTime = DateTime.MinValue;
        m_StartActionedBy = null;
        m_Fields = new ReviewerBatchFieldCollection();
        m_StopTime = DateTime.MinValue;
        m_StopActionedBy = null;
        m_Phases = null;
        m_BatchStatuses = new ReviewerBatchStatusCollection();
    }

    /// <summary>
    /// Although private, this is a data member at Order 1, so data-contract output carries the
    /// presence bits ahead of the other members.
    /// </summary>
    [DataMember(Name = @"EncodingMask", IsRequired = false, Order = 1)]
    private uint EncodingMask 
    { 
        get { return m_encodingMask;  }
        set { m_encodingMask = value;  }
    }

    /// <summary>
    /// Bit values kept in m_encodingMask; Phases = 1 is the only flag.
    /// </summary>
    [Flags]
    private enum ReviewerBatchSet : int
    {
        Phases = 1
    }

    [DataMember(Name = @"StartTime", IsRequired = false, Order = 2)]
    public DateTime StartTime
    {
        get { return m_StartTime;  }
        set { m_StartTime = value;  }
    }

    [DataMember(Name = @"StartActionedBy", IsRequired = false, Order = 3)]
    public string StartActionedBy
    {
        get { return m_StartActionedBy;  }
        set { m_StartActionedBy = value;  }
    }

    [DataMember(Name = @"Fields", IsRequired = false, Order = 4)]
    public ReviewerBatchFieldCollection Fields
    {
        get
        { 
            return m_Fields;
        }
        set
        {
            m_Fields = value;
            // Null becomes an empty collection, so Fields is never null after an assignment and
            // Encode can call ToArray on it.
            if (value == null)
            {
                m_Fields = new ReviewerBatchFieldCollection();
            }
        }
    }

    [DataMember(Name = @"StopTime", IsRequired = false, Order = 5)]
    public DateTime StopTime
    {
        get { return m_StopTime;  }
        set { m_StopTime = value;  }
    }

    [DataMember(Name = @"StopActionedBy", IsRequired = false, Order = 6)]
    public string StopActionedBy
    {
        get { return m_StopActionedBy;  }
        set { m_StopActionedBy = value;  }
    }

    [DataMember(Name = @"Phases", IsRequired = false, Order = 7)]
    public ReviewerBatchPhaseCollection Phases
    {
        get
        { 
            return m_Phases;
        }
        set
        {
            m_Phases = value;
            if (value == null)
            {
                m_Phases = new ReviewerBatchPhaseCollection();
            }
            // Any assignment, null included, sets the presence bit, so Encode writes Phases from
            // then on; after a null assignment the written array is empty.
            m_encodingMask |= (uint)ReviewerBatchSet.Phases;
        }
    }

    [DataMember(Name = @"BatchStatuses", IsRequired = false, Order = 8)]
    public ReviewerBatchStatusCollection BatchStatuses
    {
        get
        { 
            return m_BatchStatuses;
        }
        set
        {
            m_BatchStatuses = value;
            // Null becomes an empty collection, as with Fields.
            if (value == null)
            {
                m_BatchStatuses = new ReviewerBatchStatusCollection();
            }
        }
    }

    /// <summary>
    /// Tests only bit 1: a mask of 1 gives true and a mask of 0 gives false.
    /// </summary>
    public bool IsPhasesSet()
    {
        return (m_encodingMask & (uint)ReviewerBatchSet.Phases) != 0;
    }

    /// <summary>
    /// Clears just the Phases bit and drops the collection. The getter then returns null, and
    /// Encode, Decode and IsEqual skip Phases until it is assigned again.
    /// </summary>
    public void UnsetPhases()
    {
        m_encodingMask &= ~(uint)ReviewerBatchSet.Phases;
        m_Phases = null;
    }

    public virtual ExpandedNodeId TypeId => DataTypeIds.ReviewerBatch;

    public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.ReviewerBatch_Encoding_DefaultBinary;

    public virtual ExpandedNodeId XmlEncodingId => ObjectIds.ReviewerBatch_Encoding_DefaultXml;

    /// <summary>
    /// Writes members in a fixed order under the types namespace. Decode reads the same names in
    /// the same order, so the two must change together.
    /// </summary>
    public virtual void Encode(IEncoder encoder)
    {
        encoder.PushNamespace("http://reviewer.example/Types.xsd");
        // The mask goes first so that a reader knows, before reaching it, whether a Phases array
        // is in the stream.
        encoder.WriteUInt32(@"EncodingMask", m_encodingMask);
        encoder.WriteDateTime(@"StartTime", this.StartTime);
        encoder.WriteString(@"StartActionedBy", this.StartActionedBy);
        encoder.WriteEncodeableArray(@"Fields", Fields.ToArray(), typeof(ReviewerBatchField));
        encoder.WriteDateTime(@"StopTime", this.StopTime);
        encoder.WriteString(@"StopActionedBy", this.StopActionedBy);
        // With the bit clear, Phases is left out entirely, so a default-constructed batch writes
        // one member fewer.
        if (IsPhasesSet())
        {
            encoder.WriteEncodeableArray(@"Phases", Phases.ToArray(), typeof(ReviewerBatchPhase));
        }
        encoder.WriteEncodeableArray(@"BatchStatuses", BatchStatuses.ToArray(), typeof(ReviewerBatchStatus));
        encoder.PopNamespace();
    }

    public virtual void Decode(IDecoder decoder)
    {
        decoder.PushNamespace("http://reviewer.example/Types.xsd");
        // The mask must be read first because it decides below whether a Phases array is read.
        // Getting that decision wrong would misalign every later member.
        m_encodingMask = decoder.ReadUInt32(@"EncodingMask");
        this.StartTime = decoder.ReadDateTime(@"StartTime");
        this.StartActionedBy = decoder.ReadString(@"StartActionedBy");
        // Assigning through the property turns a null array into an empty collection.
        Fields = (ReviewerBatchFieldCollection)decoder.ReadEncodeableArray(@"Fields", typeof(ReviewerBatchField));
        this.StopTime = decoder.ReadDateTime(@"StopTime");
        this.StopActionedBy = decoder.ReadString(@"StopActionedBy");
        // With the bit clear, nothing is read for Phases and m_Phases keeps whatever this instance
        // already held.
        if (IsPhasesSet())
        {
            Phases = (ReviewerBatchPhaseCollection)decoder.ReadEncodeableArray(@"Phases", typeof(ReviewerBatchPhase));
        }
        BatchStatuses = (ReviewerBatchStatusCollection)decoder.ReadEncodeableArray(@"BatchStatuses", typeof(ReviewerBatchStatus));
        decoder.PopNamespace();
    }

    /// <summary>
    /// Compares member by member and returns false at the first difference. An argument that is not
    /// a ReviewerBatch, including null, is unequal.
    /// </summary>
    public virtual bool IsEqual(IEncodeable encodeable)
    {
        if (Object.ReferenceEquals(this, encodeable))
        {
            return true;
        }
        ReviewerBatch value = encodeable as ReviewerBatch;
        if (value == null)
        {
            return false;
        }
        // Different masks mean one side has Phases and the other does not, so the two are unequal
        // even if their collections match.
        if (m_encodingMask != value.m_encodingMask)
        {
            return false;
        }
        if (!TypeUtils.IsEqual(m_StartTime, value.m_StartTime))
        {
            return false;
        }
        if (!TypeUtils.IsEqual(m_StartActionedBy, value.m_StartActionedBy))
        {
            return false;
        }
        if (!TypeUtils.IsEqual(m_Fields, value.m_Fields))
        {
            return false;
        }
        if (!TypeUtils.IsEqual(m_StopTime, value.m_StopTime))
        {
            return false;
        }
        if (!TypeUtils.IsEqual(m_StopActionedBy, value.m_StopActionedBy))
        {
            return false;
        }
        // The masks already match at this point, so this instance's bit decides for both sides.
        // When Phases is unset, the collections are not compared.
        if (IsPhasesSet() && !TypeUtils.IsEqual(m_Phases, value.m_Phases))
        {
            return false;
        }
        if (!TypeUtils.IsEqual(m_BatchStatuses, value.m_BatchStatuses))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Starts from a memberwise copy and then reassigns each member from TypeUtils.Clone. The mask
    /// is copied as is, so the clone keeps the same Phases presence.
    /// </summary>
    public virtual Object Clone()
    {
        ReviewerBatch clone = (ReviewerBatch)base.MemberwiseClone();
        clone.m_encodingMask = m_encodingMask;
        clone.m_StartTime = (DateTime)TypeUtils.Clone(m_StartTime);
        clone.m_StartActionedBy = (string)TypeUtils.Clone(m_StartActionedBy);
        clone.m_Fields = (ReviewerBatchFieldCollection)TypeUtils.Clone(m_Fields);
        clone.m_StopTime = (DateTime)TypeUtils.Clone(m_StopTime);
        clone.m_StopActionedBy = (string)TypeUtils.Clone(m_StopActionedBy);
        clone.m_Phases = (ReviewerBatchPhaseCollection)TypeUtils.Clone(m_Phases);
        clone.m_BatchStatuses = (ReviewerBatchStatusCollection)TypeUtils.Clone(m_BatchStatuses);
        return clone;
    }
}
