// Stand-in for the SyslogNet.Client package (not served here): RFC 5424 and RFC 3164 message serializers.
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace SyslogNet.Client
{
	public interface ISyslogMessageSerializer
	{
		void Serialize(SyslogMessage message, Stream stream);
	}

	internal static class SerializerHelpers
	{
		/// <summary>Keeps printable US-ASCII (33..126), cut to maxLength; empty gives the nil value "-".</summary>
		public static string Field(string value, int maxLength, string nil = "-")
		{
			if (string.IsNullOrEmpty(value))
			{
				return nil;
			}
			var sb = new StringBuilder();
			foreach (var c in value)
			{
				if (c >= 33 && c <= 126)
				{
					sb.Append(c);
				}
				if (sb.Length == maxLength)
				{
					break;
				}
			}
			return sb.Length == 0 ? nil : sb.ToString();
		}

		public static void Write(Stream stream, Encoding encoding, string text)
		{
			var bytes = encoding.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}
	}

	/// <summary>
	/// "&lt;PRI&gt;1 TIMESTAMP HOSTNAME APP-NAME PROCID MSGID - MSG" (RFC 5424); the header is
	/// ASCII, the message is written in the chosen encoding (UTF-8 with its BOM by default).
	/// </summary>
	public class SyslogRfc5424MessageSerializer : ISyslogMessageSerializer
	{
		private readonly Encoding m_messageEncoding;

		public SyslogRfc5424MessageSerializer() : this(new UTF8Encoding(true))
		{
		}

		public SyslogRfc5424MessageSerializer(Encoding messageEncoding)
		{
			m_messageEncoding = messageEncoding ?? new UTF8Encoding(true);
		}

		public void Serialize(SyslogMessage message, Stream stream)
		{
			var timestamp = message.DateTimeOffset.HasValue
				? message.DateTimeOffset.Value.ToString("yyyy-MM-dd'T'HH:mm:ss.ffffffzzz", CultureInfo.InvariantCulture)
				: "-";
			var header = string.Format(CultureInfo.InvariantCulture, "<{0}>1 {1} {2} {3} {4} {5} -",
				message.Priority,
				timestamp,
				SerializerHelpers.Field(message.HostName ?? Environment.MachineName, 255),
				SerializerHelpers.Field(message.AppName, 48),
				SerializerHelpers.Field(message.ProcId, 128),
				SerializerHelpers.Field(message.MsgId, 32));
			SerializerHelpers.Write(stream, Encoding.ASCII, header);

			if (!string.IsNullOrEmpty(message.Message))
			{
				stream.WriteByte((byte)' ');
				var preamble = m_messageEncoding.GetPreamble();
				stream.Write(preamble, 0, preamble.Length);
				SerializerHelpers.Write(stream, m_messageEncoding, message.Message);
			}
		}
	}

	/// <summary>
	/// "&lt;PRI&gt;Mmm dd hh:mm:ss HOSTNAME TAG: MSG" (RFC 3164, BSD syslog); the tag is the
	/// application name (at most 32 characters), the time is local.
	/// </summary>
	public class SyslogRfc3164MessageSerializer : ISyslogMessageSerializer
	{
		private readonly Encoding m_encoding;

		public SyslogRfc3164MessageSerializer() : this(Encoding.ASCII)
		{
		}

		public SyslogRfc3164MessageSerializer(Encoding encoding)
		{
			m_encoding = encoding ?? Encoding.ASCII;
		}

		public void Serialize(SyslogMessage message, Stream stream)
		{
			var time = (message.DateTimeOffset ?? System.DateTimeOffset.Now).ToLocalTime();
			// The day is space-padded to two characters ("Dec  3").
			var timestamp = time.ToString("MMM", CultureInfo.InvariantCulture) + " "
				+ time.Day.ToString(CultureInfo.InvariantCulture).PadLeft(2) + " "
				+ time.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
			var host = SerializerHelpers.Field(message.HostName ?? Environment.MachineName, 255, Environment.MachineName);
			var tag = SerializerHelpers.Field(message.AppName, 32, string.Empty);

			var text = string.Format(CultureInfo.InvariantCulture, "<{0}>{1} {2} {3}{4}{5}",
				message.Priority, timestamp, host, tag, tag.Length > 0 ? ": " : string.Empty, message.Message ?? string.Empty);
			SerializerHelpers.Write(stream, m_encoding, text);
		}
	}
}
