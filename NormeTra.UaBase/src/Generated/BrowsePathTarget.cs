using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region BrowsePathTarget Class
	/// <summary>
	/// The BrowsePathTarget structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class BrowsePathTarget : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public BrowsePathTarget()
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
			m_targetId = null;
			m_remainingPathIndex = (uint)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The TargetId.
		/// </summary>
		[DataMember(Name = "TargetId", IsRequired = false, Order = 1)]
		public ExpandedNodeId TargetId
		{
			get { return m_targetId; }
			set { m_targetId = value; }
		}

		/// <summary>
		/// The RemainingPathIndex.
		/// </summary>
		[DataMember(Name = "RemainingPathIndex", IsRequired = false, Order = 2)]
		public uint RemainingPathIndex
		{
			get { return m_remainingPathIndex; }
			set { m_remainingPathIndex = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for BrowsePathTarget.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.BrowsePathTarget; } }

		/// <summary>
		/// The BinaryEncodingId for BrowsePathTarget.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.BrowsePathTarget_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for BrowsePathTarget.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.BrowsePathTarget_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteExpandedNodeId("TargetId", TargetId);
			encoder.WriteUInt32("RemainingPathIndex", RemainingPathIndex);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			TargetId = decoder.ReadExpandedNodeId("TargetId");
			RemainingPathIndex = decoder.ReadUInt32("RemainingPathIndex");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			BrowsePathTarget value = encodeable as BrowsePathTarget;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_targetId, value.m_targetId)) return false;
			if (!TypeUtils.IsEqual(m_remainingPathIndex, value.m_remainingPathIndex)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			BrowsePathTarget clone = (BrowsePathTarget)this.MemberwiseClone();

			clone.m_targetId = (ExpandedNodeId)TypeUtils.Clone(m_targetId);
			clone.m_remainingPathIndex = (uint)TypeUtils.Clone(m_remainingPathIndex);

			return clone;
		}
		#endregion

		#region Private Fields
		private ExpandedNodeId m_targetId;
		private uint m_remainingPathIndex;
		#endregion
	}
	#endregion
}
