/*
 * Keeps a diagnostics counter as a raw count and a baseline, and publishes their difference as
 * Value. Increment and SetRawCounterValue move the raw count, and Reset moves the baseline up to
 * it, or first zeroes the raw count when hard. Every change recomputes Value at once, so readers
 * never see a stale difference.
 */
namespace NormeTra.UaServer
{
    #region Using Directives

    using System;

    using NormeTra.UaBase;

    #endregion // Using Directives

    #region PubSubDiagnosticsCounterModel Class

    [UaTypeDefinition(NodeId = 19725, NamespaceUri = "http://opcfoundation.org/UA/")]
    public partial class PubSubDiagnosticsCounterModel : BaseDataVariableModel
    {
        #region Construction and Destruction

        /// <summary>
        /// Builds an empty counter and gives it a fixed name.
        /// </summary>
        internal PubSubDiagnosticsCounterModel(string name)
            : this()
        {
            Name = name;
        }
        #endregion Construction and Destruction 
        #region Private Fields

        /// <summary>
        /// m_rawValue is the running count; m_lastRawValue is the count at the last reset, and
        /// Value is their difference.
        /// </summary>
        private UInt32 m_rawValue;
        private UInt32 m_lastRawValue;

        #endregion

        #region Properties

        public string Name { get; }
        #endregion
        #region Internal Member
        internal void SetRawCounterValue(UInt32 value)
        {
            m_rawValue = value;
            UpdateValue();
        }

        /// <summary>
        /// A soft reset keeps the raw count and moves the baseline up to it: with raw 10, Value
        /// drops from 10 to 0, and one Increment makes it 1. A hard reset sets both to 0.
        /// </summary>
        internal void Reset(bool hard = false)
        {
            if (hard) m_rawValue = 0;
            m_lastRawValue = m_rawValue;
            UpdateValue();
        }

        internal void Increment()
        {
            m_rawValue++;
            UpdateValue();
        }

        private void UpdateValue()
        {
            Value = m_rawValue - m_lastRawValue;
        }
        #endregion
    }

    #endregion //PubSubDiagnosticsCounterModel
}
