using System;
using System.IO;

namespace NormeTra.UaBase
{
	#region BinaryDataTypeSchemaHeaderParser Class
	/// <summary>
	/// Reads the start of a binary file whose content is a DataTypeSchemaHeader (for example a UABinaryFileDataType):
	/// the extension object header and the Namespaces of the schema header, which give the namespace table
	/// that the rest of the file is written with.
	/// </summary>
	internal class BinaryDataTypeSchemaHeaderParser : IDisposable
	{
		#region Constructors
		/// <summary>
		/// Creates a parser that reads the stream from its current position.
		/// </summary>
		public BinaryDataTypeSchemaHeaderParser(Stream stream, MessageContext context)
		{
			m_decoder = new BinaryDecoder(stream, context);
		}
		#endregion

		#region Public Members
		/// <summary>
		/// The namespace table of the file: the OPC UA namespace followed by the Namespaces of the header.
		/// </summary>
		public NamespaceTable CurrentNamespaceTable { get; private set; }

		/// <summary>
		/// Reads the extension object header and the Namespaces that start its body. The returned object only
		/// carries the type id; the caller decodes the whole body with the namespace table.
		/// </summary>
		public ExtensionObject ReadExtensionObject(string fieldName)
		{
			NodeId typeId = m_decoder.ReadNodeId(fieldName);
			byte encoding = m_decoder.ReadByte(null);

			if (encoding != (byte)ExtensionObjectEncoding.Binary)
			{
				throw new StatusException(StatusCodes.BadDecodingError, "The file does not start with a binary encoded extension object (encoding {0}).", encoding);
			}

			// the length of the body.
			m_decoder.ReadInt32(null);

			StringCollection namespaces = m_decoder.ReadStringArray("Namespaces");
			CurrentNamespaceTable = new NamespaceTable(namespaces ?? new StringCollection());

			return new ExtensionObject((ExpandedNodeId)typeId);
		}

		/// <summary>
		/// Releases the decoder.
		/// </summary>
		public void Dispose()
		{
			m_decoder.Dispose();
		}
		#endregion

		#region Private Fields
		private readonly BinaryDecoder m_decoder;
		#endregion
	}
	#endregion
}
