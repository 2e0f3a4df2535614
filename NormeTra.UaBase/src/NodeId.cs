using System;
using System.Buffers;
using System.Buffers.Text;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Identifies a current or potential node in the address space in a server.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class NodeId : IComparable, IFormattable, ICloneable
    {
        #region Constructors, Destructor, Initialization

        /// <summary>
        /// Initializes a null node id.
        /// </summary>
        internal NodeId()
        {
            // The null node id is namespace 0 with no identifier; IsNull tests exactly this shape,
            // so the numeric type here is only a default.
            NamespaceIndex = 0;
            IdType = IdType.Numeric;
            Identifier = null;
        }

        /// <param name="id">The numeric identifier.</param>
        /// <param name="namespaceIndex">Index of the namespace.</param>
        public NodeId(uint id, ushort namespaceIndex)
        {
            NamespaceIndex = namespaceIndex;
            IdType = IdType.Numeric;

            // Only namespace 0 with id 0 collapses to a null identifier; in any other namespace a
            // zero id is kept, so "ns=2;i=0" stays distinct from the null id.
            if (namespaceIndex == 0 && id == 0)
            {
                Identifier = null;
            }
            else
            {
                Identifier = id;
            }

            UpdateCache();
        }

        /// <summary>
        /// Initializes the node with a numeric id.
        /// Sets the type to IdType.Numeric.
        /// </summary>
        /// <param name="id">The numeric identifier.</param>
        public NodeId(uint id)
        {
            NamespaceIndex = 0;
            IdType = IdType.Numeric;

            // Namespace is 0 here, so id 0 always yields the null node id.
            if (id == 0)
            {
                Identifier = null;
            }
            else
            {
                Identifier = id;
            }

            UpdateCache();
        }

        /// <param name="id">The string identifier.</param>
        /// <param name="namespaceIndex">Index of the namespace.</param>
        public NodeId(string id, ushort namespaceIndex)
        {
            NamespaceIndex = namespaceIndex;
            IdType = IdType.String;

            // An empty or null string collapses to null only in namespace 0; elsewhere the string
            // is stored as given, even when null.
            if (namespaceIndex == 0 && String.IsNullOrEmpty(id))
            {
                Identifier = null;
            }
            else
            {
                Identifier = id;
            }

            UpdateCache();
        }

        /// <param name="id">The Guid identifier.</param>
        /// <param name="namespaceIndex">Index of the namespace.</param>
        public NodeId(Guid id, ushort namespaceIndex)
        {
            NamespaceIndex = namespaceIndex;
            IdType = IdType.Guid;

            // Guid.Empty in namespace 0 becomes the null node id, while in another namespace it
            // remains a real identifier.
            if (namespaceIndex == 0 && id == Guid.Empty)
            {
                Identifier = null;
            }
            else
            {
                Identifier = id;
            }

            UpdateCache();
        }

        /// <param name="id">The ByteString identifier.</param>
        /// <param name="namespaceIndex">Index of the namespace.</param>
        public NodeId(byte[] id, ushort namespaceIndex)
        {
            NamespaceIndex = namespaceIndex;
            IdType = IdType.Opaque;

            // The array reference is stored without copying, so later changes to the caller's
            // array change this id and its hash.
            if (namespaceIndex == 0 && (id == null || id.Length == 0))
            {
                Identifier = null;
            }
            else
            {
                Identifier = id;
            }

            UpdateCache();
        }

        /// <summary>
        /// Initializes a node from its components.
        /// </summary>
        /// <param name="idType">Type of the ID.</param>
        /// <param name="id">The id object.</param>
        /// <param name="namespaceIndex">Index of the namespace.</param>
        public NodeId(IdType idType, object id, ushort namespaceIndex)
        {
            NamespaceIndex = namespaceIndex;
            IdType = idType;
            // The id object must already match idType, because the casts inside ToIdentifier throw
            // InvalidCastException otherwise, for example a boxed int passed as Numeric.
            Identifier = ToIdentifier(idType, id, namespaceIndex);

            UpdateCache();
        }

        /// <summary>
        /// Initializes a copy of another node id.
        /// </summary>
        /// <param name="value">The node id to copy.</param>
        public NodeId(NodeId value)
        {
            NamespaceIndex = value.NamespaceIndex;
            IdType = value.IdType;
            Identifier = value.Identifier;

            UpdateCache();
        }

        /// <summary>
        /// Converts an id an identifier type to an identifier.
        /// </summary>
        /// <param name="idType">Type of the ID.</param>
        /// <param name="id">The id.</param>
        /// <param name="namespaceIndex">Index of the namespace.</param>
        internal static object ToIdentifier(IdType idType, object id, ushort namespaceIndex)
        {
            // A null id keeps the null-identifier rule for namespace 0; in other namespaces
            // numeric and guid get a zero value, so "ns=3;i=0" survives, while string and opaque
            // stay null.
            if (id == null)
            {
                if (namespaceIndex == 0)
                {
                    return null;
                }

                if (idType == IdType.Numeric)
                {
                    return (uint)0;
                }

                if (idType == IdType.Guid)
                {
                    return Guid.Empty;
                }

                return null;
            }

            if (idType == IdType.Numeric)
            {
                // Unboxing needs an exact uint, so an int or long argument throws.
                uint intId = (uint)id;

                if (namespaceIndex != 0 || intId != 0)
                {
                    return intId;
                }

                return null;
            }

            if (idType == IdType.String)
            {
                string stringId = (string)id;

                if (namespaceIndex != 0 || !String.IsNullOrEmpty(stringId))
                {
                    return stringId;
                }

                return null;
            }

            if (idType == IdType.Guid)
            {
                Guid guidId = (Guid)id;

                if (namespaceIndex != 0 || guidId != Guid.Empty)
                {
                    return guidId;
                }

                return null;
            }

            if (idType == IdType.Opaque)
            {
                byte[] opaqueId = (byte[])id;

                // A null array cannot reach this point, since null ids return above.
                if (namespaceIndex != 0 || opaqueId.Length != 0)
                {
                    return opaqueId;
                }
            }

            // Any IdType value not handled above ends up with a null identifier.
            return null;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The index for a namespace URI. A NamespaceIndex of 0 indicates that the Identifier is a UA-defined identifier.
        /// </summary>
        public ushort NamespaceIndex { get; internal set; }

        /// <summary>
        /// The type for the identifier.
        /// </summary>
        public IdType IdType { get; internal set; }

        /// <summary>
        /// The identifier for the node in the server.
        /// </summary>
        public object Identifier { get; internal set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Updates internal caches; currently there is nothing to update.
        /// </summary>
        internal void UpdateCache()
        {
            // no cache
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// Gets or sets the type, numeric or string identifier for the node in the address space.
        /// </summary>
        [DataMember(Name = "Identifier", Order = 1)]
        internal string IdentifierText
        {
            get => Format();
            set
            {
                // Data-contract deserialization goes through the text form, so a value that Parse
                // rejects fails the whole read with FormatException.
                NodeId nodeId = NodeId.Parse(value);
                NamespaceIndex = nodeId.NamespaceIndex;
                IdType = nodeId.IdType;
                Identifier = nodeId.Identifier;
            }
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Returns this instance.
        /// </summary>
        /// <returns>The same NodeId.</returns>
        public object Clone()
        {
            // This returns the same instance rather than a copy, so clones share mutable state,
            // including an opaque byte array and any later change to NamespaceIndex.
            return this;
        }
        #endregion

        #region Equals
        /// <summary>
        /// Returns true if the node identifiers are equal, even if they have different object types.
        /// </summary>
        /// <param name="value1">The first value.</param>
        /// <param name="value2">The second value.</param>
        public static new bool Equals(object value1, object value2)
        {
            if (value1 == null)
            {
                if (value2 == null)
                {
                    return true;
                }

                // Delegating to value2 lets a null first argument equal a NodeId whose IsNull is
                // true, so null == NodeId.Null holds.
                return value2.Equals(value1);
            }

            return value1.Equals(value2);
        }

        /// <summary>
        /// Returns true if the specified node identifiers are equal. 
        /// </summary>
        /// <param name="namespaceIndex1">The first namespace index.</param>
        /// <param name="idType1">The 1st identifier type.</param>
        /// <param name="value1">The 1st node id identifier.</param>
        /// <param name="namespaceIndex2">The second namespace index.</param>
        /// <param name="idType2">The 2nd identifier type.</param>
        /// <param name="value2">The 2nd node id identifier.</param>
        /// <param name="checkForNulls">Not used.</param>
        internal static bool AreIdentifiersEqual(
            ushort namespaceIndex1,
            IdType idType1,
            object value1,
            ushort namespaceIndex2,
            IdType idType2,
            object value2,
            bool checkForNulls)
        {
            // The namespace is compared first, so ids in different namespaces are never equal,
            // even when both identifiers are null.
            if (namespaceIndex1 != namespaceIndex2)
            {
                return false;
            }

            // Null identifiers are equal whatever their IdType, so a null string id and a null
            // numeric id in the same namespace compare equal.
            if (value1 == null || value2 == null)
            {
                return value1 == null && value2 == null;
            }

            if (idType1 != idType2)
            {
                return false;
            }

            if (idType1 == IdType.Numeric)
            {
                return Object.Equals(value1, value2);
            }

            if (idType1 == IdType.String)
            {
                return Object.Equals(value1, value2);
            }

            if (idType1 == IdType.Guid)
            {
                return Object.Equals(value1, value2);
            }

            // Any type other than numeric, string or guid is treated as opaque; a non-array
            // identifier would throw here and be caught in Equals.
            byte[] array1 = (byte[])value1;
            byte[] array2 = (byte[])value2;

            if (array1.Length != array2.Length)
            {
                return false;
            }

            for (int ii = 0; ii < array1.Length; ii++)
            {
                if (array1[ii] != array2[ii])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true if the node ids are identical.
        /// </summary>
        /// <param name="obj">The object to compare to this instance.</param>
        /// <returns>True if the node ids are identical.</returns>
        public override bool Equals(object obj)
        {
            try
            {
                if (Object.ReferenceEquals(obj, this))
                {
                    return true;
                }

                // nulls always checked.
                if (Object.ReferenceEquals(obj, null))
                {
                    // A null reference equals this id only when this id is itself null.
                    return NodeId.IsNull(this);
                }

                // convert to a node id.
                NodeId nodeId = obj as NodeId;

                if (object.ReferenceEquals(nodeId, null))
                {
                    var expandedId = obj as ExpandedNodeId;

                    if (!object.ReferenceEquals(expandedId, null))
                    {
                        // An expanded id that names a server or a namespace URI can never equal a
                        // plain node id, even when its index matches.
                        if (expandedId.ServerIndex != 0 || !String.IsNullOrEmpty(expandedId.NamespaceUri))
                        {
                            return false;
                        }

                        // compare identifiers.
                        return AreIdentifiersEqual(
                            NamespaceIndex,
                            IdType,
                            Identifier,
                            expandedId.NamespaceIndex,
                            expandedId.IdType,
                            expandedId.Identifier,
                            true);
                    }

                    return false;
                }

                // compare identifiers.
                return AreIdentifiersEqual(
                    NamespaceIndex,
                    IdType,
                    Identifier,
                    nodeId.NamespaceIndex,
                    nodeId.IdType,
                    nodeId.Identifier,
                    true);
            }
            catch (Exception e)
            {
                // Exceptions are logged and reported as unequal, so Equals never throws.
                TraceBase<TraceStackModuleInfo>.Warning(e, "Unexpected exception in ExtensionObjectId.Equals: {0} == {1}", ToString(), obj != null ? obj.ToString() : null);
                return false;
            }
        }

        /// <summary>
        /// Returns the hashcode for the instance.
        /// </summary>
        /// <returns>The hashcode.</returns>
        public override int GetHashCode()
        {
            int hash = 17;
            // IdType is part of the hash only when Identifier is set, since Equals treats two null
            // identifiers of different types as equal.
            hash = hash * 17483 + (Identifier != null ? (int)IdType : 0);
            hash = hash * 17483 + NamespaceIndex;

            if (Identifier != null)
            {
                if (IdType != IdType.Opaque)
                {
                    hash = hash * 17483 + Identifier.GetHashCode();
                }
                else
                {
                    // Opaque ids hash on byte content, which matches the element-wise comparison
                    // in AreIdentifiersEqual.
                    hash = hash * 17483 + ByteString.GetHashCode((byte[])Identifier);
                }
            }

            return hash;
        }
        #endregion

        #region IComparable Members

        /// <summary>
        /// Compares this instance to another.
        /// </summary>
        /// <param name="obj">The object to compare to.</param>
        /// <returns>
        /// Less than zero if this instance is less than the target object.
        /// Zero if the instances are equal.
        /// Greater than zero if this instance is greater than the target object.
        /// </returns>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                // Any instance sorts after a null reference, including NodeId.Null.
                return +1;
            }

            if (Object.ReferenceEquals(obj, this))
            {
                return 0;
            }

            var nodeId = obj as NodeId;

            if (!object.ReferenceEquals(nodeId, null))
            {
                return CompareTo(NamespaceIndex, nodeId.NamespaceIndex, IdType, nodeId.IdType, Identifier, nodeId.Identifier);
            }

            var expandedId = obj as ExpandedNodeId;

            if (!object.ReferenceEquals(expandedId, null))
            {
                // Expanded ids that carry a server index or a URI always sort after this id,
                // whatever their identifier.
                if (expandedId.ServerIndex != 0)
                {
                    return -1;
                }

                // This checks for null rather than empty, unlike Equals, so an empty URI still
                // sorts the expanded id after this one.
                if (expandedId.NamespaceUri != null)
                {
                    return -1;
                }

                return CompareTo(NamespaceIndex, expandedId.NamespaceIndex, IdType, expandedId.IdType, Identifier, expandedId.Identifier);
            }

            return -1;
        }
        #endregion

        #region IFormattable Members
        /// <summary>
        /// Returns the formatted identifier.
        /// </summary>
        /// <returns>The formatted identifier.</returns>
        public override string ToString()
        {
            return Format();
        }

        /// <summary>
        /// Returns the formatted identifier.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="formatProvider">The format provider.</param>
        /// <returns>The formatted identifier.</returns>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (!String.IsNullOrEmpty(format))
            {
                // Only the default format is supported; any non-empty format string throws.
                throw new FormatException();
            }

            return Format();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the formatted node id.
        /// </summary>
        /// <returns>The formatted node id.</returns>
        public string Format()
        {
            var buffer = new StringBuilder();
            Format(buffer);
            return buffer.ToString();
        }

        /// <summary>
        /// Formats the node id.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        public void Format(StringBuilder buffer)
        {
            Format(buffer, Identifier, IdType, NamespaceIndex);
        }

        /// <summary>
        /// Formats the identifier.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="identifier">The identifier.</param>
        /// <param name="identifierType">Type of the identifier.</param>
        /// <param name="namespaceIndex">Index of the namespace.</param>
        public static void Format(
            StringBuilder buffer,
            object identifier,
            IdType identifierType,
            ushort namespaceIndex)
        {
            if (namespaceIndex != 0)
            {
                // The prefix is left out for namespace 0, for example "i=85" and not "ns=0;i=85",
                // and Parse reads both forms back.
                buffer.AppendFormat(CultureInfo.InvariantCulture, "ns={0};", namespaceIndex);
            }

            switch (identifierType)
            {
                case IdType.Numeric: { buffer.Append("i="); break; }
                case IdType.String: { buffer.Append("s="); break; }
                case IdType.Guid: { buffer.Append("g="); break; }
                case IdType.Opaque: { buffer.Append("b="); break; }
            }

            FormatIdentifier(buffer, identifier, identifierType);
        }

        /// <summary>
        /// Parses a string that contains a node identifier.
        /// </summary>
        /// <param name="text">The formatted node identifier.</param>
        /// <returns>The node identifier.</returns>
        public static NodeId Parse(string text)
        {
            try
            {
                if (String.IsNullOrEmpty(text))
                {
                    return NodeId.Null;
                }

                // extract the NamespaceIndex if it is specified.
                ushort namespaceIndex = 0;

                // Only a leading "ns=" is recognised; text of the "nsu=" URI form falls through
                // and fails as an unrecognised type.
                if (text.StartsWith("ns=", StringComparison.Ordinal))
                {
                    int index = text.IndexOf(';');

                    if (index == -1)
                    {
                        throw new FormatException("Invalid namespace index.");
                    }

                    // The part between "ns=" and the first ';' must fit a ushort; for example
                    // "ns=70000;i=1" overflows and is reported as a FormatException.
                    namespaceIndex = Convert.ToUInt16(
                        text.Substring(3, index - 3),
                        CultureInfo.InvariantCulture);

                    text = text.Substring(index + 1);
                }

                // extract the identifier.
                if (text.StartsWith("i=", StringComparison.Ordinal))
                {
                    return new NodeId(
                        Convert.ToUInt32(text.Substring(2), CultureInfo.InvariantCulture),
                        namespaceIndex);
                }

                if (text.StartsWith("s=", StringComparison.Ordinal))
                {
                    // Everything after "s=" is kept as is, semicolons included, so "ns=2;s=a;b"
                    // gives the string "a;b".
                    return new NodeId(text.Substring(2), namespaceIndex);
                }

                if (text.StartsWith("g=", StringComparison.Ordinal))
                {
                    // Guid text is parsed by the Guid constructor, which accepts its standard
                    // layouts.
                    return new NodeId(new Guid(text.Substring(2)), namespaceIndex);
                }

                if (text.StartsWith("b=", StringComparison.Ordinal))
                {
                    return new NodeId(Convert.FromBase64String(text.Substring(2)), namespaceIndex);
                }

                throw new FormatException("Unrecognized identifier type.");
            }
            catch (Exception e)
            {
                // Every failure, including overflow and bad Base64, is wrapped as FormatException
                // carrying the text left after the namespace prefix has been removed.
                throw new FormatException("String is not a valid NodeId: " + text, e);
            }
        }

        /// <summary>
        /// Parses a string that contains a node identifier and maps to a new namespace table.
        /// </summary>
        /// <param name="text">The formatted node identifier.</param>
        /// <param name="currentNamespaces">The current namespaces.</param>
        /// <param name="targetNamespaces">The target namespaces.</param>
        /// <returns>The node identifier.</returns>
        /// <exception cref="StatusException"></exception>
        public static NodeId Parse(string text, NamespaceTable currentNamespaces, NamespaceTable targetNamespaces)
        {
            NodeId nodeId = Parse(text);

            // map to current namespace table.
            int index = nodeId.NamespaceIndex;

            if (index != 0)
            {
                // Namespace 0 is shared by every table and is never translated. A negative result
                // means the URI is missing from the target table.
                index = currentNamespaces.TranslateIndex(index, targetNamespaces);

                if (index < 0)
                {
                    throw new StatusException(
                        StatusCodes.BadNodeIdInvalid,
                        "Cannot find matching namespace index in target table.");
                }

                // The fresh instance from Parse is changed in place, which is why the internal
                // setter is needed.
                nodeId.NamespaceIndex = (ushort)index;
            }

            // return result.
            return nodeId;
        }

        /// <summary>
        /// Defines an explicit conversion from uint to NodeId.
        /// </summary>
        /// <param name="id">The id.</param>
        public static explicit operator NodeId(uint id)
        {
            return new NodeId(id, 0);
        }

        /// <summary>
        /// Defines an implicit conversion from NodeId to ExpandedNodeId.
        /// </summary>
        /// <param name="id">The id.</param>
        public static implicit operator ExpandedNodeId(NodeId id)
        {
            if (id == null)
            {
                return null;
            }

            // The identifier object is passed along without copying, so an opaque array stays
            // shared with the source id.
            return new ExpandedNodeId(id.IdType, id.Identifier, id.NamespaceIndex);
        }

        /// <summary>
        /// Defines an explicit conversion from ExpandedNodeId to NodeId.
        /// </summary>
        /// <param name="id">The id.</param>
        public static explicit operator NodeId(ExpandedNodeId id)
        {
            if (id == null)
            {
                return null;
            }

            // A server index on its own does not block the cast and is silently dropped; only a
            // namespace URI throws.
            if (!String.IsNullOrEmpty(id.NamespaceUri))
            {
                throw new InvalidCastException("Cannot cast an absolute ExpandedNodeId to a NodeId.");
            }

            return new NodeId(id.IdType, id.Identifier, id.NamespaceIndex);
        }

        /// <summary>
        /// Whether the node id is null.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <returns>True if the NodeId is null.</returns>
        public static bool IsNull(NodeId nodeId)
        {
            if (Object.ReferenceEquals(nodeId, null))
            {
                return true;
            }

            // A non-zero namespace is never null, even when its identifier is zero or empty.
            if (nodeId.NamespaceIndex != 0)
            {
                return false;
            }

            return nodeId.Identifier == null;
        }

        /// <summary>
        /// Whether the node id is null.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <returns>True if the ExpandedNodeId is null.</returns>
        public static bool IsNull(ExpandedNodeId nodeId)
        {
            if (Object.ReferenceEquals(nodeId, null))
            {
                return true;
            }

            // Any server index, namespace index or URI makes the expanded id non-null.
            if (nodeId.ServerIndex != 0 || nodeId.NamespaceIndex != 0 || !String.IsNullOrEmpty(nodeId.NamespaceUri))
            {
                return false;
            }

            return nodeId.Identifier == null;
        }

        /// <summary>
        /// Returns an absolute node id.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <param name="namespaceUris">The namespace URIs.</param>
        /// <returns>An absolute ExpandedNodeId.</returns>
        public static ExpandedNodeId ToAbsoluteNodeId(NodeId nodeId, IList<string> namespaceUris)
        {
            if (nodeId == null)
            {
                return null;
            }

            if (nodeId.NamespaceIndex == 0)
            {
                return new ExpandedNodeId(nodeId.IdType, nodeId.Identifier, 0);
            }

            // check for index out of range.
            if (namespaceUris == null || namespaceUris.Count <= nodeId.NamespaceIndex)
            {
                throw new IndexOutOfRangeException("NamespaceIndex not found in supplied NamespaceTable.");
            }

            return new ExpandedNodeId(nodeId.IdType, nodeId.Identifier, namespaceUris[nodeId.NamespaceIndex]);
        }

        /// <summary>
        /// Returns a node id in namespace 0 that keeps only a numeric identifier.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <param name="namespaceUris">The name space uris.</param>
        /// <param name="index">The index.</param>
        internal static ExpandedNodeId ToAbsoluteNodeId(NodeId nodeId, StringTable namespaceUris, int index)
        {
            if (nodeId == null)
            {
                return null;
            }

            // Non-numeric identifiers become null here, and the namespace, table and index are
            // ignored, so only a numeric id in namespace 0 keeps its value.
            uint? id = nodeId.Identifier as uint?;

            return new ExpandedNodeId(nodeId.IdType, id, 0);
        }

        /// <summary>
        /// Null Node Id.
        /// </summary>
        public static readonly NodeId Null = new NodeId();
        #endregion

        #region Operators
        /// <summary>
        /// Compares two namespace indexes and identifier type.
        /// </summary>
        /// <param name="namespaceIndex1">The first namespace index.</param>
        /// <param name="namespaceIndex2">The second namespace index.</param>
        /// <param name="idType1">The first identifier type.</param>
        /// <param name="idType2">The second identifier type.</param>
        /// <param name="identifier1">The first identifier.</param>
        /// <param name="identifier2">The second identifier.</param>
        /// <returns>
        /// Less than zero if the id1 is less than id2.
        /// Zero if the ids are equal.
        /// Greater than zero if the id1 is greater than id2.
        /// </returns>
        internal static int CompareTo(
            ushort namespaceIndex1,
            ushort namespaceIndex2,
            IdType idType1,
            IdType idType2,
            object identifier1,
            object identifier2)
        {
            if (namespaceIndex1 != namespaceIndex2)
            {
                // Both ushorts widen to int, so the difference cannot overflow; for example 1 - 5
                // gives -4.
                return namespaceIndex1 - namespaceIndex2;
            }

            // A null identifier sorts before any non-null one in the same namespace whatever its
            // type, which matches Equals treating two nulls as equal.
            if (identifier1 == null || identifier2 == null)
            {
                if (identifier1 == null)
                {
                    if (identifier2 != null)
                    {
                        return -1;
                    }

                    return 0;
                }

                return +1;
            }

            if (idType1 != idType2)
            {
                // Ids of different types are ordered by the numeric value of the enum, not by
                // their content.
                return (int)idType1 - (int)idType2;
            }

            if (idType1 == IdType.Numeric)
            {
                return ((uint)(identifier1)).CompareTo((uint)(identifier2));
            }

            if (idType1 == IdType.String)
            {
                return String.CompareOrdinal((string)(identifier1), (string)(identifier2));
            }

            if (idType1 == IdType.Guid)
            {
                return ((Guid)(identifier1)).CompareTo((Guid)(identifier2));
            }

            var array1 = (byte[])identifier1;
            var array2 = (byte[])identifier2;

            if (array1.Length != array2.Length)
            {
                // Shorter byte strings sort first, and only equal lengths are compared byte by
                // byte.
                return (array1.Length - array2.Length);
            }

            if (array1.Length > 0)
            {
                for (int ii = 0; ii < array1.Length; ii++)
                {
                    if (array1[ii] != array2[ii])
                    {
                        return (array1[ii] - array2[ii]);
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <param name="node1">The first node id.</param>
        /// <param name="node2">The second node id.</param>
        /// <returns>True if the objects are the same.</returns>
        public static bool operator ==(NodeId node1, NodeId node2)
        {
            // This goes through the static Equals, so it is null-safe and a null reference equals
            // NodeId.Null.
            return Equals(node1, node2);
        }

        /// <summary>
        /// Determines whether the specified objects are not equal.
        /// </summary>
        /// <param name="node1">The first node id.</param>
        /// <param name="node2">The second node id.</param>
        /// <returns>True if the nodes are different.</returns>
        public static bool operator !=(NodeId node1, NodeId node2)
        {
            return !Equals(node1, node2);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Formats the identifier.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="identifier">The identifier.</param>
        /// <param name="identifierType">Type of the identifier.</param>
        private static void FormatIdentifier(StringBuilder buffer, object identifier, IdType identifierType)
        {
            switch (identifierType)
            {
                case IdType.Numeric:
                {
                    if (identifier == null)
                    {
                        // A numeric null formats as "i=0", which Parse maps back to the null id
                        // when the namespace is 0.
                        buffer.Append('0');
                    }
                    else
                    {
                        buffer.AppendFormat(CultureInfo.InvariantCulture, "{0}", identifier);
                    }

                    return;
                }

                case IdType.String:
                {
                    // A null string formats as just "s=", which Parse reads back as the null id in
                    // namespace 0.
                    buffer.AppendFormat(CultureInfo.InvariantCulture, "{0}", identifier);
                    return;
                }

                case IdType.Guid:
                {
                    if (identifier == null)
                    {
                        buffer.Append(Guid.Empty);
                    }
                    else
                    {
                        buffer.AppendFormat(CultureInfo.InvariantCulture, "{0}", identifier);
                    }

                    return;
                }

                case IdType.Opaque:
                {
                    // A null opaque id formats as "b=" with no data, which Parse decodes as an
                    // empty array.
                    if (identifier != null)
                    {
                        buffer.AppendFormat(CultureInfo.InvariantCulture, "{0}", Convert.ToBase64String((byte[])identifier));
                    }

                    return;
                }
            }
        }
        #endregion
    }
}
