/*
 * Holds the diagnostic details of a status code as integer indexes into a string table shared by
 * the caller, plus additional text, an inner status code and a nested DiagnosticInfo. The
 * four-argument constructor reads a StatusCode's Diagnostics and, for each section enabled in the
 * mask, looks each string up in the table, appending it when absent and storing its index. Many
 * objects built against one table therefore share entries. An index of -1 means the string is
 * absent, and this value is restored before deserialization. Equality, hashing and Format work on
 * the indexes and never resolve them back to strings.
 */
using System;
using System.Text;
using System.Linq;
using System.Runtime.Serialization;
using System.Globalization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Contains a set of additional status describing the quality of the data.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUa)]
    public class DiagnosticInfo : IFormattable, ICloneable
    {
        #region Constructors

        public DiagnosticInfo()
        {
            Initialize();
        }

        /// <summary>
        /// Initializes the object with a StatusCode object with diagnostics and a StringTable used to construct the object.
        /// </summary>
        public DiagnosticInfo(
            StatusCode status,
            DiagnosticsMasks masks, 
            bool serviceLevel,
            StringTable stringTable)
        {
            Initialize();

            uint diagnosticsMask = (uint)masks;

            if (!serviceLevel)
            {
                // When not at service level, the mask moves down five bits. The Service flag
                // checks in Initialize then test the bits that sat five places higher, and the
                // lowest five bits are dropped. For example, a bit at 1<<5 becomes 1<<0.
                diagnosticsMask >>= 5;
            }

            // This call throws ArgumentNullException when stringTable is null, even if the status
            // carries no diagnostics.
            Initialize(
                status,
                (DiagnosticsMasks)diagnosticsMask,
                stringTable);
        }

        /// <summary>
        /// This runs before any member is read. Every member is optional, so one missing from the
        /// payload keeps -1, null or Good. Without it, a missing index would be 0, which is a valid
        /// table position.
        /// </summary>
        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// -1 is the marker for no string. Format only prints indexes that are zero or above.
        /// </summary>
        private void Initialize()
        {
            SymbolicId = -1;
            NamespaceUri = -1;
            Locale = -1;
            LocalizedText = -1;
            AdditionalInfo = null;
            InnerStatusCode = StatusCode.Good;
            InnerDiagnosticInfo = null;
        }
        #endregion

        private void Initialize(
            StatusCode result,
            DiagnosticsMasks diagnosticsMask,
            StringTable stringTable)
        {
            if (stringTable == null)
            {
                throw new ArgumentNullException("stringTable");
            }

            SymbolicId = -1;
            NamespaceUri = -1;
            Locale = -1;
            LocalizedText = -1;
            AdditionalInfo = null;
            InnerStatusCode = StatusCode.Good;
            InnerDiagnosticInfo = null;

            // With no Diagnostics, every field keeps the defaults set just above and the table is
            // left unchanged.
            if (result.Diagnostics == null)
            {
                return;
            }

            if ((DiagnosticsMasks.ServiceSymbolicId & diagnosticsMask) != 0)
            {
                string scodeName = result.Diagnostics.SymbolicId;
                string nsuriName = result.Diagnostics.NamespaceUri;

                // A namespace URI is only recorded when a symbolic id is present. A namespace on
                // its own is ignored.
                if (!String.IsNullOrEmpty(scodeName))
                {
                    // Worked example: the table is ["A"] and the symbolic id is "B". IndexOf
                    // returns -1, so SymbolicId becomes 1 and the table grows to ["A","B"]. A
                    // later "B" reuses index 1.
                    SymbolicId = stringTable.IndexOf(result.Diagnostics.SymbolicId);

                    if (SymbolicId == -1)
                    {
                        SymbolicId  = stringTable.Count;
                        stringTable.Add(scodeName);
                    }

                    if (!String.IsNullOrEmpty(nsuriName))
                    {
                        NamespaceUri = stringTable.IndexOf(nsuriName);

                        if (NamespaceUri == -1)
                        {
                            NamespaceUri = stringTable.Count;
                            stringTable.Add(nsuriName);
                        }
                    }
                }
            }

            if ((DiagnosticsMasks.ServiceLocalizedText & diagnosticsMask) != 0)
            {
                // The locale is only stored when the text is non-empty. The text index is stored
                // even when the locale is empty, in which case Locale stays -1.
                if (!NormeTra.UaBase.LocalizedText.IsNullOrEmpty(result.Diagnostics.LocalizedText))
                {
                    if (!String.IsNullOrEmpty(result.Diagnostics.LocalizedText.Locale))
                    {
                        Locale = stringTable.IndexOf(result.Diagnostics.LocalizedText.Locale);

                        if (Locale == -1)
                        {
                            Locale = stringTable.Count;
                            stringTable.Add(result.Diagnostics.LocalizedText.Locale);
                        }
                    }

                    // Indexes refer to one flat table, so text and locale may share an entry with
                    // a symbolic id or namespace that has the same string.
                    LocalizedText = stringTable.IndexOf(result.Diagnostics.LocalizedText.Text);

                    if (LocalizedText == -1)
                    {
                        LocalizedText = stringTable.Count;
                        stringTable.Add(result.Diagnostics.LocalizedText.Text);
                    }
                }
            }

            if ((DiagnosticsMasks.ServiceAdditionalInfo & diagnosticsMask) != 0)
            {
                // Additional info is kept as a string and does not go into the table.
                AdditionalInfo = result.Diagnostics.AdditionalInfo;
            }

            if ((DiagnosticsMasks.ServiceInnerStatusCode & diagnosticsMask) != 0)
            {
                InnerStatusCode = result.Diagnostics.InnerStatus.Code;
            }

            if ((DiagnosticsMasks.ServiceInnerDiagnostics & diagnosticsMask) != 0)
            {
                // The nested object is built with the same mask and serviceLevel true, so the mask
                // is not shifted again, and it shares the same table. The recursion stops at the
                // first inner status whose Diagnostics is null, where that nested object keeps its
                // defaults.
                InnerDiagnosticInfo = new DiagnosticInfo(result.Diagnostics.InnerStatus, diagnosticsMask, true, stringTable);
            }
        }

        #region Public Properties
        /// <summary>
        /// Gets or sets the symbolic id for the status code.
        /// </summary>
        [DataMember(Order = 1, IsRequired = false)]
        public int SymbolicId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the namespace table index.
        /// </summary>
        [DataMember(Order = 2, IsRequired = false)]
        public int NamespaceUri
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the locale table index.
        /// </summary>
        [DataMember(Order = 3, IsRequired = false)]
        public int Locale
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the localized text.
        /// </summary>
        [DataMember(Order = 4, IsRequired = false)]
        public int LocalizedText
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the additional information.
        /// </summary>
        [DataMember(Order = 5, IsRequired = false, EmitDefaultValue = false)]
        public string AdditionalInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the inner status code.
        /// </summary>
        [DataMember(Order = 6, IsRequired = false)]
        public StatusCode InnerStatusCode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the inner diagnostic info.
        /// </summary>
        [DataMember(Order = 7, IsRequired = false, EmitDefaultValue = false)]
        public DiagnosticInfo InnerDiagnosticInfo
        {
            get;
            set;
        }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Returns true if the objects are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (Object.ReferenceEquals(this, obj)) return true;

            DiagnosticInfo diagnosticInfo = obj as DiagnosticInfo;

            if (diagnosticInfo == null) return false;

            if (SymbolicId != diagnosticInfo.SymbolicId) return false;
            if (NamespaceUri != diagnosticInfo.NamespaceUri) return false;
            if (Locale != diagnosticInfo.Locale) return false;
            if (LocalizedText != diagnosticInfo.LocalizedText) return false;
            // AdditionalInfo takes no part in equality. Two objects that differ only there are
            // equal.
            if (InnerStatusCode != diagnosticInfo.InnerStatusCode) return false;

            // The nested info is compared only when this instance has one. If this side's nested
            // info is null, the other side's is not checked.
            if (InnerDiagnosticInfo != null)
            {
                if (!InnerDiagnosticInfo.Equals(diagnosticInfo.InnerDiagnosticInfo)) return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a hashcode for the object.
        /// </summary>
        public override int GetHashCode()
        {
            // Only the four indexes are hashed. Equal objects have equal indexes, so they also
            // have equal hashes.
            return
                SymbolicId.GetHashCode() ^
                NamespaceUri.GetHashCode() ^
                Locale.GetHashCode() ^
                LocalizedText.GetHashCode();
        }
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the diagnostic info.
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone copies the indexes, the string reference and the inner status code.
            // The nested info is then cloned recursively so that the whole chain is independent.
            DiagnosticInfo clone = (DiagnosticInfo)this.MemberwiseClone();

            if (clone.InnerDiagnosticInfo != null)
            {
                clone.InnerDiagnosticInfo = (DiagnosticInfo)clone.InnerDiagnosticInfo.Clone();
            }

            return clone;
        }
        #endregion

        #region Overridden Methods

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
            // Only a null or empty format is accepted. Any other format string throws
            // FormatException.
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
            // The output is the namespace:symbol, then the locale:text, then the inner status,
            // separated by bars. For example, NamespaceUri 2, SymbolicId 3, LocalizedText 5,
            // Locale -1 and a Good inner status give "{2:3|5|}".
            buffer.Append("{");

            if (SymbolicId >= 0)
            {
                if (NamespaceUri >= 0)
                {
                    buffer.AppendFormat(CultureInfo.InvariantCulture, "{0}:{1}", NamespaceUri, SymbolicId);
                }
                else
                {
                    buffer.AppendFormat(CultureInfo.InvariantCulture, "{0}", SymbolicId);
                }
            }

            buffer.Append("|");

            if (LocalizedText >= 0)
            {
                if (Locale >= 0)
                {
                    buffer.AppendFormat(CultureInfo.InvariantCulture, "{0}:{1}", Locale, LocalizedText);
                }
                else
                {
                    buffer.AppendFormat(CultureInfo.InvariantCulture, "{0}", LocalizedText);
                }
            }

            buffer.Append("|");

            // A Good inner status is left out, which leaves the last section empty.
            if (InnerStatusCode != StatusCode.Good)
            {
                buffer.AppendFormat(CultureInfo.InvariantCulture, "{0}", InnerStatusCode);
            }

            buffer.Append("}");
        }
        #endregion
    }
}
