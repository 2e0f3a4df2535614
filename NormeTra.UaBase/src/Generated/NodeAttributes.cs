using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region NodeAttributes Class
	/// <summary>
	/// The NodeAttributes structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class NodeAttributes : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public NodeAttributes()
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
			m_specifiedAttributes = (uint)0;
			m_displayName = null;
			m_description = null;
			m_writeMask = (uint)0;
			m_userWriteMask = (uint)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The SpecifiedAttributes.
		/// </summary>
		[DataMember(Name = "SpecifiedAttributes", IsRequired = false, Order = 1)]
		public uint SpecifiedAttributes
		{
			get { return m_specifiedAttributes; }
			set { m_specifiedAttributes = value; }
		}

		/// <summary>
		/// The DisplayName.
		/// </summary>
		[DataMember(Name = "DisplayName", IsRequired = false, Order = 2)]
		public LocalizedText DisplayName
		{
			get { return m_displayName; }
			set { m_displayName = value; }
		}

		/// <summary>
		/// The Description.
		/// </summary>
		[DataMember(Name = "Description", IsRequired = false, Order = 3)]
		public LocalizedText Description
		{
			get { return m_description; }
			set { m_description = value; }
		}

		/// <summary>
		/// The WriteMask.
		/// </summary>
		[DataMember(Name = "WriteMask", IsRequired = false, Order = 4)]
		public uint WriteMask
		{
			get { return m_writeMask; }
			set { m_writeMask = value; }
		}

		/// <summary>
		/// The UserWriteMask.
		/// </summary>
		[DataMember(Name = "UserWriteMask", IsRequired = false, Order = 5)]
		public uint UserWriteMask
		{
			get { return m_userWriteMask; }
			set { m_userWriteMask = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for NodeAttributes.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.NodeAttributes; } }

		/// <summary>
		/// The BinaryEncodingId for NodeAttributes.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.NodeAttributes_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for NodeAttributes.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.NodeAttributes_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt32("SpecifiedAttributes", SpecifiedAttributes);
			encoder.WriteLocalizedText("DisplayName", DisplayName);
			encoder.WriteLocalizedText("Description", Description);
			encoder.WriteUInt32("WriteMask", WriteMask);
			encoder.WriteUInt32("UserWriteMask", UserWriteMask);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			SpecifiedAttributes = decoder.ReadUInt32("SpecifiedAttributes");
			DisplayName = decoder.ReadLocalizedText("DisplayName");
			Description = decoder.ReadLocalizedText("Description");
			WriteMask = decoder.ReadUInt32("WriteMask");
			UserWriteMask = decoder.ReadUInt32("UserWriteMask");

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

			NodeAttributes value = encodeable as NodeAttributes;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_specifiedAttributes, value.m_specifiedAttributes)) return false;
			if (!TypeUtils.IsEqual(m_displayName, value.m_displayName)) return false;
			if (!TypeUtils.IsEqual(m_description, value.m_description)) return false;
			if (!TypeUtils.IsEqual(m_writeMask, value.m_writeMask)) return false;
			if (!TypeUtils.IsEqual(m_userWriteMask, value.m_userWriteMask)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			NodeAttributes clone = (NodeAttributes)this.MemberwiseClone();

			clone.m_specifiedAttributes = (uint)TypeUtils.Clone(m_specifiedAttributes);
			clone.m_displayName = (LocalizedText)TypeUtils.Clone(m_displayName);
			clone.m_description = (LocalizedText)TypeUtils.Clone(m_description);
			clone.m_writeMask = (uint)TypeUtils.Clone(m_writeMask);
			clone.m_userWriteMask = (uint)TypeUtils.Clone(m_userWriteMask);

			return clone;
		}
		#endregion

		#region Additional Attributes
		/// <summary>
		/// The AccessRestrictions attribute of the new node (bit 16777216 of SpecifiedAttributes); it is not encoded.
		/// </summary>
		public AccessRestrictionType? AccessRestrictions { get; set; }

		/// <summary>
		/// The RolePermissions attribute of the new node (bit 8388608 of SpecifiedAttributes); it is not encoded.
		/// </summary>
		public RolePermissionTypeCollection RolePermissions { get; set; }
		#endregion

		#region Private Fields
		private uint m_specifiedAttributes;
		private LocalizedText m_displayName;
		private LocalizedText m_description;
		private uint m_writeMask;
		private uint m_userWriteMask;
		#endregion
	}
	#endregion
}
