// Stand-in for the SyslogNet.Client package (not served here): syslog senders over UDP (RFC 5426) and TCP (RFC 6587 framing).
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SyslogNet.Client
{
	public interface ISyslogMessageSender : IDisposable
	{
		void Send(SyslogMessage message, ISyslogMessageSerializer serializer);
	}

	/// <summary>How messages are delimited on a TCP stream (RFC 6587).</summary>
	public enum MessageTransfer
	{
		/// <summary>"LEN SP MSG": each message is prefixed by its length in bytes.</summary>
		OctetCounting = 0,

		/// <summary>Each message ends with a line feed.</summary>
		NonTransparentFraming = 1,
	}

	/// <summary>Sends each message as one UDP datagram.</summary>
	public class SyslogUdpSender : ISyslogMessageSender
	{
		private readonly UdpClient m_client;

		public SyslogUdpSender(string hostname, int port)
		{
			m_client = new UdpClient();
			m_client.Connect(hostname, port);
		}

		public void Send(SyslogMessage message, ISyslogMessageSerializer serializer)
		{
			using (var buffer = new MemoryStream())
			{
				serializer.Serialize(message, buffer);
				m_client.Send(buffer.GetBuffer(), (int)buffer.Length);
			}
		}

		public void Dispose()
		{
			m_client.Dispose();
		}
	}

	/// <summary>
	/// Sends messages over one TCP connection, opened by the constructor; a refused or
	/// unreachable server throws <see cref="SocketException"/> there.
	/// </summary>
	public class SyslogTcpSender : ISyslogMessageSender
	{
		private readonly TcpClient m_client;
		private readonly MessageTransfer m_messageTransfer;

		public SyslogTcpSender(string hostname, int port, MessageTransfer messageTransfer = MessageTransfer.OctetCounting)
		{
			m_messageTransfer = messageTransfer;
			m_client = new TcpClient();
			m_client.Connect(hostname, port);
		}

		public void Send(SyslogMessage message, ISyslogMessageSerializer serializer)
		{
			using (var buffer = new MemoryStream())
			{
				serializer.Serialize(message, buffer);
				var stream = m_client.GetStream();
				if (m_messageTransfer == MessageTransfer.OctetCounting)
				{
					var prefix = Encoding.ASCII.GetBytes(buffer.Length.ToString(CultureInfo.InvariantCulture) + " ");
					stream.Write(prefix, 0, prefix.Length);
					stream.Write(buffer.GetBuffer(), 0, (int)buffer.Length);
				}
				else
				{
					stream.Write(buffer.GetBuffer(), 0, (int)buffer.Length);
					stream.WriteByte((byte)'\n');
				}
				stream.Flush();
			}
		}

		public void Dispose()
		{
			m_client.Dispose();
		}
	}
}
