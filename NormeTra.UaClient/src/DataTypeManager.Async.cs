/*
 * Resolves structured OPC UA data types against a server. It reads type dictionaries, lists the
 * dictionaries of a type system, maps encoding and data type ids to descriptions, and decodes
 * extension objects into generic objects. Each operation follows the Begin/End pattern: a private
 * state class carries the session, the ids and the partial results from one server call's
 * completion callback to the next, until OperationCompleted or Fault ends it; the synchronous
 * wrappers simply call Begin and then End. The chains nest: a data type lookup runs an encoding
 * lookup, that may run a dictionary read, and ParseValue runs an encoding lookup before decoding.
 * Results are stored in caches keyed by node ids in namespace-URI form, so repeated requests can
 * finish without server traffic, and each callback that ends a session call abandons the operation
 * if the manager's Session has changed since it started.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
	/// <seealso cref="T:NormeTra.UaClient.SessionMethodHelper" />
	public partial class DataTypeManager : SessionMethodHelper
	{
		#region Private Members
		/// <summary>
		/// Lock object for the cache maps; the Add and Find cache helpers and ParseValue's
		/// description lookup take it before touching m_dictionaries or m_descriptions.
		/// </summary>
		private object m_lock = new object();
		/// <summary>
		/// Parsed dictionaries keyed by dictionary node id; AddDictionaryToCache fills it, and
		/// BeginGetDictionary and the available-dictionaries browse look here to skip server reads.
		/// </summary>
		private Dictionary<UaBase.ExpandedNodeId, DataTypeDictionary> m_dictionaries;
		/// <summary>
		/// Descriptions keyed by one of three ids, depending on which lookup stored them: the
		/// encoding node, the description node or the data type node, so one description object can
		/// sit under several keys at once.
		/// </summary>
		private Dictionary<UaBase.ExpandedNodeId, DataTypeDescription> m_descriptions;
		private Dictionary<UaBase.ExpandedNodeId, DataTypeDescription> m_encodings;
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets or sets the size of the blocks used to read dictionaries.
		/// </summary>
		/// <value>
		/// The size of the block.
		/// </value>
		public int BlockSize { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to read dictionaries using range indexer or it
		/// just reads the value attribute.
		/// </summary>
		/// <value>
		///   <c>true</c> if we should not use the range indexer to read the dictionaries; otherwise, <c>false</c>.
		/// </value>
		public bool DisableReadWithIndexRange { get; set; }
		#endregion

		#region Private Classes
		/// <summary>
		/// State for one GetDictionary operation; it lives from BeginGetDictionary through the type
		/// system browse and every block read until the bytes are parsed and cached.
		/// </summary>
		private class GetDictionaryAsyncState : UaBase.AsyncResultBase
		{
			public GetDictionaryAsyncState(AsyncCallback callback, object callbackData, int timeout)
			:
            	base(callback, callbackData, timeout)
			{
			}

			/// <summary>
			/// Session captured when the operation started; each callback compares it with the
			/// current Session and faults if they differ.
			/// </summary>
			public Session Session;
			public UaBase.ExpandedNodeId DictionaryId;
			public UaBase.NodeId TypeSystemId;
			/// <summary>
			/// Stream, Index and BlockSize are set on the first BeginGetDictionaryReadData call,
			/// where a null Stream marks that first call, and Index then advances by one block per
			/// read.
			/// </summary>
			public MemoryStream Stream;
			public int Index;
			public int BlockSize;
			public DataTypeDictionary Dictionary;
		}

		/// <summary>
		/// State for GetAvailableDictionaries; AvailableDictionaries is replaced by a new filtered
		/// list after each step, always keeping cached entries first and the remaining ones in
		/// request order.
		/// </summary>
		private class GetAvailableDictionariesAsyncState : UaBase.AsyncResultBase
		{
			public GetAvailableDictionariesAsyncState(AsyncCallback callback, object callbackData, int timeout)
			:
            	base(callback, callbackData, timeout)
			{
			}

			public Session Session;
			public UaBase.NodeId TypeSystemId;
			public List<DataTypeDictionaryIdentity> AvailableDictionaries;
		}

		/// <summary>
		/// State shared by the encoding and data type lookups: the data type lookup fills
		/// DataTypeId and EncodingName, while the encoding lookup fills DescriptionId,
		/// DictionaryId, Dictionary and Description as its browses and reads complete.
		/// </summary>
		private class GetDescriptionFromEncodingAsyncState : UaBase.AsyncResultBase
		{
			public GetDescriptionFromEncodingAsyncState(AsyncCallback callback, object callbackData, int timeout)
			:
            	base(callback, callbackData, timeout)
			{
			}

			public Session Session;
			public bool DoNotUseCache;
			public UaBase.ExpandedNodeId DataTypeId;
			public UaBase.QualifiedName EncodingName;
			public UaBase.ExpandedNodeId EncodingId;
			public UaBase.NodeId DescriptionId;
			public UaBase.NodeId DictionaryId;
			public DataTypeDictionary Dictionary;
			public DataTypeDescription Description;
		}

		/// <summary>
		/// State for ParseValue: the extension object to decode, the description found for its
		/// TypeId, and the decoded Result.
		/// </summary>
		private class ParseValueAsyncState : UaBase.AsyncResultBase
		{
			public ParseValueAsyncState(AsyncCallback callback, object callbackData, int timeout)
			:
            	base(callback, callbackData, timeout)
			{
			}

			public Session Session;
			public UaBase.ExtensionObject Value;
			public DataTypeDescription Description;
			public UaBase.GenericEncodeableObject Result;
		}
		
		#endregion


		#region GetDictionary Async Methods

		/// <summary>
		/// Reads a dictionary from the server and caches it.
		/// </summary>
		/// <param name="dictionaryId">The dictionary id.</param>
		/// <returns>The dictionary/schema that was read from the server.</returns>
		public DataTypeDictionary GetDictionary(UaBase.ExpandedNodeId dictionaryId)
		{
			// Blocks the calling thread: with no callback, EndGetDictionary waits for the whole
			// chain of connect, browse and block reads to finish.
			IAsyncResult result = BeginGetDictionary(dictionaryId, null, null);
			return EndGetDictionary(result);
		}

		/// <summary>
		/// Starts an asynchronous operation to read a dictionary from the server.
		/// </summary>
		/// <param name="dictionaryId">The dictionary id.</param>
		/// <param name="callback">The callback.</param>
		/// <param name="callbackData">The callback data.</param>
		/// <returns>The IAsyncResult object that identifies this asynchronous operation.</returns>
		public IAsyncResult BeginGetDictionary(
			UaBase.ExpandedNodeId dictionaryId,
			AsyncCallback callback,
			object callbackData)
		{
			// The guard keeps the String.Format call from running when program flow tracing is
			// off; the matching exit trace sits in finally so it is written even when an exception
			// leaves the method.
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow(String.Format("=> DataTypeManager.BeginGetDictionary({0})", dictionaryId));
			}

			try
			{
				// Thrown straight to the caller, not through the state, because no operation
				// exists yet.
				if (NormeTra.UaBase.NodeId.IsNull(dictionaryId)) throw new ArgumentNullException("dictionaryId");

				GetDictionaryAsyncState statemachine = new GetDictionaryAsyncState(callback, callbackData, DefaultTimeout);

				statemachine.Session = Session;
				statemachine.DictionaryId = dictionaryId;

				// When not connected, the browse is deferred to OnGetDictionaryConnectComplete,
				// which issues it after EndConnect.
				if (!IsConnected)
				{
					BeginConnect(OnGetDictionaryConnectComplete, statemachine);
					// Session is read again after BeginConnect so that the connect callback calls
					// EndConnect on, and compares against, the session that is current once the
					// connect has started.
					statemachine.Session = Session;
					return statemachine;
				}

				// Cache keys use the namespace URI instead of the session's namespace index; for
				// example an id in index 2 becomes one carrying Session.NamespaceUris[2], so the
				// key does not depend on the order of the session's namespace table.
				if (!dictionaryId.IsAbsolute)
				{
					dictionaryId = new UaBase.ExpandedNodeId(dictionaryId.IdType, dictionaryId.Identifier, Session.NamespaceUris[dictionaryId.NamespaceIndex]);
				}

				DataTypeDictionary dictionary;

				// A cache hit completes the state before it is returned, with no server call at
				// all.
				if (m_dictionaries.TryGetValue(dictionaryId, out dictionary))
				{
					statemachine.Dictionary = dictionary;
					statemachine.OperationCompleted();
					return statemachine;
				}

				try
				{
					UaBase.BrowseDescription nodeToBrowse = new UaBase.BrowseDescription();

					// Browses the inverse HasComponent references of the dictionary node, that is
					// the nodes holding it as a component; the TypeDefinition result mask lets the
					// callback pick the parent typed DataTypeSystemType, and a NodeClassMask of 0
					// applies no node class filter.
					nodeToBrowse.NodeId = statemachine.DictionaryId.ToNodeId(Session.NamespaceUris);
					nodeToBrowse.ReferenceTypeId = UaBase.ReferenceTypeIds.HasComponent;
					nodeToBrowse.IncludeSubtypes = false;
					nodeToBrowse.BrowseDirection = UaBase.BrowseDirection.Inverse;
					nodeToBrowse.NodeClassMask = 0;
					nodeToBrowse.ResultMask = (uint)UaBase.BrowseResultMask.TypeDefinition;

					List<UaBase.BrowseDescription> nodesToBrowse = new List<UaBase.BrowseDescription>();
					nodesToBrowse.Add(nodeToBrowse);

					// The reply arrives in OnGetDictionaryBrowseTypeSystemComplete with this state
					// as AsyncState.
					statemachine.Session.BeginBrowseList(null, nodesToBrowse, 0, DefaultRequestSettings, OnGetDictionaryBrowseTypeSystemComplete, statemachine);
				}
				catch (Exception e)
				{
					// Failures while building or sending the browse are reported through the
					// state, so they surface in EndGetDictionary rather than in the caller of
					// Begin.
					statemachine.Fault(e);
				}

				return statemachine;
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.BeginGetDictionary");
				}
			}
		}

		/// <summary>
		/// Ends an asynchronous operation to read a dictionary from the server.
		/// </summary>
		/// <param name="result">The asynchronous result.</param>
		/// <returns>The dictionary that was read from the server.</returns>
		public DataTypeDictionary EndGetDictionary(IAsyncResult result)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.EndGetDictionary");
			}

			try
			{
				// The as-cast turns both a null result and a result from a different Begin method
				// into ArgumentNullException.
				GetDictionaryAsyncState statemachine = result as GetDictionaryAsyncState;

				if (statemachine == null)
				{
					throw new ArgumentNullException("result");
				}

				// Dictionary is read only after the wait, because the callbacks set it only when
				// the operation completes.
				UaBase.AsyncResultBase.WaitForComplete(statemachine);
				return statemachine.Dictionary;
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.EndGetDictionary");
				}
			}
		}

		/// <summary>
		/// Called when the asynchronous connect operations completes.
		/// </summary>
		/// <param name="result">The result.</param>
		private void OnGetDictionaryConnectComplete(IAsyncResult result)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetDictionaryConnectComplete");
			}

			try
			{
				// AsyncState is the state object passed to BeginConnect.
				GetDictionaryAsyncState statemachine = (GetDictionaryAsyncState)result.AsyncState;

				// complete the connect operation.
				try
				{
					// EndConnect is called on the session captured in the state, the one the
					// connect was started on.
					statemachine.Session.EndConnect(result);
	
					// If the manager switched sessions during the connect, the operation stops
					// with BadOperationAbandoned instead of continuing on a session it did not
					// start with.
					if (statemachine.Session != Session)
					{
						statemachine.Fault(UaBase.StatusCodes.BadOperationAbandoned);
						return;
					}

					// browse the LHS of the dictionary node to find the type system.
					UaBase.BrowseDescription nodeToBrowse = new UaBase.BrowseDescription();

					// Same browse as the connected path of BeginGetDictionary; it is issued here
					// because that path returned before browsing.
					nodeToBrowse.NodeId = statemachine.DictionaryId.ToNodeId(Session.NamespaceUris);
					nodeToBrowse.ReferenceTypeId = UaBase.ReferenceTypeIds.HasComponent;
					nodeToBrowse.IncludeSubtypes = false;
					nodeToBrowse.BrowseDirection = UaBase.BrowseDirection.Inverse;
					nodeToBrowse.NodeClassMask = 0;
					nodeToBrowse.ResultMask = (uint)UaBase.BrowseResultMask.TypeDefinition;

					List<UaBase.BrowseDescription> nodesToBrowse = new List<UaBase.BrowseDescription>();
					nodesToBrowse.Add(nodeToBrowse);

					statemachine.Session.BeginBrowseList(null, nodesToBrowse, 0, DefaultRequestSettings, OnGetDictionaryBrowseTypeSystemComplete, statemachine);
					return;
				}
				catch (Exception e)
				{
					statemachine.Fault(e);
				}
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetDictionaryConnectComplete");
				}
			}
		}

		/// <summary>
		/// Called when the asynchronous browse TypeSystem operations completes.
		/// </summary>
		/// <param name="result">The result.</param>
		private void OnGetDictionaryBrowseTypeSystemComplete(IAsyncResult result)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetDictionaryBrowseTypeSystemComplete");
			}

			try
			{
				GetDictionaryAsyncState statemachine = (GetDictionaryAsyncState)result.AsyncState;

				try
				{
					// results[0] holds the references for the single node that was browsed.
					List<List<UaBase.ReferenceDescription>> results = statemachine.Session.EndBrowseList(result);

					if (statemachine.Session != Session)
					{
						statemachine.Fault(UaBase.StatusCodes.BadOperationAbandoned);
						return;
					}

					if (results == null || results.Count < 1)
					{
						statemachine.Fault(UaBase.StatusCodes.BadUnknownResponse);
						return;
					}

					UaBase.NodeId DataTypeSystem = null;
					// Takes the first local target whose type definition is DataTypeSystemType;
					// absolute targets are skipped, and the cast to NodeId is applied only to
					// local ones.
					foreach (UaBase.ReferenceDescription rd in results[0])
					{
						if (rd.NodeId.IsAbsolute == false && rd.TypeDefinition == UaBase.ObjectTypeIds.DataTypeSystemType)
						{
							DataTypeSystem = (UaBase.NodeId)rd.NodeId;
							break;
						}
					}

					// TypeSystemId later decides in AddDictionaryToCache whether the bytes are
					// parsed as OPC Binary or XML Schema, so a dictionary without a type system is
					// not read at all.
					if (DataTypeSystem == null)
					{	
						statemachine.Fault(new UaBase.StatusCode(UaBase.StatusCodes.BadNodeIdUnknown, "The DataType does not have TypeSystem."));
						return;
					}

					statemachine.TypeSystemId = DataTypeSystem;
					// Starts the first read; the state's Stream is still null, which tells
					// BeginGetDictionaryReadData to set up the block settings.
					BeginGetDictionaryReadData(statemachine);
					return;
				}
				catch (Exception e)
				{
					statemachine.Fault(e);
				}
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetDictionaryBrowseTypeSystemComplete");
				}
			}
		}

		/// <summary>
		/// Begins the reading of the data from the server.
		/// </summary>
		/// <param name="ar">The ar.</param>
		private void BeginGetDictionaryReadData(GetDictionaryAsyncState ar)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.BeginGetDictionaryReadData");
			}

			try
			{
				List<UaBase.ReadValueId> nodesToRead = new List<UaBase.ReadValueId>();

				// check if reading with the range indexer is disabled.
				if (DisableReadWithIndexRange)
				{
					// Whole-value mode: a BlockSize of -1 can never equal a block length, so
					// OnGetDictionaryReadDataComplete finishes after this single read.
					if (ar.Stream == null)
					{
						ar.BlockSize = -1;
						ar.Stream = new MemoryStream();
					}

					nodesToRead.Add(
						new UaBase.ReadValueId()
						{
							NodeId = ar.DictionaryId.ToNodeId(Session.NamespaceUris),
							AttributeId = UaBase.Attributes.Value
						});
				}

				// if not read a block of the data from the server.
				else
				{
					if (ar.Stream == null)
					{
						ar.BlockSize = this.BlockSize;

						// A BlockSize of 0 selects UInt16.MaxValue, 65535 bytes per block, and the
						// stream is pre-sized to one block; a negative setting makes the
						// MemoryStream constructor throw, which the catch below turns into a
						// fault.
						if (ar.BlockSize == 0)
						{
							ar.BlockSize = UInt16.MaxValue;
						}

						ar.Stream = new MemoryStream(ar.BlockSize);
						ar.Index = 0;
					}

					// The index range is inclusive at both ends: with BlockSize 65535 the first
					// read asks for "0:65534" and the second for "65535:131069".
					nodesToRead.Add(
						new UaBase.ReadValueId()
						{
							NodeId = ar.DictionaryId.ToNodeId(Session.NamespaceUris),
							AttributeId = UaBase.Attributes.Value, 
							IndexRange = String.Format("{0}:{1}", ar.Index, ar.Index+ar.BlockSize-1)
						});
				}

				// read the data.
				ar.Session.BeginRead(nodesToRead, 0, OnGetDictionaryReadDataComplete, ar);
				return;
			}
			catch (Exception e)
			{
				// By now the Begin call that started the chain has returned, so faulting the state
				// is how this error reaches EndGetDictionary.
				ar.Fault(e);
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.BeginGetDictionaryReadData");
				}
			}
		}

		/// <summary>
		/// called when the read data operation completes.
		/// </summary>
		/// <param name="result">The result.</param>
		private void OnGetDictionaryReadDataComplete(IAsyncResult result)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetDictionaryReadDataComplete");
			}

			try
			{
				GetDictionaryAsyncState statemachine = (GetDictionaryAsyncState)result.AsyncState;

				try
				{
					// values[0] is the value of the one node that was read.
					List<UaBase.DataValue> values = statemachine.Session.EndRead(result);

					if (statemachine.Session != Session)
					{
						statemachine.Fault(UaBase.StatusCodes.BadOperationAbandoned);
						return;
					}

					if (values == null || values.Count < 1)
					{
						statemachine.Fault(UaBase.StatusCodes.BadUnknownResponse);
						return;
					}

					// When the value holds no byte array the block is null, and the loop ends just
					// as it does for a short block.
					byte[] block = values[0].GetValue<Byte[]>(null);

					if (block != null)
					{
						// Index advances by the requested size, not by the received length; the
						// two differ only on the last block, after which Index is no longer used.
						statemachine.Stream.Write(block, 0, block.Length);
						statemachine.Index += statemachine.BlockSize;

						// A full block may mean more data follows, so the next range is requested.
						// With 100000 bytes and BlockSize 65535 the first block is full, the
						// second returns 34465 bytes, and reading stops; for an exact multiple,
						// the extra read ends the loop by returning a short block or no bytes.
						if (block.Length == statemachine.BlockSize)
						{
							BeginGetDictionaryReadData(statemachine);
							return;
						}
					}

					// close stream and add the dictionary to the cache.
					statemachine.Stream.Close();

					// ToArray still works on a closed MemoryStream and returns every byte written;
					// if nothing was written the array is empty, AddDictionaryToCache throws, and
					// the catch turns that into a fault.
					block = statemachine.Stream.ToArray();

					// AddDictionaryToCache parses the schema according to TypeSystemId and stores
					// it, so later requests for this dictionary are served from m_dictionaries.
					statemachine.Dictionary = AddDictionaryToCache(statemachine.TypeSystemId, statemachine.DictionaryId, block);
					statemachine.OperationCompleted();
					return;
				}
				catch (Exception e)
				{
					statemachine.Fault(e);
				}
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetDictionaryReadDataComplete");
				}
			}
		}
		#endregion

		#region GetAvailableDictionaries Async Methods

		/// <summary>
		/// Reads the available dictionaries from the server and caches them.
		/// </summary>
		/// <param name="typeSystemId">The type system.</param>
		/// <returns>A dictionary of known schemas.</returns>
		public Dictionary<string, DataTypeDictionaryIdentity> GetAvailableDictionaries(UaBase.NodeId typeSystemId)
		{
			// Blocks like GetDictionary; the returned map is keyed by dictionary namespace URI.
			IAsyncResult result = BeginGetAvailableDictionaries(typeSystemId, null, null);
			return EndGetAvailableDictionaries(result);
		}

		/// <summary>
		/// Starts an asynchronous operation to read the available dictionaries.
		/// </summary>
		/// <param name="typeSystemId">The type system.</param>
		/// <param name="callback">The callback.</param>
		/// <param name="callbackData">The callback data.</param>
		/// <returns>The IAsyncResult object that identifies this asynchronous operation.</returns>
		public IAsyncResult BeginGetAvailableDictionaries(
			UaBase.NodeId typeSystemId,
			AsyncCallback callback,
			object callbackData)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.BeginGetAvailableDictionaries");
			}

			try
			{
				if (NormeTra.UaBase.NodeId.IsNull(typeSystemId)) throw new ArgumentNullException("typeSystemId");

				GetAvailableDictionariesAsyncState statemachine = new GetAvailableDictionariesAsyncState(callback, callbackData, DefaultTimeout);

				statemachine.Session = Session;
				statemachine.TypeSystemId = typeSystemId;
				// Starts empty; each later callback replaces the list rather than adding to it.
				statemachine.AvailableDictionaries = new List<DataTypeDictionaryIdentity>();

				if (!IsConnected)
				{
					BeginConnect(OnGetAvailableDictionariesConnectComplete, statemachine);
					statemachine.Session = Session;
					return statemachine;
				}
				
				try
				{
					UaBase.BrowseDescription nodeToBrowse = new UaBase.BrowseDescription();

					// TypeSystemId is used as given, a NodeId, so it must already use this
					// session's namespace indices.
					nodeToBrowse.NodeId = statemachine.TypeSystemId;
					nodeToBrowse.ReferenceTypeId = UaBase.ReferenceTypeIds.HasComponent;
					nodeToBrowse.IncludeSubtypes = false;
					// Forward HasComponent references from the type system list its components;
					// the callback keeps those whose TypeDefinition is DataTypeDictionaryType.
					nodeToBrowse.BrowseDirection = UaBase.BrowseDirection.Forward;
					nodeToBrowse.NodeClassMask = 0;
					nodeToBrowse.ResultMask = (uint)UaBase.BrowseResultMask.TypeDefinition;
						
					List<UaBase.BrowseDescription> nodesToBrowse = new List<UaBase.BrowseDescription>();
					nodesToBrowse.Add(nodeToBrowse);
						
					statemachine.Session.BeginBrowseList(null, nodesToBrowse, 0, DefaultRequestSettings, OnGetAvailableDictionariesBrowseTypeSystemComplete, statemachine);
				}
				catch (Exception e)
				{
					statemachine.Fault(e);
				}

				return statemachine;
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.BeginGetAvailableDictionaries");
				}
			}
		}

		/// <summary>
		/// Ends an asynchronous operation to read the available dictionaries.
		/// </summary>
		/// <param name="result">The asynchronous result.</param>
		/// <returns>A dictionary of known schemas.</returns>
		public Dictionary<string, DataTypeDictionaryIdentity> EndGetAvailableDictionaries(IAsyncResult result)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.EndGetAvailableDictionaries");
			}

			try
			{
				GetAvailableDictionariesAsyncState statemachine = result as GetAvailableDictionariesAsyncState;

				if (statemachine == null)
				{
					throw new ArgumentNullException("result");
				}

				NormeTra.UaBase.AsyncResultBase.WaitForComplete(statemachine);

				Dictionary<string, DataTypeDictionaryIdentity> dictionaries = new Dictionary<string, DataTypeDictionaryIdentity>();

			
                // Entries are keyed by NamespaceUri, so when two dictionaries share one URI the
                // later entry replaces the earlier; uncached entries only reach this list once
                // their NamespaceUri has been read.
                foreach (DataTypeDictionaryIdentity identity in statemachine.AvailableDictionaries)
                {
                    dictionaries[identity.NamespaceUri] = identity;
                }

				return dictionaries;			
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.EndGetAvailableDictionaries");
				}
			}
		}

		/// <summary>
		/// Called when the asynchronous connect operations completes.
		/// </summary>
		/// <param name="result">The result.</param>
		private void OnGetAvailableDictionariesConnectComplete(IAsyncResult result)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetAvailableDictionariesConnectComplete");
			}

			try
			{
				GetAvailableDictionariesAsyncState statemachine = (GetAvailableDictionariesAsyncState)result.AsyncState;
	
				// complete the connect operation.
				try
				{
					statemachine.Session.EndConnect(result);
	
					// Stops if Session changed during the connect, as in the other connect
					// callbacks.
					if (statemachine.Session != Session)
					{
						statemachine.Fault(UaBase.StatusCodes.BadOperationAbandoned);
						return;
					}

					// browse the RHS of the type system node to find the dictionaries.
					UaBase.BrowseDescription nodeToBrowse = new UaBase.BrowseDescription();

					// Issues the browse that BeginGetAvailableDictionaries skipped because it was
					// not connected.
					nodeToBrowse.NodeId = statemachine.TypeSystemId;
					nodeToBrowse.ReferenceTypeId = UaBase.ReferenceTypeIds.HasComponent;
					nodeToBrowse.IncludeSubtypes = false;
					nodeToBrowse.BrowseDirection = UaBase.BrowseDirection.Forward;
					nodeToBrowse.NodeClassMask = 0;
					nodeToBrowse.ResultMask = (uint)UaBase.BrowseResultMask.TypeDefinition;

					List<UaBase.BrowseDescription> nodesToBrowse = new List<UaBase.BrowseDescription>();
					nodesToBrowse.Add(nodeToBrowse);

					statemachine.Session.BeginBrowseList(null, nodesToBrowse, 0, DefaultRequestSettings, OnGetAvailableDictionariesBrowseTypeSystemComplete, statemachine);
					return;
				}
				catch (Exception e)
				{
					statemachine.Fault(e);
				}
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetAvailableDictionariesConnectComplete");
				}
			}
		}

		/// <summary>
		/// Called when the asynchronous browse TypeSystem operations completes.
		/// </summary>
		/// <param name="result">The result.</param>
		private void OnGetAvailableDictionariesBrowseTypeSystemComplete(IAsyncResult result)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetAvailableDictionariesBrowseTypeSystemComplete");
			}

			try
			{
				GetAvailableDictionariesAsyncState statemachine = (GetAvailableDictionariesAsyncState)result.AsyncState;

				try
				{
					List<List<UaBase.ReferenceDescription>> results = statemachine.Session.EndBrowseList(result);

					if (statemachine.Session != Session)
					{
						statemachine.Fault(UaBase.StatusCodes.BadOperationAbandoned);
						return;
					}

					if (results == null || results.Count < 1)
					{
						statemachine.Fault(UaBase.StatusCodes.BadUnknownResponse);
						return;
					}

					// Two passes over the same references: the first collects cached dictionaries
					// and notes whether any is missing, the second appends the missing ones after
					// them, so cached entries always come first, an order the translate and read
					// callbacks depend on.
					List<DataTypeDictionaryIdentity> AvailableDictionaries = new List<DataTypeDictionaryIdentity>();

					// check to see if the dictionaries are already in the cache.
					bool allInCache = true;	
					
					foreach (UaBase.ReferenceDescription rd in results[0])
					{
						// Only local references outside namespace 0 whose type definition is
						// DataTypeDictionaryType count; everything else is left out of the result.
						if (rd.NodeId.IsAbsolute == false && rd.NodeId.NamespaceIndex != 0 && rd.TypeDefinition == UaBase.VariableTypeIds.DataTypeDictionaryType)
						{
							// Built in namespace-URI form so the lookup matches the keys
							// AddDictionaryToCache stores.
							UaBase.ExpandedNodeId dictionaryId = new UaBase.ExpandedNodeId(
								rd.NodeId.IdType,
								rd.NodeId.Identifier, 
								Session.NamespaceUris[rd.NodeId.NamespaceIndex]);

							DataTypeDictionary dictionary;

							if (m_dictionaries.TryGetValue(dictionaryId, out dictionary))
							{
								// Cached entries take their NamespaceUri from the parsed schema
								// and are marked IsInCache so the translate step skips them.
								AvailableDictionaries.Add(
									new DataTypeDictionaryIdentity() 
									{
										TypeSystemId = statemachine.TypeSystemId,
										DictionaryId = (UaBase.NodeId)rd.NodeId, 
										NamespaceUri = dictionary.NamespaceUri,
										IsInCache = true
									});
							}
							else
							{
								allInCache = false;
							}
						}
					}
					
					// Also true when the browse found no dictionaries at all; the operation then
					// completes with an empty list.
					if (allInCache)
					{
						if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
						{
							TraceBase<TraceClientModuleInfo>.InterfaceCall("All dictionaries already in cache.");
						}

						statemachine.AvailableDictionaries = AvailableDictionaries;
						statemachine.OperationCompleted();
						return;
					}

					// populate the list with empty identifiers to indicate that they are not in the cache.
					foreach (UaBase.ReferenceDescription rd in results[0])
					{
						if (rd.NodeId.IsAbsolute == false && rd.NodeId.NamespaceIndex != 0 && rd.TypeDefinition == UaBase.VariableTypeIds.DataTypeDictionaryType)
						{
							UaBase.ExpandedNodeId dictionaryId = new UaBase.ExpandedNodeId(
								rd.NodeId.IdType,
								rd.NodeId.Identifier, 
								Session.NamespaceUris[rd.NodeId.NamespaceIndex]);

							DataTypeDictionary dictionary;

							if (!m_dictionaries.TryGetValue(dictionaryId, out dictionary))
							{
								// NamespaceUri stays null until it is read from the server;
								// IsInCache is not set here, and the translate step builds a path
								// for every entry not marked as cached.
								AvailableDictionaries.Add(
									new DataTypeDictionaryIdentity() 
									{
										TypeSystemId = statemachine.TypeSystemId, 
										DictionaryId = (UaBase.NodeId)rd.NodeId, 
										NamespaceUri = null
									});
							}
						}
					}

					// need to read the namespace uris.
					statemachine.AvailableDictionaries = AvailableDictionaries;
					// The translate step builds one browse path per uncached entry, in list order.
					BeginGetAvailableDictionariesTranslate(statemachine);
					return;
				}
				catch (Exception e)
				{
					statemachine.Fault(e);
				}
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetAvailableDictionariesBrowseTypeSystemComplete");
				}
			}
		}

		/// <summary>
		/// Begins the translate paths for the namespace uris.
		/// </summary>
		/// <param name="ar">The ar.</param>
		private void BeginGetAvailableDictionariesTranslate(GetAvailableDictionariesAsyncState ar)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.BeginGetAvailableDictionariesTranslate");
			}

			try
			{
				List<UaBase.BrowsePath> browsePaths = new List<UaBase.BrowsePath>();

				// build a list of browse paths to the namespace uris.
				foreach (DataTypeDictionaryIdentity dictionary in ar.AvailableDictionaries)
				{
					// Each path runs from the dictionary node along a forward HasProperty
					// reference to the child named NamespaceUri; the translate result yields the
					// node id of that property.
					if (!dictionary.IsInCache)
					{
						browsePaths.Add(
							new UaBase.BrowsePath()
							{
								StartingNode = (UaBase.NodeId)dictionary.DictionaryId,
								RelativePath = new UaBase.RelativePath()
								{
									Elements = new UaBase.RelativePathElementCollection(new UaBase.RelativePathElement[]
										{
											new UaBase.RelativePathElement()
											{
												ReferenceTypeId = UaBase.ReferenceTypeIds.HasProperty,
												IncludeSubtypes = false, 
												IsInverse = false, 
												TargetName = "NamespaceUri"
											}
										})
								}
							});
					}
				}

				// Since at least one entry was uncached to reach this step, browsePaths holds at
				// least one path.
				ar.Session.BeginTranslateBrowsePath(browsePaths, null, OnGetAvailableDictionariesTranslateComplete, ar);
				return;
			}
			catch (Exception e)
			{
				ar.Fault(e);
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.BeginGetAvailableDictionariesTranslate");
				}
			}
		}

		/// <summary>
		/// Called when the translates the paths to the namespace uris.
		/// </summary>
		/// <param name="result">The result.</param>
		private void OnGetAvailableDictionariesTranslateComplete(IAsyncResult result)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetAvailableDictionariesTranslateComplete");
			}

			try
			{
				GetAvailableDictionariesAsyncState statemachine = (GetAvailableDictionariesAsyncState)result.AsyncState;

				try
				{
					// targets[ii] answers browsePaths[ii], which belongs to the uncached entry at
					// list position ii plus the number of cached entries.
					List<UaBase.BrowsePathResult> targets = statemachine.Session.EndTranslateBrowsePath(result);

					if (statemachine.Session != Session)
					{
						statemachine.Fault(UaBase.StatusCodes.BadOperationAbandoned);
						return;
					}

					if (targets == null || targets.Count < 1)
					{
						statemachine.Fault(UaBase.StatusCodes.BadUnknownResponse);
						return;
					}

					// build a list of all namespace uris.
					List<UaBase.ReadValueId> nodesToRead = new List<UaBase.ReadValueId>();
					List<DataTypeDictionaryIdentity> AvailableDictionaries = new List<DataTypeDictionaryIdentity>();

					// Rebuilds the list: cached entries first, then only the uncached ones whose
					// path resolved, in the same order as nodesToRead.
					for (int ii = 0; ii < statemachine.AvailableDictionaries.Count; ii++)
					{
						if (statemachine.AvailableDictionaries[ii].IsInCache)
						{
							AvailableDictionaries.Add(statemachine.AvailableDictionaries[ii]);
						}
					}

					// offset is the count of cached entries placed at the front by the browse
					// callback; with 2 cached and 3 uncached entries, targets[0] to targets[2] map
					// to list positions 2 to 4.
					int offset = AvailableDictionaries.Count;

					for (int ii = 0; ii < targets.Count; ii++)
					{
						UaBase.BrowsePathResult target = targets[ii];

						// A dictionary whose path failed or resolved to nothing is dropped from
						// the result.
						if (target.StatusCode.IsBad() || target.Targets == null || target.Targets.Count == 0)
						{
							continue;
						}

						// Only the first target is used; a RemainingPathIndex of UInt32.MaxValue
						// is the OPC UA marker for a fully resolved path, and the target must be
						// local to be read.
						if (target.Targets[0].RemainingPathIndex == UInt32.MaxValue && target.Targets[0].TargetId.IsAbsolute == false)
						{
							nodesToRead.Add(
								new UaBase.ReadValueId()
								{
									NodeId = (UaBase.NodeId)target.Targets[0].TargetId,
									AttributeId = UaBase.Attributes.Value
								});

							AvailableDictionaries.Add(statemachine.AvailableDictionaries[ii+offset]);
						}
					}

					// From here on, list position ii + offset matches nodesToRead[ii], which
					// OnGetAvailableDictionariesReadComplete relies on.
					statemachine.AvailableDictionaries = AvailableDictionaries;

					// start reading the namespace uris.
					if (nodesToRead.Count > 0)
					{
						statemachine.Session.BeginRead(nodesToRead, 0, OnGetAvailableDictionariesReadComplete, statemachine);
						return;
					}

					// complete operation if no uris to read.
					statemachine.OperationCompleted();
					return;
				}
				catch (Exception e)
				{
					statemachine.Fault(e);
				}
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetAvailableDictionariesTranslateComplete");
				}
			}
		}

		/// <summary>
		/// Called when the asynchronous read uris operation completes.
		/// </summary>
		/// <param name="result">The result.</param>
		private void OnGetAvailableDictionariesReadComplete(IAsyncResult result)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetAvailableDictionariesReadComplete");
			}

			try
			{
				GetAvailableDictionariesAsyncState statemachine = (GetAvailableDictionariesAsyncState)result.AsyncState;

				try
				{
					// results[ii] is the NamespaceUri value for the entry at position ii + offset
					// of the list built by the translate step.
					List<UaBase.DataValue> results = statemachine.Session.EndRead(result);

					if (statemachine.Session != Session)
					{
						statemachine.Fault(UaBase.StatusCodes.BadOperationAbandoned);
						return;
					}

					if (results == null || results.Count < 1)
					{
						statemachine.Fault(UaBase.StatusCodes.BadUnknownResponse);
						return;
					}

					// generate a complete namespace table.
					List<DataTypeDictionaryIdentity> AvailableDictionaries = new List<DataTypeDictionaryIdentity>();
					
					// Same split as in the translate callback: cached entries are carried over
					// unchanged and counted to form the offset.
					for (int ii = 0; ii < statemachine.AvailableDictionaries.Count; ii++)
					{
						if (statemachine.AvailableDictionaries[ii].IsInCache)
						{
							AvailableDictionaries.Add(statemachine.AvailableDictionaries[ii]);
						}
					}

					int offset = AvailableDictionaries.Count;

					for (int ii = 0; ii < results.Count; ii++)
					{
						// A value that is not a string yields null, which drops that dictionary
						// from the result.
						string namespaceUri = results[ii].GetValue<string>(null);

						if (namespaceUri != null)
						{
							// Writes the URI into the entry object itself before keeping it, so
							// EndGetAvailableDictionaries can key the entry by that URI.
							statemachine.AvailableDictionaries[ii + offset].NamespaceUri = namespaceUri;
							AvailableDictionaries.Add(statemachine.AvailableDictionaries[ii + offset]);
						}
					}

					statemachine.AvailableDictionaries = AvailableDictionaries;
					statemachine.OperationCompleted();
					return;
				}
				catch (Exception e)
				{
					statemachine.Fault(e);
				}
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetAvailableDictionariesReadComplete");
				}
			}
		}
		#endregion

		#region GetDescriptionFromEncoding Async Methods

		/// <summary>
		/// Gets the type information from the encoding id.
		/// </summary>
		/// <param name="encodingId">The encoding id.</param>
		/// <param name="doNotUseCache">if set to <c>true</c> then cached type information is not used.</param>
		/// <returns>The type information.</returns>
		public DataTypeDescription GetDescriptionFromEncoding(
			UaBase.ExpandedNodeId encodingId,
			bool doNotUseCache)
		{
			// Blocks until the description is found in the cache or built from server reads.
			IAsyncResult result = BeginGetDescriptionFromEncoding(
				encodingId,
				doNotUseCache,
				null,
				null);

			return EndGetDescriptionFromEncoding(result);
		}
		
		/// <summary>
		/// Gets the type information from an encoding id.
		/// </summary>
		/// <param name="encodingId">The encoding id.</param>
		/// <param name="doNotUseCache">if set to <c>true</c> then cached type information is not used.</param>
		/// <param name="callback">The callback.</param>
		/// <param name="callbackData">The callback data.</param>
		/// <returns>The IAsyncResult object that identifies this asynchronous operation.</returns>
		public IAsyncResult BeginGetDescriptionFromEncoding(
			UaBase.ExpandedNodeId encodingId,
			bool doNotUseCache,
			AsyncCallback callback,
			object callbackData)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow(String.Format("=> DataTypeManager.BeginGetDescriptionFromEncoding({0}, {1})", encodingId, doNotUseCache));
			}
			
			try
			{
				if (NormeTra.UaBase.NodeId.IsNull(encodingId)) throw new ArgumentNullException("encodingId");

				GetDescriptionFromEncodingAsyncState statemachine = new GetDescriptionFromEncodingAsyncState(callback, callbackData, DefaultTimeout);

				statemachine.Session = Session;
				// DoNotUseCache skips the FindEncodingInCache, FindDescriptionInCache and
				// FindDictionaryInCache checks of this chain, yet the results are still added to
				// the cache, and BeginGetDictionary keeps its own cache check.
				statemachine.DoNotUseCache = doNotUseCache;
				statemachine.EncodingId = encodingId;

				// check the cached for the description if no browse operation required.
				if (!doNotUseCache)
				{
					// The lookup searches the descriptions stored under the given id, so it hits
					// once a completed lookup has stored the description under this encoding id.
					statemachine.Description = FindEncodingInCache(encodingId);

					if (statemachine.Description != null)
					{
						statemachine.OperationCompleted();
						return statemachine;
					}
				}
	
				// As in the other Begin methods, the browse moves to the connect callback when not
				// connected.
				if (!IsConnected)
				{
					BeginConnect(OnGetDescriptionFromEncodingConnectComplete, statemachine);
					statemachine.Session = Session;
					return statemachine;
				}

				// browse the RHS of the encoding node to find the dictionary.
				try
				{
					UaBase.BrowseDescription nodeToBrowse = new UaBase.BrowseDescription();

					nodeToBrowse.NodeId = encodingId.ToNodeId(Session.NamespaceUris);
					// Forward HasDescription from the encoding node leads to its data type
					// description node; the result mask is 0 because only the target node ids are
					// needed.
					nodeToBrowse.ReferenceTypeId = UaBase.ReferenceTypeIds.HasDescription;
					nodeToBrowse.IncludeSubtypes = false;
					nodeToBrowse.BrowseDirection = UaBase.BrowseDirection.Forward;
					nodeToBrowse.NodeClassMask = 0;
					nodeToBrowse.ResultMask = 0;

					List<UaBase.BrowseDescription> nodesToBrowse = new List<UaBase.BrowseDescription>();
					nodesToBrowse.Add(nodeToBrowse);

					statemachine.Session.BeginBrowseList(null, nodesToBrowse, 0, DefaultRequestSettings, OnGetDescriptionFromEncodingBrowseDescriptionComplete, statemachine);
				}
				catch (Exception e)
				{
					statemachine.Fault(e);
				}

				return statemachine;
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.BeginGetDescriptionFromEncoding");
				}
			}
		}

		/// <summary>
		/// Ends an asynchronous operation to read a dictionary from the server.
		/// </summary>
		/// <param name="result">The asynchronous result.</param>
		/// <returns>The dictionary that was read from the server.</returns>
		public DataTypeDescription EndGetDescriptionFromEncoding(IAsyncResult result)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.EndGetDescriptionFromEncoding");
			}

			try
			{
				GetDescriptionFromEncodingAsyncState statemachine = result as GetDescriptionFromEncodingAsyncState;

				if (statemachine == null)
				{
					throw new ArgumentNullException("result");
				}

				UaBase.AsyncResultBase.WaitForComplete(statemachine);
				// Description is whatever the completed chain stored: either a cache entry or a
				// newly built description.
				return statemachine.Description;
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.EndGetDescriptionFromEncoding");
				}
			}
		}

		/// <summary>
		/// Called when we get a new connect.
		/// </summary>
		/// <param name="result">The result.</param>
		private void OnGetDescriptionFromEncodingConnectComplete(IAsyncResult result)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetDescriptionFromEncodingConnectComplete");
			}

			try
			{
				GetDescriptionFromEncodingAsyncState statemachine = (GetDescriptionFromEncodingAsyncState)result.AsyncState;

				// complete the connect operation.
				try
				{
					statemachine.Session.EndConnect(result);
	
					if (statemachine.Session != Session)
					{
						statemachine.Fault(UaBase.StatusCodes.BadOperationAbandoned);
						return;
					}

					// browse the RHS of the encoding node to find the dictionary.
					UaBase.BrowseDescription nodeToBrowse = new UaBase.BrowseDescription();

					// The EncodingId kept in the state is resolved against the current session's
					// namespace table.
					nodeToBrowse.NodeId = statemachine.EncodingId.ToNodeId(Session.NamespaceUris);
					nodeToBrowse.ReferenceTypeId = UaBase.ReferenceTypeIds.HasDescription;
					nodeToBrowse.IncludeSubtypes = false;
					nodeToBrowse.BrowseDirection = UaBase.BrowseDirection.Forward;
					nodeToBrowse.NodeClassMask = 0;
					nodeToBrowse.ResultMask = 0;

					List<UaBase.BrowseDescription> nodesToBrowse = new List<UaBase.BrowseDescription>();
					nodesToBrowse.Add(nodeToBrowse);

					statemachine.Session.BeginBrowseList(null, nodesToBrowse, 0, DefaultRequestSettings, OnGetDescriptionFromEncodingBrowseDescriptionComplete, statemachine);
					return;
				}
				catch (Exception e)
				{
					statemachine.Fault(e);
				}
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetDescriptionFromEncodingConnectComplete");
				}
			}
		}

		/// <summary>
		/// Called when the asynchronous browse description operation completes.
		/// </summary>
		/// <param name="result">The result.</param>
		private void OnGetDescriptionFromEncodingBrowseDescriptionComplete(IAsyncResult result)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetDescriptionFromEncodingBrowseDescriptionComplete");
			}

			try
			{
				GetDescriptionFromEncodingAsyncState statemachine = (GetDescriptionFromEncodingAsyncState)result.AsyncState;

				try
				{
					List<List<UaBase.ReferenceDescription>> results = statemachine.Session.EndBrowseList(result);

					if (statemachine.Session != Session)
					{
						statemachine.Fault(UaBase.StatusCodes.BadOperationAbandoned);
						return;
					}

					if (results == null || results.Count < 1)
					{
						statemachine.Fault(UaBase.StatusCodes.BadUnknownResponse);
						return;
					}

					UaBase.NodeId DataTypeDescription = null;
				
					// The first local target is taken as the description node.
					foreach (UaBase.ReferenceDescription rd in results[0])
					{
						if (rd.NodeId.IsAbsolute == false)
						{
							DataTypeDescription = (UaBase.NodeId)rd.NodeId;
							break;
						}
					}

					if (DataTypeDescription == null)
					{
						statemachine.Fault(new UaBase.StatusCode(UaBase.StatusCodes.BadNodeIdUnknown, "The Encoding does not have a DataType Description."));
						return;
					}

					statemachine.DescriptionId = DataTypeDescription;

					// check if description is already in cache.
					if (!statemachine.DoNotUseCache)
					{
						statemachine.Description = FindDescriptionInCache(statemachine.DescriptionId);

						if (statemachine.Description != null)
						{
							statemachine.Dictionary = statemachine.Description.Dictionary;
							AddDescriptionToCache(statemachine.EncodingId, statemachine.Description);
							statemachine.OperationCompleted();
							return;
						}
					}

					// browse the LHS of the description node to find the dictionary.
					UaBase.BrowseDescription nodeToBrowse = new UaBase.BrowseDescription();

					// Inverse HasComponent from the description node finds the dictionary that
					// contains it.
					nodeToBrowse.NodeId = DataTypeDescription;
					nodeToBrowse.ReferenceTypeId = UaBase.ReferenceTypeIds.HasComponent;
					nodeToBrowse.IncludeSubtypes = false;
					nodeToBrowse.BrowseDirection = UaBase.BrowseDirection.Inverse;
					nodeToBrowse.NodeClassMask = 0;
					nodeToBrowse.ResultMask = 0;

					List<UaBase.BrowseDescription> nodesToBrowse = new List<UaBase.BrowseDescription>();
					nodesToBrowse.Add(nodeToBrowse);

					statemachine.Session.BeginBrowseList(null, nodesToBrowse, 0, DefaultRequestSettings, OnGetDescriptionFromEncodingBrowseDictionaryComplete, statemachine);
					return;
				}
				catch (Exception e)
				{
					statemachine.Fault(e);
				}
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetDescriptionFromEncodingBrowseDescriptionComplete");
				}
			}
		}

		/// <summary>
		/// Called when the asynchronous browse dictionary operation completes.
		/// </summary>
		/// <param name="result">The result.</param>
		private void OnGetDescriptionFromEncodingBrowseDictionaryComplete(IAsyncResult result)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetDescriptionFromEncodingBrowseDictionaryComplete");
			}

			try
			{
				GetDescriptionFromEncodingAsyncState statemachine = (GetDescriptionFromEncodingAsyncState)result.AsyncState;

				try
				{
					List<List<UaBase.ReferenceDescription>> results = statemachine.Session.EndBrowseList(result);

					if (statemachine.Session != Session)
					{
						statemachine.Fault(UaBase.StatusCodes.BadOperationAbandoned);
						return;
					}

					if (results == null || results.Count < 1)
					{
						statemachine.Fault(UaBase.StatusCodes.BadUnknownResponse);
						return;
					}

					UaBase.NodeId DataTypeDictionary = null;
				
					// The first local source node is taken as the dictionary.
					foreach (UaBase.ReferenceDescription rd in results[0])
					{
						if (rd.NodeId.IsAbsolute == false)
						{
							DataTypeDictionary = (UaBase.NodeId)rd.NodeId;
							break;
						}
					}

					if (DataTypeDictionary == null)
					{
						statemachine.Fault(new UaBase.StatusCode(UaBase.StatusCodes.BadNodeIdUnknown, "The DataType Description does not have a DataType Dictionary."));
						return;
					}

					// DictionaryId is a local NodeId here; BeginGetDictionary later turns it into
					// namespace-URI form for its cache key.
					statemachine.DictionaryId = DataTypeDictionary;

					// read value of the description node.
					List<UaBase.ReadValueId> nodesToRead = new List<UaBase.ReadValueId>();

					nodesToRead.Add(
						new UaBase.ReadValueId()
						{
							NodeId = statemachine.DescriptionId,
							AttributeId = UaBase.Attributes.Value
						});
					
					// Reads only the description node's Value, whose string names the type inside
					// the dictionary; no timestamps are asked for.
					statemachine.Session.BeginRead(nodesToRead, 0, UaBase.TimestampsToReturn.Neither, DefaultRequestSettings, OnGetDescriptionFromEncodingReadDescriptionComplete, statemachine);
					return;
				}
				catch (Exception e)
				{
					statemachine.Fault(e);
				}
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetDescriptionFromEncodingBrowseDictionaryComplete");
				}
			}
		}

		/// <summary>
		/// Called when the asynchronous read description operation completes.
		/// </summary>
		/// <param name="result">The result.</param>
		private void OnGetDescriptionFromEncodingReadDescriptionComplete(IAsyncResult result)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetDescriptionFromEncodingReadDescriptionComplete");
			}

			try
			{
				GetDescriptionFromEncodingAsyncState statemachine = (GetDescriptionFromEncodingAsyncState)result.AsyncState;

				try
				{
					List<UaBase.DataValue> values = statemachine.Session.EndRead(result);

					if (statemachine.Session != Session)
					{
						statemachine.Fault(UaBase.StatusCodes.BadOperationAbandoned);
						return;
					}

					// validate results.
					if (values == null || values.Count < 1)
					{
						statemachine.Fault(UaBase.StatusCodes.BadUnknownResponse);
						return;
					}

					// check quality of results.
					if (values[0].StatusCode.IsBad())
					{
						// A bad status faults with the server's own status code instead of parsing
						// whatever value came back.
						statemachine.Fault(new UaBase.StatusCode(values[0].StatusCode.Code, "Could not read the DataType Description value."));
						return;
					}

					// A value that is not a string yields null and takes the same fault path as an
					// empty string.
					string fragment = values[0].GetValue<string>(null);

					if (String.IsNullOrEmpty(fragment))
					{
						statemachine.Fault(new UaBase.StatusCode(UaBase.StatusCodes.BadUnexpectedError, "The DataType Description value is NULL."));
						return;
					}

					// get the name of the data type.
					int index = fragment.IndexOf("@name");

					// Extracts the quoted name that follows "@name". For
					// "//xs:element[@name='Point']" the text after "@name" is "='Point']"; after
					// the '=' it becomes "'Point']", the leading quote is found again at position
					// 6, and fragment becomes "Point". With no "@name", with "@name" at position
					// 0, or with no closing quote, the whole fragment is kept as the type name.
					if (index > 0)
					{
						string name = fragment.Substring(index+5).Trim();
						
						for (int ii = 0; ii < name.Length; ii++)
						{
							if (name[ii] == '=')
							{
								name = name.Substring(ii+1).Trim();
								// The first character after '=' is taken as the quote character,
								// so single and double quotes both work.
								char qualifer = name[0];

								for (int jj = 1; jj < name.Length; jj++)
								{
									if (name[jj] == qualifer)
									{
										fragment = name.Substring(1, jj-1);
										break;
									}
								}

								break;
							}
						}
					}

					// Ids in a non-zero namespace are first put into absolute form using the
					// session's namespace table before the description's EncodingId is derived
					// from them.
					UaBase.ExpandedNodeId encodingId = statemachine.EncodingId;
					
					if (encodingId.NamespaceIndex != 0 && !encodingId.IsAbsolute)
					{
						encodingId = UaBase.NodeId.ToAbsoluteNodeId((UaBase.NodeId)encodingId, Session.NamespaceUris);
					}

					// DataTypeId is null when the chain started from an encoding id;
					// EndGetDescriptionFromDataType fills it in for data type lookups.
					statemachine.Description = new DataTypeDescription()
					{ 
						DataTypeId = (statemachine.DataTypeId != null)?statemachine.DataTypeId.ToNodeId(Session.NamespaceUris):null,
						EncodingId = encodingId.ToNodeId(Session.NamespaceUris),
						TypeName = fragment
					};

					// check if dictionary is already fetched.
					if (!statemachine.DoNotUseCache)
					{
						// A cached dictionary completes the lookup here, with the description
						// stored under both the encoding id and the description node id so either
						// later lookup hits; otherwise BeginGetDictionary below reads it, with
						// this state as callback data.
						statemachine.Dictionary = FindDictionaryInCache(statemachine.DictionaryId);
						
						if (statemachine.Dictionary != null)
						{
							statemachine.Description.Dictionary = statemachine.Dictionary;
							AddDescriptionToCache(statemachine.EncodingId, statemachine.Description);
							AddDescriptionToCache(statemachine.DescriptionId, statemachine.Description);
							statemachine.OperationCompleted();
							return;
						}
					}
						
					// need to read the dictionary.
					BeginGetDictionary(statemachine.DictionaryId, OnGetDescriptionFromEncodingGetDictionaryComplete, statemachine);
					return;
				}
				catch (Exception e)
				{
					statemachine.Fault(e);
				}
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetDescriptionFromEncodingReadDescriptionComplete");
				}
			}
		}

		/// <summary>
		/// Called when the asynchronous get dictionary operation completes.
		/// </summary>
		/// <param name="result">The result.</param>
		private void OnGetDescriptionFromEncodingGetDictionaryComplete(IAsyncResult result)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetDescriptionFromEncodingGetDictionaryComplete");
			}

			try
			{
				GetDescriptionFromEncodingAsyncState statemachine = (GetDescriptionFromEncodingAsyncState)result.AsyncState;

				try
				{
					// Collects the nested GetDictionary operation's result; if that call throws,
					// the catch below faults this state.
					statemachine.Dictionary = this.EndGetDictionary(result);

					if (statemachine.Dictionary == null)
					{
						statemachine.Fault(UaBase.StatusCodes.BadUnknownResponse);
						return;
					}

					// Same caching as the cached-dictionary path of the read callback: the
					// description is keyed by both the encoding id and the description node id.
					statemachine.Description.Dictionary = statemachine.Dictionary;
					AddDescriptionToCache(statemachine.EncodingId, statemachine.Description);
					AddDescriptionToCache(statemachine.DescriptionId, statemachine.Description);
					statemachine.OperationCompleted();
				}
				catch (Exception e)
				{
					statemachine.Fault(e);
				}
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetDescriptionFromEncodingGetDictionaryComplete");
				}
			}
		}
		#endregion
		
		#region GetDescriptionFromDataType Async Methods

		/// <summary>
		/// Gets the type information using a data type id.
		/// </summary>
		/// <param name="dataTypeId">The data type id.</param>
		/// <param name="encodingName">The encoding name.</param>
		/// <param name="doNotUseCache">if set to <c>true</c> when the description should not be read from the cache.</param>
		/// <returns>The type description.</returns>
		public DataTypeDescription GetDescriptionFromDataType(
			UaBase.ExpandedNodeId dataTypeId,
			UaBase.QualifiedName encodingName,
			bool doNotUseCache)
		{
			IAsyncResult result = BeginGetDescriptionFromDataType(
				dataTypeId,
				encodingName,
				doNotUseCache,
				null,
				null);

			return EndGetDescriptionFromDataType(result);
		}
		
		/// <summary>
		/// Gets the type information using a data type id.
		/// </summary>
		/// <param name="dataTypeId">The data type id.</param>
		/// <param name="encodingName">The encoding name.</param>
		/// <param name="doNotUseCache">if set to <c>true</c> when the description should not be read from the cache.</param>
		/// <param name="callback">The callback.</param>
		/// <param name="callbackData">The callback data.</param>
		/// <returns>The IAsyncResult object that identifies this asynchronous operation.</returns>
		public IAsyncResult BeginGetDescriptionFromDataType(
			UaBase.ExpandedNodeId dataTypeId,
			UaBase.QualifiedName encodingName,
			bool doNotUseCache,
			AsyncCallback callback,
			object callbackData)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow(String.Format("=> DataTypeManager.BeginGetDescriptionFromDataType({0}, {1}, {2})", dataTypeId, encodingName, doNotUseCache));
			}
			
			try
			{
				if (NormeTra.UaBase.NodeId.IsNull(dataTypeId)) throw new ArgumentNullException("dataTypeId");

				GetDescriptionFromEncodingAsyncState statemachine = new GetDescriptionFromEncodingAsyncState(callback, callbackData, DefaultTimeout);

				statemachine.Session = Session;
				statemachine.DataTypeId = dataTypeId;
				statemachine.DoNotUseCache = doNotUseCache;
				// A null encoding name means "Default Binary", the browse name the callback looks
				// for among the data type's encodings.
				statemachine.EncodingName = (UaBase.QualifiedName.IsNull(encodingName))?"Default Binary":encodingName;

				// check the cached for the description if no browse operation required.
				if (!doNotUseCache)
				{
					// The cache key is the data type id alone, so a hit returns whatever
					// description an earlier lookup stored for this data type, whichever encoding
					// name is passed now.
					statemachine.Description = FindDescriptionInCache(dataTypeId);

					if (statemachine.Description != null)
					{
						statemachine.OperationCompleted();
						return statemachine;
					}
				}
	
				if (!IsConnected)
				{
					BeginConnect(OnGetDescriptionFromDataTypeConnectComplete, statemachine);
					statemachine.Session = Session;
					return statemachine;
				}

				// browse the LHS of the data type node to find the encoding node.
				try
				{
					UaBase.BrowseDescription nodeToBrowse = new UaBase.BrowseDescription();

					nodeToBrowse.NodeId = dataTypeId.ToNodeId(Session.NamespaceUris);
					// Forward HasEncoding references from the data type list its encoding nodes;
					// BrowseName is requested so the callback can match EncodingName.
					nodeToBrowse.ReferenceTypeId = UaBase.ReferenceTypeIds.HasEncoding;
					nodeToBrowse.IncludeSubtypes = false;
					nodeToBrowse.BrowseDirection = UaBase.BrowseDirection.Forward;
					nodeToBrowse.NodeClassMask = 0;
					nodeToBrowse.ResultMask = (uint)UaBase.BrowseResultMask.BrowseName;

					List<UaBase.BrowseDescription> nodesToBrowse = new List<UaBase.BrowseDescription>();
					nodesToBrowse.Add(nodeToBrowse);

					statemachine.Session.BeginBrowseList(null, nodesToBrowse, 0, DefaultRequestSettings, OnGetDescriptionFromDataTypeBrowseEncodingComplete, statemachine);
				}
				catch (Exception e)
				{
					statemachine.Fault(e);
				}

				return statemachine;
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.BeginGetDescriptionFromDataType");
				}
			}
		}

		/// <summary>
		/// Ends an asynchronous operation to read the description of a dictionary from the server.
		/// </summary>
		/// <param name="result">The asynchronous result.</param>
		/// <returns>The dictionary that was read from the server.</returns>
		public DataTypeDescription EndGetDescriptionFromDataType(IAsyncResult result)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.EndGetDescriptionFromDataType");
			}

			try
			{
				GetDescriptionFromEncodingAsyncState statemachine = result as GetDescriptionFromEncodingAsyncState;

				if (statemachine == null)
				{
					throw new ArgumentNullException("result");
				}

				UaBase.AsyncResultBase.WaitForComplete(statemachine);
				// Copies the caller's data type id into the description, since the nested encoding
				// lookup built it without one; the description is the same object that sits in the
				// cache, so the cached entry carries the id too.
				statemachine.Description.DataTypeId = statemachine.DataTypeId.ToNodeId(Session.NamespaceUris);
				return statemachine.Description;
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.EndGetDescriptionFromDataType");
				}
			}
		}

		/// <summary>
		/// Called when we get a new connect.
		/// </summary>
		/// <param name="result">The result.</param>
		private void OnGetDescriptionFromDataTypeConnectComplete(IAsyncResult result)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetDescriptionFromDataTypeConnectComplete");
			}

			try
			{
				GetDescriptionFromEncodingAsyncState statemachine = (GetDescriptionFromEncodingAsyncState)result.AsyncState;

				// complete the connect operation.
				try
				{
					statemachine.Session.EndConnect(result);
	
					if (statemachine.Session != Session)
					{
						statemachine.Fault(UaBase.StatusCodes.BadOperationAbandoned);
						return;
					}

					// browse the LHS of the data type node to find the encoding node.
					UaBase.BrowseDescription nodeToBrowse = new UaBase.BrowseDescription();

					nodeToBrowse.NodeId = statemachine.DataTypeId.ToNodeId(Session.NamespaceUris);
					nodeToBrowse.ReferenceTypeId = UaBase.ReferenceTypeIds.HasEncoding;
					nodeToBrowse.IncludeSubtypes = false;
					nodeToBrowse.BrowseDirection = UaBase.BrowseDirection.Forward;
					nodeToBrowse.NodeClassMask = 0;
					nodeToBrowse.ResultMask = (uint)UaBase.BrowseResultMask.BrowseName;

					List<UaBase.BrowseDescription> nodesToBrowse = new List<UaBase.BrowseDescription>();
					nodesToBrowse.Add(nodeToBrowse);

					statemachine.Session.BeginBrowseList(null, nodesToBrowse, 0, DefaultRequestSettings, OnGetDescriptionFromDataTypeBrowseEncodingComplete, statemachine);
					return;
				}
				catch (Exception e)
				{
					statemachine.Fault(e);
				}
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetDescriptionFromDataTypeConnectComplete");
				}
			}
		}

		/// <summary>
		/// Called when the asynchronous browse encoding operation completes.
		/// </summary>
		/// <param name="result">The result.</param>
		private void OnGetDescriptionFromDataTypeBrowseEncodingComplete(IAsyncResult result)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetDescriptionFromDataTypeBrowseEncodingComplete");
			}

			try
			{
				GetDescriptionFromEncodingAsyncState statemachine = (GetDescriptionFromEncodingAsyncState)result.AsyncState;

				try
				{
					List<List<UaBase.ReferenceDescription>> results = statemachine.Session.EndBrowseList(result);

					if (statemachine.Session != Session)
					{
						statemachine.Fault(UaBase.StatusCodes.BadOperationAbandoned);
						return;
					}

					// Unlike the other browse callbacks, this one also treats a null reference
					// list as an unknown response.
					if (results == null || results.Count < 1 || results[0] == null)
					{
						statemachine.Fault(UaBase.StatusCodes.BadUnknownResponse);
						return;
					}

					UaBase.NodeId DataTypeEncoding = null;
				
					foreach (UaBase.ReferenceDescription rd in results[0])
					{
						// Encodings are matched by browse name equality with EncodingName, and the
						// first local match wins.
						if (rd.NodeId.IsAbsolute == false && rd.BrowseName == statemachine.EncodingName)
						{
							DataTypeEncoding = (UaBase.NodeId)rd.NodeId;
							break;
						}
					}

					if (DataTypeEncoding == null)
					{
						statemachine.Fault(new UaBase.StatusCode(UaBase.StatusCodes.BadNodeIdUnknown, "The DataType does not have a DefaultBinary Encoding."));
						return;
					}

					// EncodingId is kept in this state, while the nested encoding lookup below
					// gets a fresh state of its own; this state travels as its callback data so
					// the completion callback can find it.
					statemachine.EncodingId = DataTypeEncoding;

					// need to read the description for the encoding.
					BeginGetDescriptionFromEncoding(DataTypeEncoding, statemachine.DoNotUseCache, OnGetDescriptionFromDataTypeGetDescriptionFromEncodingComplete, statemachine);
					return;
				}
				catch (Exception e)
				{
					statemachine.Fault(e);
				}
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetDescriptionFromDataTypeBrowseEncodingComplete");
				}
			}
		}

		/// <summary>
		/// Called when the asynchronous get description operation completes.
		/// </summary>
		/// <param name="result">The result.</param>
		private void OnGetDescriptionFromDataTypeGetDescriptionFromEncodingComplete(IAsyncResult result)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetDescriptionFromDataTypeGetDescriptionFromEncodingComplete");
			}

			try
			{
				GetDescriptionFromEncodingAsyncState statemachine = (GetDescriptionFromEncodingAsyncState)result.AsyncState;

				try
				{
					// EndGetDescriptionFromEncoding reads the nested state out of result, while
					// result.AsyncState gives back this outer state.
					DataTypeDescription description = EndGetDescriptionFromEncoding(result);

					if (statemachine.Session != Session)
					{
						statemachine.Fault(UaBase.StatusCodes.BadOperationAbandoned);
						return;
					}

					statemachine.Description = description;
					// Stored under the data type id so the next BeginGetDescriptionFromDataType
					// finds it at its first cache check.
					AddDescriptionToCache(statemachine.DataTypeId, statemachine.Description);
					statemachine.OperationCompleted();
				}
				catch (Exception e)
				{
					statemachine.Fault(e);
				}
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetDescriptionFromDataTypeGetDescriptionFromEncodingComplete");
				}
			}
		}

		#endregion

		#region ParseValue Async Methods
		/// <summary>
		/// Parses the value and returns the corresponding encodeable object.
		/// </summary>
		/// <param name="value">The encoded value.</param>
		/// <returns>The encodeable object.</returns>
		public UaBase.GenericEncodeableObject ParseValue(UaBase.ExtensionObject value)
		{
			IAsyncResult result = BeginParseValue(value, null, null);
			return EndParseValue(result);
		}

		/// <summary>
        /// Starts an asynchronous operation to read an object from a extension object value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>
        /// The IAsyncResult object that identifies this asynchronous operation.
        /// </returns>
        public IAsyncResult BeginParseValue(
			UaBase.ExtensionObject value,
            AsyncCallback callback,
            object callbackData)
        {
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow(String.Format("=> DataTypeManager.BeginParseValue"));
			}
			
			try
			{
				if (UaBase.ExtensionObject.IsNull(value)) throw new ArgumentNullException("value");
				
				ParseValueAsyncState statemachine = new ParseValueAsyncState(callback, callbackData, DefaultTimeout);
				statemachine.Session = Session;
				statemachine.Value = value;

				DataTypeDescription description = null;

				// Only m_descriptions is checked, under m_lock, using the extension object's
				// TypeId, which is its encoding id; entries stored under encoding ids by earlier
				// lookups hit here.
				lock (m_lock)
				{
					if (!m_descriptions.TryGetValue(value.TypeId, out description))
					{
						description = null;
					}
				}

				statemachine.Description = description;
				
				if (description == null)
				{
					// On a miss the encoding lookup runs with the cache allowed, and parsing
					// happens later in OnParseValueGetDescriptionComplete.
					BeginGetDescriptionFromEncoding(value.TypeId, false, OnParseValueGetDescriptionComplete, statemachine);
					return statemachine;
				}
				
				try
				{
					// With a description at hand, parsing runs at once and the state is complete
					// before Begin returns; Parse may still call the server if the dictionary
					// refers to types in other dictionaries.
					statemachine.Result = Parse(statemachine.Description, statemachine.Value);
					statemachine.OperationCompleted();
				}
				catch (Exception e)
				{
					statemachine.Fault(e);
				}

				return statemachine;
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.BeginParseValue");
				}
			}
        }
        
        /// <summary>
        /// Waits for the asynchronous operation to complete.
        /// </summary>
        /// <param name="result">The result returned from the asynchronous operation.</param>
        public UaBase.GenericEncodeableObject EndParseValue(IAsyncResult result)
        {
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.EndParseValue");
			}
			
			try
			{
				ParseValueAsyncState statemachine = result as ParseValueAsyncState;

				if (statemachine == null)
				{
					throw new ArgumentNullException("result");
				}

				UaBase.AsyncResultBase.WaitForComplete(statemachine);
				return statemachine.Result;
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.EndParseValue");
				}
			}
        }

		/// <summary>
		/// Called when the asynchronous get encoding operation completes.
		/// </summary>
		/// <param name="result">The result.</param>
		private void OnParseValueGetDescriptionComplete(IAsyncResult result)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnParseValueGetDescriptionComplete");
			}

			try
			{
				ParseValueAsyncState statemachine = (ParseValueAsyncState)result.AsyncState;

				try
				{
					DataTypeDescription description = EndGetDescriptionFromEncoding(result);

					if (statemachine.Session != Session)
					{
						statemachine.Fault(UaBase.StatusCodes.BadOperationAbandoned);
						return;
					}

					statemachine.Description = description;
					// Parse runs on the thread of this callback and may block there while it reads
					// further dictionaries.
					statemachine.Result = Parse(statemachine.Description, statemachine.Value);

					statemachine.OperationCompleted();
				}
				catch (Exception e)
				{
					statemachine.Fault(e);
				}
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnParseValueGetDescriptionComplete");
				}
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Recursively fetches the unknown types and adds them to the builder.
		/// </summary>
		/// <param name="builder">The builder.</param>
		/// <param name="dictionaries">The dictionaries.</param>
		/// <param name="unknownTypes">The unknown types.</param>
		private void FetchUnknownTypes(UaBase.BinarySchemaBuilder builder, Dictionary<string, DataTypeDictionaryIdentity> dictionaries, HashSet<XmlQualifiedName> unknownTypes)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.FetchUnknownTypes");
			}

			try
			{
				// Each unknown type is resolved by its XML namespace, which must match the
				// NamespaceUri key of a dictionary listed by GetAvailableDictionaries; a missing
				// namespace ends the whole parse with BadTypeDefinitionInvalid.
				foreach (XmlQualifiedName unknownType in unknownTypes)
				{
					DataTypeDictionaryIdentity identity = null;

					if (!dictionaries.TryGetValue(unknownType.Namespace, out identity))
					{
						throw new UaBase.StatusException(UaBase.StatusCodes.BadTypeDefinitionInvalid, String.Format("{0} definition could not be found.", unknownType));
					}

					// Entries already replaced by a loaded DataTypeDictionary are skipped, so each
					// namespace is fetched and added to the builder once, even when several
					// unknown types or a cycle of references point to it.
					if (!(identity is DataTypeDictionary))
					{
						// Synchronous read, served from m_dictionaries when the dictionary is
						// already cached.
						DataTypeDictionary dictionary = GetDictionary(identity.DictionaryId);
						dictionaries[identity.NamespaceUri] = dictionary;
						// AddDictionary returns the types the new dictionary refers to that the
						// builder does not know yet; the recursive call resolves those the same
						// way.
						HashSet<XmlQualifiedName> referencedTypes = builder.AddDictionary((OpcBinary.TypeDictionary)dictionary.Schema);
						FetchUnknownTypes(builder, dictionaries, referencedTypes);	
					}
				}
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.FetchUnknownTypes");
				}
			}
		}

		/// <summary>
		/// Recursively fetches the unknown types and adds them to the builder.
		/// </summary>
		/// <param name="builder">The builder.</param>
		/// <param name="dictionaries">The dictionaries.</param>
		/// <param name="unknownTypes">The unknown types.</param>
		private void FetchUnknownTypes(UaBase.XmlSchemaBuilder builder, Dictionary<string, DataTypeDictionaryIdentity> dictionaries, HashSet<XmlQualifiedName> unknownTypes)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.FetchUnknownTypes");
			}

			try
			{
				// Same resolution as the OPC Binary overload, except that the loaded schema is
				// added to the builder as an XmlSchema.
				foreach (XmlQualifiedName unknownType in unknownTypes)
				{
					DataTypeDictionaryIdentity identity = null;

					if (!dictionaries.TryGetValue(unknownType.Namespace, out identity))
					{
						throw new UaBase.StatusException(UaBase.StatusCodes.BadTypeDefinitionInvalid, String.Format("{0} definition could not be found.", unknownType));
					}

					if (!(identity is DataTypeDictionary))
					{
						DataTypeDictionary dictionary = GetDictionary(identity.DictionaryId);
						dictionaries[identity.NamespaceUri] = dictionary;
						HashSet<XmlQualifiedName> referencedTypes = builder.AddDictionary((System.Xml.Schema.XmlSchema)dictionary.Schema);
						FetchUnknownTypes(builder, dictionaries, referencedTypes);	
					}
				}
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.FetchUnknownTypes");
				}
			}
		}

		/// <summary>
		/// Decodes the extension object value.
		/// </summary>
		/// <param name="description">The description of the type to use.</param>
		/// <param name="value">The encoded value.</param>
		/// <returns>The decoded value or null if the value was empty.</returns>
		private UaBase.GenericEncodeableObject Parse(DataTypeDescription description, UaBase.ExtensionObject value)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow(String.Format("=> DataTypeManager.Parse({0})", description));
			}
			
			try
			{
				if (UaBase.ExtensionObject.IsNull(value)) throw new ArgumentNullException("value");

				// A body that is already decoded is returned as is, without using the description.
				if (value.Body is UaBase.GenericEncodeableObject)
				{
					return (UaBase.GenericEncodeableObject)value.Body;
				}

				// The dictionary's type system picks the decoder: OPC Binary expects a byte[] body
				// and XML Schema an XmlString body; any other type system throws BadDecodingError
				// at the end.
				if (description.Dictionary.TypeSystemId == UaBase.ObjectIds.OPCBinarySchema_TypeSystem)
				{
					byte[] buffer = value.Body as byte[];

					if (buffer == null)
					{
						throw new UaBase.StatusException(UaBase.StatusCodes.BadDecodingError, "Cannot decode am OPC Binary value which is not a byte[].");
					}

					UaBase.GenericDataType dataType = null;

					if (description.Dictionary.Schema is OpcBinary.TypeDictionary)
					{
						UaBase.BinarySchemaBuilder builder = new UaBase.BinarySchemaBuilder();
						// SetDictionary loads the description's own dictionary and returns the
						// types it refers to from other namespaces; only then are the other
						// dictionaries listed and fetched.
						HashSet<XmlQualifiedName> unknownTypes = builder.SetDictionary((OpcBinary.TypeDictionary)description.Dictionary.Schema);

						if (unknownTypes.Count > 0)
						{
							Dictionary<string, DataTypeDictionaryIdentity> dictionaries = GetAvailableDictionaries(UaBase.ObjectIds.OPCBinarySchema_TypeSystem);
							FetchUnknownTypes(builder, dictionaries, unknownTypes);
						}

						// The type is looked up by qualified name, made of the name taken from the
						// description node and the dictionary's target namespace.
						dataType = builder.NewTypeFromDictionary(new System.Xml.XmlQualifiedName(description.TypeName, description.Dictionary.NamespaceUri));
					}

					// Only structure-like types (plain, with optional fields, or union) can be
					// decoded into a GenericEncodeableObject; a null type or any other class
					// throws.
					if (dataType == null || 
						(dataType.TypeClass != UaBase.GenericDataTypeClass.Structure &&
						 dataType.TypeClass != UaBase.GenericDataTypeClass.StructureWithOptionalFields &&
						 dataType.TypeClass != UaBase.GenericDataTypeClass.Union))
					{
						throw new UaBase.StatusException(UaBase.StatusCodes.BadDecodingError, "The type cannot be mapped to a known structure.");
					}
					
					UaBase.GenericStructureDataType instanceType = (UaBase.GenericStructureDataType)dataType;
					// Setting the encoding id on the type ties the decoded object to the TypeId
					// the value arrived with.
					instanceType.BinaryEncodingNodeId = value.TypeId;

					using (UaBase.BinaryDecoder decoder = new UaBase.BinaryDecoder(buffer, UaBase.MessageContext.GlobalContext))
					{
						// Decoding uses the global message context, and the using block disposes
						// the decoder after the read.
						return decoder.ReadGenericEncodeable(null, instanceType);
					}
				}
				else if (description.Dictionary.TypeSystemId == UaBase.ObjectIds.XmlSchema_TypeSystem)
				{
					UaBase.XmlString xml = value.Body as UaBase.XmlString;

					if (xml == null)
					{
						throw new UaBase.StatusException(UaBase.StatusCodes.BadDecodingError, "Cannot decode am XML value which is not a XmlElement.");
					}

					UaBase.GenericDataType dataType = null;

					if (description.Dictionary.Schema is System.Xml.Schema.XmlSchema)
					{
						UaBase.XmlSchemaBuilder builder = new UaBase.XmlSchemaBuilder();
						// As in the binary branch, referenced types from other namespaces are
						// fetched before the type is built.
						HashSet<XmlQualifiedName> unknownTypes = builder.SetDictionary((System.Xml.Schema.XmlSchema)description.Dictionary.Schema);

						if (unknownTypes.Count > 0)
						{
							Dictionary<string, DataTypeDictionaryIdentity> dictionaries = GetAvailableDictionaries(UaBase.ObjectIds.XmlSchema_TypeSystem);
							FetchUnknownTypes(builder, dictionaries, unknownTypes);
						}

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
					// The XML counterpart of BinaryEncodingNodeId, set from the value's TypeId.
					instanceType.XmlEncodingNodeId = value.TypeId;

					// The XmlString is cast to XmlElement for the XML decoder.
					using (UaBase.XmlDecoder decoder = new UaBase.XmlDecoder((System.Xml.XmlElement)xml, UaBase.MessageContext.GlobalContext))
					{
						return decoder.ReadGenericEncodeable(null, instanceType);
					}
				}

				// Reached for any type system other than OPC Binary and XML Schema.
				throw new UaBase.StatusException(UaBase.StatusCodes.BadDecodingError, "TypeSystem is not supported.");
			}
			finally 
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.Parse");
				}
			}
		}
		#endregion
	}
}
