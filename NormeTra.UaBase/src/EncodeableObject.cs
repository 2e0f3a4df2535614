using System;
using System.IO;
using System.Xml;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A base class for encodeable objects whose fields are written by subclasses; it also converts
    /// the bodies of extension objects between the data encodings a client may request.
    /// </summary>
    public abstract class EncodeableObject : IEncodeable
    {
        #region IEncodeable Members
        /// <summary cref="IEncodeable.TypeId" />
        public abstract ExpandedNodeId TypeId { get; }

        /// <summary cref="IEncodeable.BinaryEncodingId" />
        public abstract ExpandedNodeId BinaryEncodingId { get; }

        /// <summary cref="IEncodeable.XmlEncodingId" />
        public abstract ExpandedNodeId XmlEncodingId { get; }

        /// <summary>
        /// Writes the fields of the base class; the base class has none.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
        }

        /// <summary>
        /// Reads the fields of the base class; the base class has none.
        /// </summary>
        public virtual void Decode(IDecoder decoder)
        {
        }

        /// <summary>
        /// Compares the objects by their binary encoding.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            if (encodeable == null || encodeable.GetType() != GetType())
            {
                return false;
            }

            byte[] bytes1 = BinaryEncoder.EncodeObject(this, MessageContext.GlobalContext);
            byte[] bytes2 = BinaryEncoder.EncodeObject(encodeable, MessageContext.GlobalContext);
            return TypeUtils.IsEqual(bytes1, bytes2);
        }

        /// <summary>
        /// Makes a copy of the object.
        /// </summary>
        public virtual object Clone()
        {
            return MemberwiseClone();
        }
        #endregion

        #region Data Encoding
        /// <summary>
        /// Converts the extension objects in a value to the data encoding a client asked for
        /// ("Default Binary" or "Default XML"). Returns BadDataEncodingUnsupported for another
        /// encoding and BadDataEncodingInvalid for a value that holds no structures.
        /// </summary>
        public static StatusCode ApplyDataEncoding(MessageContext context, QualifiedName dataEncoding, ref object value)
        {
            if (QualifiedName.IsNull(dataEncoding) || value == null)
            {
                return StatusCodes.Good;
            }

            bool useXml;

            if (dataEncoding.NamespaceIndex == 0 && (dataEncoding.Name == BrowseNames.DefaultBinary))
            {
                useXml = false;
            }
            else if (dataEncoding.NamespaceIndex == 0 && (dataEncoding.Name == BrowseNames.DefaultXml))
            {
                useXml = true;
            }
            else
            {
                return StatusCodes.BadDataEncodingUnsupported;
            }

            if (value is Variant variant)
            {
                value = variant.Value;
            }

            try
            {
                if (value is ExtensionObject extension)
                {
                    value = Encode(context, extension, useXml);
                    return StatusCodes.Good;
                }

                if (value is ExtensionObject[] extensions)
                {
                    ExtensionObject[] result = new ExtensionObject[extensions.Length];

                    for (int ii = 0; ii < extensions.Length; ii++)
                    {
                        result[ii] = Encode(context, extensions[ii], useXml);
                    }

                    value = result;
                    return StatusCodes.Good;
                }
            }
            catch (Exception)
            {
                return StatusCodes.BadDataEncodingInvalid;
            }

            return StatusCodes.BadDataEncodingInvalid;
        }

        private static ExtensionObject Encode(MessageContext context, ExtensionObject extension, bool useXml)
        {
            if (extension == null)
            {
                return null;
            }

            IEncodeable encodeable = extension.Body as IEncodeable;

            if (encodeable == null)
            {
                // already encoded: only a body in the requested form is accepted.
                if ((useXml && extension.Encoding == ExtensionObjectEncoding.Xml) || (!useXml && extension.Encoding == ExtensionObjectEncoding.Binary) || extension.Body == null)
                {
                    return extension;
                }

                throw new StatusException(StatusCodes.BadDataEncodingInvalid, "The value cannot be converted to the requested data encoding.");
            }

            if (!useXml)
            {
                return new ExtensionObject(encodeable.BinaryEncodingId, BinaryEncoder.EncodeObject(encodeable, context));
            }

            XmlQualifiedName root = EncodeableFactory.GetXmlName(encodeable.GetType());
            XmlEncoder encoder = new XmlEncoder(root, (XmlWriter)null, context);
            encoder.SetMappingTables(context.NamespaceUris, context.ServerUris);
            encodeable.Encode(encoder);
            string xml = encoder.Close();

            return new ExtensionObject(encodeable.XmlEncodingId, xml);
        }
        #endregion
    }
}
