using System;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    #region BufferManager Class

    /// <summary>
    /// A pool of buffers.
    /// </summary>
    public class BufferCollection : List<ArraySegment<byte>>
    {
        /// <summary>
        /// Initializes an empty buffer collection.
        /// </summary>
        public BufferCollection()
        {
            // Do nothing.
        }

        /// <summary>
        /// Initializes an collection with the specified capacity.
        /// </summary>
        public BufferCollection(int capacity) : base(capacity)
        {
            // Do nothing.
        }

        /// <summary>
        /// Initializes a collection with a single buffer.
        /// </summary>
        public BufferCollection(ArraySegment<byte> segment)
        {
            Add(segment);
        }

        /// <summary>
        /// Initializes a collection with a single buffer.
        /// </summary>
        public BufferCollection(byte[] array, int offset, int count)
        {
            // ArraySegment throws on a null array, or on an offset and count that fall outside it.
            Add(new ArraySegment<byte>(array, offset, count));
        }

        /// <summary>
        /// Returns all of the buffers to the buffer manager.
        /// </summary>
        public int Release(BufferManager bufferManager, string owner)
        {
            // Sums segment lengths, not backing array lengths. For example, segments of 10 and 20
            // bytes give 30.
            int totalSize = 0;

            for (int ii = 0; ii < Count; ii++)
            {
                var segment = this[ii];

                totalSize += segment.Count;

                // Only the backing array is handed back. The segment's offset and count are not
                // passed to the manager.
                bufferManager.ReturnBuffer(segment.Array, owner);
            }

            // Emptying the collection makes a second call return 0 and hand nothing back.
            Clear();

            return totalSize;
        }

        /// <summary>
        /// Returns the total size of the buffers.
        /// </summary>
        public int TotalSize
        {
            get
            {
                int totalSize = 0;

                for (int ii = 0; ii < Count; ii++)
                {
                    // Counts only the bytes each segment covers. A 4-byte segment of a 100-byte
                    // array adds 4.
                    totalSize += this[ii].Count;
                }

                return totalSize;
            }
        }
    }

    /// <summary>
    /// A pool of reusable buffers.
    /// </summary>
    public class BufferManager
    {
        /// <summary>
        /// Initializes a new buffer manager.
        /// </summary>
        public BufferManager(string name, int maxPoolSize, int maxBufferSize)
        {
            m_maxBufferSize = maxBufferSize;
        }

        private readonly int m_maxBufferSize;
        #region BufferStateChanged Event Support Functions

        /// <summary>
        /// The event signature for a buffer changed event.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="allocated">if set to <c>true</c> [allocated].</param>
        public delegate void BufferStateChangedEventHandler(byte[] buffer, bool allocated);

        /// <summary>
        /// Gets the number of buffer managed by the pool.
        /// </summary>
        public int BufferCount => 0;

        /// <summary>
        /// Takes the next available buffer from the pool with the specified capacity.
        /// </summary>
        public byte[] TakeBuffer(int size, string owner = null)
        {
            // A size of 0, or one above the maximum, is clamped to the maximum. With a maximum of
            // 8192, 0 gives 8192, 100 stays 100 and 9000 gives 8192.
            var bufferSize = (size == 0 || size > m_maxBufferSize)
                ? m_maxBufferSize
                : size;

            // The array is always 5 bytes longer than the chosen size, so a request for 100
            // returns a 105-byte array.
            return new byte[bufferSize + 5];
        }

        /// <summary>
        /// Returns the id associated with a buffer.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <returns>A unique id assigned to the buffer</returns>
        public int GetBufferId(byte[] buffer)
        {
            return 0;
        }

        /// <summary>
        /// Adds a callback executed when the state of a buffer changes.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="callback">The callback.</param>
        public void SubscribeBuffer(byte[] buffer, BufferStateChangedEventHandler callback)
        {

        }
        #endregion

        /// <summary>
        /// Returns a set of buffers to the pool.
        /// </summary>
        public void ReturnBuffers(IList<ArraySegment<byte>> buffers, string owner = null)
        {
            // A null list is ignored rather than throwing.
            if (buffers != null)
            {
                foreach (var buffer in buffers)
                {
                    // Each segment's whole backing array is returned, whatever its offset and
                    // count.
                    ReturnBuffer(buffer.Array, owner);
                }
            }
        }

        /// <summary>
        /// Returns the buffer to the pool.
        /// </summary>
        public void ReturnBuffer(byte[] buffer, string owner = null)
        {

        }
    }

    #endregion
}
