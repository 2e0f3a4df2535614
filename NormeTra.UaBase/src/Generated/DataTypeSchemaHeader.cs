using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region DataTypeSchemaHeader Class
	/// <summary>
	/// The DataTypeSchemaHeader structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class DataTypeSchemaHeader : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DataTypeSchemaHeader()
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
			m_namespaces = new StringCollection();
			m_structureDataTypes = new StructureDescriptionCollection();
			m_enumDataTypes = new EnumDescriptionCollection();
			m_simpleDataTypes = new SimpleTypeDescriptionCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Namespaces.
		/// </summary>
		[DataMember(Name = "Namespaces", IsRequired = false, Order = 1)]
		public StringCollection Namespaces
		{
			get { return m_namespaces; }

			set
			{
				m_namespaces = value;

				if (value == null)
				{
					m_namespaces = new StringCollection();
				}
			}
		}

		/// <summary>
		/// The StructureDataTypes.
		/// </summary>
		[DataMember(Name = "StructureDataTypes", IsRequired = false, Order = 2)]
		public StructureDescriptionCollection StructureDataTypes
		{
			get { return m_structureDataTypes; }

			set
			{
				m_structureDataTypes = value;

				if (value == null)
				{
					m_structureDataTypes = new StructureDescriptionCollection();
				}
			}
		}

		/// <summary>
		/// The EnumDataTypes.
		/// </summary>
		[DataMember(Name = "EnumDataTypes", IsRequired = false, Order = 3)]
		public EnumDescriptionCollection EnumDataTypes
		{
			get { return m_enumDataTypes; }

			set
			{
				m_enumDataTypes = value;

				if (value == null)
				{
					m_enumDataTypes = new EnumDescriptionCollection();
				}
			}
		}

		/// <summary>
		/// The SimpleDataTypes.
		/// </summary>
		[DataMember(Name = "SimpleDataTypes", IsRequired = false, Order = 4)]
		public SimpleTypeDescriptionCollection SimpleDataTypes
		{
			get { return m_simpleDataTypes; }

			set
			{
				m_simpleDataTypes = value;

				if (value == null)
				{
					m_simpleDataTypes = new SimpleTypeDescriptionCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for DataTypeSchemaHeader.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.DataTypeSchemaHeader; } }

		/// <summary>
		/// The BinaryEncodingId for DataTypeSchemaHeader.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.DataTypeSchemaHeader_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for DataTypeSchemaHeader.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.DataTypeSchemaHeader_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			EncodeCore(encoder);
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			DecodeCore(decoder);
		}

		/// <summary>
		/// Encodes the fields of the object.
		/// </summary>
		protected virtual void EncodeCore(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteStringArray("Namespaces", Namespaces);
			encoder.WriteEncodeableArray("StructureDataTypes", StructureDataTypes.ToArray(), typeof(StructureDescription));
			encoder.WriteEncodeableArray("EnumDataTypes", EnumDataTypes.ToArray(), typeof(EnumDescription));
			encoder.WriteEncodeableArray("SimpleDataTypes", SimpleDataTypes.ToArray(), typeof(SimpleTypeDescription));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the fields of the object.
		/// </summary>
		protected virtual void DecodeCore(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Namespaces = decoder.ReadStringArray("Namespaces");
			StructureDataTypes = (StructureDescriptionCollection)(StructureDescription[])decoder.ReadEncodeableArray("StructureDataTypes", typeof(StructureDescription));
			EnumDataTypes = (EnumDescriptionCollection)(EnumDescription[])decoder.ReadEncodeableArray("EnumDataTypes", typeof(EnumDescription));
			SimpleDataTypes = (SimpleTypeDescriptionCollection)(SimpleTypeDescription[])decoder.ReadEncodeableArray("SimpleDataTypes", typeof(SimpleTypeDescription));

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

			DataTypeSchemaHeader value = encodeable as DataTypeSchemaHeader;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_namespaces, value.m_namespaces)) return false;
			if (!TypeUtils.IsEqual(m_structureDataTypes, value.m_structureDataTypes)) return false;
			if (!TypeUtils.IsEqual(m_enumDataTypes, value.m_enumDataTypes)) return false;
			if (!TypeUtils.IsEqual(m_simpleDataTypes, value.m_simpleDataTypes)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			DataTypeSchemaHeader clone = (DataTypeSchemaHeader)this.MemberwiseClone();

			clone.m_namespaces = (StringCollection)TypeUtils.Clone(m_namespaces);
			clone.m_structureDataTypes = (StructureDescriptionCollection)TypeUtils.Clone(m_structureDataTypes);
			clone.m_enumDataTypes = (EnumDescriptionCollection)TypeUtils.Clone(m_enumDataTypes);
			clone.m_simpleDataTypes = (SimpleTypeDescriptionCollection)TypeUtils.Clone(m_simpleDataTypes);

			return clone;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Fills Namespaces with the namespace URIs of the context: the first entry stands for namespace index 1,
		/// since index 0 is always the OPC UA namespace.
		/// </summary>
		public void PopulateNamespaces(MessageContext context)
		{
			m_namespaces = new StringCollection();

			if (context == null || context.NamespaceUris == null)
			{
				return;
			}

			for (int ii = 1; ii < context.NamespaceUris.Count; ii++)
			{
				m_namespaces.Add(context.NamespaceUris[ii]);
			}
		}
		#endregion

		#region Private Fields
		private StringCollection m_namespaces;
		private StructureDescriptionCollection m_structureDataTypes;
		private EnumDescriptionCollection m_enumDataTypes;
		private SimpleTypeDescriptionCollection m_simpleDataTypes;
		#endregion
	}
	#endregion
}
