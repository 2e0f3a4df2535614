// Stand-in for the AntiXSS library (not served here): Encoder.LdapFilterEncode, escaping text for an LDAP search filter (RFC 4515).
using System.Text;

namespace Microsoft.Security.Application
{
    public static class Encoder
    {
        /// <summary>
        /// The text with every character that could change the meaning of an LDAP filter written as
        /// \xx (the hex of each UTF-8 byte): the filter's special characters '\', '*', '(', ')' and
        /// NUL, the other control characters, and characters outside ASCII. Letters, digits and other
        /// printable ASCII stay as they are; null gives null.
        /// </summary>
        public static string LdapFilterEncode(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }

            var result = new StringBuilder(input.Length);
            var bytes = new byte[4];
            foreach (Rune r in input.EnumerateRunes())
            {
                int c = r.Value;
                if (c >= 0x20 && c < 0x7f && c != '\\' && c != '*' && c != '(' && c != ')')
                {
                    result.Append((char)c);
                }
                else
                {
                    int count = r.EncodeToUtf8(bytes);
                    for (int i = 0; i < count; i++)
                    {
                        byte b = bytes[i];
                        result.Append('\\').Append(b.ToString("x2"));
                    }
                }
            }
            return result.ToString();
        }
    }
}
