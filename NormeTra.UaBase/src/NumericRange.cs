using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace NormeTra.UaBase
{
    /// <summary>
    /// An index range of an array value (the NumericRange of the specification): "i" selects one
    /// element, "i:j" the elements i to j; dimensions are separated by commas ("1:2,0:3"), the
    /// first range selects the elements of the array and each further range selects within the
    /// elements (the characters of a string, the bytes of a ByteString, the items of an inner array).
    /// </summary>
    public struct NumericRange : IFormattable
    {
        #region Private Fields
        private int m_begin;
        private int m_end;
        private NumericRange[] m_subRanges;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a range of one dimension.
        /// </summary>
        /// <param name="begin">The first index; -1 for an empty range.</param>
        /// <param name="end">The last index; -1 when the range selects one element.</param>
        public NumericRange(int begin, int end)
        {
            m_begin = -1;
            m_end = -1;
            m_subRanges = null;

            if (begin < -1 || end < -1 || (end != -1 && begin >= end) || (begin == -1 && end != -1))
            {
                throw new ArgumentOutOfRangeException(nameof(begin), "The range must have begin < end.");
            }

            m_begin = begin;
            m_end = end;
        }

        /// <summary>
        /// Creates a range that selects one element.
        /// </summary>
        public NumericRange(int index) : this(index, -1)
        {
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The range that selects everything.
        /// </summary>
        public static NumericRange Empty
        {
            get { return new NumericRange { m_begin = -1, m_end = -1 }; }
        }

        /// <summary>
        /// The first index; -1 when the range is empty.
        /// </summary>
        public int Begin
        {
            get { return m_begin; }
        }

        /// <summary>
        /// The last index; -1 when the range selects one element.
        /// </summary>
        public int End
        {
            get { return m_end; }
        }

        /// <summary>
        /// The number of elements the first dimension selects; 0 when the range is empty.
        /// </summary>
        public int Count
        {
            get
            {
                if (m_begin == -1)
                {
                    return 0;
                }

                return (m_end == -1) ? 1 : m_end - m_begin + 1;
            }
        }

        /// <summary>
        /// The number of dimensions of the range.
        /// </summary>
        public int Dimensions
        {
            get { return (m_subRanges != null) ? m_subRanges.Length : (m_begin == -1 ? 0 : 1); }
        }

        /// <summary>
        /// The range of each dimension when the range has more than one.
        /// </summary>
        public NumericRange[] SubRanges
        {
            get { return m_subRanges; }
        }

        /// <summary>
        /// Whether the range selects the whole value.
        /// </summary>
        public bool IsEmpty
        {
            get { return m_begin == -1 && m_subRanges == null; }
        }
        #endregion

        #region Parse
        /// <summary>
        /// Parses a range string; null or an empty string gives <see cref="Empty"/>.
        /// </summary>
        /// <exception cref="StatusException">BadIndexRangeInvalid when the text is no valid range.</exception>
        public static NumericRange Parse(string textToParse)
        {
            if (String.IsNullOrEmpty(textToParse))
            {
                return Empty;
            }

            string[] dimensions = textToParse.Split(',');

            if (dimensions.Length == 1)
            {
                return ParseDimension(textToParse, textToParse);
            }

            var ranges = new NumericRange[dimensions.Length];

            for (int ii = 0; ii < dimensions.Length; ii++)
            {
                ranges[ii] = ParseDimension(dimensions[ii], textToParse);
            }

            NumericRange range = ranges[0];
            range.m_subRanges = ranges;
            return range;
        }

        private static NumericRange ParseDimension(string text, string textToParse)
        {
            int index = text.IndexOf(':');
            int begin;
            int end = -1;

            if (index < 0)
            {
                if (!TryParseIndex(text, out begin))
                {
                    throw new StatusException(StatusCodes.BadIndexRangeInvalid, "Invalid index range: '{0}'.", textToParse);
                }
            }
            else
            {
                if (!TryParseIndex(text.Substring(0, index), out begin) || !TryParseIndex(text.Substring(index + 1), out end) || begin >= end)
                {
                    throw new StatusException(StatusCodes.BadIndexRangeInvalid, "Invalid index range: '{0}'.", textToParse);
                }
            }

            return new NumericRange { m_begin = begin, m_end = end };
        }

        private static bool TryParseIndex(string text, out int value)
        {
            // only plain decimal digits: no sign, no blanks.
            value = -1;

            if (String.IsNullOrEmpty(text))
            {
                return false;
            }

            foreach (char ch in text)
            {
                if (ch < '0' || ch > '9')
                {
                    return false;
                }
            }

            return Int32.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out value);
        }
        #endregion

        #region ApplyRange
        /// <summary>
        /// Replaces the value with the part the range selects (reading with an index range).
        /// </summary>
        /// <param name="value">The value: an array, a string or a ByteString; replaced by the selection.</param>
        /// <returns>Good, BadIndexRangeNoData when the range lies outside the value, BadIndexRangeInvalid when the value cannot be indexed.</returns>
        public StatusCode ApplyRange(ref object value)
        {
            if (IsEmpty)
            {
                return StatusCodes.Good;
            }

            if (value == null)
            {
                return StatusCodes.BadIndexRangeNoData;
            }

            NumericRange[] ranges = m_subRanges ?? new NumericRange[] { this };
            object result;
            StatusCode error = ApplyRange(value, ranges, 0, out result);

            if (StatusCode.IsBad(error))
            {
                return error;
            }

            value = result;
            return StatusCodes.Good;
        }

        private static StatusCode ApplyRange(object value, NumericRange[] ranges, int dimension, out object result)
        {
            result = null;
            NumericRange range = ranges[dimension];
            IList list = AsList(value);

            if (list == null)
            {
                return StatusCodes.BadIndexRangeInvalid;
            }

            if (range.m_begin >= list.Count)
            {
                return StatusCodes.BadIndexRangeNoData;
            }

            int end = (range.m_end == -1) ? range.m_begin : Math.Min(range.m_end, list.Count - 1);
            int count = end - range.m_begin + 1;

            if (value is string text)
            {
                result = text.Substring(range.m_begin, count);
                return StatusCodes.Good;
            }

            Type elementType = value.GetType().IsArray ? value.GetType().GetElementType() : typeof(object);
            Array selection = Array.CreateInstance(elementType, count);

            for (int ii = 0; ii < count; ii++)
            {
                object element = list[range.m_begin + ii];

                if (dimension + 1 < ranges.Length)
                {
                    if (element == null)
                    {
                        return StatusCodes.BadIndexRangeNoData;
                    }

                    StatusCode error = ApplyRange(element, ranges, dimension + 1, out element);

                    if (StatusCode.IsBad(error))
                    {
                        return error;
                    }
                }

                selection.SetValue(element, ii);
            }

            result = selection;
            return StatusCodes.Good;
        }
        #endregion

        #region UpdateRange
        /// <summary>
        /// Writes the source into the part of the destination that the range selects (writing with
        /// an index range). The source holds exactly the selected elements.
        /// </summary>
        /// <param name="dst">The value to change: an array, a string or a ByteString; replaced by the result.</param>
        /// <param name="src">The new elements.</param>
        /// <returns>Good, BadIndexRangeNoData when the range lies outside the destination, BadIndexRangeInvalid when the source does not fit the range.</returns>
        public StatusCode UpdateRange(ref object dst, object src)
        {
            if (IsEmpty)
            {
                dst = src;
                return StatusCodes.Good;
            }

            if (dst == null)
            {
                return StatusCodes.BadIndexRangeNoData;
            }

            NumericRange[] ranges = m_subRanges ?? new NumericRange[] { this };
            return UpdateRange(ref dst, src, ranges, 0);
        }

        private static StatusCode UpdateRange(ref object dst, object src, NumericRange[] ranges, int dimension)
        {
            NumericRange range = ranges[dimension];
            IList target = AsList(dst);
            IList source = AsList(src);

            if (target == null || source == null)
            {
                return StatusCodes.BadIndexRangeInvalid;
            }

            if (range.m_begin >= target.Count || (range.m_end != -1 && range.m_end >= target.Count))
            {
                return StatusCodes.BadIndexRangeNoData;
            }

            if (source.Count != range.Count)
            {
                return StatusCodes.BadIndexRangeInvalid;
            }

            if (dst is string text)
            {
                if (!(src is string))
                {
                    return StatusCodes.BadTypeMismatch;
                }

                dst = text.Substring(0, range.m_begin) + (string)src + text.Substring(range.m_begin + range.Count);
                return StatusCodes.Good;
            }

            if (dst.GetType() != src.GetType() && dimension + 1 == ranges.Length)
            {
                return StatusCodes.BadTypeMismatch;
            }

            for (int ii = 0; ii < range.Count; ii++)
            {
                object element = source[ii];

                if (dimension + 1 < ranges.Length)
                {
                    object inner = target[range.m_begin + ii];

                    if (inner == null)
                    {
                        return StatusCodes.BadIndexRangeNoData;
                    }

                    StatusCode error = UpdateRange(ref inner, element, ranges, dimension + 1);

                    if (StatusCode.IsBad(error))
                    {
                        return error;
                    }

                    element = inner;
                }

                target[range.m_begin + ii] = element;
            }

            return StatusCodes.Good;
        }

        private static IList AsList(object value)
        {
            if (value is string text)
            {
                return text.ToCharArray();
            }

            if (value is Array array && array.Rank == 1)
            {
                return array;
            }

            return value as IList;
        }
        #endregion

        #region Overridden Methods
        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (!(obj is NumericRange range))
            {
                return false;
            }

            if (range.m_begin != m_begin || range.m_end != m_end)
            {
                return false;
            }

            int count = (m_subRanges != null) ? m_subRanges.Length : 0;
            int otherCount = (range.m_subRanges != null) ? range.m_subRanges.Length : 0;

            if (count != otherCount)
            {
                return false;
            }

            for (int ii = 0; ii < count; ii++)
            {
                if (m_subRanges[ii].m_begin != range.m_subRanges[ii].m_begin || m_subRanges[ii].m_end != range.m_subRanges[ii].m_end)
                {
                    return false;
                }
            }

            return true;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return ((m_begin * 397) ^ m_end) * 31 + Dimensions;
        }

        /// <summary>Whether two ranges are the same.</summary>
        public static bool operator ==(NumericRange value1, NumericRange value2)
        {
            return value1.Equals(value2);
        }

        /// <summary>Whether two ranges differ.</summary>
        public static bool operator !=(NumericRange value1, NumericRange value2)
        {
            return !value1.Equals(value2);
        }

        /// <summary>
        /// The range in the text form that <see cref="Parse"/> reads; empty for <see cref="Empty"/>.
        /// </summary>
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <inheritdoc/>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (format != null)
            {
                throw new FormatException(String.Format("Invalid format string: '{0}'.", format));
            }

            if (IsEmpty)
            {
                return String.Empty;
            }

            var builder = new StringBuilder();
            NumericRange[] ranges = m_subRanges ?? new NumericRange[] { this };

            for (int ii = 0; ii < ranges.Length; ii++)
            {
                if (ii > 0)
                {
                    builder.Append(',');
                }

                builder.Append(ranges[ii].m_begin.ToString(CultureInfo.InvariantCulture));

                if (ranges[ii].m_end != -1)
                {
                    builder.Append(':').Append(ranges[ii].m_end.ToString(CultureInfo.InvariantCulture));
                }
            }

            return builder.ToString();
        }
        #endregion
    }
}
