/*
 * Declares the diagnostics counter's exposed members in the standard OPC UA namespace: a UInt32
 * Value stored in the base variable's Value, plus Active, Classification, DiagnosticsLevel and
 * TimeFirstChange kept in fields and assigned through SetField.
 */
namespace NormeTra.UaServer
{
    #region Using Directives

    using System;

    using NormeTra.UaBase;

    #endregion //Using Directives

    public partial class PubSubDiagnosticsCounterModel
    {
        #region Public Fields

        /// <summary>
        /// Backing fields for the four metadata members; they hold plain values.
        /// </summary>
        private bool m_Active;

        private PubSubDiagnosticsCounterClassification m_Classification;

        private DiagnosticsLevel m_DiagnosticsLevel;

        private DateTime? m_TimeFirstChange;

        #endregion //Public Fields

        #region Public Properties

        [UaInstanceDeclaration(IsValue = true, NamespaceUri = "http://opcfoundation.org/UA/")]
        public UInt32 Value
        {
            // An unset base value reads as 0; any stored value is unboxed as UInt32, so after
            // setting 7 the getter returns 7.
            get { return (UInt32)(base.Value ?? (UInt32)0); }
            // Writes straight into the base variable's value, not through SetField like the other
            // members.
            set { base.Value = value; }
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public bool Active
        {
            get { return m_Active; }
            set { SetField<bool>(ref m_Active, value); }
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public PubSubDiagnosticsCounterClassification Classification
        {
            get { return m_Classification; }
            set { SetField<PubSubDiagnosticsCounterClassification>(ref m_Classification, value); }
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public DiagnosticsLevel DiagnosticsLevel
        {
            get { return m_DiagnosticsLevel; }
            set { SetField<DiagnosticsLevel>(ref m_DiagnosticsLevel, value); }
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public DateTime? TimeFirstChange
        {
            get { return m_TimeFirstChange; }
            // Nullable, so a counter can report that no change time has been recorded.
            set { SetField<DateTime?>(ref m_TimeFirstChange, value); }
        }
        #endregion //Public Properties
    }
}
