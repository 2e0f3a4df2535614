using System;
using System.Collections.Generic;
using System.Xml;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
	/// <seealso cref="T:NormeTra.UaClient.SessionMethodHelper" />
	public partial class DataTypeManager : SessionMethodHelper
	{
		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="application"></param>
		public DataTypeManager(ApplicationInstanceBase application)
			: base(application)
		{
			// Every cache is keyed by ExpandedNodeId. Callers turn relative ids with a non-zero
			// namespace index into absolute form (namespace URI) before they store or look up an
			// entry.
			m_dictionaries = new Dictionary<UaBase.ExpandedNodeId, DataTypeDictionary>();
			m_descriptions = new Dictionary<UaBase.ExpandedNodeId, DataTypeDescription>();
			m_encodings = new Dictionary<UaBase.ExpandedNodeId, DataTypeDescription>();
		}

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="session">The session.</param>
		public DataTypeManager(Session session)
			: base(session)
		{
			m_dictionaries = new Dictionary<UaBase.ExpandedNodeId, DataTypeDictionary>();
			m_descriptions = new Dictionary<UaBase.ExpandedNodeId, DataTypeDescription>();
			m_encodings = new Dictionary<UaBase.ExpandedNodeId, DataTypeDescription>();
		}

		/// <summary>
		/// Adds a dictionary to the unit cache.
		/// </summary>
		/// <param name="typeSystemId">The local type system identifier for the schema.</param>
		/// <param name="dictionaryId">The dictionary identifier used as a unique key for the schema.</param>
		/// <param name="schemaData">The schema data.</param>
		public DataTypeDictionary AddDictionaryToCache(
			UaBase.NodeId typeSystemId,
			UaBase.ExpandedNodeId dictionaryId,
			byte[] schemaData)
		{
			// Tracing wraps the whole body, and the matching exit trace runs in the finally block,
			// so it is written even when validation or parsing throws.
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow(String.Format("=> DataTypeManager.AddDictionaryToCache({0}, {1})", typeSystemId, dictionaryId));
			}

			try
			{
				// All three checks run before anything is parsed or cached. A rejected call leaves
				// the cache unchanged.
				if (UaBase.NodeId.IsNull(typeSystemId)) throw new ArgumentNullException("typeSystemId");
				if (UaBase.NodeId.IsNull(dictionaryId)) throw new ArgumentNullException("dictionaryId");
				// An empty byte array is rejected the same way as null, with
				// ArgumentNullException, because there is no schema to parse.
				if (schemaData == null || schemaData.Length == 0) throw new ArgumentNullException("schemaData");

				DataTypeDictionary dictionary = new DataTypeDictionary();
				
				dictionary.TypeSystemId = typeSystemId;
				dictionary.DictionaryId = dictionaryId;
				dictionary.SchemaData = schemaData;
				// The entry is marked as cached before it is parsed. If parsing throws, the object
				// is never stored, so the flag has no effect in that case.
				dictionary.IsInCache = true;

				// The stream wraps the caller's array. The reader is disposed inside it, before
				// the stream.
				using (System.IO.Stream istrm = new System.IO.MemoryStream(dictionary.SchemaData))
				{
					// Only the OPC binary and XML schema type systems are understood. Any other
					// type system throws ArgumentException and nothing is cached.
					if (dictionary.TypeSystemId == UaBase.ObjectIds.OPCBinarySchema_TypeSystem)
					{
						// The binary schema is deserialized into a TypeDictionary. Its
						// TargetNamespace later forms the namespace part of each type's qualified
						// name.
						System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(OpcBinary.TypeDictionary));

						using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(istrm, UaBase.Utils.DefaultXmlReaderSettings()))
						{
							OpcBinary.TypeDictionary typeDictionary = (OpcBinary.TypeDictionary)serializer.Deserialize(reader);
							dictionary.NamespaceUri = typeDictionary.TargetNamespace;
							dictionary.Schema = typeDictionary;
						}
					}
					else if (dictionary.TypeSystemId == UaBase.ObjectIds.XmlSchema_TypeSystem)
					{
						using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(istrm, UaBase.Utils.DefaultXmlReaderSettings()))
						{
							// No validation handler is passed, so schema errors surface as
							// exceptions and the dictionary is not added.
							System.Xml.Schema.XmlSchema schema = System.Xml.Schema.XmlSchema.Read(reader, null);
							dictionary.NamespaceUri = schema.TargetNamespace;
							dictionary.Schema = schema;
						}
					}
					else
					{
						throw new ArgumentException("The type system is not supported.", "typeSystemId");
					}
				}
	
				// Parsing runs outside the lock. Only the namespace resolution and the map write
				// are serialized, so a large schema does not block concurrent lookups.
				lock (m_lock)
				{
					// Ids in namespace 0, and ids that already carry a URI, are stored as given.
					// Any other id needs the current session's namespace table to resolve.
					if (dictionaryId.NamespaceIndex != 0 && !dictionaryId.IsAbsolute)
					{
						// Without a session, or with an index past the end of the table, the id
						// cannot be resolved. The call throws, and the parsed dictionary is
						// discarded.
						if (Session == null || Session.NamespaceUris.Count <= dictionaryId.NamespaceIndex)
						{
							throw new ArgumentException("Cannot add a relative NodeId if there is no active Session.", "nodeId");
						}

						// For example, ns=2;s=Dict with NamespaceUris[2] = "urn:a" becomes
						// nsu=urn:a;s=Dict. The key then still matches after the server renumbers
						// its namespaces.
						dictionaryId = new UaBase.ExpandedNodeId(dictionaryId.IdType, dictionaryId.Identifier, Session.NamespaceUris[dictionaryId.NamespaceIndex]);
					}

					// The indexer overwrites an existing entry, so adding the same dictionary
					// twice keeps only the newest parse.
					m_dictionaries[dictionaryId] = dictionary;
				}

				return dictionary;
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.AddDictionaryToCache");
				}
			}
		}

		/// <summary>
		/// Adds a description to the unit cache.
		/// </summary>
		/// <param name="nodeId">The node identifier used as a unique key for the schema.</param>
		/// <param name="description">The description.</param>
		private void AddDescriptionToCache(
			UaBase.ExpandedNodeId nodeId,
			DataTypeDescription description)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow(String.Format("=> DataTypeManager.AddDescriptionToCache({0})", nodeId));
			}

			try
			{
				if (UaBase.NodeId.IsNull(nodeId)) throw new ArgumentNullException("descriptionId");
				if (description == null) throw new ArgumentNullException("description");

				// The same namespace resolution as for dictionaries, so lookups by relative ids
				// from the current session find this entry.
				lock (m_lock)
				{
					if (nodeId.NamespaceIndex != 0 && !nodeId.IsAbsolute)
					{
						if (Session == null || Session.NamespaceUris.Count <= nodeId.NamespaceIndex)
						{
							throw new ArgumentException("Cannot add a relative NodeId if there is no active Session.", "nodeId");
						}

						nodeId = new UaBase.ExpandedNodeId(nodeId.IdType, nodeId.Identifier, Session.NamespaceUris[nodeId.NamespaceIndex]);
					}

					// A description may be stored under several keys (data type, encoding and
					// description ids), and all of them refer to one shared object.
					m_descriptions[nodeId] = description;
				}
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.AddDescriptionToCache");
				}
			}
		}

		/// <summary>
		/// Finds a dictionary in the cache.
		/// </summary>
		/// <param name="dictionaryId">The dictionary identifier used as a unique key for the schema.</param>
		/// <returns>The dictionary or null if not in the cache.</returns>
		public DataTypeDictionary FindDictionaryInCache(UaBase.ExpandedNodeId dictionaryId)
		{		
			// A null id is treated as a cache miss here, not as an error as in the Add methods.
			if (UaBase.NodeId.IsNull(dictionaryId))
			{
				return null;
			}
			
			DataTypeDictionary cachedSchema = null;
			
			lock (m_lock)
			{
				if (dictionaryId.NamespaceIndex != 0 && !dictionaryId.IsAbsolute)
				{
					// An id that cannot be resolved without a session is reported as a miss rather
					// than an exception.
					if (Session == null || Session.NamespaceUris.Count <= dictionaryId.NamespaceIndex)
					{
						return null;
					}

					dictionaryId = new UaBase.ExpandedNodeId(dictionaryId.IdType, dictionaryId.Identifier, Session.NamespaceUris[dictionaryId.NamespaceIndex]);
				}

				// The lookup uses the resolved absolute key, matching the form written by
				// AddDictionaryToCache.
				if (!m_dictionaries.TryGetValue(dictionaryId, out cachedSchema))
				{
					return null;
				}
			}

			return cachedSchema;
		}

		/// <summary>
		/// Finds a description in the cache.
		/// </summary>
		/// <param name="descriptionId">The description identifier used as a unique key for the description.</param>
		/// <returns>The description or null if not in the cache.</returns>
		public DataTypeDescription FindDescriptionInCache(UaBase.ExpandedNodeId descriptionId)
		{		
			if (UaBase.NodeId.IsNull(descriptionId))
			{
				return null;
			}
			
			DataTypeDescription cachedDescription = null;
			
			lock (m_lock)
			{
				if (descriptionId.NamespaceIndex != 0 && !descriptionId.IsAbsolute)
				{
					// An unresolvable relative id counts as a miss.
					if (Session == null || Session.NamespaceUris.Count <= descriptionId.NamespaceIndex)
					{
						return null;
					}

					descriptionId = new UaBase.ExpandedNodeId(descriptionId.IdType, descriptionId.Identifier, Session.NamespaceUris[descriptionId.NamespaceIndex]);
				}

				if (!m_descriptions.TryGetValue(descriptionId, out cachedDescription))
				{
					return null;
				}
			}

			return cachedDescription;
		}

		/// <summary>
		/// Finds a encoding in the cache.
		/// </summary>
		/// <param name="encodingId">The encoding identifier used as a unique key for the encoding.</param>
		/// <returns>The DataType description or null if not in the cache.</returns>
		public DataTypeDescription FindEncodingInCache(UaBase.ExpandedNodeId encodingId)
		{		
			if (UaBase.NodeId.IsNull(encodingId))
			{
				return null;
			}
			
			DataTypeDescription cachedDescription = null;
			
			lock (m_lock)
			{
				// Resolution matches AddDescriptionToCache, so an encoding id stored from one
				// session is found by a relative id from the current one.
				if (encodingId.NamespaceIndex != 0 && !encodingId.IsAbsolute)
				{
					if (Session == null || Session.NamespaceUris.Count <= encodingId.NamespaceIndex)
					{
						return null;
					}

					encodingId = new UaBase.ExpandedNodeId(encodingId.IdType, encodingId.Identifier, Session.NamespaceUris[encodingId.NamespaceIndex]);
				}

				// AddDescriptionToCache writes encoding ids into the description map, so that map
				// is the one searched here.
				if (!m_descriptions.TryGetValue(encodingId, out cachedDescription))
				{
					return null;
				}
			}

			return cachedDescription;
		}

		/// <summary>
		/// Creates a new data type from the dictionary and data type id.
		/// </summary>
		/// <param name="dataTypeId">The data type id.</param>
		/// <param name="encodingName">The encoding name (default is Default Binary).</param>
		/// <param name="doNotUseCache">if set to <c>true</c> when the description should not be read from the cache.</param>
		/// <returns>The type created from the dictionary.</returns>
		public UaBase.GenericStructureDataType NewTypeFromDataType(
			UaBase.ExpandedNodeId dataTypeId,
			UaBase.QualifiedName encodingName,
			bool doNotUseCache)
		{		
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow(String.Format("=> DataTypeManager.NewTypeFromDataType({0}, {1}, {2})", dataTypeId, encodingName, doNotUseCache));
			}

			try
			{
				if (UaBase.NodeId.IsNull(dataTypeId)) throw new ArgumentNullException("dataTypeId");
				// A null encoding name falls back to "Default Binary". That name is compared with
				// the browse names of the data type's encodings.
				if (UaBase.QualifiedName.IsNull(encodingName)) encodingName = new UaBase.QualifiedName("Default Binary");

				// This may block on several server round trips when the description is not cached,
				// or when doNotUseCache is set.
				DataTypeDescription description = GetDescriptionFromDataType(dataTypeId, encodingName, doNotUseCache);
				return NewTypeFromDescription(description);
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.NewTypeFromDataType");
				}
			}
		}
		
		/// <summary>
		/// Creates a new data type from the dictionary and encoding id.
		/// </summary>
		/// <param name="encodingId">The encoding id.</param>
		/// <param name="doNotUseCache">if set to <c>true</c> when the description should not be read from the cache.</param>
		/// <returns>The type created from the dictionary.</returns>
		public UaBase.GenericStructureDataType NewTypeFromEncoding(
			UaBase.ExpandedNodeId encodingId,
			bool doNotUseCache)
		{		
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow(String.Format("=> DataTypeManager.NewTypeFromEncoding({0}, {1})", encodingId, doNotUseCache));
			}

			try
			{
				if (UaBase.NodeId.IsNull(encodingId)) throw new ArgumentNullException("encodingId");

				DataTypeDescription description = GetDescriptionFromEncoding(encodingId, doNotUseCache);
				return NewTypeFromDescription(description);
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.NewTypeFromEncoding");
				}
			}
		}
		
		/// <summary>
		/// Creates a new type from the description.
		/// </summary>
		/// <param name="description">The description.</param>
		/// <returns>The new type.</returns>
		private UaBase.GenericStructureDataType NewTypeFromDescription(DataTypeDescription description)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.NewTypeFromDescription");
			}

			try
			{
				// The type system decides which builder is used and which encoding node id is
				// stamped on the resulting type.
				if (description.Dictionary.TypeSystemId == UaBase.ObjectIds.OPCBinarySchema_TypeSystem)
				{
					UaBase.GenericDataType dataType = null;

					if (description.Dictionary.Schema is OpcBinary.TypeDictionary)
					{
						// If Schema is not a binary TypeDictionary, dataType stays null, and the
						// check below throws BadDecodingError.
						UaBase.BinarySchemaBuilder builder = new UaBase.BinarySchemaBuilder((OpcBinary.TypeDictionary)description.Dictionary.Schema);

						// Types that refer to other dictionaries are fetched synchronously from
						// the server here. The set is cleared afterwards so the same names are not
						// fetched again on a reused builder.
						if (builder.UnknownTypes != null && builder.UnknownTypes.Count > 0)
						{
							Dictionary<string, DataTypeDictionaryIdentity> dictionaries = GetAvailableDictionaries(UaBase.ObjectIds.OPCBinarySchema_TypeSystem);
							FetchUnknownTypes(builder, dictionaries, builder.UnknownTypes);
							builder.UnknownTypes.Clear();
						}
						
						// Types are looked up by TypeName within the dictionary's target
						// namespace. A name missing from the schema leaves dataType null and ends
						// in BadDecodingError.
						dataType = builder.NewTypeFromDictionary(new System.Xml.XmlQualifiedName(description.TypeName, description.Dictionary.NamespaceUri));
					}

					// Only structures, structures with optional fields and unions can be returned.
					// Enumerations and simple types are refused even if the schema defines them.
					if (dataType == null || 
						(dataType.TypeClass != UaBase.GenericDataTypeClass.Structure &&
						 dataType.TypeClass != UaBase.GenericDataTypeClass.StructureWithOptionalFields &&
						 dataType.TypeClass != UaBase.GenericDataTypeClass.Union))
					{
						throw new UaBase.StatusException(UaBase.StatusCodes.BadDecodingError, "The type cannot be mapped to a known structure.");
					}
					
					UaBase.GenericStructureDataType instanceType = (UaBase.GenericStructureDataType)dataType;
					instanceType.DataTypeId = description.DataTypeId;
					// Only the binary encoding id is set on this path. XmlEncodingNodeId is left
					// as the builder produced it.
					instanceType.BinaryEncodingNodeId = description.EncodingId;
					return instanceType;
				}
				else if (description.Dictionary.TypeSystemId == UaBase.ObjectIds.XmlSchema_TypeSystem)
				{
					UaBase.GenericDataType dataType = null;

					if (description.Dictionary.Schema is System.Xml.Schema.XmlSchema)
					{
						// This path builds the type from the single schema only. Referenced types
						// from other XML schemas are not fetched here.
						UaBase.XmlSchemaBuilder builder = new UaBase.XmlSchemaBuilder((System.Xml.Schema.XmlSchema)description.Dictionary.Schema);
						dataType = builder.NewTypeFromDictionary(new System.Xml.XmlQualifiedName(description.TypeName, description.Dictionary.NamespaceUri));
					}

					if (dataType == null || 
						(dataType.TypeClass != UaBase.GenericDataTypeClass.Structure &&
						 dataType.TypeClass != UaBase.GenericDataTypeClass.StructureWithOptionalFields &&
						 dataType.TypeClass != UaBase.GenericDataTypeClass.Union))
					{
						throw new UaBase.StatusException(UaBase.StatusCodes.BadDecodingError, "The type cannot be mapped to a known structure.");
					}
					
					UaBase.GenericStructureDataType instanceType = (UaBase.GenericStructureDataType)dataType;
					instanceType.DataTypeId = description.DataTypeId;
					// Only the XML encoding id is set on this path.
					instanceType.XmlEncodingNodeId = description.EncodingId;
					return instanceType;
				}

				// Reached when the cached dictionary came from a type system other than the two
				// supported ones.
				throw new UaBase.StatusException(UaBase.StatusCodes.BadDecodingError, "TypeSystem is not supported.");
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.NewTypeFromDescription");
				}
			}
		}
	}
}
