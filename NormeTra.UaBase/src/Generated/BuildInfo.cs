using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region BuildInfo Class
	/// <summary>
	/// The BuildInfo structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class BuildInfo : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public BuildInfo()
		{
			// The constructor and the OnDeserializing hook share Initialize, so both paths start
			// from identical defaults.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContract deserialization skips the constructor. This hook runs before members
			// are read, so members missing from the data keep the defaults.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// All five strings default to null, not to an empty string. Readers must be prepared
			// for null on a new or partially deserialized instance.
			m_productUri = null;
			m_manufacturerName = null;
			m_productName = null;
			m_softwareVersion = null;
			m_buildNumber = null;
			// BuildDate defaults to DateTime.MinValue. It keeps that value unless it is set or
			// read from the data.
			m_buildDate = DateTime.MinValue;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ProductUri.
		/// </summary>
		[DataMember(Name = "ProductUri", IsRequired = false, Order = 1)]
		public string ProductUri
		{
			get { return m_productUri; }
			// The string setters store whatever is given, including null. Unlike collection
			// properties elsewhere, nothing substitutes a default.
			set { m_productUri = value; }
		}

		/// <summary>
		/// The ManufacturerName.
		/// </summary>
		[DataMember(Name = "ManufacturerName", IsRequired = false, Order = 2)]
		public string ManufacturerName
		{
			get { return m_manufacturerName; }
			set { m_manufacturerName = value; }
		}

		/// <summary>
		/// The ProductName.
		/// </summary>
		[DataMember(Name = "ProductName", IsRequired = false, Order = 3)]
		public string ProductName
		{
			get { return m_productName; }
			set { m_productName = value; }
		}

		/// <summary>
		/// The SoftwareVersion.
		/// </summary>
		[DataMember(Name = "SoftwareVersion", IsRequired = false, Order = 4)]
		public string SoftwareVersion
		{
			get { return m_softwareVersion; }
			set { m_softwareVersion = value; }
		}

		/// <summary>
		/// The BuildNumber.
		/// </summary>
		[DataMember(Name = "BuildNumber", IsRequired = false, Order = 5)]
		public string BuildNumber
		{
			get { return m_buildNumber; }
			set { m_buildNumber = value; }
		}

		/// <summary>
		/// The BuildDate.
		/// </summary>
		[DataMember(Name = "BuildDate", IsRequired = false, Order = 6)]
		public DateTime BuildDate
		{
			get { return m_buildDate; }
			set { m_buildDate = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for BuildInfo.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.BuildInfo; } }

		/// <summary>
		/// The BinaryEncodingId for BuildInfo.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.BuildInfo_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for BuildInfo.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.BuildInfo_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Fields are written under the Types.xsd namespace. The matching PopNamespace restores
			// the caller's namespace, so both calls must remain paired.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The six writes follow DataMember Order 1 to 6 and the read order in Decode. Changing
			// one side alone breaks a round trip.
			encoder.WriteString("ProductUri", ProductUri);
			encoder.WriteString("ManufacturerName", ManufacturerName);
			encoder.WriteString("ProductName", ProductName);
			encoder.WriteString("SoftwareVersion", SoftwareVersion);
			encoder.WriteString("BuildNumber", BuildNumber);
			encoder.WriteDateTime("BuildDate", BuildDate);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Reads mirror Encode in name and order. Null strings from the decoder are stored
			// unchanged through the setters.
			ProductUri = decoder.ReadString("ProductUri");
			ManufacturerName = decoder.ReadString("ManufacturerName");
			ProductName = decoder.ReadString("ProductName");
			SoftwareVersion = decoder.ReadString("SoftwareVersion");
			BuildNumber = decoder.ReadString("BuildNumber");
			BuildDate = decoder.ReadDateTime("BuildDate");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// The same reference is equal at once. A null argument or one of another type becomes
			// null through `as` and returns false.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			BuildInfo value = encodeable as BuildInfo;

			if (value == null)
			{
				return false;
			}

			// Fields are compared in declaration order, and the first mismatch returns false.
			if (!TypeUtils.IsEqual(m_productUri, value.m_productUri)) return false;
			if (!TypeUtils.IsEqual(m_manufacturerName, value.m_manufacturerName)) return false;
			if (!TypeUtils.IsEqual(m_productName, value.m_productName)) return false;
			if (!TypeUtils.IsEqual(m_softwareVersion, value.m_softwareVersion)) return false;
			if (!TypeUtils.IsEqual(m_buildNumber, value.m_buildNumber)) return false;
			if (!TypeUtils.IsEqual(m_buildDate, value.m_buildDate)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone copies all fields first. Every field, including the immutable
			// strings and the DateTime value, is then set from TypeUtils.Clone.
			BuildInfo clone = (BuildInfo)this.MemberwiseClone();

			clone.m_productUri = (string)TypeUtils.Clone(m_productUri);
			clone.m_manufacturerName = (string)TypeUtils.Clone(m_manufacturerName);
			clone.m_productName = (string)TypeUtils.Clone(m_productName);
			clone.m_softwareVersion = (string)TypeUtils.Clone(m_softwareVersion);
			clone.m_buildNumber = (string)TypeUtils.Clone(m_buildNumber);
			clone.m_buildDate = (DateTime)TypeUtils.Clone(m_buildDate);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_productUri;
		private string m_manufacturerName;
		private string m_productName;
		private string m_softwareVersion;
		private string m_buildNumber;
		private DateTime m_buildDate;
		#endregion
	}
	#endregion
}
