using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region PubSubConfigurationDataType Class
	/// <summary>
	/// The PubSubConfigurationDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class PubSubConfigurationDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public PubSubConfigurationDataType()
		{
			// Defaults are two empty collections and Enabled false.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer skips the constructor, so the collections would stay null
			// without this hook.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_publishedDataSets = new PublishedDataSetDataTypeCollection();
			m_connections = new PubSubConnectionDataTypeCollection();
			m_enabled = false;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The PublishedDataSets.
		/// </summary>
		[DataMember(Name = "PublishedDataSets", IsRequired = false, Order = 1)]
		public PublishedDataSetDataTypeCollection PublishedDataSets
		{
			get { return m_publishedDataSets; }

			set
			{
				m_publishedDataSets = value;

				// A null is stored as an empty collection, keeping the ToArray calls in Encode
				// free of null checks.
				if (value == null)
				{
					m_publishedDataSets = new PublishedDataSetDataTypeCollection();
				}
			}
		}

		/// <summary>
		/// The Connections.
		/// </summary>
		[DataMember(Name = "Connections", IsRequired = false, Order = 2)]
		public PubSubConnectionDataTypeCollection Connections
		{
			get { return m_connections; }

			set
			{
				m_connections = value;

				// Same rule: null becomes an empty collection.
				if (value == null)
				{
					m_connections = new PubSubConnectionDataTypeCollection();
				}
			}
		}

		/// <summary>
		/// The Enabled.
		/// </summary>
		[DataMember(Name = "Enabled", IsRequired = false, Order = 3)]
		public bool Enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for PubSubConfigurationDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.PubSubConfigurationDataType; } }

		/// <summary>
		/// The BinaryEncodingId for PubSubConfigurationDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.PubSubConfigurationDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for PubSubConfigurationDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.PubSubConfigurationDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Write order must match the read order in Decode and the DataMember Order values.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeableArray("PublishedDataSets", PublishedDataSets.ToArray(), typeof(PublishedDataSetDataType));
			encoder.WriteEncodeableArray("Connections", Connections.ToArray(), typeof(PubSubConnectionDataType));
			encoder.WriteBoolean("Enabled", Enabled);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// A null result goes through the setter and becomes an empty collection.
			PublishedDataSets = (PublishedDataSetDataTypeCollection)(PublishedDataSetDataType[])decoder.ReadEncodeableArray("PublishedDataSets", typeof(PublishedDataSetDataType));
			Connections = (PubSubConnectionDataTypeCollection)(PubSubConnectionDataType[])decoder.ReadEncodeableArray("Connections", typeof(PubSubConnectionDataType));
			Enabled = decoder.ReadBoolean("Enabled");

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

			// A null argument or an object of another type gives null here and compares as
			// unequal.
			PubSubConfigurationDataType value = encodeable as PubSubConfigurationDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_publishedDataSets, value.m_publishedDataSets)) return false;
			if (!TypeUtils.IsEqual(m_connections, value.m_connections)) return false;
			if (!TypeUtils.IsEqual(m_enabled, value.m_enabled)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// The collections are cloned after MemberwiseClone so the copy does not share them
			// with this instance.
			PubSubConfigurationDataType clone = (PubSubConfigurationDataType)this.MemberwiseClone();

			clone.m_publishedDataSets = (PublishedDataSetDataTypeCollection)TypeUtils.Clone(m_publishedDataSets);
			clone.m_connections = (PubSubConnectionDataTypeCollection)TypeUtils.Clone(m_connections);
			clone.m_enabled = (bool)TypeUtils.Clone(m_enabled);

			return clone;
		}
		#endregion

		#region Private Fields
		private PublishedDataSetDataTypeCollection m_publishedDataSets;
		private PubSubConnectionDataTypeCollection m_connections;
		private bool m_enabled;
		#endregion
	}
	#endregion
}
