// Stand-in for the NModbus package (not served here): a working Modbus TCP master (MBAP header; function codes 3, 6 and 16), the members the project calls.
using System;
using System.IO;
using System.Net.Sockets;

namespace NModbus
{
	public interface IModbusTransport
	{
		/// <summary>Milliseconds a read of a response waits before it throws an <see cref="IOException"/>.</summary>
		int ReadTimeout { get; set; }
	}

	public interface IModbusMaster : IDisposable
	{
		IModbusTransport Transport { get; }

		/// <summary>Function code 3, start address 0..65535, 1..125 registers.</summary>
		ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints);

		/// <summary>
		/// Function code 3 with a 32-bit start address, for instruments that map their
		/// configuration above 65535: the request carries the start address as four bytes
		/// (high word first) followed by the register count; the answer is read as for code 3.
		/// </summary>
		ushort[] ReadHoldingRegisters32(byte slaveAddress, uint startAddress, ushort numberOfPoints);

		/// <summary>Function code 6.</summary>
		void WriteSingleRegister(byte slaveAddress, ushort registerAddress, ushort value);

		/// <summary>Function code 16, 1..123 registers.</summary>
		void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data);
	}

	/// <summary>Thrown when the slave answers with a Modbus exception response.</summary>
	public class SlaveException : Exception
	{
		public SlaveException(byte functionCode, byte slaveExceptionCode)
			: base($"Function code {functionCode}: slave exception code {slaveExceptionCode}")
		{
			FunctionCode = functionCode;
			SlaveExceptionCode = slaveExceptionCode;
		}

		public byte FunctionCode { get; }
		public byte SlaveExceptionCode { get; }
	}

	public class ModbusFactory
	{
		/// <summary>A master speaking Modbus TCP over the connected <paramref name="client"/>, which it then owns.</summary>
		public IModbusMaster CreateMaster(TcpClient client)
		{
			return new ModbusTcpMaster(client);
		}
	}

	internal sealed class ModbusTcpMaster : IModbusMaster, IModbusTransport
	{
		private const byte ReadHoldingRegistersCode = 3;
		private const byte WriteSingleRegisterCode = 6;
		private const byte WriteMultipleRegistersCode = 16;

		private readonly TcpClient m_client;
		private readonly object m_sync = new object();
		private ushort m_transactionId;

		public ModbusTcpMaster(TcpClient client)
		{
			m_client = client ?? throw new ArgumentNullException(nameof(client));
		}

		public IModbusTransport Transport => this;

		public int ReadTimeout
		{
			get => m_client.ReceiveTimeout;
			set => m_client.ReceiveTimeout = value;
		}

		public ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
		{
			CheckCount(numberOfPoints, 125);
			var pdu = new byte[5];
			pdu[0] = ReadHoldingRegistersCode;
			PutUInt16(pdu, 1, startAddress);
			PutUInt16(pdu, 3, numberOfPoints);
			return ReadRegistersAnswer(Request(slaveAddress, pdu), numberOfPoints);
		}

		public ushort[] ReadHoldingRegisters32(byte slaveAddress, uint startAddress, ushort numberOfPoints)
		{
			CheckCount(numberOfPoints, 125);
			var pdu = new byte[7];
			pdu[0] = ReadHoldingRegistersCode;
			PutUInt16(pdu, 1, (ushort)(startAddress >> 16));
			PutUInt16(pdu, 3, (ushort)startAddress);
			PutUInt16(pdu, 5, numberOfPoints);
			return ReadRegistersAnswer(Request(slaveAddress, pdu), numberOfPoints);
		}

		public void WriteSingleRegister(byte slaveAddress, ushort registerAddress, ushort value)
		{
			var pdu = new byte[5];
			pdu[0] = WriteSingleRegisterCode;
			PutUInt16(pdu, 1, registerAddress);
			PutUInt16(pdu, 3, value);
			var answer = Request(slaveAddress, pdu);
			if (answer.Length != 5 || GetUInt16(answer, 1) != registerAddress || GetUInt16(answer, 3) != value)
			{
				throw new IOException("Write single register: the answer does not echo the request");
			}
		}

		public void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data)
		{
			if (data == null)
			{
				throw new ArgumentNullException(nameof(data));
			}
			CheckCount(data.Length, 123);
			var pdu = new byte[6 + data.Length * 2];
			pdu[0] = WriteMultipleRegistersCode;
			PutUInt16(pdu, 1, startAddress);
			PutUInt16(pdu, 3, (ushort)data.Length);
			pdu[5] = (byte)(data.Length * 2);
			for (int i = 0; i < data.Length; i++)
			{
				PutUInt16(pdu, 6 + i * 2, data[i]);
			}
			var answer = Request(slaveAddress, pdu);
			if (answer.Length != 5 || GetUInt16(answer, 1) != startAddress || GetUInt16(answer, 3) != data.Length)
			{
				throw new IOException("Write multiple registers: the answer does not match the request");
			}
		}

		public void Dispose()
		{
			m_client.Dispose();
		}

		/// <summary>Sends one request PDU in an MBAP frame and gives the answer's PDU.</summary>
		private byte[] Request(byte unitId, byte[] pdu)
		{
			lock (m_sync)
			{
				var stream = m_client.GetStream();
				ushort transactionId = ++m_transactionId;

				// MBAP header: transaction id, protocol id 0, length of unit id + PDU, unit id.
				var frame = new byte[7 + pdu.Length];
				PutUInt16(frame, 0, transactionId);
				PutUInt16(frame, 2, 0);
				PutUInt16(frame, 4, (ushort)(pdu.Length + 1));
				frame[6] = unitId;
				Buffer.BlockCopy(pdu, 0, frame, 7, pdu.Length);
				stream.Write(frame, 0, frame.Length);

				while (true)
				{
					var header = ReadExactly(stream, 7);
					int length = GetUInt16(header, 4);
					if (GetUInt16(header, 2) != 0 || length < 2)
					{
						throw new IOException("Invalid Modbus TCP response header");
					}
					var answer = ReadExactly(stream, length - 1);
					if (GetUInt16(header, 0) != transactionId)
					{
						continue; // a late answer to an earlier request
					}
					if (answer[0] == (pdu[0] | 0x80))
					{
						throw new SlaveException(pdu[0], answer.Length > 1 ? answer[1] : (byte)0);
					}
					if (answer[0] != pdu[0])
					{
						throw new IOException($"Response function code {answer[0]} does not match request {pdu[0]}");
					}
					return answer;
				}
			}
		}

		private static ushort[] ReadRegistersAnswer(byte[] answer, int numberOfPoints)
		{
			if (answer.Length < 2 || answer[1] != numberOfPoints * 2 || answer.Length < 2 + numberOfPoints * 2)
			{
				throw new IOException("Read holding registers: the answer has the wrong byte count");
			}
			var registers = new ushort[numberOfPoints];
			for (int i = 0; i < numberOfPoints; i++)
			{
				registers[i] = GetUInt16(answer, 2 + i * 2);
			}
			return registers;
		}

		private static byte[] ReadExactly(Stream stream, int count)
		{
			var buffer = new byte[count];
			int read = 0;
			while (read < count)
			{
				int n = stream.Read(buffer, read, count - read);
				if (n == 0)
				{
					throw new IOException("The Modbus connection was closed");
				}
				read += n;
			}
			return buffer;
		}

		private static void CheckCount(int count, int max)
		{
			if (count < 1 || count > max)
			{
				throw new ArgumentOutOfRangeException(nameof(count), $"Register count must be between 1 and {max}");
			}
		}

		private static void PutUInt16(byte[] buffer, int offset, ushort value)
		{
			buffer[offset] = (byte)(value >> 8);
			buffer[offset + 1] = (byte)value;
		}

		private static ushort GetUInt16(byte[] buffer, int offset)
		{
			return (ushort)((buffer[offset] << 8) | buffer[offset + 1]);
		}
	}
}
