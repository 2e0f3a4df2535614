using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region ServerContext Class
    /// <summary>
    /// What filters and type checks need from the server while a request runs.
    /// </summary>
    public abstract class ServerContext
    {
        /// <summary>
        /// The server's namespace table.
        /// </summary>
        public abstract NamespaceTable NamespaceUris { get; }

        /// <summary>
        /// The server's type tree.
        /// </summary>
        public abstract ITypeTable TypeTable { get; }
    }
    #endregion

    #region FilterManager Class
    /// <summary>
    /// Gives the fields of events (by browse path) small integer handles, remembers which fields
    /// the event filters of the clients select, validates event filters and evaluates their where clauses.
    /// </summary>
    public class FilterManager
    {
        #region Constructors
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public FilterManager(ServerManager server)
        {
            if (server == null) throw new ArgumentNullException(nameof(server));

            m_server = server;
            // Paths match exactly, case included.
            m_handles = new Dictionary<string, int>(StringComparer.Ordinal);
            m_subscribed = new HashSet<int>();
        }
        #endregion

        #region Field Handles
        /// <summary>
        /// The server's namespace table (used to build and resolve browse paths).
        /// </summary>
        public NamespaceTable NamespaceUris => m_server.NamespaceUris;

        /// <summary>
        /// Returns the handle of an event field ("Name" or "Name/Child" with "n:" namespace prefixes), creating it when new.
        /// </summary>
        public int CreateFieldHandle(string browsePath)
        {
            // This lock also guards m_subscribed.
            lock (m_handles)
            {
                int handle = 0;

                // A null path shares the handle of the empty path.
                if (!m_handles.TryGetValue(browsePath ?? String.Empty, out handle))
                {
                    // Handles run 1, 2, 3 in order of first use and no entry is removed here, so
                    // Count + 1 is always new and 0 is never a handle.
                    handle = m_handles.Count + 1;
                    m_handles[browsePath ?? String.Empty] = handle;
                }

                return handle;
            }
        }

        /// <summary>
        /// Returns the handle of an event field (created when new).
        /// </summary>
        public int GetFieldHandle(string browsePath)
        {
            // An unknown path gets a new handle here too.
            return CreateFieldHandle(browsePath);
        }

        /// <summary>
        /// True if an event filter of a client selects the field, so events must carry its value.
        /// </summary>
        public bool IsSubscribed(int handle)
        {
            lock (m_handles)
            {
                return m_subscribed.Contains(handle);
            }
        }
        #endregion

        #region Validation
        /// <summary>
        /// Checks an event filter and prepares its operands: each select clause and each attribute
        /// operand of the where clause gets the handle of its field.
        /// </summary>
        public StatusCode ValidateFilter(ServerContext context, EventFilter filter, out EventFilterResult result)
        {
            result = new EventFilterResult();

            if (filter == null)
            {
                return StatusCodes.BadEventFilterInvalid;
            }

            bool error = false;

            // An empty select list makes the filter invalid, but the where clause is still checked
            // so its results can be returned.
            if (filter.SelectClauses == null || filter.SelectClauses.Count == 0)
            {
                error = true;
            }
            else
            {
                foreach (SimpleAttributeOperand clause in filter.SelectClauses)
                {
                    // Each valid select clause is prepared and its field marked subscribed even
                    // when the filter as a whole ends up rejected.
                    StatusCode status = PrepareOperand(clause);
                    result.SelectClauseResults.Add(status);
                    error |= StatusCode.IsBad(status);
                }
            }

            if (filter.WhereClause != null && filter.WhereClause.Elements != null)
            {
                ContentFilterResult whereResult = new ContentFilterResult();
                bool whereError = false;

                for (int ii = 0; ii < filter.WhereClause.Elements.Count; ii++)
                {
                    ContentFilterElementResult elementResult = ValidateElement(context, filter.WhereClause, ii);
                    whereResult.ElementResults.Add(elementResult);
                    whereError |= StatusCode.IsBad(elementResult.StatusCode);
                }

                // Element results are returned only when some element failed.
                if (whereError)
                {
                    result.WhereClauseResult = whereResult;
                    error = true;
                }
            }

            // an all-good result is returned empty.
            if (!error)
            {
                result.SelectClauseResults.Clear();
                return StatusCodes.Good;
            }

            return StatusCodes.BadEventFilterInvalid;
        }

        private StatusCode PrepareOperand(SimpleAttributeOperand operand)
        {
            if (operand == null)
            {
                return StatusCodes.BadFilterOperandInvalid;
            }

            // Only the Value and NodeId attributes are accepted.
            if (operand.AttributeId != Attributes.Value && operand.AttributeId != Attributes.NodeId)
            {
                return StatusCodes.BadAttributeIdInvalid;
            }

            string path = ToPath(operand.BrowsePath);

            OptimizedOperand optimized = new OptimizedOperand(operand.TypeDefinitionId, path)
            {
                AttributeId = operand.AttributeId,
                Handle = CreateFieldHandle(path)
            };

            lock (m_handles)
            {
                m_subscribed.Add(optimized.Handle);
            }

            // The operand carries its handle from here on.
            operand.UserData = optimized;
            return StatusCodes.Good;
        }

        private ContentFilterElementResult ValidateElement(ServerContext context, ContentFilter filter, int index)
        {
            ContentFilterElement element = filter.Elements[index];
            ContentFilterElementResult result = new ContentFilterElementResult() { StatusCode = StatusCodes.Good };

            // A missing operand list counts as zero operands.
            int count = (element.FilterOperands != null) ? element.FilterOperands.Count : 0;
            int min = 0;
            int max = 0;

            switch (element.FilterOperator)
            {
                case FilterOperator.IsNull:
                case FilterOperator.Not:
                case FilterOperator.OfType:
                case FilterOperator.InView: min = 1; max = 1; break;
                case FilterOperator.Between: min = 3; max = 3; break;
                // The value plus at least one candidate.
                case FilterOperator.InList: min = 2; max = Int32.MaxValue; break;
                case FilterOperator.Equals:
                case FilterOperator.GreaterThan:
                case FilterOperator.LessThan:
                case FilterOperator.GreaterThanOrEqual:
                case FilterOperator.LessThanOrEqual:
                case FilterOperator.Like:
                case FilterOperator.And:
                case FilterOperator.Or:
                case FilterOperator.Cast:
                case FilterOperator.BitwiseAnd:
                case FilterOperator.BitwiseOr: min = 2; max = 2; break;
                // Other operators, RelatedTo among them, are refused.
                default:
                    result.StatusCode = StatusCodes.BadFilterOperatorUnsupported;
                    return result;
            }

            if (count < min || count > max)
            {
                result.StatusCode = StatusCodes.BadFilterOperandCountMismatch;
                return result;
            }

            for (int ii = 0; ii < count; ii++)
            {
                object operand = element.FilterOperands[ii] != null ? element.FilterOperands[ii].Body : null;
                StatusCode status = StatusCodes.Good;

                if (operand is SimpleAttributeOperand)
                {
                    status = PrepareOperand((SimpleAttributeOperand)operand);
                }
                else if (operand is ElementOperand)
                {
                    // an element may only refer to elements after it (no loops).
                    uint target = ((ElementOperand)operand).Index;

                    // References only to later elements keep evaluation from looping: every chain
                    // of element operands ends at the last element. Element 2 may refer to 3 or
                    // later, never to 2 or earlier.
                    if (target <= index || target >= filter.Elements.Count)
                    {
                        status = StatusCodes.BadFilterOperandInvalid;
                    }
                }
                else if (!(operand is LiteralOperand))
                {
                    status = StatusCodes.BadFilterOperandInvalid;
                }

                // OfType needs a literal type id; any other operand is refused even if valid
                // elsewhere.
                if (element.FilterOperator == FilterOperator.OfType && !(operand is LiteralOperand))
                {
                    status = StatusCodes.BadFilterOperandInvalid;
                }

                result.OperandStatusCodes.Add(status);

                if (StatusCode.IsBad(status))
                {
                    result.StatusCode = StatusCodes.BadFilterOperandInvalid;
                }
            }

            if (StatusCode.IsGood(result.StatusCode))
            {
                // A good element reports no per-operand codes, as with select clauses.
                result.OperandStatusCodes.Clear();
            }

            return result;
        }

        /// <summary>
        /// The field path of a browse path as GenericEvent.ToPath builds it.
        /// </summary>
        private static string ToPath(QualifiedNameCollection browsePath)
        {
            if (browsePath == null || browsePath.Count == 0)
            {
                return String.Empty;
            }

            StringBuilder buffer = new StringBuilder();

            foreach (QualifiedName name in browsePath)
            {
                // Null names are skipped, so no empty segment appears between slashes.
                if (QualifiedName.IsNull(name))
                {
                    continue;
                }

                if (buffer.Length > 0)
                {
                    buffer.Append('/');
                }

                buffer.Append(name.ToString());
            }

            return buffer.ToString();
        }
        #endregion

        #region Evaluation
        /// <summary>
        /// Evaluates the where clause of an event filter against an event; an empty clause selects every event.
        /// </summary>
        public static bool Evaluate(RequestContext context, ContentFilter whereClause, GenericEvent e)
        {
            if (whereClause == null || whereClause.Elements == null || whereClause.Elements.Count == 0)
            {
                return true;
            }

            try
            {
                // Element 0 is the root. Only true selects the event; false and unknown (null)
                // both drop it.
                return ToBoolean(EvaluateElement(context, whereClause, 0, e)) == true;
            }
            catch (Exception exception) when (exception is InvalidCastException || exception is FormatException || exception is OverflowException || exception is ArgumentException)
            {
                return false;
            }
        }

        private static object EvaluateElement(RequestContext context, ContentFilter filter, int index, GenericEvent e)
        {
            ContentFilterElement element = filter.Elements[index];
            ExtensionObjectCollection operands = element.FilterOperands;

            switch (element.FilterOperator)
            {
                case FilterOperator.And:
                {
                    bool? left = ToBoolean(GetOperand(context, filter, operands, 0, e));
                    // Three-valued And: a false left side skips the right side, and true with
                    // unknown stays unknown.
                    if (left == false) return false;
                    bool? right = ToBoolean(GetOperand(context, filter, operands, 1, e));
                    if (right == false) return false;
                    return (left == true && right == true) ? (object)true : null;
                }

                case FilterOperator.Or:
                {
                    bool? left = ToBoolean(GetOperand(context, filter, operands, 0, e));
                    // Or mirrors And: a true side wins, and unknown with false stays unknown.
                    if (left == true) return true;
                    bool? right = ToBoolean(GetOperand(context, filter, operands, 1, e));
                    if (right == true) return true;
                    return (left == false && right == false) ? (object)false : null;
                }

                case FilterOperator.Not:
                {
                    bool? value = ToBoolean(GetOperand(context, filter, operands, 0, e));
                    // Unknown stays unknown.
                    return (value == null) ? null : (object)!value.Value;
                }

                case FilterOperator.IsNull:
                    // Also true for a missing operand, since it reads as null.
                    return GetOperand(context, filter, operands, 0, e) == null;

                case FilterOperator.Equals:
                    // Compare returns null for values that cannot be compared, and every
                    // relational test on a null int? is false, so such operands never match. Two
                    // null operands compare equal.
                    return Compare(GetOperand(context, filter, operands, 0, e), GetOperand(context, filter, operands, 1, e)) == 0;

                case FilterOperator.GreaterThan:
                    return Compare(GetOperand(context, filter, operands, 0, e), GetOperand(context, filter, operands, 1, e)) > 0;

                case FilterOperator.LessThan:
                    return Compare(GetOperand(context, filter, operands, 0, e), GetOperand(context, filter, operands, 1, e)) < 0;

                case FilterOperator.GreaterThanOrEqual:
                    return Compare(GetOperand(context, filter, operands, 0, e), GetOperand(context, filter, operands, 1, e)) >= 0;

                case FilterOperator.LessThanOrEqual:
                    return Compare(GetOperand(context, filter, operands, 0, e), GetOperand(context, filter, operands, 1, e)) <= 0;

                case FilterOperator.Between:
                {
                    object value = GetOperand(context, filter, operands, 0, e);
                    // Both bounds are inclusive.
                    return Compare(value, GetOperand(context, filter, operands, 1, e)) >= 0 && Compare(value, GetOperand(context, filter, operands, 2, e)) <= 0;
                }

                case FilterOperator.InList:
                {
                    object value = GetOperand(context, filter, operands, 0, e);

                    // Operand 0 is the value; every later operand is a candidate.
                    for (int ii = 1; ii < operands.Count; ii++)
                    {
                        if (Compare(value, GetOperand(context, filter, operands, ii, e)) == 0)
                        {
                            return true;
                        }
                    }

                    return false;
                }

                case FilterOperator.Like:
                {
                    // Anything but a string, LocalizedText included, reads as null and fails the
                    // match.
                    string value = GetOperand(context, filter, operands, 0, e) as string;
                    string pattern = GetOperand(context, filter, operands, 1, e) as string;
                    // Singleline lets % match across line breaks.
                    return value != null && pattern != null && Regex.IsMatch(value, LikeToRegex(pattern), RegexOptions.Singleline);
                }

                case FilterOperator.OfType:
                {
                    NodeId typeId = GetOperand(context, filter, operands, 0, e) as NodeId;

                    if (NodeId.IsNull(typeId) || NodeId.IsNull(e.EventType))
                    {
                        return false;
                    }

                    // Exact type first, then subtypes through the type tree; without a type table
                    // only the exact type passes.
                    return e.EventType == typeId || (context != null && context.TypeTable != null && context.TypeTable.IsTypeOf(e.EventType, typeId));
                }

                case FilterOperator.Cast:
                    // The target type is not read; the value passes through unchanged.
                    return GetOperand(context, filter, operands, 0, e);

                case FilterOperator.BitwiseAnd:
                case FilterOperator.BitwiseOr:
                {
                    object left = GetOperand(context, filter, operands, 0, e);
                    object right = GetOperand(context, filter, operands, 1, e);

                    // A missing or non-integer operand gives unknown.
                    if (!IsInteger(left) || !IsInteger(right))
                    {
                        return null;
                    }

                    long a = Convert.ToInt64(left, CultureInfo.InvariantCulture);
                    long b = Convert.ToInt64(right, CultureInfo.InvariantCulture);
                    return (element.FilterOperator == FilterOperator.BitwiseAnd) ? (a & b) : (a | b);
                }

                case FilterOperator.InView:
                    // events are not restricted to views.
                    return true;
            }

            // RelatedTo is not supported for events.
            return false;
        }

        private static object GetOperand(RequestContext context, ContentFilter filter, ExtensionObjectCollection operands, int index, GenericEvent e)
        {
            // A missing or null operand reads as null.
            object operand = (operands != null && index < operands.Count && operands[index] != null) ? operands[index].Body : null;

            if (operand is LiteralOperand)
            {
                return ((LiteralOperand)operand).Value.Value;
            }

            if (operand is ElementOperand)
            {
                // The recursion ends because validation accepts only references to later elements.
                return EvaluateElement(context, filter, (int)((ElementOperand)operand).Index, e);
            }

            if (operand is SimpleAttributeOperand)
            {
                return e.Get((SimpleAttributeOperand)operand).Value;
            }

            return null;
        }

        private static bool? ToBoolean(object value)
        {
            if (value is bool)
            {
                return (bool)value;
            }

            if (value == null)
            {
                return null;
            }

            if (IsNumber(value))
            {
                // Any non-zero number is true.
                return Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
            }

            if (value is string)
            {
                bool result;
                // Boolean.TryParse accepts "true" or "false" in any case; other text is unknown.
                return Boolean.TryParse((string)value, out result) ? result : (bool?)null;
            }

            return null;
        }

        /// <summary>
        /// Compares two operand values: numbers by value, other types of the same kind by their own order;
        /// values that cannot be compared are never equal, greater or less.
        /// </summary>
        private static int? Compare(object left, object right)
        {
            if (left == null || right == null)
            {
                // Two nulls are equal; null against a value cannot be compared.
                return (left == null && right == null) ? 0 : (int?)null;
            }

            if (IsNumber(left) && IsNumber(right))
            {
                // Mixed numeric types compare as doubles, so 1 equals 1.0; longs past 2^53 lose
                // precision and may compare equal.
                return Convert.ToDouble(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(right, CultureInfo.InvariantCulture));
            }

            if (left is string && right is string)
            {
                // Ordinal, so case matters.
                return String.CompareOrdinal((string)left, (string)right);
            }

            if (left is LocalizedText || right is LocalizedText)
            {
                // LocalizedText compares by its text alone, locale ignored, also against a plain
                // string.
                string a = (left is LocalizedText) ? ((LocalizedText)left).Text : left as string;
                string b = (right is LocalizedText) ? ((LocalizedText)right).Text : right as string;
                return (a != null && b != null) ? String.CompareOrdinal(a, b) : (int?)null;
            }

            if (left is NodeId || right is NodeId || left is ExpandedNodeId || right is ExpandedNodeId)
            {
                // Node ids can only be equal; with no order, greater and less are always false.
                return Object.Equals(left, right) || Object.Equals(right, left) ? 0 : (int?)null;
            }

            // Same-type comparables such as DateTime or Guid use their own order.
            if (left.GetType() == right.GetType() && left is IComparable)
            {
                return ((IComparable)left).CompareTo(right);
            }

            if (left is byte[] && right is byte[])
            {
                byte[] a = (byte[])left;
                byte[] b = (byte[])right;

                // Shorter arrays sort first whatever their bytes: {9} is less than {0, 0}.
                if (a.Length != b.Length)
                {
                    return a.Length.CompareTo(b.Length);
                }

                for (int ii = 0; ii < a.Length; ii++)
                {
                    if (a[ii] != b[ii])
                    {
                        return a[ii].CompareTo(b[ii]);
                    }
                }

                return 0;
            }

            // Other values can only be equal.
            return Object.Equals(left, right) ? 0 : (int?)null;
        }

        private static bool IsNumber(object value)
        {
            return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint ||
                value is long || value is ulong || value is float || value is double || value is decimal;
        }

        private static bool IsInteger(object value)
        {
            // ulong is left out so every accepted value fits in a long.
            return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long;
        }

        /// <summary>
        /// Converts a Like pattern (% any text, _ one character, [list], [^list]) to a regular expression.
        /// </summary>
        private static string LikeToRegex(string pattern)
        {
            // Anchored at both ends, so the whole string must match.
            StringBuilder buffer = new StringBuilder("^");

            for (int ii = 0; ii < pattern.Length; ii++)
            {
                char c = pattern[ii];

                switch (c)
                {
                    case '%': buffer.Append(".*"); break;
                    case '_': buffer.Append('.'); break;

                    case '[':
                    {
                        int end = pattern.IndexOf(']', ii + 1);

                        if (end < 0)
                        {
                            // An unclosed bracket is literal: "a[b" matches only "a[b".
                            buffer.Append(Regex.Escape(c.ToString()));
                            break;
                        }

                        string list = pattern.Substring(ii + 1, end - ii - 1);
                        bool negate = list.StartsWith("^", StringComparison.Ordinal);

                        buffer.Append('[');

                        if (negate)
                        {
                            buffer.Append('^');
                            list = list.Substring(1);
                        }

                        // Backslashes are doubled so they stay literal in the class; other
                        // characters keep their regex meaning, so "a-z" stays a range.
                        buffer.Append(list.Replace("\\", "\\\\").Replace("]", "\\]"));
                        buffer.Append(']');
                        // Resume after the closing bracket.
                        ii = end;
                        break;
                    }

                    // Everything else is escaped, so "." and "*" are literal.
                    default: buffer.Append(Regex.Escape(c.ToString())); break;
                }
            }

            buffer.Append('$');
            return buffer.ToString();
        }
        #endregion

        #region Private Fields
        private readonly ServerManager m_server;
        private readonly Dictionary<string, int> m_handles;
        private readonly HashSet<int> m_subscribed;
        #endregion
    }
    #endregion
}
