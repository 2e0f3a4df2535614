using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region BrowseDescription Class
	/// <summary>
	/// The BrowseDescription structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class BrowseDescription : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public BrowseDescription()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContract deserialization skips the constructor. This hook sets the defaults
			// before any members are read.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_nodeId = null;
			m_browseDirection = (BrowseDirection)0;
			m_referenceTypeId = null;
			m_includeSubtypes = false;
			// Both masks start at 0. With ResultMask left at 0, ApplyResultMask clears every field
			// it handles.
			m_nodeClassMask = (uint)0;
			m_resultMask = (uint)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The NodeId.
		/// </summary>
		[DataMember(Name = "NodeId", IsRequired = false, Order = 1)]
		public NodeId NodeId
		{
			get { return m_nodeId; }
			set { m_nodeId = value; }
		}

		/// <summary>
		/// The BrowseDirection.
		/// </summary>
		[DataMember(Name = "BrowseDirection", IsRequired = false, Order = 2)]
		public BrowseDirection BrowseDirection
		{
			get { return m_browseDirection; }
			set { m_browseDirection = value; }
		}

		/// <summary>
		/// The ReferenceTypeId.
		/// </summary>
		[DataMember(Name = "ReferenceTypeId", IsRequired = false, Order = 3)]
		public NodeId ReferenceTypeId
		{
			get { return m_referenceTypeId; }
			set { m_referenceTypeId = value; }
		}

		/// <summary>
		/// The IncludeSubtypes.
		/// </summary>
		[DataMember(Name = "IncludeSubtypes", IsRequired = false, Order = 4)]
		public bool IncludeSubtypes
		{
			get { return m_includeSubtypes; }
			set { m_includeSubtypes = value; }
		}

		/// <summary>
		/// The NodeClassMask.
		/// </summary>
		[DataMember(Name = "NodeClassMask", IsRequired = false, Order = 5)]
		public uint NodeClassMask
		{
			get { return m_nodeClassMask; }
			set { m_nodeClassMask = value; }
		}

		/// <summary>
		/// The ResultMask.
		/// </summary>
		[DataMember(Name = "ResultMask", IsRequired = false, Order = 6)]
		public uint ResultMask
		{
			get { return m_resultMask; }
			set { m_resultMask = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for BrowseDescription.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.BrowseDescription; } }

		/// <summary>
		/// The BinaryEncodingId for BrowseDescription.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.BrowseDescription_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for BrowseDescription.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.BrowseDescription_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("NodeId", NodeId);
			encoder.WriteEnumerated("BrowseDirection", BrowseDirection);
			encoder.WriteNodeId("ReferenceTypeId", ReferenceTypeId);
			encoder.WriteBoolean("IncludeSubtypes", IncludeSubtypes);
			// Masks are written as raw UInt32 values, and the bits are not checked against any
			// enum here.
			encoder.WriteUInt32("NodeClassMask", NodeClassMask);
			encoder.WriteUInt32("ResultMask", ResultMask);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			// Reads follow the write order in Encode exactly.
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			NodeId = decoder.ReadNodeId("NodeId");
			BrowseDirection = (BrowseDirection)decoder.ReadEnumerated("BrowseDirection", typeof(BrowseDirection));
			ReferenceTypeId = decoder.ReadNodeId("ReferenceTypeId");
			IncludeSubtypes = decoder.ReadBoolean("IncludeSubtypes");
			NodeClassMask = decoder.ReadUInt32("NodeClassMask");
			ResultMask = decoder.ReadUInt32("ResultMask");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// The same instance is equal without any field comparison.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			// A null argument or another type gives null here and compares unequal.
			BrowseDescription value = encodeable as BrowseDescription;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_nodeId, value.m_nodeId)) return false;
			if (!TypeUtils.IsEqual(m_browseDirection, value.m_browseDirection)) return false;
			if (!TypeUtils.IsEqual(m_referenceTypeId, value.m_referenceTypeId)) return false;
			if (!TypeUtils.IsEqual(m_includeSubtypes, value.m_includeSubtypes)) return false;
			if (!TypeUtils.IsEqual(m_nodeClassMask, value.m_nodeClassMask)) return false;
			if (!TypeUtils.IsEqual(m_resultMask, value.m_resultMask)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone keeps the runtime type. Each field is then reassigned from
			// TypeUtils.Clone.
			BrowseDescription clone = (BrowseDescription)this.MemberwiseClone();

			clone.m_nodeId = (NodeId)TypeUtils.Clone(m_nodeId);
			clone.m_browseDirection = (BrowseDirection)TypeUtils.Clone(m_browseDirection);
			clone.m_referenceTypeId = (NodeId)TypeUtils.Clone(m_referenceTypeId);
			clone.m_includeSubtypes = (bool)TypeUtils.Clone(m_includeSubtypes);
			clone.m_nodeClassMask = (uint)TypeUtils.Clone(m_nodeClassMask);
			clone.m_resultMask = (uint)TypeUtils.Clone(m_resultMask);

			return clone;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Clears the fields of the reference that the ResultMask does not ask for.
		/// </summary>
		public void ApplyResultMask(ReferenceDescription reference)
		{
			// A null reference is ignored rather than rejected.
			if (reference == null)
			{
				return;
			}

			// Bits that have no matching test below have no effect.
			BrowseResultMask mask = (BrowseResultMask)m_resultMask;

			// Each clear bit resets one field. For example, with only the BrowseName and
			// DisplayName bits set, ReferenceTypeId and TypeDefinition become null, IsForward
			// becomes false and NodeClass becomes Unspecified. BrowseName and DisplayName are
			// kept.
			if ((mask & BrowseResultMask.ReferenceTypeId) == 0)
			{
				reference.ReferenceTypeId = null;
			}

			if ((mask & BrowseResultMask.IsForward) == 0)
			{
				// IsForward has no empty state, so a cleared value reads the same as a real false.
				reference.IsForward = false;
			}

			if ((mask & BrowseResultMask.NodeClass) == 0)
			{
				reference.NodeClass = NodeClass.Unspecified;
			}

			if ((mask & BrowseResultMask.BrowseName) == 0)
			{
				reference.BrowseName = null;
			}

			if ((mask & BrowseResultMask.DisplayName) == 0)
			{
				reference.DisplayName = null;
			}

			if ((mask & BrowseResultMask.TypeDefinition) == 0)
			{
				reference.TypeDefinition = null;
			}
		}
		#endregion

		#region Private Fields
		private NodeId m_nodeId;
		private BrowseDirection m_browseDirection;
		private NodeId m_referenceTypeId;
		private bool m_includeSubtypes;
		private uint m_nodeClassMask;
		private uint m_resultMask;
		#endregion
	}
	#endregion
}
