#region Using Directives

using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;

using NormeTra.UaBase;
#endregion

#pragma warning disable 1591, CS0618

namespace NormeTra.UaBase
{
	#region UABinaryFileDataType Class
	#if !NET_STANDARD
	[Serializable]
	#endif
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class UABinaryFileDataType : DataTypeSchemaHeader
	{
		#region Public Members

		public UABinaryFileDataType()
		{
			Initialize();
		}

		[OnDeserializing()]
		private void Initialize(StreamingContext context)
		{
			Initialize();
		}

		private void Initialize()
		{
			m_schemaLocation = null;
			m_fileHeader = new KeyValuePairCollection();
			m_body = Variant.Null;
		}
			
		/// <summary>
		/// The location of the UABinaryFileDataType schema file.
		/// </summary>		
		[DataMemberAttribute(Name="SchemaLocation", IsRequired=false, Order=1)]
		public String SchemaLocation
		{
			get { return m_schemaLocation;  }
			set { m_schemaLocation = value; }
		}

		/// <summary>
		/// Any headers associated with the body
		/// </summary>		
		[DataMemberAttribute(Name="FileHeader", IsRequired=false, Order=2)]
		public KeyValuePairCollection FileHeader
		{
			get { return m_fileHeader;  }
			
			set 
			{
				m_fileHeader = value;

				if (value == null)
				{
					m_fileHeader = new KeyValuePairCollection();
				}
			}
		}

		/// <summary>
		/// The contents of the file.
		/// </summary>		
		[DataMemberAttribute(Name="Body", IsRequired=false, Order=3)]
		public Variant Body
		{
			get { return m_body;  }
			set { m_body = value; }
		}
		#endregion
		
		#region Overridden Methods
		
		/// <summary>
		/// The identifier for the UABinaryFileDataType data type.
		/// </summary>
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.UABinaryFileDataType; }
		}
		
		/// <summary>
		/// The identifier for the default binary encoding for the UABinaryFileDataType data type.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.UABinaryFileDataType_Encoding_DefaultBinary; }
		}

		/// <summary>
		/// The identifier for the default XML encoding for the UABinaryFileDataType data type.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.UABinaryFileDataType_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object using the specified encoder.
		/// </summary>
		protected override void EncodeCore(IEncoder encoder)
		{
			base.EncodeCore(encoder);
			
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("SchemaLocation", this.SchemaLocation);

			encoder.WriteEncodeableArray("FileHeader", this.FileHeader.ToArray(), typeof(KeyValuePair));

			encoder.WriteVariant("Body", this.Body);
			
			encoder.PopNamespace();
		}
		
		/// <summary>
		/// Decodes the object using the specified encoder.
		/// </summary>
		protected override void DecodeCore(IDecoder decoder)
		{
			base.DecodeCore(decoder);
			
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
			
			this.SchemaLocation = decoder.ReadString("SchemaLocation");

			this.FileHeader = (KeyValuePairCollection)(KeyValuePair[])decoder.ReadEncodeableArray("FileHeader", typeof(KeyValuePair));

			this.Body = decoder.ReadVariant("Body");
			
			decoder.PopNamespace();
		}
		
		/// <summary>
		/// Returns true if the objects have the same value.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			UABinaryFileDataType value = encodeable as UABinaryFileDataType;
			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) { return false; }
			if (!TypeUtils.IsEqual(m_schemaLocation, value.m_schemaLocation)) { return false; }

			if (!TypeUtils.IsEqual(m_fileHeader, value.m_fileHeader)) { return false; }

			if (!TypeUtils.IsEqual(m_body, value.m_body)) { return false; }
			return true;
		}

		/// <summary>
		/// Deep clones the object.
		/// </summary>
		public override object Clone()
		{
			UABinaryFileDataType clone = (UABinaryFileDataType)base.Clone();

			clone.m_schemaLocation = (String)TypeUtils.Clone(this.m_schemaLocation);

			clone.m_fileHeader = (KeyValuePairCollection)TypeUtils.Clone(this.m_fileHeader);

			clone.m_body = (Variant)TypeUtils.Clone(this.m_body);

			return clone;
		}
		
		#endregion

		#region Public Methods

		/// <summary>
		/// Creates a header for a binary file.
		/// </summary>
		public static UABinaryFileDataType FromEncodeable(IEncodeable encodeable, MessageContext context)
		{
			if (encodeable == null)      throw new ArgumentNullException("encodeable");
			if (context == null)         throw new ArgumentNullException("context");

			UABinaryFileDataType header = new UABinaryFileDataType();

			header.Body = new Variant(encodeable);
			header.PopulateNamespaces(context);

			return header;
		}

		/// <summary>
		/// Saves the object to a binary file.
		/// </summary>
		public void Save(string filename, MessageContext context)
		{
			if (filename == null)        throw new ArgumentNullException("filename");
			if (context == null)         throw new ArgumentNullException("context");

			using (System.IO.FileStream istrm = new System.IO.FileStream(filename, System.IO.FileMode.Create))
			{
				Write(istrm, context, false);
			}
		}
		
		/// <summary>
		/// Writes the object to a stream in binary file format.
		/// </summary>
		public void Write(System.IO.Stream stream, MessageContext context, bool leaveOpen = false)
		{
			if (stream == null)          throw new ArgumentNullException("stream");
			if (context == null)         throw new ArgumentNullException("context");

			using (BinaryEncoder encoder = new BinaryEncoder(stream, context, leaveOpen))
			{
				encoder.WriteExtensionObject(null, new ExtensionObject(this));
			}
		}

		/// <summary>
		/// Saves a file containing an IEncodeable in OPC Unified Architecture Binary File format.
		/// </summary>
		public static void Save(string filename, IEncodeable encodeable, MessageContext context)
		{
			UABinaryFileDataType.FromEncodeable(encodeable, context).Save(filename, context);
		}
		
		/// <summary>
		/// Writes a stream containing an IEncodeable in OPC Unified Architecture Binary File format.
		/// </summary>
		public static void Write(System.IO.Stream stream, IEncodeable encodeable, MessageContext context, bool leaveOpen = false)
		{
			if (stream == null)          throw new ArgumentNullException("stream");

			UABinaryFileDataType.FromEncodeable(encodeable, context).Write(stream, context, leaveOpen);
		}

		/// <summary>
		/// Loads a binary file.
		/// </summary>
		public static UABinaryFileDataType Load(string filename, MessageContext context)
		{
			NamespaceTable fileNamespaceUris;

			return UABinaryFileDataType.Load(filename, context, out fileNamespaceUris);
		}

		/// <summary>
		/// Loads a binary file.
		/// </summary>
		public static UABinaryFileDataType Load(string filename, MessageContext context, out NamespaceTable fileNamespaceUris)
		{
			if (filename == null)        throw new ArgumentNullException("filename");

			using (System.IO.FileStream istrm = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read))
			{
				return UABinaryFileDataType.Read(istrm, context, out fileNamespaceUris);
			}
		}

		/// <summary>
		/// Reads a binary file from a stream.
		/// </summary>
		public static UABinaryFileDataType Read(System.IO.Stream stream, MessageContext context)
		{
			NamespaceTable fileNamespaceUris;

			return UABinaryFileDataType.Read(stream, context, out fileNamespaceUris);
		}

		/// <summary>
		/// Reads a binary file from a stream.
		/// </summary>
		public static UABinaryFileDataType Read(System.IO.Stream stream, MessageContext context, out NamespaceTable fileNamespaceUris)
		{
			if (stream == null)          throw new ArgumentNullException("stream");

			// extract header.
			using (BinaryDataTypeSchemaHeaderParser parser = new BinaryDataTypeSchemaHeaderParser(stream, context))
			{
				ExtensionObject contents = parser.ReadExtensionObject(null);
				fileNamespaceUris = parser.CurrentNamespaceTable;

				// go back to start of file.
				stream.Position = 0;

				// replace namespaces.
				MessageContext context2 = new MessageContext(context);
				context2.NamespaceUris = fileNamespaceUris;

				// decode contents.
				using (BinaryDecoder decoder = new BinaryDecoder(stream, context2))
				{
					contents = decoder.ReadExtensionObject(null);
					return (UABinaryFileDataType)contents.Body;
				}
			}
		}

		#endregion
		
		#region Private Fields
		private String m_schemaLocation;
		private KeyValuePairCollection m_fileHeader;
		private Variant m_body;
		#endregion
	}
	#endregion
}
