using System;
using System.Globalization;
using System.Text;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A string qualified with a locale.
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class LocalizedText : IComparable, IFormattable, ICloneable
    {
        /// <summary>
        /// A null localized text.
        /// </summary>
        public static readonly LocalizedText Null = new LocalizedText();
        /// <summary>
        /// Constructs an instance of a <see cref="LocalizedText"/>.
        /// </summary>
        public LocalizedText()
        {
        }

        /// <summary>
        /// Constructs an instance of a <see cref="LocalizedText"/> from a string.
        /// </summary>
        /// <param name="text">The text in the current locale.</param>
        public LocalizedText(string text)
        {
            Text = text;
            Locale = null;
        }

        /// <summary>
        /// Constructs an instance of a <see cref="LocalizedText"/> from a string.
        /// </summary>
        /// <param name="locale">The locale.</param>
        /// <param name="text">The text in the specified locale.</param>
        public LocalizedText(string locale, string text)
        {
            Text = text;
            Locale = locale;
        }

        /// <summary>
        /// Constructs an instance of a <see cref="LocalizedText"/> from a string.
        /// </summary>
        /// <param name="key">The locale key.</param>
        /// <param name="locale">The locale.</param>
        /// <param name="text">The text in the specified locale.</param>
        /// <param name="args">The args used to format the text.</param>
        public LocalizedText(string key, string locale, string text, params object[] args)
        {
            Key = key;
            Text = text;
            Locale = locale;
            // Key and Args carry no DataMember attribute, so they are lost when the text is
            // serialized; only Locale and Text survive.
            Args = args;
        }

        /// <summary>
        /// The locale used for the text.
        /// </summary>
        [DataMember(Name = "Locale", IsRequired = false, Order = 1)]
        public string Locale { get; internal set; }

        /// <summary>
        /// The localized text.
        /// </summary>
        [DataMember(Name = "Text", IsRequired = false, Order = 2)]
        public string Text { get; internal set; }

        /// <summary>
        /// The key used to lookup the text in the string table.
        /// </summary>
        /// <remarks>
        /// This property is not stored in binary or XML files and is assigned only to instances that are read from a message.
        /// </remarks>
        public string Key { get; internal set; }

        /// <summary>
        /// The arguments used to fill in parameters in the localized text.
        /// </summary>
        public object[] Args { get; internal set; }

        /// <summary>
        /// Returns the same instance.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Outside this assembly the properties cannot be changed, since every setter is
            // internal, so the same object is returned rather than a copy.
            return this;
        }

        /// <summary>
        /// Returns true if the objects are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            // A plain string is accepted and compared as a text with no locale. Key and Args take
            // no part in equality.
            string text = obj as string;

            string locale = null;

            if (text == null)
            {
                LocalizedText local = obj as LocalizedText;

                if (local == null)
                {
                    return false;
                }

                text = local.Text;
                locale = local.Locale;
            }

            // Null and empty count as the same value, here for the text and below for the locale,
            // so new LocalizedText() equals new LocalizedText("", "").
            if (String.IsNullOrEmpty(Text))
            {
                if (!String.IsNullOrEmpty(text))
                {
                    return false;
                }
            }
            else if (Text != text)
            {
                return false;
            }

            if (String.IsNullOrEmpty(Locale))
            {
                if (!String.IsNullOrEmpty(locale))
                {
                    return false;
                }
            }
            else if (Locale != locale)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a hash code used for embedding the object in hashtables.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = 0;

            // Empty parts are skipped, so null and empty values hash alike, as Equals requires.
            // XOR ignores order, so text "a" with locale "b" gets the same hash as text "b" with
            // locale "a".
            if (!String.IsNullOrEmpty(Locale))
            {
                hashCode ^= Locale.GetHashCode();
            }

            if (!String.IsNullOrEmpty(Text))
            {
                hashCode ^= Text.GetHashCode();
            }

            return hashCode;
        }

        /// <summary>
        /// Used to sort collections of localized texts.
        /// </summary>
        /// <param name="obj">The object to compare to this instance.</param>
        /// <returns>
        /// Returns zero if the objects are equal and non-zero otherwise.
        /// </returns>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            if (Object.ReferenceEquals(this, obj))
            {
                return 0;
            }

            // Sorts by text first, then by locale, and a missing part sorts before any present
            // one. A null argument sorts first, and any type other than string or LocalizedText
            // throws.
            string text = obj as string;

            string locale = null;

            if (text == null)
            {
                LocalizedText qname = obj as LocalizedText;

                if (obj is not LocalizedText)
                {
                    throw new ArgumentException("obj is not the same type as this instance.");
                }

                text = qname.Text;
                locale = qname.Locale;
            }

            if (String.IsNullOrEmpty(Text))
            {
                if (!String.IsNullOrEmpty(text))
                {
                    return -1;
                }
            }
            else
            {
                // String.CompareTo uses the current culture, so the order can differ between
                // machines with different culture settings.
                int result = Text.CompareTo(text);

                if (result != 0)
                {
                    return result;
                }
            }

            if (String.IsNullOrEmpty(Locale))
            {
                if (!String.IsNullOrEmpty(locale))
                {
                    return -1;
                }
            }
            else
            {
                int result = Locale.CompareTo(locale);

                if (result != 0)
                {
                    return result;
                }
            }

            return 0;
        }

        /// <summary>
        /// Formats the instance as a string for display or for use in composite strings.
        /// </summary>
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>
        /// Formats the instance as a string.
        /// </summary>
        /// <param name="format">This parameter must be null.</param>
        /// <param name="formatProvider">This parameter is ignored.</param>
        /// <exception cref="System.FormatException"></exception>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Any non-empty format is rejected. The provider is ignored because Format always uses
            // the invariant culture.
            if (!String.IsNullOrEmpty(format))
            {
                throw new FormatException();
            }

            return Format();
        }

        /// <summary>
        /// Returns the text formatted with any arguments.
        /// </summary>
        /// <returns></returns>
        public string Format()
        {
            StringBuilder buffer = new StringBuilder();
            Format(buffer);

            return buffer.ToString();
        }

        /// <summary>
        /// Appends the formatted text to a string builder.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        public void Format(StringBuilder buffer)
        {
            // Text is a composite format string only when Args is set: "{0} of {1}" with args 3
            // and 5 gives "3 of 5". In that case a null Text or a placeholder beyond the args
            // makes AppendFormat throw. Without Args, braces are copied as they stand.
            if (Args != null)
            {
                buffer.AppendFormat(CultureInfo.InvariantCulture, Text, Args);
            }
            else
            {
                buffer.Append(Text);
            }
        }

        /// <summary>
        /// Returns whether the localized text is null or empty.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>
        /// Whether the localized text is null or empty.
        /// </returns>
        public static bool IsNullOrEmpty(LocalizedText text)
        {
            if (text == null)
            {
                return true;
            }

            // A text with a locale but no text is not counted as empty.
            return String.IsNullOrEmpty(text.Locale) && String.IsNullOrEmpty(text.Text);
        }

        /// <summary>
        /// Parses a string to extract the locale.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>
        /// A <see cref="LocalizedText"/> object.
        /// </returns>
        public static LocalizedText Parse(string text)
        {
            // Null or empty input returns the shared Null instance, not a new object.
            if (String.IsNullOrEmpty(text))
            {
                return LocalizedText.Null;
            }

            int index = text.IndexOf(':');

            // Only the first colon counts, and the prefix must have two characters, or five with a
            // hyphen at position 2. For example, "de-DE:a:b" gives locale "de-DE" and text "a:b",
            // while "abc:def" stays whole text with no locale.
            if (index != -1)
            {
                string locale = text.Substring(0, index);

                if (locale.Length == 2)
                {
                    return new LocalizedText(locale, text.Substring(index + 1));
                }

                if (locale.Length == 5)
                {
                    if (locale[2] == '-')
                    {
                        return new LocalizedText(locale, text.Substring(index + 1));
                    }
                }
            }

            // The implicit operator converts the string, so the locale is null.
            return text;
        }

        /// <summary>
        /// Converts a string to a <see cref="LocalizedText"/> object with a null locale.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>
        /// A <see cref="LocalizedText"/> object with the specified text.
        /// </returns>
        public static implicit operator LocalizedText(string text)
        {
            return new LocalizedText() { Text = text };
        }

        /// <summary>
        /// Compares two localized text for equality.
        /// </summary>
        /// <param name="text1">The first object to compare.</param>
        /// <param name="text2">The second object to compare.</param>
        /// <returns>Whether the objects are equal.</returns>
        public static bool operator ==(LocalizedText text1, LocalizedText text2)
        {
            // ReferenceEquals avoids calling this operator recursively. Two null references are
            // equal, but a null reference is not equal to LocalizedText.Null; use IsNullOrEmpty
            // for that test.
            if (Object.ReferenceEquals(text1, text2))
            {
                return true;
            }

            if (Object.ReferenceEquals(text1, null))
            {
                return false;
            }

            // A string operand is converted by the implicit operator first, so comparing with
            // "abc" matches a text "abc" that has no locale.
            return text1.Equals(text2);
        }

        /// <summary>
        /// Compares two localized text for inequality.
        /// </summary>
        /// <param name="text1">The first object to compare.</param>
        /// <param name="text2">The second object to compare.</param>
        /// <returns>Whether the objects are not equal.</returns>
        public static bool operator !=(LocalizedText text1, LocalizedText text2)
        {
            if (Object.ReferenceEquals(text1, text2))
            {
                return false;
            }

            if (Object.ReferenceEquals(text1, null))
            {
                return true;
            }

            return !text1.Equals(text2);
        }
    }
}
