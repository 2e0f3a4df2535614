/*
 * Holds one historical sample, made of a source timestamp, its value and a status code, and
 * compares samples by timestamp.
 */
using System;
using NormeTra.UaBase;

namespace Evritor.Reviewer.OpcUa.Interfaces
{
    public class HistoryDataRow
    {
        public DateTime SourceTimestamp { get; set; }
        public DataValue Value { get; set; }

        public StatusCode StatusCode { get; set; }

        /// <summary>
        /// Returns -1 for null or any object that is not a HistoryDataRow. Otherwise it compares
        /// the other row's timestamp against this one, which reverses the usual order, so a sort
        /// using it puts later timestamps first.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return -1;
            }
            if (!(obj is HistoryDataRow))
            {
                return -1;
            }

            return (obj as HistoryDataRow).SourceTimestamp.CompareTo(SourceTimestamp);
        }
    }
}
