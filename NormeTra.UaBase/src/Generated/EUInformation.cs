using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region EUInformation Class
	/// <summary>
	/// The EUInformation structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class EUInformation : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public EUInformation()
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
			m_namespaceUri = null;
			m_unitId = (int)0;
			m_displayName = null;
			m_description = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The NamespaceUri.
		/// </summary>
		[DataMember(Name = "NamespaceUri", IsRequired = false, Order = 1)]
		public string NamespaceUri
		{
			get { return m_namespaceUri; }
			set { m_namespaceUri = value; }
		}

		/// <summary>
		/// The UnitId.
		/// </summary>
		[DataMember(Name = "UnitId", IsRequired = false, Order = 2)]
		public int UnitId
		{
			get { return m_unitId; }
			set { m_unitId = value; }
		}

		/// <summary>
		/// The DisplayName.
		/// </summary>
		[DataMember(Name = "DisplayName", IsRequired = false, Order = 3)]
		public LocalizedText DisplayName
		{
			get { return m_displayName; }
			set { m_displayName = value; }
		}

		/// <summary>
		/// The Description.
		/// </summary>
		[DataMember(Name = "Description", IsRequired = false, Order = 4)]
		public LocalizedText Description
		{
			get { return m_description; }
			set { m_description = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for EUInformation.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.EUInformation; } }

		/// <summary>
		/// The BinaryEncodingId for EUInformation.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.EUInformation_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for EUInformation.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.EUInformation_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("NamespaceUri", NamespaceUri);
			encoder.WriteInt32("UnitId", UnitId);
			encoder.WriteLocalizedText("DisplayName", DisplayName);
			encoder.WriteLocalizedText("Description", Description);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			NamespaceUri = decoder.ReadString("NamespaceUri");
			UnitId = decoder.ReadInt32("UnitId");
			DisplayName = decoder.ReadLocalizedText("DisplayName");
			Description = decoder.ReadLocalizedText("Description");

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

			EUInformation value = encodeable as EUInformation;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_namespaceUri, value.m_namespaceUri)) return false;
			if (!TypeUtils.IsEqual(m_unitId, value.m_unitId)) return false;
			if (!TypeUtils.IsEqual(m_displayName, value.m_displayName)) return false;
			if (!TypeUtils.IsEqual(m_description, value.m_description)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			EUInformation clone = (EUInformation)this.MemberwiseClone();

			clone.m_namespaceUri = (string)TypeUtils.Clone(m_namespaceUri);
			clone.m_unitId = (int)TypeUtils.Clone(m_unitId);
			clone.m_displayName = (LocalizedText)TypeUtils.Clone(m_displayName);
			clone.m_description = (LocalizedText)TypeUtils.Clone(m_description);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_namespaceUri;
		private int m_unitId;
		private LocalizedText m_displayName;
		private LocalizedText m_description;
		#endregion
	}
	#endregion
}
