/*
 * Provides the shared reading machinery for archive formats: subclasses supply ReadByte and
 * ReadString, and the multi-byte and nibble readers here are built on ReadByte. ReadByteFromStream
 * pulls bytes through an 8192-byte buffer filled from the BinaryReader given to SetStream, tracks
 * the logical Position and adds every byte to Checksum. SetStream must be called before any read,
 * and it drops whatever was buffered. Static helpers convert between a tick count since a base
 * year and a UTC DateTimeOffset.
 */
using System;
using System.IO;

namespace Evritor.Data
{
    public abstract class ArchiveStream
    {
        private const int ReadBufferMaxSize = 8192;
        private readonly byte[] readBuffer = new byte[ReadBufferMaxSize];
        private int numberOfBytesInReadBuffer;
        private int readBufferPosition;
        /// <summary>
        /// Stream offset of readBuffer[0], so Position is this plus readBufferPosition.
        /// </summary>
        private long positionOfBufferInStream;

        private BinaryReader stream;
        private byte nibbleData;
        /// <summary>
        /// True when no byte is held for nibble reading, so the next ReadNibble fetches a new byte.
        /// </summary>
        private bool noStoredNibbleData = true;

        protected int Checksum { get; private set; }
        protected BinaryReader Stream => this.stream;

        public ArchiveStream()
        {
            this.EnumMap = new EnumerationMappings();
            this.ResetReadBuffer();
        }

        public bool CanSeek => this.Stream.BaseStream.CanSeek;
        public long Position => this.positionOfBufferInStream + this.readBufferPosition;
        protected EnumerationMappings EnumMap { get; }

        private void ResetReadBuffer()
        {
            this.numberOfBytesInReadBuffer = 0;
            // Placing the position past the empty buffer forces the next ReadByteFromStream to
            // refill.
            this.readBufferPosition = this.numberOfBytesInReadBuffer + 1;
            // With no stream yet, as in the constructor, the buffer origin is 0.
            this.positionOfBufferInStream = this.Stream?.BaseStream.Position ?? 0;
        }

        public static DateTimeOffset GetDateTime(int baseYear, ulong ticks, int ticksPerSecond)
        {
            if (ticksPerSecond <= 0)
            {
                throw new RecordedDataFileInvalidException(FormattableString.Invariant($"Invalid ticks per second of {ticksPerSecond} (must be positive)"));
            }
            if (baseYear < 1970)
            {
                throw new RecordedDataFileInvalidException(FormattableString.Invariant($"Invalid Base Year of {baseYear} (earliest acceptable year is 1970)"));
            }
            var baseDate = new DateTimeOffset(baseYear, 1, 1, 0, 0, 0, 0, TimeSpan.Zero);
            // Multiplying before dividing keeps fractions of a second: baseYear 2000,
            // ticksPerSecond 10 and ticks 25 give 250000000 / 10 = 25000000 .NET ticks, i.e.
            // 2000-01-01 00:00:02.5 UTC.
            long deltaTicks = (long)((ticks * (ulong)TimeSpan.TicksPerSecond) / ((ulong)ticksPerSecond));
            DateTimeOffset dateTime = new DateTimeOffset(baseDate.Ticks + deltaTicks, TimeSpan.Zero);
            return dateTime;
        }

        public static ulong CalculateTicks(DateTimeOffset dateTime, int baseYear, byte ticksPerSecond)
        {
            var baseDate = new DateTimeOffset(baseYear, 1, 1, 0, 0, 0, 0, TimeSpan.Zero);
            long deltaTicks = dateTime.Ticks - baseDate.Ticks;
            // Inverse of GetDateTime; integer division drops any partial tick, so 2.55 s at 10
            // ticks per second yields 25.
            ulong dateTimeTicks = (ulong)(deltaTicks * ticksPerSecond / TimeSpan.TicksPerSecond);
            return dateTimeTicks;
        }

        /// <summary>
        /// Returns this so a read can be chained after setting the stream.
        /// </summary>
        public ArchiveStream SetStream(BinaryReader binaryStream)
        {
            this.stream = binaryStream;
            this.ResetReadBuffer();
            return this;
        }

        protected byte ReadByteFromStream()
        {
            // Refills once every buffered byte is consumed; advancing positionOfBufferInStream by
            // the old count keeps Position continuous across refills.
            if (this.readBufferPosition >= this.numberOfBytesInReadBuffer)
            {
                this.positionOfBufferInStream += this.numberOfBytesInReadBuffer;
                this.numberOfBytesInReadBuffer = this.stream.Read(this.readBuffer, 0, ReadBufferMaxSize);
                this.readBufferPosition = 0;
            }
            // A refill that returns zero bytes means the underlying stream is exhausted.
            if (0 == this.numberOfBytesInReadBuffer)
            {
                throw new EndOfStreamException();
            }
            byte readcode = this.readBuffer[this.readBufferPosition++];
            // Checksum is a running sum of unsigned byte values; SetChecksum reseeds it.
            this.Checksum += readcode;
            return readcode;
        }

        public bool IsEndOfStream()
        {
            if (!this.Stream.BaseStream.CanSeek)
            {
                throw new ParserException("Unsupported stream type in IsEndOfStream.");
            }
            // Because reads are buffered, the base stream can sit at its end while unread bytes
            // remain in readBuffer, so both conditions are needed.
            return this.Stream.BaseStream.Position == this.Stream.BaseStream.Length 
                && this.readBufferPosition >= this.numberOfBytesInReadBuffer;
        }

        /// <summary>
        /// Returns the low nibble of a freshly read byte, then the high nibble of that same byte:
        /// 0xA3 yields 3, then 10.
        /// </summary>
        public byte ReadNibble()
        {
            if (this.noStoredNibbleData)
            {
                this.nibbleData = this.ReadByte();
                this.noStoredNibbleData = false;
                return (byte)(this.nibbleData & 0b1111);
            }

            int highNibble = (this.nibbleData >> 4) & 0b1111;

            this.noStoredNibbleData = true;
            return (byte)highNibble;
        }

        /// <summary>
        /// Drops a pending high nibble so the next ReadNibble starts on a new byte.
        /// </summary>
        public void ResetNibbleReader()
        {
            this.noStoredNibbleData = true;
        }

        public abstract byte ReadByte();

        public int ReadUInt16()
        {
            byte high = this.ReadByte();
            byte low = this.ReadByte();
            // Big-endian: bytes 0x12, 0x34 give 0x1234 = 4660.
            return (high << 8) + low;
        }

        public ulong ReadUInt64()
        {
            ulong result = 0;
            // Little-endian, unlike ReadUInt16: the first byte read is the least significant.
            for (int bitShift = 0; bitShift < 8 * 8; bitShift = bitShift + 8)
            {
                result += ((ulong)this.ReadByte()) << bitShift;
            }
            return result;
        }

        public abstract string ReadString();

        protected void SetChecksum(int initChecksum)
        {
            this.Checksum = initChecksum;
        }

        public float ReadFloat(int numberOfBytes = 4)
        {
            if (numberOfBytes > 4)
            {
                throw new RecordedDataFileInvalidException(FormattableString.Invariant($"Number of Bytes ({numberOfBytes}) is greater than 4 in reading a float"));
            }
            // Bytes fill from the top index down, so on a little-endian host the first byte read
            // is the most significant; reading fewer than four leaves the low-order bytes zero.
            byte[] buffer = new byte[4];
            for (int bytesRead = 0; bytesRead < numberOfBytes; bytesRead++)
            {
                buffer[3 - bytesRead] = this.ReadByte();
            }
            float value = BitConverter.ToSingle(buffer, 0);
            // Infinities are clamped to the finite extremes; NaN passes through unchanged.
            if (float.IsNegativeInfinity(value))
            {
                value = float.MinValue;
            }
            else if (float.IsPositiveInfinity(value))
            {
                value = float.MaxValue;
            }
            return value;
        }
    }
}
