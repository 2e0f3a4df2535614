using System;
using System.Text;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A class that that encapsulates an opaque object that is used to address a node.
	/// </summary>
	[DataContract(Namespace = Namespaces.OpcUaXsd)]
	public class ExpandedNodeId : IComparable, IFormattable, ICloneable 
	{
		/// <summary>
		/// An empty expanded node id.
		/// </summary>
		public new static readonly ExpandedNodeId Null = new ExpandedNodeId();

		const string s_HexDigits = "0123456789ABCDEF";

#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		internal ExpandedNodeId()
		{
		}
		#region Public constructors passing no ServerIndex

		/// <summary>
		/// Initializes the expanded node from a numeric identifier.
		/// </summary>
		/// <param name="identifier">The unsigned integer identifier for the id.</param>
		/// <param name="namespaceIndex">The index for the namespace.</param>
		public ExpandedNodeId(uint identifier, ushort namespaceIndex) : this(IdType.Numeric, identifier, namespaceIndex, 0)
		{
		}

		/// <summary>
		/// Initializes the expanded node from a numeric identifier.
		/// </summary>
		/// <param name="identifier">The unsigned integer identifier for the id.</param>
		/// <param name="namespaceUri">The namespace uri.</param>
		public ExpandedNodeId(uint identifier, string namespaceUri) : this(IdType.Numeric, identifier, namespaceUri, 0)
		{
		}

		/// <summary>
		/// Initializes the expanded node from a numeric identifier.
		/// </summary>
		/// <param name="identifier">The unsigned integer identifier for the id.</param>
		/// <param name="namespaceIndex">Index of the namespace.</param>
		/// <param name="serverIndex">Index of the server.</param>
		public ExpandedNodeId(uint identifier, ushort namespaceIndex, uint serverIndex) : this(IdType.Numeric, identifier, namespaceIndex, serverIndex)
		{
		}

		/// <summary>
		/// Initializes the expanded node from a numeric identifier.
		/// </summary>
		/// <param name="identifier">The unsigned integer identifier for the id.</param>
		/// <param name="namespaceUri">The namespace uri.</param>
		/// <param name="serverIndex">Index of the server.</param>
		public ExpandedNodeId(uint identifier, string namespaceUri, uint serverIndex) : this(IdType.Numeric, identifier, namespaceUri, serverIndex)
		{
		}

		/// <summary>
		/// Initializes the expanded node from a string identifier.
		/// </summary>
		/// <param name="identifier">The string identifier for the id.</param>
		/// <param name="namespaceIndex">The index for the namespace.</param>
		/// <exception cref="ArgumentNullException">If <see cref="identifier"></see> is null or empty.</exception>
		public ExpandedNodeId(string identifier, ushort namespaceIndex) : this(IdType.String, identifier, namespaceIndex, 0)
		{
		}

		/// <summary>
		/// Initializes the expanded node from a string identifier.
		/// </summary>
		/// <param name="identifier">The string identifier for the id.</param>
		/// <param name="namespaceUri">The namespace uri.</param>
		/// <exception cref="ArgumentNullException">If <see cref="identifier"></see> is null or empty.</exception>
		public ExpandedNodeId(string identifier, string namespaceUri) : this(IdType.String, identifier, namespaceUri, 0)
		{
		}

		/// <summary>
		/// Initializes the expanded node from a string identifier.
		/// </summary>
		/// <param name="identifier">The string identifier for the id.</param>
		/// <param name="namespaceIndex">Index of the namespace.</param>
		/// <param name="serverIndex">Index of the server.</param>
		/// <exception cref="ArgumentNullException">If <see cref="identifier"></see> is null or empty.</exception>
		public ExpandedNodeId(string identifier, ushort namespaceIndex, uint serverIndex) : this(IdType.String, identifier, namespaceIndex, serverIndex)
		{
		}

		/// <summary>
		/// Initializes the expanded node from a string identifier.
		/// </summary>
		/// <param name="identifier">The string identifier for the id.</param>
		/// <param name="namespaceUri">The namespace uri.</param>
		/// <param name="serverIndex">Index of the server.</param>
		/// <exception cref="ArgumentNullException">If <see cref="identifier"></see> is null or empty.</exception>
		public ExpandedNodeId(string identifier, string namespaceUri, uint serverIndex) : this(IdType.String, identifier, namespaceUri, serverIndex)
		{
		}

		/// <summary>
		/// Initializes the expanded node from a guid identifier.
		/// </summary>
		/// <param name="identifier">The guid identifier for the id.</param>
		/// <param name="namespaceIndex">The index for the namespace.</param>
		public ExpandedNodeId(Guid identifier, ushort namespaceIndex) : this(IdType.Guid, identifier, namespaceIndex, 0)
		{
		}

		/// <summary>
		/// Initializes the expanded node from a guid identifier.
		/// </summary>
		/// <param name="identifier">The guid identifier for the id.</param>
		/// <param name="namespaceUri">The namespace uri.</param>
		public ExpandedNodeId(Guid identifier, string namespaceUri) : this(IdType.Guid, identifier, namespaceUri, 0)
		{
		}

		/// <summary>
		/// Initializes the expanded node from a guid identifier.
		/// </summary>
		/// <param name="identifier">The guid identifier for the id.</param>
		/// <param name="namespaceIndex">Index of the namespace.</param>
		/// <param name="serverIndex">Index of the server.</param>
		public ExpandedNodeId(Guid identifier, ushort namespaceIndex, uint serverIndex) : this(IdType.Guid, identifier, namespaceIndex, serverIndex)
		{
		}

		/// <summary>
		/// Initializes the expanded node from a guid identifier.
		/// </summary>
		/// <param name="identifier">The guid identifier for the id.</param>
		/// <param name="namespaceUri">The namespace uri.</param>
		/// <param name="serverIndex">Index of the server.</param>
		public ExpandedNodeId(Guid identifier, string namespaceUri, uint serverIndex) : this(IdType.Guid, identifier, namespaceUri, serverIndex)
		{
		}

		/// <summary>
		/// Initializes the expanded node from a opaque identifier.
		/// </summary>
		/// <param name="identifier">The opaque identifier for the id.</param>
		/// <param name="namespaceIndex">The index for the namespace.</param>
		/// <exception cref="ArgumentNullException">If <see cref="identifier"></see> is null or empty.</exception>
		public ExpandedNodeId(byte[] identifier, ushort namespaceIndex) : this(IdType.Opaque, identifier, namespaceIndex, 0)
		{
		}

		/// <summary>
		/// Initializes the expanded node from a opaque identifier.
		/// </summary>
		/// <param name="identifier">The opaque identifier for the id.</param>
		/// <param name="namespaceUri">The namespace uri.</param>
		/// <exception cref="ArgumentNullException">If <see cref="identifier"></see> is null or empty.</exception>
		public ExpandedNodeId(byte[] identifier, string namespaceUri) : this(IdType.Opaque, identifier, namespaceUri, 0)
		{
		}

		/// <summary>
		/// Initializes the expanded node from a opaque identifier.
		/// </summary>
		/// <param name="identifier">The opaque identifier for the id.</param>
		/// <param name="namespaceIndex">Index of the namespace.</param>
		/// <param name="serverIndex">Index of the server.</param>
		/// <exception cref="ArgumentNullException">If <see cref="identifier"></see> is null or empty.</exception>
		public ExpandedNodeId(byte[] identifier, ushort namespaceIndex, uint serverIndex) : this(IdType.Opaque, identifier, namespaceIndex, serverIndex)
		{
		}

		/// <summary>
		/// Initializes the expanded node from a opaque identifier.
		/// </summary>
		/// <param name="identifier">The opaque identifier for the id.</param>
		/// <param name="namespaceUri">The namespace uri.</param>
		/// <param name="serverIndex">Index of the server.</param>
		/// <exception cref="ArgumentNullException">If <see cref="identifier"></see> is null or empty.</exception>
		public ExpandedNodeId(byte[] identifier, string namespaceUri, uint serverIndex) : this(IdType.Opaque, identifier, namespaceUri, serverIndex)
		{
		}

		/// <summary>
		/// Initializes the expanded node from a unspecified identifier.
		/// </summary>
		/// <param name="idType">Indicates what type of identifier was passed.</param>
		/// <param name="identifier">The unknown identifier for the id.</param>
		/// <param name="namespaceIndex">The index for the namespace.</param>
		/// <exception cref="ArgumentNullException">If <see cref="identifier"></see> is null or empty.</exception>
		public ExpandedNodeId(IdType idType, object identifier, ushort namespaceIndex) : this(idType, identifier, namespaceIndex, 0)
		{
		}

		/// <summary>
		/// Initializes the expanded node from a unspecified identifier.
		/// </summary>
		/// <param name="idType">Indicates what type of identifier was passed.</param>
		/// <param name="identifier">The unknown identifier for the id.</param>
		/// <param name="namespaceUri">The namespace uri.</param>
		/// <exception cref="ArgumentNullException">If <see cref="identifier"></see> is null or empty.</exception>
		public ExpandedNodeId(IdType idType, object identifier, string namespaceUri) : this(idType, identifier, namespaceUri, 0)
		{
		}

		/// <summary>
		/// Initializes the expanded node from a unspecified identifier.
		/// </summary>
		/// <param name="idType">Indicates what type of identifier was passed.</param>
		/// <param name="identifier">The unknown identifier for the id.</param>
		/// <param name="namespaceUri">The namespace uri.</param>
		/// <param name="serverIndex">Index of the server.</param>
		/// <exception cref="ArgumentNullException">If <see cref="identifier"></see> is null or empty.</exception>
		public ExpandedNodeId(IdType idType, object identifier, string namespaceUri, uint serverIndex)
		{
			ServerIndex    = serverIndex;
			NamespaceUri   = namespaceUri;
			IdType         = idType;
			// With a namespace URI the index passed to ToIdentifier is 1 when the URI is set and 0
			// otherwise, because NamespaceIndex is never assigned here and stays 0; the URI alone
			// identifies the namespace.
			Identifier     = NodeId.ToIdentifier(idType, identifier, String.IsNullOrEmpty(namespaceUri) ? (ushort)0 : (ushort)1);

			UpdateCache();
		}
		
		#endregion

		#region Public constructors passing ServerIndex
		/// <summary>
		/// Initializes the expanded node from a unspecified identifier.
		/// </summary>
		/// <param name="idType">Indicates what type of identifier was passed.</param>
		/// <param name="identifier">The unknown identifier for the id.</param>
		/// <param name="namespaceIndex">The index for the namespace.</param>
		/// <param name="serverIndex">Index of the server.</param>
		/// <exception cref="ArgumentNullException">If <see cref="identifier"></see> is null or empty.</exception>
		public ExpandedNodeId(IdType idType, object identifier, ushort namespaceIndex, uint serverIndex)
		{
			ServerIndex    = serverIndex;
			NamespaceIndex = namespaceIndex;
			IdType         = idType;
			Identifier     = NodeId.ToIdentifier(idType, identifier, namespaceIndex);

			UpdateCache();
		}

		#endregion
		#endregion
		
		/// <summary>
		/// Refreshes any cached properties if required.
		/// </summary>
		internal void UpdateCache()
		{
		}

		/// <summary>
		/// Gets or sets the ServerIndex property.
		/// </summary>
		/// <value>The server index.</value>
		public uint ServerIndex { get; internal set; }

		/// <summary>
		/// Gets or sets the namespace uri.
		/// </summary>
		/// <value>The full namespace identifier.</value>
		public string NamespaceUri { get; internal set; }

		/// <summary>
		/// Gets or sets the short index of the namespace.
		/// </summary>
		/// <value>The index of the namespace table.</value>
		public ushort NamespaceIndex { get; internal set; }

		/// <summary>
		/// Gets IdType property.
		/// </summary>
		/// <value>The type of the id.</value>
		public IdType IdType { get; internal set; }

		/// <summary>
		/// Gets Identifier property.
		/// </summary>
		/// <value>The identifier.</value>
		public object Identifier { get; internal set; }

		/// <summary>
		/// Whether the ExpandedNodeId is absolute
		/// </summary>
		public bool IsAbsolute
		{
			get
			{
				// An id counts as absolute when it names another server or carries its namespace
				// by URI rather than by local index; either way it cannot be resolved against the
				// local namespace table alone.
				return ServerIndex > 0 || !String.IsNullOrEmpty(NamespaceUri);
			}
		}

		/// <summary>
		/// Creates a new copy of the node id.
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			//there is currently no need for a deep copy as there is no way to change 
			// the values in the structure.
			return this;
		}

		/// <summary>
		/// Determines whether the specified Object instances are the same instance.
		/// </summary>
		/// <param name="value1">The value1 to compare.</param>
		/// <param name="value2">The value2 to compare to value1.</param>
		/// <returns></returns>
		public static new bool Equals(object value1, object value2)
		{
			if (value1 == null)
			{
				if (value2 == null)
				{
					return true;
				}

				// When only value1 is null, equality is delegated to value2, so an instance that
				// NodeId.IsNull considers null compares equal to a null reference.
				return value2.Equals(value1);
			}
			
			return value1.Equals(value2);
		}

		/// <summary>
		/// Determines whether the specified Object is equal to the current Object.
		/// </summary>
		/// <param name="obj">The object to compare.</param>
		/// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
		public override bool Equals(object obj)
		{
			try
			{
				// object has to be the same.
				if (Object.ReferenceEquals(obj, this))
				{
					return true;
				}
				
				// check for null.
				if (Object.ReferenceEquals(obj, null))
				{
					// A null reference equals this id when the id itself is a null id, which keeps
					// == Null and == null consistent.
					return NodeId.IsNull(this);
				}

				// check for expanded ids.
				ExpandedNodeId nodeId = obj as ExpandedNodeId;

				// check for local ids.
				if (Object.ReferenceEquals(nodeId, null))
				{                    
					NodeId localId = obj as NodeId;

					if (!Object.ReferenceEquals(localId, null))
					{   
						// A local NodeId has no server index or URI, so an absolute expanded id
						// can never equal one.
						if (ServerIndex > 0 || !String.IsNullOrEmpty(NamespaceUri))
						{
							return false;
						}

						return NodeId.AreIdentifiersEqual(NamespaceIndex, IdType, Identifier, localId.NamespaceIndex, localId.IdType, localId.Identifier, true);
					}

					return false;
				}

				// check for same server.
				if (ServerIndex != nodeId.ServerIndex || NamespaceUri != nodeId.NamespaceUri)
				{
					return false;
				}

				return NodeId.AreIdentifiersEqual(
					NamespaceIndex,
					IdType, 
					Identifier, 
					nodeId.NamespaceIndex, 
					nodeId.IdType, 
					nodeId.Identifier,
					ServerIndex == 0 && String.IsNullOrEmpty(NamespaceUri));
			}
			catch (Exception e)
			{
                // Equals must not throw when called from collections or operators, so any failure
                // is logged and treated as not equal.
                TraceBase<TraceStackModuleInfo>.Warning(e, "Unexpected exception in ExtensionObjectId.Equals: {0} == {1}", new object[] { ToString(), obj != null ? obj.ToString() : null });
				return false;
			}
		}

		/// <summary>
		/// Returns the hash code.
		/// </summary>
		/// <returns></returns>
		/// <remarks>
		/// Calculates a hash like Java does or tries to. Hash=s[0]*31^(n-1) + s[1]*31^(n-2) + ... + s[n-1]
		/// where s[i] is the ith integer and n is the length of the source array.
		/// </remarks>
		public override int GetHashCode()
		{
			// Equal ids must hash equally: a URI-based id hashes the URI, and an index-based id
			// hashes the index, mirroring how Equals compares them.
			int hash = Identifier != null ? (int)IdType : 0;

			if (String.IsNullOrEmpty(NamespaceUri))
			{
				hash ^= NamespaceIndex;
			}
			else
			{
				hash ^= NamespaceUri.GetHashCode();
			}

			if (Identifier != null)
			{
				if (IdType == IdType.Opaque)
				{
					byte[] buffer = (byte[])Identifier;

					if (buffer.Length > 0)
					{
						hash ^= buffer.Length.GetHashCode();

						// calculate hash the way Java does.
						for (int ii = 0; ii < 32 && ii < buffer.Length; ii++)
						{
							hash += (int)buffer[ii];
							hash <<= 1;
						}
					}
				}
				else
				{
					hash ^= Identifier.GetHashCode();
				}
			}

			return hash;
		}

		/// <summary>
		/// Compares the object to another object of the same type
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		/// <exception cref="ArgumentException">When the object to compare is not the same type as this instance</exception>
		public int CompareTo(object obj)
		{
			if (obj == null) 
			{
				return 1;
			}

			if (Object.ReferenceEquals(obj, this)) 
			{
				return 0;
			}
			
			// check if compared to a nodeId
			NodeId nodeId = obj as NodeId;
			if (!Object.ReferenceEquals(nodeId, null))
			{
				// Any id on another server sorts after every local NodeId.
				if (ServerIndex > 0)
				{
					return 1;
				}

				// check that the structures are of the same type.
				if (NamespaceIndex != nodeId.NamespaceIndex)
				{
					// Both indexes are ushort, so the difference fits in an int without overflow,
					// for example 2 - 5 = -3.
					return NamespaceIndex - nodeId.NamespaceIndex;
				}

				// NodeIds are always in the local server.
				if (!String.IsNullOrEmpty(NamespaceUri))
				{
					// A URI-based id sorts after a local NodeId with the same index.
					return 1;
				}

				return NodeId.CompareTo(NamespaceIndex, nodeId.NamespaceIndex, IdType, nodeId.IdType, Identifier, nodeId.Identifier);
			}
			
			// check if compared to an expanded node id.
			ExpandedNodeId expandedNodeId = obj as ExpandedNodeId;
			
			if (!Object.ReferenceEquals(expandedNodeId, null))
			{
				// check that the structures are of the same type.
				if (ServerIndex != expandedNodeId.ServerIndex)
				{
					return ServerIndex.CompareTo(expandedNodeId.ServerIndex);
				}

				if (NamespaceIndex != expandedNodeId.NamespaceIndex)
				{
					// When the indexes differ, a URI-based id sorts after an index-based one; only
					// two index-based ids are ordered by index.
					bool serverIsInternal1 = String.IsNullOrEmpty(NamespaceUri);
					bool serverIsInternal2 = String.IsNullOrEmpty(expandedNodeId.NamespaceUri);

					if (!serverIsInternal1)
					{
						return 1;
					}
						
					if (!serverIsInternal2)
					{
						return -1;
					}

					return NamespaceIndex - expandedNodeId.NamespaceIndex;
				}
				
				if (NamespaceUri != expandedNodeId.NamespaceUri)
				{
					bool nameSpaceIsEmpty1 = String.IsNullOrEmpty(NamespaceUri);
					bool nameSpaceIsEmpty2 = String.IsNullOrEmpty(expandedNodeId.NamespaceUri);

					// At this point at least one URI is set, because the two URIs differ.
					if (nameSpaceIsEmpty1 || nameSpaceIsEmpty2)
					{
						if (!nameSpaceIsEmpty1)
						{
							return 1;
						}
						
						if (!nameSpaceIsEmpty2)
						{
							return -1;
						}

						return 0;
					}
						
					// Ordinal comparison keeps the ordering independent of culture.
					return String.CompareOrdinal(NamespaceUri, expandedNodeId.NamespaceUri);
				}

				return NodeId.CompareTo(NamespaceIndex, expandedNodeId.NamespaceIndex, IdType, expandedNodeId.IdType, Identifier, expandedNodeId.Identifier);
			}
			
			// structures are of differnt types.
			throw new ArgumentException("obj is not the same type as this instance.");
		}

		/// Returns a text representation of the object.
		public override string ToString()
		{
			return this.Format();
		}
		
		/// <summary>
		/// Returns a text representation of the object.
		/// </summary>
		/// <param name="format">The format.</param>
		/// <param name="formatProvider">The format provider.</param>
		/// <returns></returns>
		/// <remarks>
		/// From IFormattable Interface.
		/// </remarks>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			// Only the default format is supported; any format specifier throws FormatException.
			if (!String.IsNullOrEmpty(format))
			{
				throw new FormatException();
			}

			return this.Format();
		}
		
		/// <summary>
		/// Returns a parsable representation of the id.
		/// </summary>
		public string Format()
		{
			StringBuilder buffer = new StringBuilder();
			Format(buffer);
			return buffer.ToString();
		}

		/// <summary>
		/// Returns a parsable representation of the id.
		/// </summary>
		public void Format(StringBuilder buffer)
		{
			Format(buffer, Identifier, IdType, NamespaceIndex, NamespaceUri, ServerIndex);
		}
		/// <summary>
		/// Returns a parsable representation of the id.
		/// </summary>
		public static void Format(
			StringBuilder buffer,
			object        identifier,
			IdType        identifierType,
			ushort        namespaceIndex,
			string        namespaceUri,
			uint          serverIndex)
		{
			// The text layout is "svr=N;nsu=URI;" followed by the NodeId text, and each prefix
			// appears only when it is non-default. For example, server 2 with URI "a;b" formats as
			// "svr=2;nsu=a%3Bb;" followed by the id.
			if (serverIndex != 0)
			{
				buffer.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "svr={0};", serverIndex);
			}

			if (!String.IsNullOrEmpty(namespaceUri))
			{
				buffer.Append("nsu=");

				for (int ii = 0; ii < namespaceUri.Length; ii++)
				{
					char ch = namespaceUri[ii];

					// escape any special characters.
					if (ch == '%' || ch == ';')
					{
						buffer.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "%{0:X2}", Convert.ToInt16(ch));
						continue;
					}

					buffer.Append(ch);
				}

				buffer.Append(";");
			}

			NodeId.Format(buffer, identifier, identifierType, namespaceIndex);
		}
		/// <summary>
		/// Parses the specified text.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <returns></returns>
		public static ExpandedNodeId Parse(string text)
		{
			uint serverIndex = 0;
			string namespaceUri = null;

			try
			{
				// check for null id.
				if (String.IsNullOrEmpty(text))
				{
					// Null or empty text yields the shared Null instance, not a new object.
					return ExpandedNodeId.Null;
				}

				// Prefixes are accepted only in the order that Format writes them: svr= before
				// nsu=.
				if (text.StartsWith("svr=", StringComparison.Ordinal))
				{
					int index = text.IndexOf(';');
					
					if (index == -1)
					{
                        throw new FormatException("Invalid server index.");
					}

					// A non-numeric server index or one outside the uint range throws here and is
					// rewrapped below as a FormatException.
					serverIndex = Convert.ToUInt32(text.Substring(4, index-4), System.Globalization.CultureInfo.InvariantCulture);
					text = text.Substring(index+1);
				}

				if (text.StartsWith("nsu=", StringComparison.Ordinal))
				{
					int index = text.IndexOf(';');
					
					if (index == -1)
					{
						throw new FormatException("Invalid namespace uri.");
					}
						
					StringBuilder buffer = new StringBuilder();
					// Only the characters between "nsu=" and the first ';' are unescaped. The URI
					// cannot itself contain a raw ';' because Format escapes it.
					UnescapeUri(text, 4, index, buffer);
					namespaceUri = buffer.ToString();

					text = text.Substring(index+1);
				}
			}
			catch (Exception e)
			{
				throw new FormatException("String is not a valid ExpandedNodeId: " + text, e);
			}

			// NodeId.Parse runs outside the try, so its exceptions reach the caller without being
			// wrapped.
			NodeId nodeId = NodeId.Parse(text);

			if (!String.IsNullOrEmpty(namespaceUri))
			{
				return new ExpandedNodeId(nodeId.IdType, nodeId.Identifier, namespaceUri, serverIndex);
			}

			return new ExpandedNodeId(nodeId.IdType, nodeId.Identifier, nodeId.NamespaceIndex, serverIndex);
		}

		/// <summary>
		/// Parses the string and substitutes the namespace index using a translate table.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="currentNamespaces">The current namespaces.</param>
		/// <param name="targetNamespaces">The target namespaces.</param>
		/// <returns></returns>
		public static ExpandedNodeId Parse(string text, NamespaceTable currentNamespaces, NamespaceTable targetNamespaces)
		{
			ExpandedNodeId nodeId = ExpandedNodeId.Parse(text);

			// Namespace 0 is not translated, and a URI that is absent from the current table
			// leaves the id unchanged and still URI-based.
			int index = nodeId.NamespaceIndex;

			if (!String.IsNullOrEmpty(nodeId.NamespaceUri))
			{
				index = currentNamespaces.IndexOf(nodeId.NamespaceUri);
				if (index < 0)
				{
					return nodeId;
				}
			}

			if (index != 0)
			{
				// lookup the index for the target namespace.
				index = currentNamespaces.TranslateIndex(index, targetNamespaces);

				if (index < 0)
				{
					throw new StatusException(StatusCodes.BadNodeIdUnknown, "Cannot find matching namespace index in target table.");
				}

				// After translation the id is index-based in the target table, so the URI is
				// cleared to keep it from overriding the new index.
				nodeId.NamespaceIndex = (ushort)index;
				nodeId.NamespaceUri = null;
			}

			return nodeId;
		}

		#region Public Methods
		/// <summary>
		/// Converts the node id to a local node id.
		/// </summary>
		/// <param name="namespaceUris">The namespace uris.</param>
		public NodeId ToNodeId(System.Collections.Generic.IList<string> namespaceUris)
		{
			return ToNodeId(this, namespaceUris);
		}

		/// <summary>
		/// Converts the node id to a local node id.
		/// </summary>
		public static NodeId ToNodeId(ExpandedNodeId nodeId, System.Collections.Generic.IList<string> namespaceUris)
		{
			if (NodeId.IsNull(nodeId))
			{
				return NodeId.Null;
			}

			// nothing further to do if there is no namespace uri.
			if (String.IsNullOrEmpty(nodeId.NamespaceUri))
			{
				// Without a URI the index is taken as it stands, and the server index is dropped
				// in the conversion.
				return new NodeId(nodeId.IdType, nodeId.Identifier, nodeId.NamespaceIndex);
			}
			
			if (namespaceUris == null)
			{
				throw new StatusException(StatusCodes.BadNodeIdUnknown, "Cannot lookup index without a namespace table.");
			}
				
			// The position in the list becomes the namespace index; an index above 65535 would
			// wrap in the ushort cast below.
			int index = namespaceUris.IndexOf(nodeId.NamespaceUri);

			if (index < 0)
			{
				throw new StatusException(StatusCodes.BadNodeIdUnknown, "Cannot find index for NamespaceUri.");
			}
			
			return new NodeId(nodeId.IdType, nodeId.Identifier, (ushort)index);
		}
		
		/// <summary>
		/// Converts the node id to a local node id.
		/// </summary>
		internal static NodeId ToNodeId(
			ExpandedNodeId                     nodeId, 
			System.Collections.Generic.IList<string> namespaceUris, 
			int                                index)
		{
			if (NodeId.IsNull(nodeId))
			{
				return NodeId.Null;
			}
	
			return ToNodeId(nodeId, namespaceUris);
		}
		#endregion

		#region Operators
		/// <summary>
		/// Determines whether the second object is equal to the first one.
		/// </summary>
		public static bool operator==(ExpandedNodeId node1, ExpandedNodeId node2)
		{
			return ExpandedNodeId.Equals(node1, node2);
		}
		
		/// <summary>
		/// Determines whether the second object is not equal to the first one.
		/// </summary>
		public static bool operator!=(ExpandedNodeId node1, ExpandedNodeId node2)
		{
			return !ExpandedNodeId.Equals(node1, node2);
		}
		#endregion

		#region Private Members
		/// <summary>
		/// Used for the text serialization of the node id.
		/// </summary>
		[DataMember(Name="Identifier", Order=1)]
		internal string IdentifierText
		{
			get { return this.Format(); }
			// The deserialized text is parsed into a temporary id and its fields are copied onto
			// this instance, because the serializer calls the setter on an object it has already
			// created.
			set { ExpandedNodeId nodeId = ExpandedNodeId.Parse(value); ServerIndex = nodeId.ServerIndex; NamespaceUri = nodeId.NamespaceUri; NamespaceIndex = nodeId.NamespaceIndex; IdType = nodeId.IdType; Identifier = nodeId.Identifier; }
		}

		/// <summary>
		/// Unescapes a uri.
		/// </summary>
		internal static void UnescapeUri(string text, int start, int index, StringBuilder buffer)
		{
			for (int ii = start; ii < index; ii++)
			{
				char ch = text[ii];

				if (ch == '%')
				{
					// An escape needs two hex digits before the end index, for example "%3B"
					// occupies ii, ii+1 and ii+2.
					if (ii + 2 >= index)
					{
						throw new StatusException(StatusCodes.BadNodeIdUnknown, "Invalid escaped character in namespace uri.");
					}

					ushort msn = 0;
					// IndexOf returns -1 for a non-hex character, which becomes 0xFFFF after the
					// cast to ushort, hence the checks against that value.
					ushort lsn = (ushort)s_HexDigits.IndexOf(Char.ToUpperInvariant(text[++ii]));
					
					if (lsn == 0xFFFF)
					{
						throw new StatusException(StatusCodes.BadNodeIdUnknown, "Invalid escaped character in namespace uri.");
					}

					// The first digit is the high nibble, for example "%3B" gives (3<<4)+11 = 59,
					// which is ';'.
					msn = (ushort)((msn + lsn) << 4);

					lsn = (ushort)s_HexDigits.IndexOf(Char.ToUpperInvariant(text[++ii]));
					
					if (lsn == 0xFFFF)
					{
						throw new StatusException(StatusCodes.BadNodeIdUnknown, "Invalid escaped character in namespace uri.");
					}

					char value = Convert.ToChar((ushort)(msn + lsn));

					buffer.Append(value);
				}
				else
				{
					buffer.Append(ch);
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// A collection of ExpandedNodeId objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfExpandedNodeId", Namespace = Namespaces.OpcUaXsd, ItemName = "ExpandedNodeId")]
	public class ExpandedNodeIdCollection : System.Collections.Generic.List<ExpandedNodeId>, ICloneable
	{
		#region Public Methods
		/// <summary>
		/// Initializes the collection.
		/// </summary>
		public ExpandedNodeIdCollection()
		{
		}

		/// <summary>
		/// Initializes the collection from another collection.
		/// </summary>
		/// <param name="values">The values to add to the collection.</param>
		public ExpandedNodeIdCollection(System.Collections.Generic.IEnumerable<ExpandedNodeId> values) : base(values)
		{
		}

		/// <summary>
        /// Initializes the collection with a specified capacity.
		/// </summary>
		/// <param name="capacity">The capacity.</param>
		public ExpandedNodeIdCollection(int capacity) : base(capacity)
		{
		}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator ExpandedNodeIdCollection(ExpandedNodeId[] values)
		{
			if (values != null) 
			{
				return new ExpandedNodeIdCollection(values);
			}
			
			return new ExpandedNodeIdCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator ExpandedNodeId[](ExpandedNodeIdCollection values)
		{
			if (values != null) 
			{
				return values.ToArray();
			}
			
			return new ExpandedNodeId[0];
		}
		
		/// <summary>
		/// Makes a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			// The collection is copied, but its elements are shared; this is enough only because
			// ExpandedNodeId.Clone returns the same instance.
			return new ExpandedNodeIdCollection(this);
		}
		#endregion
	}
}
