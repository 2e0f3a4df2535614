using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region SubscribedDataSetMirrorDataType Class
	/// <summary>
	/// The SubscribedDataSetMirrorDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class SubscribedDataSetMirrorDataType : SubscribedDataSetDataType
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SubscribedDataSetMirrorDataType()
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
			m_parentNodeName = null;
			m_rolePermissions = new RolePermissionTypeCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ParentNodeName.
		/// </summary>
		[DataMember(Name = "ParentNodeName", IsRequired = false, Order = 1)]
		public string ParentNodeName
		{
			get { return m_parentNodeName; }
			set { m_parentNodeName = value; }
		}

		/// <summary>
		/// The RolePermissions.
		/// </summary>
		[DataMember(Name = "RolePermissions", IsRequired = false, Order = 2)]
		public RolePermissionTypeCollection RolePermissions
		{
			get { return m_rolePermissions; }

			set
			{
				m_rolePermissions = value;

				if (value == null)
				{
					m_rolePermissions = new RolePermissionTypeCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for SubscribedDataSetMirrorDataType.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.SubscribedDataSetMirrorDataType; } }

		/// <summary>
		/// The BinaryEncodingId for SubscribedDataSetMirrorDataType.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.SubscribedDataSetMirrorDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for SubscribedDataSetMirrorDataType.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.SubscribedDataSetMirrorDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("ParentNodeName", ParentNodeName);
			encoder.WriteEncodeableArray("RolePermissions", RolePermissions.ToArray(), typeof(RolePermissionType));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ParentNodeName = decoder.ReadString("ParentNodeName");
			RolePermissions = (RolePermissionTypeCollection)(RolePermissionType[])decoder.ReadEncodeableArray("RolePermissions", typeof(RolePermissionType));

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			SubscribedDataSetMirrorDataType value = encodeable as SubscribedDataSetMirrorDataType;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_parentNodeName, value.m_parentNodeName)) return false;
			if (!TypeUtils.IsEqual(m_rolePermissions, value.m_rolePermissions)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			SubscribedDataSetMirrorDataType clone = (SubscribedDataSetMirrorDataType)base.Clone();

			clone.m_parentNodeName = (string)TypeUtils.Clone(m_parentNodeName);
			clone.m_rolePermissions = (RolePermissionTypeCollection)TypeUtils.Clone(m_rolePermissions);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_parentNodeName;
		private RolePermissionTypeCollection m_rolePermissions;
		#endregion
	}
	#endregion
}
