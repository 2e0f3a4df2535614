using System;
using System.Text;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A multi-dimensional array held as a flat array of elements (row-major order, the order of
    /// the OPC UA encodings) plus its dimensions.
    /// </summary>
    public class Matrix : ICloneable, IFormattable
    {
        #region Constructors
        /// <summary>
        /// Initializes the matrix from an array. A multi-dimensional array is flattened and its
        /// dimensions are kept; a one-dimensional array is taken as the elements.
        /// </summary>
        public Matrix(Array value, BuiltInType builtInType)
        {
            m_builtInType = builtInType;

            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            // The length of every dimension is recorded before flattening. For example, a 2x3
            // array gives dimensions {2,3}.
            m_dimensions = new int[value.Rank];

            for (int ii = 0; ii < m_dimensions.Length; ii++)
            {
                m_dimensions[ii] = value.GetLength(ii);
            }

            if (value.Rank == 1)
            {
                // A one-dimensional input array is stored without copying, so later changes to it
                // show through Elements.
                m_elements = value;
            }
            else
            {
                // The flat array keeps the source element type, so ToArray can rebuild an array of
                // the same type.
                Type elementType = value.GetType().GetElementType();
                m_elements = Array.CreateInstance(elementType, value.Length);

                int index = 0;

                // Enumerating a multi-dimensional .NET array visits the last index fastest, which
                // is the row-major order Elements uses.
                foreach (object element in value)
                {
                    m_elements.SetValue(element, index++);
                }
            }
        }

        /// <summary>
        /// Initializes the matrix from flat elements and the dimensions.
        /// </summary>
        public Matrix(Array elements, BuiltInType builtInType, params int[] dimensions)
        {
            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }

            m_elements = elements;
            m_builtInType = builtInType;

            // Null or empty dimensions mean one dimension of length elements.Length.
            if (dimensions != null && dimensions.Length > 0)
            {
                int length = 1;

                for (int ii = 0; ii < dimensions.Length; ii++)
                {
                    // For dimensions {2,3} this yields 6, which must equal elements.Length.
                    length *= dimensions[ii];
                }

                if (length != elements.Length)
                {
                    throw new ArgumentException("The number of elements does not match the dimensions.", nameof(dimensions));
                }

                // Dimensions are copied, so a caller reusing its array cannot change this matrix's
                // shape.
                m_dimensions = (int[])dimensions.Clone();
            }
            else
            {
                m_dimensions = new int[] { elements.Length };
            }
        }
        #endregion

        #region Public Members
        /// <summary>
        /// The flat elements in row-major order.
        /// </summary>
        public Array Elements => m_elements;

        /// <summary>
        /// The length of each dimension.
        /// </summary>
        public int[] Dimensions => m_dimensions;

        /// <summary>
        /// The type info of the matrix.
        /// </summary>
        public TypeInfo TypeInfo => new TypeInfo(m_builtInType, m_dimensions.Length);

        /// <summary>
        /// Returns the matrix as a .NET multi-dimensional array.
        /// </summary>
        public Array ToArray()
        {
            Type elementType = m_elements.GetType().GetElementType();
            Array array = Array.CreateInstance(elementType, m_dimensions);

            if (m_elements.Length == 0)
            {
                return array;
            }

            // The index array is reused for every element to avoid allocating one per element.
            int[] indexes = new int[m_dimensions.Length];

            for (int ii = 0; ii < m_elements.Length; ii++)
            {
                int divisor = m_elements.Length;
                int remainder = ii;

                for (int jj = 0; jj < indexes.Length; jj++)
                {
                    // This is row-major decoding. For dimensions {2,3} and ii=4, the divisor goes
                    // 6 to 3, giving index 4/3=1 and remainder 1. Then the divisor goes 3 to 1,
                    // giving index 1. The element lands at [1,1].
                    divisor /= m_dimensions[jj];
                    indexes[jj] = remainder / divisor;
                    remainder = remainder % divisor;
                }

                array.SetValue(m_elements.GetValue(ii), indexes);
            }

            return array;
        }
        #endregion

        #region Overridden Methods
        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            Matrix matrix = obj as Matrix;

            if (matrix == null)
            {
                return false;
            }

            // Shape is compared before elements. The same six elements with dimensions {2,3} and
            // {3,2} are unequal.
            if (!TypeUtils.IsEqual(m_dimensions, matrix.m_dimensions))
            {
                return false;
            }

            return TypeUtils.IsEqual(m_elements, matrix.m_elements);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            int hash = m_builtInType.GetHashCode();

            foreach (int dimension in m_dimensions)
            {
                hash = hash * 31 + dimension;
            }

            return hash;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <inheritdoc/>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Only the default format is accepted. Output looks like the type name followed by the
            // dimensions, such as Int32[2,3].
            if (format != null)
            {
                throw new FormatException(String.Format("Invalid format string: '{0}'.", format));
            }

            StringBuilder buffer = new StringBuilder();
            buffer.Append(m_builtInType);
            buffer.Append('[');

            for (int ii = 0; ii < m_dimensions.Length; ii++)
            {
                if (ii > 0)
                {
                    buffer.Append(',');
                }

                buffer.Append(m_dimensions[ii]);
            }

            buffer.Append(']');
            return buffer.ToString();
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Makes a deep copy of the matrix.
        /// </summary>
        public object Clone()
        {
            // The elements are cloned, and the constructor copies m_dimensions, so the new matrix
            // shares no arrays with this one.
            return new Matrix((Array)TypeUtils.Clone(m_elements), m_builtInType, m_dimensions);
        }
        #endregion

        #region Private Fields
        private readonly Array m_elements;
        private readonly int[] m_dimensions;
        private readonly BuiltInType m_builtInType;
        #endregion
    }
}
