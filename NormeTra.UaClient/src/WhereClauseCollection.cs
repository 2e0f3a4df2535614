using System;
using System.Collections.Generic;
using System.Collections;
using NormeTra.UaBase;


namespace NormeTra.UaClient
{
    /// <summary>
    /// Holds the where-clause elements of an event filter in order; an element's position in this
    /// list is the index that an ElementOperand returned by Add refers to.
    /// </summary>
    public class WhereClauseCollection : IEnumerable<ContentFilterElement>
    {
        /// <summary>
        /// Insertion order matters: removing or reordering elements would invalidate indexes
        /// already handed out as ElementOperands.
        /// </summary>
        private List<ContentFilterElement> m_operands;
        private StringTable m_namespaceUris;

        /// <summary>
        /// Initializes an empty WhereClauseCollection.
        /// There have to be a NamespaceUris-table if somebody wants to use absolute expandedNodeId (eg. somebody wants to filter only on the specialized child of an event. But because the child nodeset 
        /// does not declare new namespaces, it uses the same namespace indexes).
        /// </summary>
        public WhereClauseCollection()
        {
            m_operands = new List<ContentFilterElement>();
        }

        /// <summary>
        /// Initializes an empty WhereClauseCollection, where additionally a NamespaceUri-table is provided, so that absolute understand nodes can be mapped into a NodeId.
        /// </summary>
        /// <param name="namespaceUris">NamespaceUris-table, which is used for the mapping of an expanded nodeId into a nodeId.</param>
        public WhereClauseCollection(StringTable namespaceUris)
        {
            m_operands = new List<ContentFilterElement>();
            // May be null; then absolute type ids cannot be translated and GetRemoteId throws for
            // them.
            m_namespaceUris = namespaceUris;
        }

        /// <summary>
        /// Number of ContentFilterElements in the WhereClauseCollection.
        /// </summary>
        public int Count { get { return m_operands.Count; } }

        /// <summary>
        /// The used namespaceUri-Table.
        /// </summary>
        public StringTable NamespaceUris { get { return m_namespaceUris; } }

        /// <summary>
        /// WhereClause content
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>content</returns>
        public ContentFilterElement this[int index] { get { return m_operands[index]; } set { m_operands[index] = value; } }

        /// <summary>
        /// Adds a ContentFilterElement containing a ExtensionObject containing FilterOperand and its FilterOperator. With very simple structured events, this is often enough.
        /// </summary>
        /// <param name="item">Content of the element, which has to contain a FilterOperand (ExtensionObject) and a FilterOperator</param>
        public void Add(ContentFilterElement item)
        {
            m_operands.Add(item);
        }

        /// <summary>
        /// Ease function to add a specified ContentFilterElement in the form FilterOperator refering to FilterOperands. 
        /// </summary>
        /// <param name="op">FilterOperator</param>
        /// <param name="operands">FilterOperands to operate on</param>
        /// <returns>ElementOperand object pointing to the added Element in the collection</returns>
        /// <exception cref="System.ArgumentNullException">If a the operands-array is not initialized with objects.</exception>
        public ElementOperand Add(FilterOperator op, params FilterOperand[] operands)
        {
            // A null array is rejected, but an empty one is accepted and yields an element with no
            // operands.
            if (operands == null) { throw new ArgumentNullException(); }
            ContentFilterElement element = new ContentFilterElement();
            element.FilterOperator = op;
            // Each operand is wrapped in its own ExtensionObject, in the order given, so operator
            // semantics that depend on operand order follow the argument order.
            foreach (FilterOperand operand in operands)
            {
                element.FilterOperands.Add(new ExtensionObject(operand));
            }
            m_operands.Add(element);
            // The returned index is the position just appended, e.g. the third element added gets
            // Index 2; it stays valid only while no earlier element is replaced or removed.
            return new ElementOperand() { Index = (uint)(m_operands.Count - 1) };
        }
        
        /// <summary>
        /// Ease function to add a specified ContentFilterElement in the form FilterOperator refering to FilterOperands. This function is simplified for building a
        /// Expression onto the first Variant. This is the most frequently used case.
        /// </summary>
        /// <param name="op">FilterOperator</param>
        /// <param name="fieldName">QualifiedName of the attribute to filter on</param>
        /// <param name="value">Value to compare against</param>
        /// <returns>ElementOperand object pointing to the added Element in the collection</returns>
        public ElementOperand Add(FilterOperator op, QualifiedName fieldName, Variant value)
        {
            // A null type id makes GetRemoteId fall back to BaseEventType, so the field is
            // resolved against the base event type.
            return Add(op, (ExpandedNodeId)null, fieldName, NumericRange.Empty, value);
        }

        /// <summary>
        /// Ease function to add a specified ContentFilterElement in the form FilterOperator refering to FilterOperands. This function is simplified for building a
        /// Expression onto the first Variant. This is the most frequently used case.
        /// </summary>
        /// <param name="op">FilterOperator</param>
        /// <param name="typeId">Type of the attribute</param>
        /// <param name="fieldName">QualifiedName of the attribute to filter on</param>
        /// <param name="value">Value to compare against</param>
        /// <returns>ElementOperand object pointing to the added Element in the collection</returns>
        public ElementOperand Add(FilterOperator op, ExpandedNodeId typeId, QualifiedName fieldName, Variant value)
        {
            return Add(op, typeId, fieldName, NumericRange.Empty, value);
        }

        /// <summary>
        /// Ease function to add a specified ContentFilterElement in the form FilterOperator refering to FilterOperands. This function is simplified for building a
        /// Expression onto the first Variant. This is the most frequently used case.
        /// </summary>
        /// <param name="op">FilterOperator</param>
        /// <param name="typeId">Type of the attribute</param>
        /// <param name="fieldName">QualifiedName of the attribute to filter on</param>
        /// <param name="indexRange">if field is array, an indexRange can be set</param>
        /// <param name="value">Value to compare against</param>
        /// <returns>ElementOperand object pointing to the added Element in the collection</returns>
        public ElementOperand Add(FilterOperator op, ExpandedNodeId typeId, QualifiedName fieldName, NumericRange indexRange, Variant value)
        {
            // Builds a two-operand element: the event field as the first operand and the literal
            // to compare with as the second.
            ContentFilterElement element = new ContentFilterElement();
            element.FilterOperator = op;
            SimpleAttributeOperand saOp = new SimpleAttributeOperand();
            // Throws ArgumentException here for an absolute type id that cannot be mapped, before
            // anything is added, so the collection is left unchanged.
            saOp.TypeDefinitionId = GetRemoteId(typeId); 
            // Event fields are always compared by their Value attribute.
            saOp.AttributeId = Attributes.Value;
            // A null field name leaves the browse path null rather than a one-entry path
            // containing null.
            saOp.BrowsePath = fieldName == null ? null : new QualifiedName[1] { fieldName };
            // An empty range is sent as an empty string, meaning the whole value; any other range
            // is sent in its text form.
            saOp.IndexRange = indexRange == NumericRange.Empty ? string.Empty : indexRange.ToString();
            element.FilterOperands.Add(new ExtensionObject(saOp));
            LiteralOperand value1 = new LiteralOperand() { Value = value };
            element.FilterOperands.Add(new ExtensionObject(value1));
            m_operands.Add(element);
            return new ElementOperand() { Index = (uint)(m_operands.Count - 1) };
        }

        ///<summary>
        ///Ease function to add a specified ContentFilterElement in the form FilterOperator refering to FilterOperands. This function is simplified for building a
        ///Expression onto the first Variant. This is the most frequently used case.
        ///</summary>
        ///<param name="op">FilterOperator</param>
        ///<param name="browsePath">QualifiedName of the attribute to filter on</param>
        ///<param name="value">Value to compare against</param>
        ///<returns>ElementOperand object pointing to the added Element in the collection</returns>

        public ElementOperand Add(FilterOperator op, IEnumerable<QualifiedName> browsePath, Variant value)
        {
            return Add(op, (ExpandedNodeId)null, browsePath, NumericRange.Empty, value);
        }

        ///<summary>
        ///Ease function to add a specified ContentFilterElement in the form FilterOperator refering to FilterOperands. This function is simplified for building a
        ///Expression onto the first Variant. This is the most frequently used case.
        ///</summary>
        ///<param name="op">FilterOperator</param>
        ///<param name="typeId">Type of the attribute</param>
        ///<param name="browsePath">QualifiedName of the attribute to filter on</param>
        ///<param name="value">Value to compare against</param>
        ///<returns>ElementOperand object pointing to the added Element in the collection</returns>
        public ElementOperand Add(FilterOperator op, ExpandedNodeId typeId, IEnumerable<QualifiedName> browsePath, Variant value)
        {
            return Add(op, typeId, browsePath, NumericRange.Empty, value);
        }

        ///<summary>
        ///Ease function to add a specified ContentFilterElement in the form FilterOperator refering to FilterOperands. This function is simplified for building a
        ///Expression onto the first Variant. This is the most frequently used case.
        ///</summary>
        ///<param name="op">FilterOperator</param>
        ///<param name="typeId">Type of the attribute</param>
        ///<param name="browsePath">QualifiedName of the attribute to filter on</param>
        ///<param name="indexRange">if field is array, an indexRange can be set</param>
        ///<param name="value">Value to compare against</param>
        ///<returns>ElementOperand object pointing to the added Element in the collection</returns>
        public ElementOperand Add(FilterOperator op, ExpandedNodeId typeId, IEnumerable<QualifiedName> browsePath, NumericRange indexRange, Variant value)
        {
            ContentFilterElement element = new ContentFilterElement();
            element.FilterOperator = op;
            SimpleAttributeOperand saOp = new SimpleAttributeOperand()
            {
                TypeDefinitionId = GetRemoteId(typeId),
                AttributeId = Attributes.Value,
                BrowsePath = new QualifiedNameCollection(browsePath),
                IndexRange = indexRange == NumericRange.Empty ? string.Empty : indexRange.ToString()
            };
            element.FilterOperands.Add(new ExtensionObject(saOp));

            LiteralOperand value1 = new LiteralOperand() { Value = value };
            element.FilterOperands.Add(new ExtensionObject(value1));
            m_operands.Add(element);
            return new ElementOperand() { Index = (uint)(m_operands.Count - 1) };
        }
        public IEnumerator<ContentFilterElement> GetEnumerator()
        {
            return m_operands.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Converts the caller's type id into a NodeId using the server's namespace indexes, since
        /// the filter is evaluated on the server.
        /// </summary>
        private NodeId GetRemoteId(ExpandedNodeId typeId)
        {
            // common case where the assumption is that the application writer wants to filter the BaseEventType that will be derived.
            if (NodeId.IsNull(typeId))
            {
                // A null type id is treated as the base event type, which every event type derives
                // from.
                return ObjectTypeIds.BaseEventType;
            }
            // common case where the local node ids are a subset of the remote ids.
            if (!typeId.IsAbsolute)
            {
                // A non-absolute id already carries a namespace index, and it is used as is, on
                // the assumption that local indexes match the server's.
                return (NodeId)typeId;
            }
            // specialized case where namespace uris need to be consulted.
            if (m_namespaceUris == null)
            {
                // An absolute id names its namespace by URI, and without a table there is no way
                // to find the server's index for it.
                throw new System.ArgumentException("Cannot translate absolute NodeId with a namespace table.", nameof(typeId));
            }
            int index = m_namespaceUris.IndexOf(typeId.NamespaceUri);
            if (index < 0)
            {
                throw new System.ArgumentException("NamespaceUri is not in the namespace table. " + typeId.NamespaceUri, nameof(typeId));
            }
            // The identifier and id type are kept, and only the namespace is replaced with the
            // table position; for example, a URI found at position 3 gives namespace index 3.
            return new NodeId(typeId.IdType, typeId.Identifier, (ushort)index);
        }
    }
}
