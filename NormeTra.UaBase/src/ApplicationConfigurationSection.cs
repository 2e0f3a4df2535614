/*
 * Reads a configuration-file section into a SecuredApplication by deserializing the section's
 * first element child with a DataContractSerializer. The reader is closed in a finally block, so
 * it is released whether deserialization succeeds or throws.
 */
using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Xml;
using NormeTra.UaBase;
using NormeTra.UaSchema;
namespace NormeTra.UaBase
{
    public class ApplicationConfigurationSection : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            if (section == null) throw new ArgumentNullException("section");
            XmlNode siblingNode = section.FirstChild;
            while (siblingNode != null && !(siblingNode is XmlElement)) siblingNode = siblingNode.NextSibling;
            XmlNodeReader reader = new XmlNodeReader(siblingNode);
            try
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(SecuredApplication));
                return serializer.ReadObject(reader) as SecuredApplication;
            }
            finally
            {
                reader.Close();
            }
        }
    }
}
