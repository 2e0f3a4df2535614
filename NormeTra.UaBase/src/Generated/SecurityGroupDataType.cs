using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region SecurityGroupDataType Class
	/// <summary>
	/// The SecurityGroupDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class SecurityGroupDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SecurityGroupDataType()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer skips constructors. This callback is what creates the three
			// empty collections before members are read, so a member missing from the input leaves
			// an empty collection, not null.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_name = null;
			// The three collections start empty, never null. Encode calls ToArray on two of them
			// without a null check.
			m_securityGroupFolder = new StringCollection();
			m_keyLifetime = (double)0;
			m_securityPolicyUri = null;
			m_maxFutureKeyCount = (uint)0;
			m_maxPastKeyCount = (uint)0;
			m_securityGroupId = null;
			m_rolePermissions = new RolePermissionTypeCollection();
			m_groupProperties = new KeyValuePairCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Name.
		/// </summary>
		[DataMember(Name = "Name", IsRequired = false, Order = 1)]
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		/// <summary>
		/// The SecurityGroupFolder.
		/// </summary>
		[DataMember(Name = "SecurityGroupFolder", IsRequired = false, Order = 2)]
		public StringCollection SecurityGroupFolder
		{
			get { return m_securityGroupFolder; }

			set
			{
				m_securityGroupFolder = value;

				// Null is replaced by an empty collection, so the getter never returns null.
				if (value == null)
				{
					m_securityGroupFolder = new StringCollection();
				}
			}
		}

		/// <summary>
		/// The KeyLifetime.
		/// </summary>
		[DataMember(Name = "KeyLifetime", IsRequired = false, Order = 3)]
		public double KeyLifetime
		{
			get { return m_keyLifetime; }
			set { m_keyLifetime = value; }
		}

		/// <summary>
		/// The SecurityPolicyUri.
		/// </summary>
		[DataMember(Name = "SecurityPolicyUri", IsRequired = false, Order = 4)]
		public string SecurityPolicyUri
		{
			get { return m_securityPolicyUri; }
			set { m_securityPolicyUri = value; }
		}

		/// <summary>
		/// The MaxFutureKeyCount.
		/// </summary>
		[DataMember(Name = "MaxFutureKeyCount", IsRequired = false, Order = 5)]
		public uint MaxFutureKeyCount
		{
			get { return m_maxFutureKeyCount; }
			set { m_maxFutureKeyCount = value; }
		}

		/// <summary>
		/// The MaxPastKeyCount.
		/// </summary>
		[DataMember(Name = "MaxPastKeyCount", IsRequired = false, Order = 6)]
		public uint MaxPastKeyCount
		{
			get { return m_maxPastKeyCount; }
			set { m_maxPastKeyCount = value; }
		}

		/// <summary>
		/// The SecurityGroupId.
		/// </summary>
		[DataMember(Name = "SecurityGroupId", IsRequired = false, Order = 7)]
		public string SecurityGroupId
		{
			get { return m_securityGroupId; }
			set { m_securityGroupId = value; }
		}

		/// <summary>
		/// The RolePermissions.
		/// </summary>
		[DataMember(Name = "RolePermissions", IsRequired = false, Order = 8)]
		public RolePermissionTypeCollection RolePermissions
		{
			get { return m_rolePermissions; }

			set
			{
				m_rolePermissions = value;

				if (value == null)
				{
					// Encode calls RolePermissions.ToArray() directly, so this null-to-empty rule
					// is what keeps that call from throwing NullReferenceException.
					m_rolePermissions = new RolePermissionTypeCollection();
				}
			}
		}

		/// <summary>
		/// The GroupProperties.
		/// </summary>
		[DataMember(Name = "GroupProperties", IsRequired = false, Order = 9)]
		public KeyValuePairCollection GroupProperties
		{
			get { return m_groupProperties; }

			set
			{
				m_groupProperties = value;

				if (value == null)
				{
					// Encode calls GroupProperties.ToArray() directly, so this rule also guards
					// that call.
					m_groupProperties = new KeyValuePairCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for SecurityGroupDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.SecurityGroupDataType; } }

		/// <summary>
		/// The BinaryEncodingId for SecurityGroupDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.SecurityGroupDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for SecurityGroupDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.SecurityGroupDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Push and Pop must stay paired around the nine writes.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The write order must match Decode and the DataMember Order values 1 to 9. Three
			// strings and two UInt32 values sit in this sequence, so a reorder on one side can
			// shift values into the wrong same-typed field without an error.
			encoder.WriteString("Name", Name);
			encoder.WriteStringArray("SecurityGroupFolder", SecurityGroupFolder);
			encoder.WriteDouble("KeyLifetime", KeyLifetime);
			encoder.WriteString("SecurityPolicyUri", SecurityPolicyUri);
			encoder.WriteUInt32("MaxFutureKeyCount", MaxFutureKeyCount);
			encoder.WriteUInt32("MaxPastKeyCount", MaxPastKeyCount);
			encoder.WriteString("SecurityGroupId", SecurityGroupId);
			// The element type passed here must match the type Decode passes for the same field.
			encoder.WriteEncodeableArray("RolePermissions", RolePermissions.ToArray(), typeof(RolePermissionType));
			encoder.WriteEncodeableArray("GroupProperties", GroupProperties.ToArray(), typeof(KeyValuePair));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Reads follow the exact sequence Encode writes.
			Name = decoder.ReadString("Name");
			SecurityGroupFolder = decoder.ReadStringArray("SecurityGroupFolder");
			KeyLifetime = decoder.ReadDouble("KeyLifetime");
			SecurityPolicyUri = decoder.ReadString("SecurityPolicyUri");
			MaxFutureKeyCount = decoder.ReadUInt32("MaxFutureKeyCount");
			MaxPastKeyCount = decoder.ReadUInt32("MaxPastKeyCount");
			SecurityGroupId = decoder.ReadString("SecurityGroupId");
			// The decoder returns an array, which is cast to the element array type and then
			// converted to the collection type. Assigning through the property turns a null result
			// into an empty collection.
			RolePermissions = (RolePermissionTypeCollection)(RolePermissionType[])decoder.ReadEncodeableArray("RolePermissions", typeof(RolePermissionType));
			GroupProperties = (KeyValuePairCollection)(KeyValuePair[])decoder.ReadEncodeableArray("GroupProperties", typeof(KeyValuePair));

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

			// A null argument or a different type fails the as cast and returns false.
			SecurityGroupDataType value = encodeable as SecurityGroupDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;
			if (!TypeUtils.IsEqual(m_securityGroupFolder, value.m_securityGroupFolder)) return false;
			if (!TypeUtils.IsEqual(m_keyLifetime, value.m_keyLifetime)) return false;
			if (!TypeUtils.IsEqual(m_securityPolicyUri, value.m_securityPolicyUri)) return false;
			if (!TypeUtils.IsEqual(m_maxFutureKeyCount, value.m_maxFutureKeyCount)) return false;
			if (!TypeUtils.IsEqual(m_maxPastKeyCount, value.m_maxPastKeyCount)) return false;
			if (!TypeUtils.IsEqual(m_securityGroupId, value.m_securityGroupId)) return false;
			// Collection fields are compared through TypeUtils.IsEqual like the scalar fields,
			// with no separate null handling here.
			if (!TypeUtils.IsEqual(m_rolePermissions, value.m_rolePermissions)) return false;
			if (!TypeUtils.IsEqual(m_groupProperties, value.m_groupProperties)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone shares the string and collection references with the original. Each
			// is reassigned from TypeUtils.Clone so the clone does not keep the original's
			// collection objects.
			SecurityGroupDataType clone = (SecurityGroupDataType)this.MemberwiseClone();

			clone.m_name = (string)TypeUtils.Clone(m_name);
			clone.m_securityGroupFolder = (StringCollection)TypeUtils.Clone(m_securityGroupFolder);
			clone.m_keyLifetime = (double)TypeUtils.Clone(m_keyLifetime);
			clone.m_securityPolicyUri = (string)TypeUtils.Clone(m_securityPolicyUri);
			clone.m_maxFutureKeyCount = (uint)TypeUtils.Clone(m_maxFutureKeyCount);
			clone.m_maxPastKeyCount = (uint)TypeUtils.Clone(m_maxPastKeyCount);
			clone.m_securityGroupId = (string)TypeUtils.Clone(m_securityGroupId);
			clone.m_rolePermissions = (RolePermissionTypeCollection)TypeUtils.Clone(m_rolePermissions);
			clone.m_groupProperties = (KeyValuePairCollection)TypeUtils.Clone(m_groupProperties);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_name;
		private StringCollection m_securityGroupFolder;
		private double m_keyLifetime;
		private string m_securityPolicyUri;
		private uint m_maxFutureKeyCount;
		private uint m_maxPastKeyCount;
		private string m_securityGroupId;
		private RolePermissionTypeCollection m_rolePermissions;
		private KeyValuePairCollection m_groupProperties;
		#endregion
	}
	#endregion
}
