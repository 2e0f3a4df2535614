using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ConfigurationVersionDataType Class
	/// <summary>
	/// The ConfigurationVersionDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ConfigurationVersionDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ConfigurationVersionDataType()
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
			m_majorVersion = (uint)0;
			m_minorVersion = (uint)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The MajorVersion.
		/// </summary>
		[DataMember(Name = "MajorVersion", IsRequired = false, Order = 1)]
		public uint MajorVersion
		{
			get { return m_majorVersion; }
			set { m_majorVersion = value; }
		}

		/// <summary>
		/// The MinorVersion.
		/// </summary>
		[DataMember(Name = "MinorVersion", IsRequired = false, Order = 2)]
		public uint MinorVersion
		{
			get { return m_minorVersion; }
			set { m_minorVersion = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ConfigurationVersionDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ConfigurationVersionDataType; } }

		/// <summary>
		/// The BinaryEncodingId for ConfigurationVersionDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ConfigurationVersionDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ConfigurationVersionDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ConfigurationVersionDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt32("MajorVersion", MajorVersion);
			encoder.WriteUInt32("MinorVersion", MinorVersion);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			MajorVersion = decoder.ReadUInt32("MajorVersion");
			MinorVersion = decoder.ReadUInt32("MinorVersion");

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

			ConfigurationVersionDataType value = encodeable as ConfigurationVersionDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_majorVersion, value.m_majorVersion)) return false;
			if (!TypeUtils.IsEqual(m_minorVersion, value.m_minorVersion)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ConfigurationVersionDataType clone = (ConfigurationVersionDataType)this.MemberwiseClone();

			clone.m_majorVersion = (uint)TypeUtils.Clone(m_majorVersion);
			clone.m_minorVersion = (uint)TypeUtils.Clone(m_minorVersion);

			return clone;
		}
		#endregion

		#region Private Fields
		private uint m_majorVersion;
		private uint m_minorVersion;
		#endregion
	}
	#endregion
}
