using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ChannelSecurityToken Class
	/// <summary>
	/// The ChannelSecurityToken structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ChannelSecurityToken : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ChannelSecurityToken()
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
			m_channelId = (uint)0;
			m_tokenId = (uint)0;
			m_createdAt = DateTime.MinValue;
			m_revisedLifetime = (uint)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ChannelId.
		/// </summary>
		[DataMember(Name = "ChannelId", IsRequired = false, Order = 1)]
		public uint ChannelId
		{
			get { return m_channelId; }
			set { m_channelId = value; }
		}

		/// <summary>
		/// The TokenId.
		/// </summary>
		[DataMember(Name = "TokenId", IsRequired = false, Order = 2)]
		public uint TokenId
		{
			get { return m_tokenId; }
			set { m_tokenId = value; }
		}

		/// <summary>
		/// The CreatedAt.
		/// </summary>
		[DataMember(Name = "CreatedAt", IsRequired = false, Order = 3)]
		public DateTime CreatedAt
		{
			get { return m_createdAt; }
			set { m_createdAt = value; }
		}

		/// <summary>
		/// The RevisedLifetime.
		/// </summary>
		[DataMember(Name = "RevisedLifetime", IsRequired = false, Order = 4)]
		public uint RevisedLifetime
		{
			get { return m_revisedLifetime; }
			set { m_revisedLifetime = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ChannelSecurityToken.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ChannelSecurityToken; } }

		/// <summary>
		/// The BinaryEncodingId for ChannelSecurityToken.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ChannelSecurityToken_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ChannelSecurityToken.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ChannelSecurityToken_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt32("ChannelId", ChannelId);
			encoder.WriteUInt32("TokenId", TokenId);
			encoder.WriteDateTime("CreatedAt", CreatedAt);
			encoder.WriteUInt32("RevisedLifetime", RevisedLifetime);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ChannelId = decoder.ReadUInt32("ChannelId");
			TokenId = decoder.ReadUInt32("TokenId");
			CreatedAt = decoder.ReadDateTime("CreatedAt");
			RevisedLifetime = decoder.ReadUInt32("RevisedLifetime");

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

			ChannelSecurityToken value = encodeable as ChannelSecurityToken;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_channelId, value.m_channelId)) return false;
			if (!TypeUtils.IsEqual(m_tokenId, value.m_tokenId)) return false;
			if (!TypeUtils.IsEqual(m_createdAt, value.m_createdAt)) return false;
			if (!TypeUtils.IsEqual(m_revisedLifetime, value.m_revisedLifetime)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ChannelSecurityToken clone = (ChannelSecurityToken)this.MemberwiseClone();

			clone.m_channelId = (uint)TypeUtils.Clone(m_channelId);
			clone.m_tokenId = (uint)TypeUtils.Clone(m_tokenId);
			clone.m_createdAt = (DateTime)TypeUtils.Clone(m_createdAt);
			clone.m_revisedLifetime = (uint)TypeUtils.Clone(m_revisedLifetime);

			return clone;
		}
		#endregion

		#region Private Fields
		private uint m_channelId;
		private uint m_tokenId;
		private DateTime m_createdAt;
		private uint m_revisedLifetime;
		#endregion
	}
	#endregion
}
