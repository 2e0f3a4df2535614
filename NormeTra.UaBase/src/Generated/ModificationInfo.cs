using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ModificationInfo Class
	/// <summary>
	/// The ModificationInfo structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ModificationInfo : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ModificationInfo()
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
			m_modificationTime = DateTime.MinValue;
			m_updateType = (HistoryUpdateType)0;
			m_userName = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ModificationTime.
		/// </summary>
		[DataMember(Name = "ModificationTime", IsRequired = false, Order = 1)]
		public DateTime ModificationTime
		{
			get { return m_modificationTime; }
			set { m_modificationTime = value; }
		}

		/// <summary>
		/// The UpdateType.
		/// </summary>
		[DataMember(Name = "UpdateType", IsRequired = false, Order = 2)]
		public HistoryUpdateType UpdateType
		{
			get { return m_updateType; }
			set { m_updateType = value; }
		}

		/// <summary>
		/// The UserName.
		/// </summary>
		[DataMember(Name = "UserName", IsRequired = false, Order = 3)]
		public string UserName
		{
			get { return m_userName; }
			set { m_userName = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ModificationInfo.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ModificationInfo; } }

		/// <summary>
		/// The BinaryEncodingId for ModificationInfo.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ModificationInfo_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ModificationInfo.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ModificationInfo_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteDateTime("ModificationTime", ModificationTime);
			encoder.WriteEnumerated("UpdateType", UpdateType);
			encoder.WriteString("UserName", UserName);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ModificationTime = decoder.ReadDateTime("ModificationTime");
			UpdateType = (HistoryUpdateType)decoder.ReadEnumerated("UpdateType", typeof(HistoryUpdateType));
			UserName = decoder.ReadString("UserName");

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

			ModificationInfo value = encodeable as ModificationInfo;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_modificationTime, value.m_modificationTime)) return false;
			if (!TypeUtils.IsEqual(m_updateType, value.m_updateType)) return false;
			if (!TypeUtils.IsEqual(m_userName, value.m_userName)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ModificationInfo clone = (ModificationInfo)this.MemberwiseClone();

			clone.m_modificationTime = (DateTime)TypeUtils.Clone(m_modificationTime);
			clone.m_updateType = (HistoryUpdateType)TypeUtils.Clone(m_updateType);
			clone.m_userName = (string)TypeUtils.Clone(m_userName);

			return clone;
		}
		#endregion

		#region Private Fields
		private DateTime m_modificationTime;
		private HistoryUpdateType m_updateType;
		private string m_userName;
		#endregion
	}
	#endregion
}
