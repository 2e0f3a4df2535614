using System;
using System.Collections.Generic;
using System.Text;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Contains detailed diagnostic information associated with a StatusCode.
    /// </summary>
    public class Diagnostics : IFormattable
    {
        #region Constructors

        /// <summary>
        /// Expanded form of DiagnosticInfo, with the table indexes resolved back into strings.
        /// </summary>
        public Diagnostics()
        {
        }

        /// <summary>
        /// Initializes the object with specifies values.
        /// </summary>
        public Diagnostics(
            string symbolicId,
            string namespaceUri,
            LocalizedText localizedText,
            string additionalInfo,
            StatusCode innerStatus)
        {
            SymbolicId = symbolicId;
            NamespaceUri = namespaceUri;
            LocalizedText = localizedText;
            AdditionalInfo = additionalInfo;
            InnerStatus = innerStatus;
        }

        /// <summary>
        /// Initializes the object with the DiagnosticInfo at the index and a string table used to construct the object.
        /// </summary>
        public Diagnostics(
            int index,
            IList<DiagnosticInfo> diagnosticInfos,
            IList<string> strings)
        {
            // An index out of range or a null list leaves every field unset instead of throwing.
            if (diagnosticInfos != null && index >= 0 && index < diagnosticInfos.Count)
            {
                Initialize(diagnosticInfos[index], strings);
            }
        }

        /// <summary>
        /// Initializes the object with a DiagnosticInfo object and a string table used to construct the object.
        /// </summary>
        public Diagnostics(
            DiagnosticInfo diagnosticInfo, 
            IList<string> strings)
        {
            Initialize(diagnosticInfo, strings);
        }

        private void Initialize(
            DiagnosticInfo diagnosticInfo,
            IList<string> strings)
        {
            if (diagnosticInfo != null && strings != null)
            {
                // An index outside the table, including -1 for absent, leaves that field null.
                if (diagnosticInfo.SymbolicId >= 0 && diagnosticInfo.SymbolicId < strings.Count)
                {
                    SymbolicId = strings[diagnosticInfo.SymbolicId];
                }

                if (diagnosticInfo.NamespaceUri >= 0 && diagnosticInfo.NamespaceUri < strings.Count)
                {
                    NamespaceUri = strings[diagnosticInfo.NamespaceUri];
                }

                string locale = null;

                if (diagnosticInfo.Locale >= 0 && diagnosticInfo.Locale < strings.Count)
                {
                    locale = strings[diagnosticInfo.Locale];
                }

                // A locale is attached only when a text index is valid. A locale on its own is
                // dropped.
                if (diagnosticInfo.LocalizedText >= 0 && diagnosticInfo.LocalizedText < strings.Count)
                {
                    LocalizedText localizedText = new LocalizedText();
                    localizedText.Text = strings[diagnosticInfo.LocalizedText];
                    localizedText.Locale = locale;
                    LocalizedText = localizedText;
                }

                AdditionalInfo = diagnosticInfo.AdditionalInfo;
                    
                if (diagnosticInfo.InnerStatusCode != StatusCode.Good)
                {
                    // Nested details are expanded only when the inner status is not Good, using
                    // the same string table.
                    InnerStatus = new StatusCode(diagnosticInfo.InnerStatusCode, diagnosticInfo.InnerDiagnosticInfo, strings);
                }
            }
        }
        #endregion
        #region DiagnosicInfo Members

        /// <summary>
        /// Gets the symbolic id.
        /// </summary>
        public string SymbolicId
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets the namespace URI.
        /// </summary>
        public string NamespaceUri
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets the localized text.
        /// </summary>
        public LocalizedText LocalizedText
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets the additional information.
        /// </summary>
        public string AdditionalInfo
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets the inner status.
        /// </summary>
        public StatusCode InnerStatus
        {
            get;
            internal set;
        }
        #endregion

        #region IFormattable Members
        /// <summary>
        /// Returns a string representation of the value.
        /// </summary>
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>
        /// Returns a string representation of the value.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (!string.IsNullOrEmpty(format))
            {
                throw new FormatException();
            }

            return Format();
        }

        /// <summary>
        /// Formats the value as a string.
        /// </summary>
        public string Format()
        {
            StringBuilder buffer = new StringBuilder();
            Format(buffer);
            return buffer.ToString();
        }

        /// <summary>
        /// Formats the value into the specified buffer. 
        /// </summary>
        public void Format(StringBuilder buffer)
        {
            bool appendSpace = false;

            if (!String.IsNullOrEmpty(SymbolicId))
            {
                buffer.Append(SymbolicId);
                appendSpace = true;
            }

            if (!String.IsNullOrEmpty(NamespaceUri))
            {
                if (appendSpace)
                {
                    buffer.Append(" ");
                }

                buffer.Append(NamespaceUri);
                appendSpace = true;
            }

            // The text is appended after the namespace and gets no trailing space. AdditionalInfo
            // and the inner status are never printed.
            if (!LocalizedText.IsNullOrEmpty(LocalizedText))
            {
                if (appendSpace)
                {
                    buffer.Append(" ");
                }

                buffer.Append(LocalizedText);
            }
        }
        #endregion
    }
}
