using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    public class ItemEventFilter : ICloneable
    {
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public ItemEventFilter()
        {
            SelectClauses = new SelectClauseCollection();
            WhereClauses = new WhereClauseCollection();
        }

        /// <summary>
        /// Initializes the object with the specified table of namespace URIs.
        /// </summary>
        public ItemEventFilter(StringTable namespaceUris)
        {
            SelectClauses = new SelectClauseCollection(namespaceUris);
            WhereClauses = new WhereClauseCollection(namespaceUris);
        }

        /// <summary>
        /// Initializes the SelectClause and WhereClause respectively with default values
        /// </summary>
        public void SetDefault()
        {
            // Select clauses.
            SelectClauses.Add((QualifiedName)"EventId");
            SelectClauses.Add((QualifiedName)"EventType");
            SelectClauses.Add((QualifiedName)"SourceNode");
            SelectClauses.Add((QualifiedName)"SourceName");
            SelectClauses.Add((QualifiedName)"Time");
            SelectClauses.Add((QualifiedName)"Severity");
            SelectClauses.Add((QualifiedName)"Message");
        }

        /// <summary>
        /// Returns the value of the <paramref name="browseName"/> filter for <paramref name="e"/>.
        /// </summary>
        /// <typeparam name="T">The type of value to select.</typeparam>
        /// <param name="e">The event notification of which get the value.</param>
        /// <param name="browseName">The browseName of the property in the select clause.</param>
        /// <param name="defaultValue">The value to return if property does not exists.</param>
        public T GetValue<T>(EventFieldList e, QualifiedName browseName, T defaultValue)
        {
            return GetValue<T>(e, null, browseName, defaultValue);
        }

        /// <summary>
        /// Returns the value of the <paramref name="browseName"/> filter for <paramref name="e"/>.
        /// </summary>
        /// <typeparam name="T">The type of value to select.</typeparam>
        /// <param name="e">The event notification of which get the value.</param>
        /// <param name="typeId">The NodeId of the type of froup the property belongs to.</param>
        /// <param name="browseName">The browseName of the property in the select clause.</param>
        /// <param name="defaultValue">The value to return if property does not exists.</param>
        public T GetValue<T>(EventFieldList e, ExpandedNodeId typeId, QualifiedName browseName, T defaultValue)
        {
            if (e == null || e.EventFields == null)
            {
                return defaultValue;
            }

            // The server returns event fields in the same order as the select clauses it was sent,
            // so the index of the matching select clause is also the index of the field in
            // EventFields. Because of this, reordering or removing select clauses after the filter
            // is sent makes later lookups read the wrong field. A null typeId matches a clause of
            // any type definition. Find returns the first match, so when two clauses share a
            // browse name the earlier one wins. For example, after SetDefault, "Time" is at index
            // 4 and is read from EventFields[4].
            int index = SelectClauses.Find(typeId, browseName);

            // The notification can hold fewer fields than there are select clauses, for example
            // when the filter was changed after the subscription was created. A found index beyond
            // the received fields therefore falls back to defaultValue instead of throwing.
            if (index < 0 || index >= e.EventFields.Count)
            {
                return defaultValue;
            }

            return e.EventFields[index].GetValue<T>(defaultValue);
        }


        /// <summary>
        /// Returns the value of filter which has the specified <paramref name="browsePath"/> in <paramref name="e"/>.
        /// </summary>
        /// <typeparam name="T">The type of value to return.</typeparam>
        /// <param name="e">The event notification of which get the value.</param>
        /// <param name="browsePath">The browsePath of the property in the select clause.</param>
        /// <param name="defaultValue">The value to return if property does not exists.</param>
        public T GetValue<T>(EventFieldList e, QualifiedName[] browsePath, T defaultValue)
        {
            return GetValue(e, null, browsePath, defaultValue);
        }

        /// <summary>
        /// Returns the value of the <paramref name="browsePath"/> filter for <paramref name="e"/>.
        /// </summary>
        /// <typeparam name="T">The type of value to select.</typeparam>
        /// <param name="e">The event notification of which get the value.</param>
        /// <param name="typeId">The NodeId of the type of froup the property belongs to.</param>
        /// <param name="browsePath">The browsePath of the property in the select clause.</param>
        /// <param name="defaultValue">The value to return if property does not exists.</param>
        public T GetValue<T>(EventFieldList e, ExpandedNodeId typeId, QualifiedName[] browsePath, T defaultValue)
        {
            if (e == null || e.EventFields == null)
            {
                return defaultValue;
            }

            int index = SelectClauses.Find(typeId, browsePath);

            if (index < 0 || index >= e.EventFields.Count)
            {
                return defaultValue;
            }

            return e.EventFields[index].GetValue<T>(defaultValue);
        }

        /// <summary>
        /// Returns the value of the <paramref name="browseName"/> filter for <paramref name="e"/>.
        /// </summary>
        /// <typeparam name="T">The type of value to select.</typeparam>
        /// <param name="e">The event notification of which get the value.</param>
        /// <param name="browseName">The browseName of the property in the select clause.</param>
        /// <param name="defaultValue">The value to return if property does not exists.</param>
        public T GetValue<T>(HistoryEventFieldList e, QualifiedName browseName, T defaultValue)
        {
            return GetValue<T>(e, null, browseName, defaultValue);
        }

        /// <summary>
        /// Returns the value of the <paramref name="browseName"/> filter for <paramref name="e"/>.
        /// </summary>
        /// <typeparam name="T">The type of value to select.</typeparam>
        /// <param name="e">The event notification of which get the value..</param>
        /// <param name="typeId">The NodeId of the type of froup the property belongs to.</param>
        /// <param name="browseName">The browseName of the property in the select clause.</param>
        /// <param name="defaultValue">The value to return if property does not exists.</param>
        public T GetValue<T>(HistoryEventFieldList e, ExpandedNodeId typeId, QualifiedName browseName, T defaultValue)
        {
            if (e == null || e.EventFields == null)
            {
                return defaultValue;
            }

            int index = SelectClauses.Find(typeId, browseName);

            if (index < 0 || index >= e.EventFields.Count)
            {
                return defaultValue;
            }

            return e.EventFields[index].GetValue<T>(defaultValue);
        }

        /// <summary>
        /// Returns the value of the <paramref name="browsePath"/> filter for <paramref name="e"/>.
        /// </summary>
        /// <typeparam name="T">The type of value to select.</typeparam>
        /// <param name="e">The event notification of which get the value.</param>
        /// <param name="browsePath">The browsePath of the property in the select clause.</param>
        /// <param name="defaultValue">The value to return if property does not exists.</param>
        public T GetValue<T>(HistoryEventFieldList e, QualifiedName[] browsePath, T defaultValue)
        {
            return GetValue<T>(e, null, browsePath, defaultValue);
        }

        /// <summary>
        /// Returns the value of the <paramref name="browsePath"/> filter for <paramref name="e"/>.
        /// </summary>
        /// <typeparam name="T">The type of value to select.</typeparam>
        /// <param name="e">The event notification of which get the value.</param>
        /// <param name="typeId">The NodeId of the type of froup the property belongs to.</param>
        /// <param name="browsePath">The browsePath of the property in the select clause.</param>
        /// <param name="defaultValue">The value to return if property does not exists.</param>
        public T GetValue<T>(HistoryEventFieldList e, ExpandedNodeId typeId, QualifiedName[] browsePath, T defaultValue)
        {
            if (e == null || e.EventFields == null)
            {
                return defaultValue;
            }

            int index = SelectClauses.Find(typeId, browsePath);

            if (index < 0 || index >= e.EventFields.Count)
            {
                return defaultValue;
            }

            return e.EventFields[index].GetValue<T>(defaultValue);
        }

        /// <summary>
        /// Gets the encodable filter which can be used to read the events 
        /// </summary>
        public EventFilter ToEventFilter()
        {
            // The clause collections are added item by item to a new filter. The operand objects
            // themselves are shared with this instance, not cloned.
            EventFilter filter = new EventFilter();
            filter.SelectClauses.AddRange(SelectClauses);
            filter.WhereClause.Elements.AddRange(WhereClauses);

            return filter;
        }

        /// <summary>
        /// The select clause of the item event filter.
        /// </summary>
        public SelectClauseCollection SelectClauses { get; private set; }

        /// <summary>
        /// The where clause of the item event filter.
        /// </summary>
        public WhereClauseCollection WhereClauses { get; private set; }

        /// <summary>
        /// Return the default string representation of a ContentFilterElement.
        /// </summary>
        public static string ToString(Session session, ContentFilterElement element)
        {

            switch (element.FilterOperator)
            {
                case FilterOperator.Not:
                case FilterOperator.IsNull:
                case FilterOperator.OfType:
                case FilterOperator.InView:
                    {
                        // Unary operators show only operand 0. A missing operand prints as
                        // "(unknown)".
                        return String.Format("{0}({1})", element.FilterOperator, ToString(session, element, 0));
                    }

                case FilterOperator.Equals:
                case FilterOperator.GreaterThan:
                case FilterOperator.LessThan:
                case FilterOperator.GreaterThanOrEqual:
                case FilterOperator.LessThanOrEqual:
                case FilterOperator.Like:
                case FilterOperator.BitwiseAnd:
                case FilterOperator.BitwiseOr:
                    {
                        // Binary operators are printed infix, with operand 0 on the left and
                        // operand 1 on the right, for example "Severity GreaterThan 500".
                        return String.Format(
                            "{1} {0} {2}",
                            element.FilterOperator,
                            ToString(session, element, 0),
                            ToString(session, element, 1));
                    }

                case FilterOperator.Cast:
                    {
                        return String.Format(
                            "{0}({1}) as {2}",
                            element.FilterOperator,
                            ToString(session, element, 0),
                            ToString(session, element, 1));
                    }

                case FilterOperator.And:
                case FilterOperator.Or:
                    {
                        // Operands of And and Or are usually ElementOperands, so they print as
                        // bracketed element references rather than being expanded recursively.
                        return String.Format(
                            "{1} {0} {2}",
                            element.FilterOperator,
                            ToString(session, element, 0),
                            ToString(session, element, 1));
                    }

                case FilterOperator.Between:
                    {
                        // Between prints as "x Between (low, high)", using operands 0, 1 and 2.
                        return String.Format("{1} {0} ({2}, {3})",
                            element.FilterOperator,
                            ToString(session, element, 0),
                            ToString(session, element, 1),
                            ToString(session, element, 2));
                    }

                // InList treats operand 0 as the tested value and every later operand as a list
                // entry. For example, three operands print as "a (b, c)".
                case FilterOperator.InList:
                    {
                        StringBuilder buffer = new StringBuilder();

                        buffer.Append(ToString(session, element, 0));
                        buffer.Append(" (");

                        // Starting at 1 skips the tested value, and the separator goes only before
                        // the second and later entries.
                        for (int ii = 1; ii < element.FilterOperands.Count; ii++)
                        {
                            if (ii > 1)
                            {
                                buffer.Append(", ");
                            }

                            buffer.Append(ToString(session, element, ii));
                        }

                        buffer.Append(")");

                        return buffer.ToString();
                    }

                default:
                    {
                        // Operators not listed above fall back to the element's own text.
                        return element.ToString();
                    }
            }
        }

        /// <summary>
        /// Return the string representation of specified operand of a ContentFilterElement.
        /// </summary>
        public static string ToString(Session session, ContentFilterElement element, int index)
        {
            // An index out of range gives a placeholder instead of an exception, so malformed
            // elements can still be displayed.
            if (index < 0 || element.FilterOperands.Count <= index)
            {
                return "(unknown)";
            }

            // The operand is unwrapped from its ExtensionObject. An operand of any other type ends
            // in "(invalid)".
            FilterOperand operand = ExtensionObject.GetObject<FilterOperand>(element.FilterOperands[index]);

            if (operand != null)
            {
                LiteralOperand literal = operand as LiteralOperand;

                if (literal != null)
                {
                    // With a session, a NodeId literal is shown by its cached display text.
                    // Without one, it falls through to the raw value.
                    if (session != null)
                    {
                        // get the display name for a node id.
                        if (literal.Value.TypeInfo.BuiltInType == BuiltInType.NodeId)
                        {
                            return session.Cache.GetDisplayText(literal.Value.ToNodeId());
                        }
                    }

                    return literal.Value.ToString();
                }

                ElementOperand reference = operand as ElementOperand;

                if (reference != null)
                {
                    // An element operand is shown in brackets to tell a reference to another
                    // element apart from a literal value.
                    return "[" + reference.ToString() + "]";
                }

                SimpleAttributeOperand property = operand as SimpleAttributeOperand;

                if (property != null)
                {
                    // Attribute operands print as the browse path only, without their type
                    // definition or attribute.
                    return AbsoluteName.ToString(property.BrowsePath);
                }
            }

            return "(invalid)";
        }

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            // The clone uses the parameterless constructor, so it has no namespace table. Adding
            // clauses with absolute type ids to the clone throws.
            ItemEventFilter clone = new ItemEventFilter();

            // SelectClauses.
            foreach (SimpleAttributeOperand clause in SelectClauses)
            {
                // Each operand is deep-copied, so editing the clone does not change this filter.
                clone.SelectClauses.Add((SimpleAttributeOperand)((FilterOperand)clause).Clone());
            }

            // WhereClauses.
            foreach (ContentFilterElement element in WhereClauses)
            {
                clone.WhereClauses.Add((ContentFilterElement)element.Clone());
            }

            return clone;
        }
        #endregion

        #region public Functions

        /// <summary>
        /// Saves all select clauses and where clauses.
        /// </summary>
        public void SaveAll(IEncoder encoder)
        {
            // All fields are written in the standard UA namespace, and LoadAll must push the same
            // namespace to read them back.
            encoder.PushNamespace("http://opcfoundation.org/UA/");

            List<IEncodeable> selectClauses = new List<IEncodeable>();
            List<IEncodeable> whereClauses = new List<IEncodeable>();

            foreach (SimpleAttributeOperand clause in SelectClauses)
            {
                selectClauses.Add(clause);
            }

            foreach (ContentFilterElement element in WhereClauses)
            {
                whereClauses.Add(element);
            }

            // The write order is SelectClauses, then NamespaceUris, then WhereClauses. LoadAll
            // reads the fields in this same order, and order-dependent encoders need it to match.
            encoder.WriteEncodeableArray("SelectClauses", selectClauses, typeof(SimpleAttributeOperand));
            encoder.WriteStringArray("NamespaceUris", WhereClauses.NamespaceUris);
            encoder.WriteEncodeableArray("WhereClauses", whereClauses, typeof(ContentFilterElement));

            encoder.PopNamespace();
        }

        /// <summary>
        /// Load all select clauses and where clauses.
        /// </summary>
        public void LoadAll(IDecoder decoder)
        {
            // read the select clauses.
            decoder.PushNamespace("http://opcfoundation.org/UA/");

            // select clauses
            Array selectClauses = decoder.ReadEncodeableArray("SelectClauses", typeof(SimpleAttributeOperand));
            // Loading replaces the current select clauses instead of merging with them.
            this.SelectClauses.Clear();

            // The decoded operands are stored as they are; their type ids are not translated
            // again.
            foreach (SimpleAttributeOperand clause in selectClauses)
            {
                this.SelectClauses.Add(clause);
            }

            // A null namespace array produces a where-clause collection without a table.
            StringCollection namespaceUris = decoder.ReadStringArray("NamespaceUris");

            // where clauses
            if (namespaceUris != null)
            {
                // The where clauses are replaced with a new collection so that they use the saved
                // namespace table rather than the current one.
                this.WhereClauses = new WhereClauseCollection(new StringTable(namespaceUris));
            }
            else
            {
                this.WhereClauses = new WhereClauseCollection();
            }

            Array whereClauses = decoder.ReadEncodeableArray("WhereClauses", typeof(ContentFilterElement));

            foreach (ContentFilterElement element in whereClauses)
            {
                this.WhereClauses.Add(element);
            }

            decoder.PopNamespace();
        }

        #endregion
    }

    /// <summary>
    /// A typed collection of simple attribute operands.
    /// </summary>
    public class SelectClauseCollection : IList<SimpleAttributeOperand>
    {
        #region SelectClauseCollection Members

        /// <summary>
        /// Initializes the collection.
        /// </summary>
        internal SelectClauseCollection()
        {
            m_operands = new List<SimpleAttributeOperand>();
        }

        /// <summary>
        /// Initializes the collection with a namespaces table.
        /// </summary>
        internal SelectClauseCollection(StringTable namespaceUris)
        {
            m_operands = new List<SimpleAttributeOperand>();
            m_namespaceUris = namespaceUris;
        }

        /// <summary>
        /// Returns the formatted path to the field with the specified index.
        /// </summary>
        /// <param name="index">Zero-based index of the item.</param>
        public string GetDisplayText(int index)
        {
            // An out-of-range index gives an empty string rather than an exception.
            if (index < 0 || index >= Count)
            {
                return string.Empty;
            }

            System.Text.StringBuilder buffer = new System.Text.StringBuilder();

            // The path is joined with "/" using names only, without namespace indexes. For
            // example, a path of LimitState and CurrentState gives "LimitState/CurrentState".
            for (int ii = 0; ii < this[index].BrowsePath.Count; ii++)
            {
                if (ii > 0)
                {
                    buffer.Append("/");
                }

                buffer.Append(this[index].BrowsePath[ii].Name);
            }

            return buffer.ToString();
        }

        /// <summary>
        /// Finds the item with the specified name and optional type/typeof definition.
        /// </summary>
        /// <param name="browseName">The browse name.</param>
        /// <returns>
        /// Zero-based index of the item requested; negative if not found.
        /// </returns>
        public int Find(QualifiedName browseName)
        {
            // A null name becomes a null path, which matches only clauses that have no browse
            // path.
            return Find(null, (browseName != null) ? new QualifiedName[] { browseName } : null, NodeClass.Unspecified);
        }

        /// <summary>
        /// Finds the item with the specified name and type definition .
        /// </summary>
        /// <param name="typeId">The expanded node id of the type definition.</param>
        /// <param name="browseName">The browse name.</param>
        /// <returns>
        /// Zero-based index of the item requested; negative if not found.
        /// </returns>
        public int Find(ExpandedNodeId typeId, QualifiedName browseName)
        {
            return Find(typeId, (browseName != null) ? new QualifiedName[] { browseName } : null, NodeClass.Unspecified);
        }

        /// <summary>
        /// Finds the item with the specified browsePath.
        /// </summary>
        /// <param name="browsePath">The browse path.</param>
        /// <returns>
        /// Zero-based index of the item requested; negative if not found.
        /// </returns>
        public int Find(QualifiedName[] browsePath)
        {
            return Find(null, browsePath, NodeClass.Unspecified);
        }

        /// <summary>
        /// Finds the item with the specified name and optional type/typeof definition.
        /// </summary>
        /// <param name="typeId">The expanded node id of the type definition.</param>
        /// <param name="browsePath">The browse path.</param>
        /// <returns>
        /// Zero-based index of the item requested; negative if not found.
        /// </returns>
        public int Find(ExpandedNodeId typeId, QualifiedName[] browsePath)
        {
            return Find(typeId, browsePath, NodeClass.Unspecified);
        }

        /// <summary>
        /// Finds the item with the specified name and optional type/typeof definition.
        /// </summary>
        /// <param name="typeId">The expanded node id of the type definition.</param>
        /// <param name="browsePath">The browse path.</param>
        /// <param name="nodeClass">Node class of the filter.</param>
        /// <returns>
        /// Zero-based index of the item requested; negative if not found.
        /// </returns>
        public int Find(ExpandedNodeId typeId, QualifiedName[] browsePath, NodeClass nodeClass)
        {
            for (int ii = 0; ii < Count; ii++)
            {
                // check the type id.
                if (!NodeId.IsNull(typeId))
                {
                    // A non-null typeId is first translated to a local NodeId the same way Add
                    // does it. This lets a clause added with an absolute ExpandedNodeId be found
                    // with that same id. A null typeId skips this check entirely, even though
                    // clauses added with a null type are stored as BaseEventType.
                    if (this[ii].TypeDefinitionId != GetRemoteId(typeId))
                    {
                        continue;
                    }
                }

                // check the node class.
                if (nodeClass != NodeClass.Unspecified)
                {
                    // Variable restricts the search to clauses that read the Value attribute.
                    // Object restricts it to clauses that read any other attribute, such as the
                    // NodeId that AddConditionId requests.
                    if (NodeClass.Variable == nodeClass && this[ii].AttributeId != Attributes.Value)
                    {
                        continue;
                    }
                    else if (NodeClass.Object == nodeClass && this[ii].AttributeId == Attributes.Value)
                    {
                        continue;
                    }
                }

                // check for null browse path.
                if (this[ii].BrowsePath == null || this[ii].BrowsePath.Count == 0)
                {
                    if (browsePath == null || browsePath.Length == 0)
                    {
                        return ii;
                    }
                }

                // check the browse path.
                else if (browsePath != null && this[ii].BrowsePath.Count == browsePath.Length)
                {
                    bool match = true;

                    for (int jj = 0; jj < this[ii].BrowsePath.Count; jj++)
                    {
                        if (this[ii].BrowsePath[jj] != browsePath[jj])
                        {
                            match = false;
                            break;
                        }
                    }

                    // found a match.
                    if (match)
                    {
                        return ii;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Adds a new item describing a field on the list.
        /// </summary>
        public void Add(TypeFieldDescription field)
        {
            // NumericRange.Empty selects the whole value.
            Add(field, NumericRange.Empty);
        }

        /// <summary>
        /// Adds a new item describing a field on the list.
        /// </summary>
        public void Add(TypeFieldDescription field, NumericRange indexRange)
        {
            if (field == null)
            {
                throw new ArgumentNullException("field");
            }

            SimpleAttributeOperand clause = new SimpleAttributeOperand()
            {
                TypeDefinitionId = field.DeclaringType.TypeId,
                AttributeId = (field.NodeClass == NodeClass.Variable) ? Attributes.Value : Attributes.NodeId,
                BrowsePath = field.GetBrowsePath(),
                IndexRange = (indexRange == NumericRange.Empty) ? string.Empty : indexRange.ToString()
            };

            Add(clause);
        }

        /// <summary>
        /// Adds a new item describing a field on the type.
        /// </summary>
        public void Add(ExpandedNodeId typeId, QualifiedName[] browsePath)
        {
            Add(typeId, browsePath, NumericRange.Empty);
        }

        /// <summary>
        /// Adds a new item describing a field on the type.
        /// </summary>
        public void Add(ExpandedNodeId typeId, QualifiedName[] browsePath, NumericRange indexRange)
        {
            // This overload requires a path. The NodeClass overload below accepts null and stores
            // an empty path in that case.
            if (browsePath == null)
            {
                throw new ArgumentNullException("browsePath");
            }

            SimpleAttributeOperand clause = new SimpleAttributeOperand()
            {
                TypeDefinitionId = GetRemoteId(typeId),
                AttributeId = Attributes.Value,
                BrowsePath = new QualifiedNameCollection(browsePath),
                IndexRange = (indexRange == NumericRange.Empty) ? string.Empty : indexRange.ToString()
            };

            Add(clause);
        }


        /// <summary>
        /// Adds a new item describing a field on the type.
        /// </summary>
        public void Add(ExpandedNodeId typeId, QualifiedName[] browsePath, NodeClass nodeClass)
        {
            // No IndexRange is set here, so the operand keeps its default range.
            SimpleAttributeOperand clause = new SimpleAttributeOperand()
            {
                TypeDefinitionId = GetRemoteId(typeId),
                AttributeId = (nodeClass == NodeClass.Variable) ? Attributes.Value : Attributes.NodeId,
                BrowsePath = (browsePath != null) ? new QualifiedNameCollection(browsePath) : new QualifiedNameCollection()
            };

            Add(clause);
        }

        /// <summary>
        /// Adds a new item describing a field on the type.
        /// </summary>
        public void Add(QualifiedName browseName)
        {
            Add(null, browseName, NumericRange.Empty);
        }

        /// <summary>
        /// Adds a new item describing a field on the type.
        /// </summary>
        public void Add(ExpandedNodeId typeId, QualifiedName browseName)
        {
            Add(typeId, browseName, NumericRange.Empty);
        }

        /// <summary>
        /// Adds a new item describing a field on the type.
        /// </summary>
        public void Add(ExpandedNodeId typeId, QualifiedName browseName, NumericRange indexRange)
        {
            SimpleAttributeOperand clause = new SimpleAttributeOperand()
            {
                TypeDefinitionId = GetRemoteId(typeId),
                AttributeId = Attributes.Value,
                BrowsePath = (browseName != null) ? new QualifiedNameCollection(new QualifiedName[] { browseName }) : new QualifiedNameCollection(),
                IndexRange = (indexRange == NumericRange.Empty) ? string.Empty : indexRange.ToString()
            };

            Add(clause);
        }

        /// <summary>
        /// Adds a new item describing a field on the type.
        /// </summary>
        public void Add(ExpandedNodeId typeId, QualifiedName browseName, NodeClass nodeClass)
        {
            SimpleAttributeOperand clause = new SimpleAttributeOperand()
            {
                TypeDefinitionId = GetRemoteId(typeId),
                AttributeId = (nodeClass == NodeClass.Variable) ? Attributes.Value : Attributes.NodeId,
                BrowsePath = (browseName != null) ? new QualifiedNameCollection(new QualifiedName[] { browseName }) : new QualifiedNameCollection()
            };

            Add(clause);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the ConditionId to the list of clauses.
        /// </summary>
        public void AddConditionId()
        {
            // Selecting the NodeId attribute of ConditionType with an empty browse path asks the
            // server for the ConditionId of each event.
            SimpleAttributeOperand clause = new SimpleAttributeOperand()
            {
                TypeDefinitionId = ObjectTypeIds.ConditionType,
                AttributeId = Attributes.NodeId,
                BrowsePath = new QualifiedNameCollection()
            };

            Add(clause);
        }

        #endregion

        #region IList<SimpleAttributeOperand> Members

        /// <summary>
        /// Implementation for of the method with the same name.
        /// </summary>
        public int IndexOf(SimpleAttributeOperand item)
        {
            return m_operands.IndexOf(item);
        }

        /// <summary>
        /// Implementation for of the method with the same name.
        /// </summary>
        public void Insert(int index, SimpleAttributeOperand item)
        {
            m_operands.Insert(index, item);
        }

        /// <summary>
        /// Implementation for of the method with the same name.
        /// </summary>
        public void RemoveAt(int index)
        {
            m_operands.RemoveAt(index);
        }

        /// <summary>
        /// Implementation for of the method with the same name.
        /// </summary>
        public SimpleAttributeOperand this[int index]
        {
            get
            {
                return m_operands[index];
            }

            set
            {
                m_operands[index] = value;
            }
        }

        #endregion

        #region ICollection<SimpleAttributeOperand> Members

        /// <summary>
        /// Implementation for of the method with the same name.
        /// </summary>
        public void Add(SimpleAttributeOperand item)
        {
            m_operands.Add(item);
        }

        /// <summary>
        /// Implementation for of the method with the same name.
        /// </summary>
        public void Clear()
        {
            m_operands.Clear();
        }

        /// <summary>
        /// Implementation for of the method with the same name.
        /// </summary>
        public bool Contains(SimpleAttributeOperand item)
        {
            return m_operands.Contains(item);
        }

        /// <summary>
        /// Implementation for of the method with the same name.
        /// </summary>
        public void CopyTo(SimpleAttributeOperand[] array, int arrayIndex)
        {
            m_operands.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Implementation for of the method with the same name.
        /// </summary>
        public int Count
        {
            get { return m_operands.Count; }
        }

        /// <summary>
        /// Implementation for of the method with the same name.
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Implementation for of the method with the same name.
        /// </summary>
        public bool Remove(SimpleAttributeOperand item)
        {
            return m_operands.Remove(item);
        }        
        #endregion

        #region IEnumerable<SimpleAttributeOperand> Members

        /// <summary>
        /// Implementation for of the method with the same name.
        /// </summary>
        public IEnumerator<SimpleAttributeOperand> GetEnumerator()
        {
            return m_operands.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Implementation for of the method with the same name.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Ajusts an expanded node id and returns a node id.
        /// </summary>
        /// <param name="typeId">The type id.</param>
        /// <returns></returns>
        private NodeId GetRemoteId(ExpandedNodeId typeId)
        {
            // A null type becomes BaseEventType, so every clause built here names a concrete type
            // definition.
            if (NodeId.IsNull(typeId))
            {
                return ObjectTypeIds.BaseEventType;
            }

            // A relative id already carries a namespace index and is used unchanged.
            if (!typeId.IsAbsolute)
            {
                return (NodeId)typeId;
            }

            // An absolute id can only be translated when a namespace table was supplied.
            // Collections built with the parameterless constructor accept only relative or null
            // type ids.
            if (m_namespaceUris == null)
            {
                throw new ArgumentException("Cannot translate absolute NodeId with a namespace table.", "typeId");
            }

            // An absolute id carries a namespace URI. It is mapped to its index in the table given
            // at construction, and that index replaces the URI in the result. For example, if the
            // URI is at position 2 in the table, the result is a NodeId in namespace 2 with the
            // same identifier.
            int namespaceIndex = m_namespaceUris.IndexOf(typeId.NamespaceUri);

            if (namespaceIndex < 0)
            {
                throw new ArgumentException("NamespaceUri is not in the namespace table. " + typeId.NamespaceUri, "typeId");
            }

            return new NodeId(typeId.IdType, typeId.Identifier, (ushort)namespaceIndex);
        }

        #endregion

        #region Private Fields
        /// <summary>
        /// Clauses are kept in insertion order, and that order matches the order of the fields in
        /// received notifications.
        /// </summary>
        private List<SimpleAttributeOperand> m_operands;
        /// <summary>
        /// This table is used only to translate absolute type ids and may be null.
        /// </summary>
        private StringTable m_namespaceUris;
        #endregion
    }
}
