using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region RolePermissionType Class
	/// <summary>
	/// The RolePermissionType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class RolePermissionType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public RolePermissionType()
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
			m_roleId = null;
			m_permissions = (PermissionTypeDataType)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The RoleId.
		/// </summary>
		[DataMember(Name = "RoleId", IsRequired = false, Order = 1)]
		public NodeId RoleId
		{
			get { return m_roleId; }
			set { m_roleId = value; }
		}

		/// <summary>
		/// The Permissions.
		/// </summary>
		[DataMember(Name = "Permissions", IsRequired = false, Order = 2)]
		public PermissionTypeDataType Permissions
		{
			get { return m_permissions; }
			set { m_permissions = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for RolePermissionType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.RolePermissionType; } }

		/// <summary>
		/// The BinaryEncodingId for RolePermissionType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.RolePermissionType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for RolePermissionType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.RolePermissionType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("RoleId", RoleId);
			encoder.WriteUInt32("Permissions", (uint)Permissions);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			RoleId = decoder.ReadNodeId("RoleId");
			Permissions = (PermissionTypeDataType)decoder.ReadUInt32("Permissions");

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

			RolePermissionType value = encodeable as RolePermissionType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_roleId, value.m_roleId)) return false;
			if (!TypeUtils.IsEqual(m_permissions, value.m_permissions)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			RolePermissionType clone = (RolePermissionType)this.MemberwiseClone();

			clone.m_roleId = (NodeId)TypeUtils.Clone(m_roleId);
			clone.m_permissions = (PermissionTypeDataType)TypeUtils.Clone(m_permissions);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_roleId;
		private PermissionTypeDataType m_permissions;
		#endregion
	}
	#endregion
}
