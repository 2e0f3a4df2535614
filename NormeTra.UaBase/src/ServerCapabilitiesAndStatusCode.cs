using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace NormeTra.UaBase
{
	// Type: NormeTra.UaBase.ServerCapabilities
	public class ServerCapabilities : IEnumerable<ServerCapability>
	{
		/// <summary>
		/// Each Load replaces this list as a whole and never edits it in place. Entries keep the
		/// line order of the source.
		/// </summary>
		private List<ServerCapability> m_capabilities;

		// Methods
		// Method: Consturctor
		public ServerCapabilities()
		{
			// With no stream given, the list comes from the embedded resource. If no resource is
			// found, the list is empty, not null.
			Load();
		}

		// Method: Returns an enumerator for the known server capabilities.
		public IEnumerator<ServerCapability> GetEnumerator()
		{
			if (m_capabilities == null)
			{
				return new List<ServerCapability>().GetEnumerator();
			}

			return m_capabilities.GetEnumerator();
		}

		// Method: Returns an enumerator for the known server capabilities.
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		// Method: Convert a string of comma seperate capabilities into a collection of strings.
		public static List<String> Parse(String capabilities)
		{
			List<String> result = new List<String>();

			// Null or empty input gives an empty list. Blank pieces are dropped, so "a, ,b," gives
			// the two entries "a" and "b".
			if (!String.IsNullOrEmpty(capabilities))
			{
				capabilities = capabilities.Trim();

				foreach (String part in capabilities.Split(','))
				{
					String trimmed = part.Trim();

					if (!String.IsNullOrEmpty(trimmed))
					{
						result.Add(trimmed);
					}
				}
			}

			return result;
		}

		// Método: Convert a collection of strings into string of comma seperate values.
		public static String Format(IList<String> capabilities)
		{
			StringBuilder buffer = new StringBuilder();

			if (capabilities != null && capabilities.Count > 0)
			{
				// Blank entries are skipped, so no doubled commas appear; a null entry throws when
				// trimmed. For example, "a ", " ", "b" gives "a,b".
				foreach (String capability in capabilities)
				{
					String trimmed = capability.Trim();

					if (!String.IsNullOrEmpty(trimmed))
					{
						if (buffer.Length > 0)
						{
							buffer.Append(",");
						}

						buffer.Append(trimmed);
					}
				}
			}

			return buffer.ToString();
		}

		// Método: Load the known server capabilities
		public void Load()
		{
			Load((System.IO.Stream)null);
		}

		// Método: Load the known server capabilities
		public void Load(System.IO.Stream istrm)
		{
			List<ServerCapability> capabilities = new List<ServerCapability>();

			if (istrm == null)
			{
				// The resource is searched in the assembly that defines NodeId. The first name
				// ending in ServerCapabilities.txt, compared without case, is used.
				Assembly assembly = typeof(NodeId).Assembly;

				foreach (String resourceName in assembly.GetManifestResourceNames())
				{
					if (resourceName.EndsWith("ServerCapabilities.txt", StringComparison.OrdinalIgnoreCase))
					{
						istrm = assembly.GetManifestResourceStream(resourceName);
						break;
					}
				}
			}

			if (istrm != null)
			{
				// Disposing the reader also disposes the stream, including a stream passed in by
				// the caller.
				using (StreamReader reader = new StreamReader(istrm))
				{
					String line = reader.ReadLine();

					while (line != null)
					{
						// Only the first comma splits the line, so the description may hold
						// commas: "X, a, b" gives Id "X" and Description "a, b". Lines without a
						// comma are skipped.
						Int32 index = line.IndexOf(',');

						if (index >= 0)
						{
							String id = line.Substring(0, index).Trim();
							String description = line.Substring(index + 1).Trim();
							capabilities.Add(new ServerCapability() { Id = id, Description = description });
						}

						line = reader.ReadLine();
					}
				}
			}

			// This is assigned last, so an exception while reading leaves the previous list in
			// place.
			m_capabilities = capabilities;
		}

		// Método: Find the capability with the specified id.
		public ServerCapability Find(String id)
		{
			if (id != null && m_capabilities != null)
			{
				foreach (ServerCapability capability in m_capabilities)
				{
					// The match is ordinal and case-sensitive. With duplicate ids, the first
					// loaded entry wins.
					if (capability.Id == id)
					{
						return capability;
					}
				}
			}

			return null;
		}
	}

	// Type: NormeTra.UaBase.StatusCode
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public struct StatusCode : IComparable, IFormattable
	{
		/// <summary>
		/// Low word layout: aggregate bits 0-4, overflow bit 7, limit bits 8-9, info type bit 10,
		/// semantics flag 14 and structure flag 15. The setters for the limit, overflow and
		/// aggregate bits always set the info type bit.
		/// </summary>
		private const UInt32 s_AggregateBits = 0x0000001F;
		private const UInt32 s_OverflowBit = 0x00000080;
		private const UInt32 s_LimitBits = 0x00000300;
		private const UInt32 s_DataValueInfoType = 0x00000400;
		private const UInt32 s_SemanticsChangedBit = 0x00004000;
		private const UInt32 s_StructureChangedBit = 0x00008000;

		/// <summary>
		/// Maps each high word to a field name of StatusCodes. It is filled once, on first use,
		/// under a lock on itself.
		/// </summary>
		private static readonly Dictionary<UInt32, String> s_DefaultStrings = new Dictionary<UInt32, String>();

		private UInt32 m_code;
		private readonly Diagnostics m_diagnostics;
		/// <summary>
		/// This is a class, so copies of the struct share the same container object.
		/// </summary>
		private readonly StatusCodeConatiner m_nested;

		// Methods
		public StatusCode(UInt32 code, String symbolicId, String namespaceUri, LocalizedText localizedText, String additionalInfo, StatusCode innerStatus)
		{
			m_code = code;
			m_diagnostics = new Diagnostics(symbolicId, namespaceUri, localizedText, additionalInfo, innerStatus);
			m_nested = null;
		}

		// Method: Initializes an instance with the specified status code
		public StatusCode(UInt32 code)
		{
			m_code = code;
			m_diagnostics = null;
			m_nested = null;
		}

		// Method: Construct an instance from an exception with StatusCode.Bad as defualt code.
		public StatusCode(Exception e)
		{
			// e must not be null, since a plain exception is read through e.Message.
			StatusException exception = e as StatusException;

			if (exception != null)
			{
				m_code = exception.StatusCode.Code;
				m_diagnostics = new Diagnostics(exception.SymbolicId, exception.NamespaceUri, exception.LocalizedText, exception.AdditionalInfo, exception.InnerStatus);
			}
			else
			{
				// The top bits 10 mark this code as bad, so IsBad returns true.
				m_code = StatusCodes.Bad;
				m_diagnostics = new Diagnostics(null, null, (LocalizedText)e.Message, e.StackTrace, 0u);
			}

			m_nested = null;
		}

		// Method: Construct an instance from an exception with the specified default code.
		public StatusCode(Exception e, UInt32 defaultCode, String message, params Object[] args)
		{
			StatusException exception = e as StatusException;

			if (exception != null)
			{
				m_code = exception.StatusCode.Code;
				m_diagnostics = new Diagnostics(exception.SymbolicId, exception.NamespaceUri, exception.LocalizedText, exception.AdditionalInfo, exception.InnerStatus);
			}
			else
			{
				m_code = defaultCode;
				m_diagnostics = new Diagnostics(null, null, (LocalizedText)e.Message, e.StackTrace, 0u);
			}

			m_nested = null;

			if (!String.IsNullOrEmpty(message))
			{
				if (args != null && args.Length != 0)
				{
					message = String.Format(CultureInfo.CurrentCulture, message, args);
				}

				// The caller's message becomes the outer text, and the exception's code and
				// diagnostics move into the inner status.
				m_diagnostics = new Diagnostics(null, null, (LocalizedText)message, null, new StatusCode(m_code, m_diagnostics));
			}

			StringBuilder buffer = new StringBuilder();

			// This replaces any earlier additional info with the whole exception chain, outermost
			// first. Each entry is "[TypeName] message", a line break and the stack trace, and
			// entries are separated by a blank line.
			for (Exception current = e; current != null; current = current.InnerException)
			{
				if (buffer.Length > 0)
				{
					buffer.Append("\r\n\r\n");
				}

				buffer.Append("[");
				buffer.Append(current.GetType().Name);
				buffer.Append("] ");
				buffer.Append(current.Message);
				buffer.Append("\r\n");
				buffer.Append(current.StackTrace);
			}

			m_diagnostics.AdditionalInfo = buffer.ToString();
		}

		// Method: Construct an instance with a status code and the specified formatted message.
		public StatusCode(UInt32 code, String message, params Object[] args)
		{
			m_code = code;
			m_diagnostics = new Diagnostics();

			// The message is formatted only when args are given, so braces in a message without
			// args stay literal.
			if (args != null && args.Length != 0)
			{
				message = String.Format(CultureInfo.CurrentCulture, message, args);
			}

			m_diagnostics.LocalizedText = (LocalizedText)message;
			m_nested = null;
		}

		// Method: Construct an instance from a status code with the specified inner status code.
		public StatusCode(StatusCode status, StatusCode innerStatus)
		{
			// If status already holds nested codes, the container is the same object, so
			// innerStatus also appears in the list seen through status and its copies.
			m_nested = status.m_nested;

			if (m_nested == null)
			{
				m_nested = new StatusCodeConatiner() { StatusCodes = new List<StatusCode>() { innerStatus } };
			}
			else
			{
				m_nested.StatusCodes.Add(innerStatus);
			}

			m_code = status.Code;
			m_diagnostics = status.Diagnostics;
		}

		// Method: Construct an instance from a status code with the specified index, string table and diagnostic infos.
		public StatusCode(StatusCode code, Int32 index, IList<DiagnosticInfo> diagnosticInfos, IList<String> strings)
		{
			m_code = code.Code;
			m_diagnostics = new Diagnostics(index, diagnosticInfos, strings);
			m_nested = null;
		}

		// Method: Construct an instance from a status code with the specified diagnostic info and string table
		public StatusCode(StatusCode code, DiagnosticInfo diagnosticInfo, IList<String> strings)
		{
			m_code = code.Code;
			m_diagnostics = new Diagnostics(diagnosticInfo, strings);
			m_nested = null;
		}

		// Method: Construct an instance from a status code with the specified diagnostic info.
		public StatusCode(UInt32 code, Diagnostics diagnostics)
		{
			m_code = code;
			m_diagnostics = diagnostics;
			m_nested = null;
		}

		// Field: The Good status code.
		public static readonly StatusCode Good = new StatusCode(StatusCodes.Good);

		// Property: The numeric code for the error.
		[DataMember(Name = "Code", Order = 1, IsRequired = false)]
		public UInt32 Code
		{
			get { return m_code; }
			internal set { m_code = value; }
		}

		// Property: The diagnostic info associated with the error.
		public Diagnostics Diagnostics
		{
			get { return m_diagnostics; }
		}

		// Property: The error message associated with the status code.
		public String Message
		{
			get
			{
				StringBuilder buffer = new StringBuilder();

				if (m_diagnostics != null)
				{
					// Localized text takes precedence over SymbolicId. With neither, the result is
					// the formatted code in brackets, such as "[0x8034]" for an unnamed
					// 0x80340000.
					if (!LocalizedText.IsNullOrEmpty(m_diagnostics.LocalizedText))
					{
						buffer.Append(m_diagnostics.LocalizedText.ToString());
					}
					else if (!String.IsNullOrEmpty(m_diagnostics.SymbolicId))
					{
						buffer.Append(m_diagnostics.SymbolicId);
					}
				}

				if (buffer.Length == 0)
				{
					buffer.Append("[");
					buffer.Append(ToString());
					buffer.Append("]");
				}

				return buffer.ToString();
			}
		}

		// Property: The errors contained within the status code.
		public List<StatusCode> Flattened
		{
			get
			{
				// The walk is depth-first, with each code before its children: A holding B (which
				// holds C) and then D yields A, B, C, D.
				List<StatusCode> result = new List<StatusCode>() { this };

				if (m_nested != null)
				{
					Flatten(result, this);
				}

				return result;
			}
		}

		// Method: Adds the nested status codes to the list recursively.
		void Flatten(IList<StatusCode> ret, StatusCode current)
		{
			foreach (StatusCode nested in current.m_nested.StatusCodes)
			{
				ret.Add(nested);

				if (nested.m_nested != null)
				{
					Flatten(ret, nested);
				}
			}
		}

		// Property: The high word of the status code.
		public UInt32 CodeBits
		{
			get { return Code & 0xFFFF0000; }
		}

		// Method: Set The high word of the status code.
		public StatusCode SetCodeBits(UInt32 bits)
		{
			// This mutates this value and returns a copy; on a temporary or readonly copy, only
			// the returned value carries the change. The low word of bits is ignored.
			m_code &= 0x0000FFFF;
			m_code |= bits & 0xFFFF0000;
			return this;
		}

		// Property: The low word of the status code.
		public UInt32 InfoBits
		{
			get { return Code & 0x0000FFFF; }
		}

		// Property: Whether the structure of the value has changed.
		public Boolean StructureChanged
		{
			get { return (Code & s_StructureChangedBit) != 0; }
			private set
			{
				if (value)
				{
					m_code |= s_StructureChangedBit;
					return;
				}

				m_code &= ~s_StructureChangedBit;
			}
		}

		// Method: Set the Structure Changed Flag of the StatusCode
		public StatusCode SetStructureChanged(Boolean structureChanged)
		{
			StructureChanged = structureChanged;
			return this;
		}

		// Property: Whether the semantic of the value has changed.
		public Boolean SemanticsChanged
		{
			get { return (Code & s_SemanticsChangedBit) != 0; }
			private set
			{
				if (value)
				{
					m_code |= s_SemanticsChangedBit;
					return;
				}

				m_code &= ~s_SemanticsChangedBit;
			}
		}

		// Method: Set the Semantics Changed Flag of the StatusCode
		public StatusCode SetSemanticsChanged(Boolean semanticsChanged)
		{
			SemanticsChanged = semanticsChanged;
			return this;
		}

		// Property: Whether there is a data value info attached.
		public Boolean HasDataValueInfo
		{
			get { return (Code & s_DataValueInfoType) != 0; }
			private set
			{
				if (value)
				{
					m_code |= s_DataValueInfoType;
					return;
				}

				m_code &= ~s_DataValueInfoType;
				// Clearing the info type also clears bits 0-9, so the limit, overflow and
				// aggregate bits are lost, while the change flags stay.
				m_code &= 0xFFFFFC00;
			}
		}

		// Method: Set the HasDataValueInfo Flag of the StatusCode
		public StatusCode SetHasDataValueInfo(Boolean hasDataValueInfo)
		{
			HasDataValueInfo = hasDataValueInfo;
			return this;
		}

		// Property: What limit was exceeded.
		public LimitBits LimitBits
		{
			get { return (LimitBits)(Code & s_LimitBits); }
			private set
			{
				// Even a zero LimitBits value sets the info type bit.
				m_code |= s_DataValueInfoType;
				m_code &= ~s_LimitBits;
				m_code |= (UInt32)value & s_LimitBits;
			}
		}

		// Method: Set the LimitBits of the StatusCode
		public StatusCode SetLimitBits(LimitBits bits)
		{
			this.LimitBits = bits;
			return this;
		}

		// Property: Whether a valid value was overflowed.
		public Boolean Overflow
		{
			// Overflow reads false unless the info type bit is also set.
			get { return (Code & s_DataValueInfoType) != 0 && (Code & s_OverflowBit) != 0; }
			private set
			{
				// Clearing overflow still sets the info type bit.
				m_code |= s_DataValueInfoType;

				if (value)
				{
					m_code |= s_OverflowBit;
					return;
				}

				m_code &= ~s_OverflowBit;
			}
		}

		// Method: Set the Overflow Flag of the StatusCode
		public StatusCode SetOverflow(Boolean overflow)
		{
			Overflow = overflow;
			return this;
		}

		// Property: The aggregate condition associated with a value.
		public AggregateBits AggregateBits
		{
			get { return (AggregateBits)(Code & s_AggregateBits); }
			private set
			{
				m_code |= s_DataValueInfoType;
				m_code &= ~s_AggregateBits;
				m_code |= (UInt32)value & s_AggregateBits;
			}
		}

		// Method: Set the AggregateBits of the StatusCode
		public StatusCode SetAggregateBits(AggregateBits bits)
		{
			this.AggregateBits = bits;
			return this;
		}

		// Method: Returns true if the status code is considered bad
		public Boolean IsBad()
		{
			return IsBad(m_code);
		}

		// Method: Returns true if the status code is considered cood.
		public Boolean IsGood()
		{
			return IsGood(m_code);
		}

		// Method: Returns true if the status code is considered uncertain.
		public Boolean IsUncertain()
		{
			return IsUncertain(m_code);
		}

		// Method: Whether the code is equal to the object.
		public override Boolean Equals(Object obj)
		{
			// Equality uses Code alone and ignores diagnostics and nested codes, which matches
			// GetHashCode. A boxed UInt32 equals the same code.
			if (obj == null)
			{
				return false;
			}

			if (obj is UInt32)
			{
				return Code == (UInt32)obj;
			}

			if (obj is StatusCode)
			{
				return Code == ((StatusCode)obj).Code;
			}

			return false;
		}

		// Method: Returns a hash code for the object.
		public override Int32 GetHashCode()
		{
			return Code.GetHashCode();
		}

		// Method: Compares the Code of the two objects.
		public Int32 CompareTo(Object obj)
		{
			// Null sorts before any code, and any type other than UInt32 or StatusCode throws.
			if (obj == null)
			{
				return 1;
			}

			if (obj is UInt32)
			{
				return Code.CompareTo((UInt32)obj);
			}

			if (obj is StatusCode)
			{
				return Code.CompareTo(((StatusCode)obj).Code);
			}

			throw new ArgumentException("obj is not the same type as this instance.");
		}

		// Method: A formatted string for the error.
		public String ToString(Boolean includeDiagnostics)
		{
			if (includeDiagnostics && m_diagnostics != null)
			{
				String text = m_diagnostics.ToString();

				// This recurses through inner statuses. When the diagnostics give an empty string,
				// it falls back to the plain code text.
				if (m_diagnostics.InnerStatus != 0u)
				{
					text += " ";
					text += m_diagnostics.InnerStatus.ToString(true);
				}

				if (!String.IsNullOrEmpty(text))
				{
					return text;
				}
			}

			return ToString();
		}

		// Method: A formatted string for the error.
		public override String ToString()
		{
			return ToString(null, null);
		}

		// Method: A formatted string for the error.
		public String ToString(String format, IFormatProvider formatProvider)
		{
			// Only a null or empty format is accepted; any other format throws FormatException.
			if (!String.IsNullOrEmpty(format))
			{
				throw new FormatException();
			}

			return Format();
		}

		// Method: A formatted string for the error.
		public String Format()
		{
			StringBuilder buffer = new StringBuilder();
			Format(buffer);
			return buffer.ToString();
		}

		// Method: Appends the formatted status code to the buffer.
		public void Format(System.Text.StringBuilder buffer)
		{
			lock (s_DefaultStrings)
			{
				LoadStringsIfRequired();

				String name;

				// An unnamed high word prints as four hex digits, and a nonzero low word is
				// appended: an unnamed 0x80340400 gives "0x8034:0400".
				if (s_DefaultStrings.TryGetValue(CodeBits, out name))
				{
					buffer.Append(name);
				}
				else
				{
					buffer.AppendFormat(CultureInfo.InvariantCulture, "0x{0:X4}", CodeBits >> 16);
				}

				if (InfoBits != 0)
				{
					buffer.AppendFormat(CultureInfo.InvariantCulture, ":{0:X4}", InfoBits);
				}
			}
		}

		// Method: Get the symbolic name for the status code.
		public String GetCodeName()
		{
			lock (s_DefaultStrings)
			{
				LoadStringsIfRequired();

				String name;

				if (s_DefaultStrings.TryGetValue(CodeBits, out name))
				{
					return name;
				}
			}

			// Unlike Format, this fallback shows all eight digits of the high word, such as
			// "0x80340000", and ignores the low word.
			return String.Format(CultureInfo.InvariantCulture, "0x{0:X8}", CodeBits);
		}

		// Method: Loads the default list of code names.
		void LoadStringsIfRequired()
		{
			lock (s_DefaultStrings)
			{
				// If StatusCodes has no public static fields, this scan reruns on every call.
				if (s_DefaultStrings.Count != 0)
				{
					return;
				}

				// Every public static field of StatusCodes must hold a UInt32, or the cast throws.
				// When fields share a value, the name read last is kept.
				foreach (FieldInfo field in typeof(StatusCodes).GetFields(BindingFlags.Static | BindingFlags.Public))
				{
					s_DefaultStrings[(UInt32)field.GetValue(typeof(StatusCodes))] = field.Name;
				}
			}
		}

		// Method: Returns true if the status code is considered bad
		public static Boolean IsBad(StatusCode statusCode)
		{
			return IsBad(statusCode.Code);
		}

		// Method: Returns true if the status code is considered bad
		public static Boolean IsBad(UInt32 code)
		{
			// The top two bits give the severity: 00 good, 01 uncertain, 10 bad. 11 fits none of
			// them, so 0xC0000000 is not good, not bad and not uncertain.
			return (code & 0xC0000000) == 0x80000000;
		}

		// Method: Returns true if the status code is not considered bad (faster then !StatusCode.IsBad(x)).
		public static Boolean IsNotBad(StatusCode statusCode)
		{
			return IsNotBad(statusCode.Code);
		}

		// Method: Returns true if the status code is not considered bad (faster then !StatusCode.IsBad(x)).
		public static Boolean IsNotBad(UInt32 code)
		{
			return (code & 0xC0000000) != 0x80000000;
		}

		// Method: Returns true if the status code is considered uncertain.
		public static Boolean IsUncertain(StatusCode statusCode)
		{
			return IsUncertain(statusCode.Code);
		}

		// Method: Returns true if the status code is considered uncertain.
		public static Boolean IsUncertain(UInt32 code)
		{
			return (code & 0xC0000000) == 0x40000000;
		}

		// Method: Returns true if the status code is not considered uncertain (faster then !StatusCode.IsUncertain(x)).
		public static Boolean IsNotUncertain(StatusCode statusCode)
		{
			return IsNotUncertain(statusCode.Code);
		}

		// Method: Returns true if the status code is not considered uncertain (faster then !StatusCode.IsUncertain(x)).
		public static Boolean IsNotUncertain(UInt32 code)
		{
			return (code & 0xC0000000) != 0x40000000;
		}

		// Method: Returns true if the status code is considered good
		public static Boolean IsGood(StatusCode statusCode)
		{
			return IsGood(statusCode.Code);
		}

		// Method: Returns true if the status code is considered good
		public static Boolean IsGood(UInt32 code)
		{
			return (code & 0xC0000000) == 0;
		}

		// Method: Returns true if the status code is not considered good (faster then !StatusCode.IsGood(x)).
		public static Boolean IsNotGood(StatusCode statusCode)
		{
			return IsNotGood(statusCode.Code);
		}

		// Method: Returns true if the status code is not considered good (faster then !StatusCode.IsGood(x)).
		public static Boolean IsNotGood(UInt32 code)
		{
			return (code & 0xC0000000) != 0;
		}

		// Method: Implicitly converts a numeric code to a status code.
		public static implicit operator StatusCode(UInt32 code)
		{
			// The converted value carries no diagnostics and no nested codes.
			return new StatusCode() { m_code = code };
		}

		// Method: Determines whether the two status codes are equal.
		public static Boolean operator ==(StatusCode code1, StatusCode code2)
		{
			return code1.Code == code2.Code;
		}

		// Method: Determines whether the two status codes are not equal.
		public static Boolean operator !=(StatusCode code1, StatusCode code2)
		{
			return code1.Code != code2.Code;
		}

		// Method: Determines whether the status code is equal to the specified code.
		public static Boolean operator ==(StatusCode code1, UInt32 code2)
		{
			return code1.Code == code2;
		}

		// Method: Determines whether the status code is not equal to the specified code.
		public static Boolean operator !=(StatusCode code1, UInt32 code2)
		{
			return code1.Code != code2;
		}

		// Type: NormeTra.UaBase.StatusCode.StatusCodeConatiner
		private class StatusCodeConatiner
		{
			// Methods
			public StatusCodeConatiner() { }
			// Properties
			internal IList<StatusCode> StatusCodes { get; set; }
		}
	}
}
