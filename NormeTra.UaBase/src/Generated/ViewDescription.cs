using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ViewDescription Class
	/// <summary>
	/// The ViewDescription structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ViewDescription : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ViewDescription()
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
			m_viewId = null;
			m_timestamp = DateTime.MinValue;
			m_viewVersion = (uint)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ViewId.
		/// </summary>
		[DataMember(Name = "ViewId", IsRequired = false, Order = 1)]
		public NodeId ViewId
		{
			get { return m_viewId; }
			set { m_viewId = value; }
		}

		/// <summary>
		/// The Timestamp.
		/// </summary>
		[DataMember(Name = "Timestamp", IsRequired = false, Order = 2)]
		public DateTime Timestamp
		{
			get { return m_timestamp; }
			set { m_timestamp = value; }
		}

		/// <summary>
		/// The ViewVersion.
		/// </summary>
		[DataMember(Name = "ViewVersion", IsRequired = false, Order = 3)]
		public uint ViewVersion
		{
			get { return m_viewVersion; }
			set { m_viewVersion = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ViewDescription.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ViewDescription; } }

		/// <summary>
		/// The BinaryEncodingId for ViewDescription.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ViewDescription_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ViewDescription.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ViewDescription_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("ViewId", ViewId);
			encoder.WriteDateTime("Timestamp", Timestamp);
			encoder.WriteUInt32("ViewVersion", ViewVersion);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ViewId = decoder.ReadNodeId("ViewId");
			Timestamp = decoder.ReadDateTime("Timestamp");
			ViewVersion = decoder.ReadUInt32("ViewVersion");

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

			ViewDescription value = encodeable as ViewDescription;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_viewId, value.m_viewId)) return false;
			if (!TypeUtils.IsEqual(m_timestamp, value.m_timestamp)) return false;
			if (!TypeUtils.IsEqual(m_viewVersion, value.m_viewVersion)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ViewDescription clone = (ViewDescription)this.MemberwiseClone();

			clone.m_viewId = (NodeId)TypeUtils.Clone(m_viewId);
			clone.m_timestamp = (DateTime)TypeUtils.Clone(m_timestamp);
			clone.m_viewVersion = (uint)TypeUtils.Clone(m_viewVersion);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_viewId;
		private DateTime m_timestamp;
		private uint m_viewVersion;
		#endregion
	}
	#endregion
}
